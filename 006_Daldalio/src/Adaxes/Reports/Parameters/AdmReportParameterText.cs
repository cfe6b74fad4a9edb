/*
 * Report-specific text parameter, which CreateParameter also uses for encrypted text. It adds only
 * report value-reference resolution, delegated to ReportParameterHelper.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Adsi.Resources;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.Reports.Parameters
{
	[ComVisible(true)]
	public class AdmReportParameterText : AdmParameterText, IAdmReportParameter
	{
		public Interop.Adsi.Reports.IAdmReportParameter ResolveValueReferences(
			Interop.Adsi.Reports.IAdmReportArguments argumentsArg, out string[] warningsArg)
		{
			return ReportParameterHelper.ResolveValueReferences(this, argumentsArg, out warningsArg);
		}
	}
}
