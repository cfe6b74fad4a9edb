/*
 * Copy-action object-selection wizard page; all behaviour comes from the generic base page with
 * its pane, and the constructor only forwards the wizard.
 */
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    internal class CopyActionObjectSelectionPage : HPAWizardBasePage<CopyActionObjectSelectionPagePane>
    {
        public CopyActionObjectSelectionPage(IHomePageActionWizard wizard)
            : base(wizard)
        {
        }
    }
}
