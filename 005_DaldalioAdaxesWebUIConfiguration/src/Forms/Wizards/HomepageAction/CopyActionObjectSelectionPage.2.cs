/*
 * Wizard tab page wrapping a new CopyActionObjectSelectionPagePane; the base constructor hosts
 * that pane and hands it the wizard.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
    internal class CopyActionObjectSelectionPage : HPAWizardBasePage
    {
        public CopyActionObjectSelectionPage(IHomePageActionWizard wizard)
            : base(wizard, new CopyActionObjectSelectionPagePane())
        {
        }
    }
}
