/*
 * Wizard page hosting this namespace's ParametersPagePane; the wizard is passed to the base.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.GroupMembership
{
	internal class ParametersPage : HPAWizardBasePage<ParametersPagePane>
	{
		public ParametersPage(IHomePageActionWizard wizard)
			: base (wizard)
		{ }
	}
}
