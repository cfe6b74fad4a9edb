/*
 * Report-specific date/time parameter. Its only addition is resolving value references against
 * report arguments through ReportParameterHelper, passing itself and returning the warnings.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.Reports.Parameters
{
	[ComVisible(true)]
	public class AdmReportParameterDateTime : AdmParameterDateTime, IAdmReportParameter
	{
		public Interop.Adsi.Reports.IAdmReportParameter ResolveValueReferences(
			Interop.Adsi.Reports.IAdmReportArguments argumentsArg, out string[] warningsArg)
		{
			return ReportParameterHelper.ResolveValueReferences(this, argumentsArg, out warningsArg);
		}
	}
}
