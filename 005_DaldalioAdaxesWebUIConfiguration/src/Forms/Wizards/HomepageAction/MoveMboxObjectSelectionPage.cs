/*
 * Declares a page type that adds nothing to HPAWizardBasePage beyond passing the wizard to its
 * constructor.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    internal class MoveMboxObjectSelectionPage : HPAWizardBasePage<MoveMboxObjectSelectionPagePane>
    {
        public MoveMboxObjectSelectionPage(IHomePageActionWizard wizard)
            : base(wizard)
        {
        }
    }
}
