/*
 * Wizard page that shows EditExchangePropertiesObjectSelectionPagePane through HPAWizardBasePage,
 * adding no logic of its own.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
  internal class EditExchangePropertiesObjectSelectionPage : HPAWizardBasePage<EditExchangePropertiesObjectSelectionPagePane>
  {
    public EditExchangePropertiesObjectSelectionPage(IHomePageActionWizard wizard) :
      base(wizard)
    {
    }
  }
}
