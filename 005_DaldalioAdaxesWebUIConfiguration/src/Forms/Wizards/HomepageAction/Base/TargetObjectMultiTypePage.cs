/*
 * Wizard page for choosing target object types, showing a TargetObjectMultiTypePagePane through
 * the shared page base.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.Base
{
    class TargetObjectMultiTypePage : HPAWizardBasePage<TargetObjectMultiTypePagePane>
    {
        public TargetObjectMultiTypePage(IHomePageActionWizard wizard)
            : base(wizard)
        {
        }
    }
}
