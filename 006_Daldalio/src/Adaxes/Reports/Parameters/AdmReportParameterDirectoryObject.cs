/*
 * Report-specific directory-object parameter. It resolves value references against report
 * arguments through ReportParameterHelper, and it overrides the predefined-object factory so that
 * it produces report predefined objects.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.Reports.Parameters
{
	[ComVisible(true)]
	public class AdmReportParameterDirectoryObject : AdmParameterDirectoryObject, IAdmReportParameter
	{
		public Interop.Adsi.Reports.IAdmReportParameter ResolveValueReferences(
			Interop.Adsi.Reports.IAdmReportArguments argumentsArg, out string[] warningsArg)
		{
			return ReportParameterHelper.ResolveValueReferences(this, argumentsArg, out warningsArg);
		}

		public override Interop.Adsi.IAdmPredefinedObject CreatePredefinedObject()
		{
			return new AdmReportPredefinedObject();
		}
	}
}
