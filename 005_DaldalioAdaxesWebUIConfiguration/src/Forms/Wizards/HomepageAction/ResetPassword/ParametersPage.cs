/*
 * Wizard page for the reset-password action, shown through HPAWizardBasePage.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.ResetPassword
{
  class ParametersPage : HPAWizardBasePage<ParametersPagePane>
  {
    public ParametersPage(IHomePageActionWizard wizard) : 
      base(wizard) 
    {}
  }
}
