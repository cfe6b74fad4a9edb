using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.WinForms.Common.Utils;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.CreateMailbox
{
      /// <summary>
    /// A class representing a wizard page.
    /// A Winform usercontrol is embedded in this class.
    /// Use this class to register logic related to the embedded control, making
    /// the latter to perform that function.
    /// </summary>
    class ParametersPage : HPAWizardBasePage<ParametersPagePane>
    {

        /// <summary>
        /// Passes the wizard on to the base page. This class adds no members of its own, so all
        /// page behaviour comes from HPAWizardBasePage with ParametersPagePane.
        /// </summary>
        public ParametersPage(IHomePageActionWizard wizard)
            : base(wizard)
        {

        }
    }
}
