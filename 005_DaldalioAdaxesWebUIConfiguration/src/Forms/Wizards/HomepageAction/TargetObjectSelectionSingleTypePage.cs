
/*
 * Declares a wizard page that hosts the single-type target object selection pane through its
 * generic base.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    internal class TargetObjectSelectionSingleTypePage: HPAWizardBasePage<TargetObjectSelectionSingleTypePagePane>
    {
        public TargetObjectSelectionSingleTypePage(IHomePageActionWizard wizard): base(wizard)
        {
        }
    }
}
