/*
 * Report-specific property-name parameter. It adds only report value-reference resolution,
 * forwarding itself and the report arguments to ReportParameterHelper and returning the warnings.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.Reports.Parameters
{
	[ComVisible(true)]
	public class AdmReportParameterPropertyName : AdmParameterPropertyName, IAdmReportParameter
	{
		public Interop.Adsi.Reports.IAdmReportParameter ResolveValueReferences(
			Interop.Adsi.Reports.IAdmReportArguments argumentsArg, out string[] warningsArg)
		{
			return ReportParameterHelper.ResolveValueReferences(this, argumentsArg, out warningsArg);
		}
	}
}
