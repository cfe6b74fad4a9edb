using System;
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	/// <summary>
	/// Encapsulates basic report data.
	/// </summary>
	public class ReportInfo
	{
		#region Constructors

		/// <summary>
		/// Builds a report that is not a chart; the chart type stays null.
		/// </summary>
		public ReportInfo(Guid id, string name, bool disabled, int usnChanged)
			: this(id, name, disabled, usnChanged, null)
		{
		}

		public ReportInfo(Guid id, string name, bool disabled, int usnChanged,
			ADM_REPORTCHARTTYPE_ENUM? chartType)
		{
			this.id = id;
			this.name = name;
			this.disabled = disabled;
			this.usnChanged = usnChanged;
			this.chartType = chartType;
		}

		/// <summary>
		/// Copies every field, including the chart type, from an existing instance; the prototype
		/// cannot be null.
		/// </summary>
		public ReportInfo(ReportInfo prototype)
		{
			if (prototype == null)
				throw new ArgumentNullException("prototype");

			this.id = prototype.id;
			this.name = prototype.name;
			this.disabled = prototype.disabled;
			this.usnChanged = prototype.usnChanged;
			this.chartType = prototype.chartType;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Object GUID of a report.
		/// </summary>
		public Guid Id
		{
			get { return id; }
		}

		/// <summary>
		/// Name of a report.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Shows whether an item is disabled.
		/// </summary>
		/// <example>
		/// <para>To show a list of available items that can be executed we typically hide items that are disabled.</para>
		/// <para>To run filtering we need to show all items: <c>false/disabled</c> must be shown with a corresponding label.</para>
		/// </example>
		public bool Disabled
		{
			get { return disabled; }
		}

		/// <summary>
		/// A change marker derived from the object GUID and USN; compare it for equality only,
		/// since it is a hash and not ordered.
		/// </summary>
		public int UsnChanged
		{
			get { return usnChanged; }
		}

		public ADM_REPORTCHARTTYPE_ENUM? ChartType
		{
			get { return chartType; }
		}

		#endregion

		#region Private Fields

		private Guid id;
		private string name;
		private bool disabled;
		private int usnChanged;
		private ADM_REPORTCHARTTYPE_ENUM? chartType;

		#endregion
	}
}
