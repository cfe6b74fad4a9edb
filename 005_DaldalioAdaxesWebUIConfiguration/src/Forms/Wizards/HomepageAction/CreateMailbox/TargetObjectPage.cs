namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.CreateMailbox
{
    /// <summary>
    /// Base wizard page to specify what AD object should be viewed/made current user by the action.
    /// </summary>
    class TargetObjectPage : HPAWizardBasePage<TargetObjectPagePane>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TargetObjectPage"/> class.
        /// </summary>
        /// <param name="wizard">The wizard.</param>
        public TargetObjectPage(IHomePageActionWizard wizard) : base(wizard) {}
    }    
}
