/*
 * Wizard page for the move-mailbox action, shown through HPAWizardBasePage.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.MoveMailbox
{
  class ParametersPage : HPAWizardBasePage<ParametersPagePane>
  {
    public ParametersPage(IHomePageActionWizard wizard) : 
      base(wizard) 
    {}
  }
}
