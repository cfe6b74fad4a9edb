using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Parameters;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Reports;
using System.Diagnostics.CodeAnalysis;

namespace Daldalio.Adaxes.Reports.Parameters
{
	#region AdmReportParameterADObject

	/// <summary>
	/// Report parameter that defines  either the distinguished name, Globally Unique Identifier or the searchable property value
	/// of a directory entry.  Directory entries are separated by slashes.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class AdmReportParameterADObject : AdmParameterADObject, IAdmReportParameter
	{
        /// <summary>
        /// Resolves value references in the report parameter, and returns a parameter with all value references resolved.
        /// </summary>
        /// <param name="argumentsArg">Arguments that contains the object for which value references should been resolved.</param>
        /// <param name="warningsArg">Outputs warnings to the <b>warningsArg</b>; for example, that value reference can't be resolved.</param>
        public IAdmReportParameter ResolveValueReferences (IAdmReportArguments argumentsArg, out string[] warningsArg)
        {
			// Delegates to the shared helper so this parameter resolves its references the same
			// way as the other report parameter types.
			return ReportParameterHelper.ResolveValueReferences (
                 this, argumentsArg, out warningsArg);
		}


        /// <summary>
        /// Creates a predefined object for the report parameter
        /// </summary>
        /// <returns>AdmReportPredefinedObject</returns>
        public override IAdmPredefinedObject CreatePredefinedObject()
        {
            // Returns the report-specific predefined object, not the one from the base parameter
            // type.
            return new AdmReportPredefinedObject();
        }       

	}

	#endregion AdmReportParameterADObject
}
