using System;

using Daldalio.Adaxes.Adsi;
using System.Runtime.InteropServices;



namespace Daldalio.Adaxes.Interop.Adsi.Reports
{
	/// <summary>
	/// A report-scoped parameter; ResolveValueReferences returns a resolved copy and reports
	/// warnings through its out array.
	/// </summary>
	[
	ComVisible(true),
	Guid("99A531F7-4B40-4138-AE11-F749A79088C0"),
	InterfaceType(ComInterfaceType.InterfaceIsDual)
	]
	public interface IAdmReportParameter : Daldalio.Adaxes.Interop.Adsi.Parameters.IAdmParameter
	{
		/// <summary>
		/// Replaces values of variables and macros in parameter-specific settings (Default, Values) and relations.
		/// </summary>
		IAdmReportParameter ResolveValueReferences(IAdmReportArguments argumentsArg, out string[] warningsArg);
	}
}
