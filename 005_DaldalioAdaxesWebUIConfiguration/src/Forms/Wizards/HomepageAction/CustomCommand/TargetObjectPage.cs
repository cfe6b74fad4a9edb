namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.CustomCommand
{
    /// <summary>
    /// Base wizard page to specify what AD object should be viewed/made current user by the action.
    /// </summary>
    class TargetObjectPage : HPAWizardBasePage<TargetObjectPagePane>
    {
        /// <summary>
        /// Only forwards the wizard to the base page and adds no behavior of its own.
        /// </summary>
        public TargetObjectPage(IHomePageActionWizard wizard) : base(wizard) {}
    }
}
