using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;


namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    /// <summary>
    /// A class representing a wizard page.
    /// A Winform usercontrol is embedded in this class.
    /// Use this class to register logic related to the embedded control, making
    /// the latter to perform that function.
    /// </summary>

    class EditExchangePropertiesCustomizationPage : HPAWizardBasePage<EditExchangePropertiesCustomizationPagePane>
    {
#region Constructor



        /// <summary>
        /// Creates a new instance of the wizard page.
        /// </summary>
        public EditExchangePropertiesCustomizationPage(IHomePageActionWizard wizard)
            : base(wizard)
        {

        }
#endregion

     }
}
