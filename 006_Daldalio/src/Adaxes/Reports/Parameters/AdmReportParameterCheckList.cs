/*
 * Report-specific check-list parameter. It resolves value references through ReportParameterHelper
 * like the other report parameters, and every item it creates is a report check parameter, so
 * items can also be resolved against report arguments.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.Reports.Parameters
{
	[ComVisible(true)]
	public class AdmReportParameterCheckList : AdmParameterCheckList, IAdmReportParameter
	{
		public Interop.Adsi.Reports.IAdmReportParameter ResolveValueReferences(
			Interop.Adsi.Reports.IAdmReportArguments argumentsArg, out string[] warningsArg)
		{
			return ReportParameterHelper.ResolveValueReferences(this, argumentsArg, out warningsArg);
		}

		public override Interop.Adsi.Parameters.IAdmParameterCheck CreateItem()
		{
			return new AdmReportParameterCheck();
		}
	}
}
