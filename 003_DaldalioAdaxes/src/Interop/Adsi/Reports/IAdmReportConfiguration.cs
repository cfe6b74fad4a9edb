using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;

using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Identifies IAdmReportConfiguration interface.
	/// </summary>
	[
	ComVisible(true),
	Guid( "D562369F-6A34-40AB-8710-0C9238C17023" ),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportConfiguration
	{
		/// <summary>
		/// Gets or sets report scopes.
		/// </summary>
		IAdmReportScope[] Scopes {get; set;}

		/// <summary>
		/// Gets or sets report parameters.
		/// </summary>
		IAdmReportParameter[] Parameters { get; set; }

		/// <summary>
		/// Gets report columns.
		/// </summary>
		IAdmReportColumns Columns { get;}

		/// <summary>
		/// Gets or sets report chart.
		/// </summary>
		IAdmReportChart Chart { get; set; }

		/// <summary>
		/// Gets or sets related reports.
		/// </summary>
		IAdmReport[] RelatedReports { get; set; }

		/// <summary>
		/// Gets or sets 'GenerateOnOpen' flag.
		/// </summary>
		bool GenerateOnOpen { get; set; }

		/// <summary>
		/// Gets or sets report generator.
		/// </summary>
		IAdmReportGenerator Generator { get; set; }

		/// <summary>
		/// Creates new scope.
		/// </summary>
		IAdmReportScope CreateScope(ADM_REPORTSCOPETYPE_ENUM typeArg);

		/// <summary>
		/// Creates new parameter.
		/// </summary>
		IAdmReportParameter CreateParameter(ADM_PARAMETERTYPE_ENUM typeArg);

		/// <summary>
		/// Creates new chart.
		/// </summary>
		IAdmReportChart CreateChart(ADM_REPORTCHARTTYPE_ENUM typeArg);

		/// <summary>
		/// Creates new generator.
		/// </summary>
		IAdmReportGenerator CreateGenerator(ADM_REPORTGENERATORTYPE_ENUM typeArg);

		/// <summary>
		/// Creates an arguments object for this configuration so that values can be set before
		/// calling Generate.
		/// </summary>
		IAdmReportArguments CreateReportArguments();
	}
}
