/*
 * Declares a proxy generator that refers to another report through Report or ReportId and carries
 * component flags and parameter override options.
 */
using System;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	[
	ComVisible(true),
	Guid("CA3833B7-993F-4F19-87D8-911372584857"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportGeneratorProxy : IAdmReportGenerator
	{
		IAdmReport Report { get; set; }
		string ReportId { get; set; }
		/// <summary>
		/// A flags value of ADM_REPORTGENERATORPROXYCOMPONENT_ENUM; for example, SCOPE | COLUMNS is
		/// 1 | 4 = 5, and NONE is 0.
		/// </summary>
		ADM_REPORTGENERATORPROXYCOMPONENT_ENUM Components { get; set; }
		IAdmParameterOverrideOptions[] ParameterOverrideOptions { get; set; }
	}
}
