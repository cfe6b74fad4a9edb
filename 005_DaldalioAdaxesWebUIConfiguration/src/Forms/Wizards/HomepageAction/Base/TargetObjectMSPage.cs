namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.Base
{
	using System.Windows.Forms;
	using Daldalio.Adaxes.WinForms.Common.Wizard;
	using Daldalio.Adaxes.Web.UI.Configuration;
    using Daldalio.Adaxes.Web.UI.Configuration.Resources;

	////================================================================
	//// Class TargetObjectMSPage

	/// <summary>
    /// Wizard expansion page for target object selection in modal sheet.
	/// </summary>
	internal class TargetObjectMSPage : HPAWizardBasePage<TargetObjectMSPagePane>
	{
		#region Constructors

		////----------------------------------------------------------------
        //// TargetObjectMSPage

        public TargetObjectMSPage(IHomePageActionWizard wizard)
            : base(wizard)
		{}
		#endregion
	}
}
