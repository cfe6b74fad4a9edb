/*
 * Wizard page that hosts TargetObjectPagePane, passing the wizard to its generic base.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.EditO365Properties
{
	internal class TargetObjectPage : HPAWizardBasePage<TargetObjectPagePane>
	{
		public TargetObjectPage(IHomePageActionWizard wizard) : base(wizard)
		{}
	}
}
