using System;

using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Models.WebApp
{
	/// <summary>
	/// Report information.
	/// </summary>
	public class ReportInfoDto
	{
		/// <summary>
		/// Fields are readonly, so an instance never changes after construction; the copy
		/// constructor relies on this to share the name string.
		/// </summary>
		private readonly bool disabled;
		private readonly Guid id;
		private readonly string name;
		private readonly int usnChanged;

		/// <summary>
		/// Convenience overload for reports without a chart; ChartType is left null.
		/// </summary>
		public ReportInfoDto(Guid id, string name, bool disabled, int usnChanged)
			: this(id, name, disabled, usnChanged, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportInfoDto"/> class.
		/// </summary>
		/// <param name="id"><inheritdoc cref="Id" path="//summary"/></param>
		/// <param name="name"><inheritdoc cref="Name" path="//summary"/></param>
		/// <param name="disabled"><inheritdoc cref="Disabled" path="//summary"/></param>
		/// <param name="usnChanged"><inheritdoc cref="UsnChanged" path="//summary"/></param>
		/// <param name="chartType"><inheritdoc cref="ChartType" path="//summary"/></param>
		public ReportInfoDto(Guid id, string name, bool disabled, int usnChanged, ADM_REPORTCHARTTYPE_ENUM? chartType)
		{
			this.id = id;
			this.name = name;
			this.disabled = disabled;
			this.usnChanged = usnChanged;
			this.chartType = chartType;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ReportInfoDto"/> class.
		/// </summary>
		/// <param name="prototype">The prototype.</param>
		public ReportInfoDto(ReportInfoDto prototype)
		{
			// Copying from a null prototype is rejected up front rather than failing on the first
			// field read.
			if (prototype == null)
			{
				throw new ArgumentNullException(nameof(prototype));
			}

			// Every field, including chartType, must be copied here; a field added to the class
			// and left out would silently default in copies.
			this.id = prototype.id;
			this.name = prototype.name;
			this.disabled = prototype.disabled;
			this.usnChanged = prototype.usnChanged;
			this.chartType = prototype.chartType;
		}

		/// <summary>
		/// Gets the report Id.
		/// </summary>
		public Guid Id
		{
			get
			{
				return this.id;
			}
		}

		/// <summary>
		/// Gets the report name.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the report is disabled.
		/// </summary>
		public bool Disabled
		{
			get
			{
				return this.disabled;
			}
		}

		/// <summary>
		/// Gets the number of updates that have occurred on the report object since Adaxes was installed.
		/// </summary>
		public int UsnChanged
		{
			get
			{
				return this.usnChanged;
			}
		}

		/// <summary>
		/// Gets the type of the report chart.
		/// </summary>
		public ADM_REPORTCHARTTYPE_ENUM? ChartType
		{
			get
			{
				return this.chartType;
			}
		}

		/// <summary>
		/// Null means the report has no chart, as set by the four-argument constructor.
		/// </summary>
		private readonly ADM_REPORTCHARTTYPE_ENUM? chartType;
	}
}
