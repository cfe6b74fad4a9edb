#region Using


#endregion

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.GroupMembership
{
/// <summary>Page "To Target Object" of the wizard</summary>
internal class TargetObjectPage : HPAWizardBasePage<TargetObjectPagePane>
    {
        /// <summary>
        /// Constructor requiring instance of wizard
        /// </summary>
        public TargetObjectPage (IHomePageActionWizard wizard)
            : base (wizard)
        {
        }
    }
}
