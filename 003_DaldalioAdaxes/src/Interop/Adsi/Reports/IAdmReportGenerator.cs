using System;

using Daldalio.Adaxes.Adsi;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// Identifies report generator types.
	/// </summary>
	[
	ComVisible(true),
	Guid("D6AC95F6-5A7E-4BD4-A83B-B538D752655D"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportGenerator
	{
		/// <summary>
		/// Gets report items generator type.
		/// </summary>
		ADM_REPORTGENERATORTYPE_ENUM Type { get; }

		/// <summary>
		/// Gets report scopes (for proxy only).
		/// </summary>
		IAdmReportScope[] Scopes { get; }

		/// <summary>
		/// Gets report parameters.
		/// </summary>
		IAdmReportParameter[] Parameters { get; }

		/// <summary>
		/// Gets report columns.
		/// </summary>
		IAdmReportColumns Columns { get; }

		/// <summary>
		/// Gets report chart.
		/// </summary>
		IAdmReportChart Chart { get; }

		/// <summary>
		/// Gets related reports.
		/// </summary>
		IAdmReport[] RelatedReports { get; }

		/// <summary>
		/// Gets 'GenerateOnOpen' flag.
		/// </summary>
		bool GenerateOnOpen { get; }
	}
}
