/*
 * A wizard page showing ParametersPagePane; its constructor only hands the wizard to the generic
 * base.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.EditO365Properties
{
    internal class ParametersPage : HPAWizardBasePage<ParametersPagePane>
    {
        public ParametersPage(IHomePageActionWizard wizard) : base(wizard) { }        
    }
}
