using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Parameters;

namespace Daldalio.Adaxes.Reports.Parameters
{
	#region AdmReportParameterLdapFilter

	/// <summary>
	/// Report parameter that defines an LDAP filter.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class AdmReportParameterLdapFilter : AdmParameterLdapFilter, IAdmReportParameter
	{
		/// <summary>
		/// Resolves value references in the report parameter, and returns a parameter with all value references resolved.
		/// </summary>
		/// <param name="argumentsArg">Arguments that contains the object for which value references should been resolved.</param>
		/// <param name="warningsArg">Outputs warnings to the <b>warningsArg</b>; for example, that value reference can't be resolved.</param>
		public IAdmReportParameter ResolveValueReferences (IAdmReportArguments argumentsArg, out string[] warningsArg)
		{
			// Delegates to the shared helper, as the other report parameter types do.
			return ReportParameterHelper.ResolveValueReferences (
				this, argumentsArg, out warningsArg);
		}
	}

	#endregion AdmReportParameterLdapFilter
}
