/*
 * Summary of a report: its id, name, disabled flag, a usnChanged integer and an optional chart
 * type. Three constructors build it: a short one without a chart type, a full one, and a copy
 * constructor.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	public class ReportInfo
	{
		/// <summary>
		/// Delegates to the full constructor with null, so ChartType is null.
		/// </summary>
		public ReportInfo(Guid id, string name, bool disabled, int usnChanged)
			: this(id, name, disabled, usnChanged, null)
		{
		}

		public ReportInfo(
			Guid id,
			string name,
			bool disabled,
			int usnChanged,
			ADM_REPORTCHARTTYPE_ENUM? chartType)
		{
			this.id = id;
			this.name = name;
			this.disabled = disabled;
			this.usnChanged = usnChanged;
			this.chartType = chartType;
		}

		public ReportInfo(ReportInfo prototype)
		{
			// A null prototype throws ArgumentNullException before any field is read.
			if (prototype == null)
			{
				throw new ArgumentNullException(nameof(prototype));
			}

			id = prototype.id;
			name = prototype.name;
			disabled = prototype.disabled;
			usnChanged = prototype.usnChanged;
			chartType = prototype.chartType;
		}

		#region Properties

		public Guid Id
		{
			get
			{
				return id;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public bool Disabled
		{
			get
			{
				return disabled;
			}
		}

		public int UsnChanged
		{
			get
			{
				return usnChanged;
			}
		}

		public ADM_REPORTCHARTTYPE_ENUM? ChartType
		{
			get
			{
				return chartType;
			}
		}

		#endregion

		/// <summary>
		/// These fields are not readonly, but no member of the class assigns them outside the
		/// constructors.
		/// </summary>
		private Guid id;
		private string name;
		private bool disabled;
		private int usnChanged;
		private ADM_REPORTCHARTTYPE_ENUM? chartType;
	}
}
