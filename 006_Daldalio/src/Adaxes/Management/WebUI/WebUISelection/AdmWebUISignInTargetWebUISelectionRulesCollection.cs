using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Management.WebUI.Base;

namespace Daldalio.Adaxes.Management.WebUI.WebUISelection
{
	/// <summary>
	/// Ordered collection of the rules of the automatic Web interface selection; the first rule
	/// that matches gives the Web interface.
	/// </summary>
	public class AdmWebUISignInTargetWebUISelectionRulesCollection :
		AdmWebUISettingsGenericCollection<IAdmWebUISignInTargetWebUISelectionRule, AdmWebUISignInTargetWebUISelectionRule>,
		IAdmWebUISignInTargetWebUISelectionRulesCollection
	{
	}
}
