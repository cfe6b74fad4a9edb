/*
 * A wizard page that edits the default SMS text and the flag that forces that text to be used.
 * UpdateData(false) loads both from the wizard and shows Back and Finish. UpdateData(true) writes
 * both back.
 */
using System.Text;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
    internal partial class SmsSettingsPage : WizardPageBase
    {
        private IHomePageActionWizard wizard;

        /// <summary>
        /// Assigned in InitializeComponent and used by Title and Subtitle to read localized
        /// strings.
        /// </summary>
        private System.ComponentModel.ComponentResourceManager resources;

        public SmsSettingsPage(IHomePageActionWizard wizard)
        {
            InitializeComponent();

            this.wizard = wizard;
            // The text box needs the wizard's schema for its value references, so it is set right
            // after InitializeComponent.
            this.defaultTextValueRefTextBox.ServiceSchema = this.wizard.Schema;

        }

        private void UpdateControls()
        {
            // There is no Next flag, so this page offers only Back and Finish.
            int buttons = ButtonFlags.Back | ButtonFlags.Finish;

            this.wizard.SetWizardButtons(buttons);
        }

        public override string Title
        {
            get { return this.resources.GetString("title"); }
        }

        public override string Subtitle
        {
            get { return this.resources.GetString("subtitle"); }
        }

        public override void UpdateData(bool save)
        {
            if (save)
            {
                this.wizard.SmsDefaultText = this.defaultTextValueRefTextBox.Text;
                this.wizard.SmsForceUseDefaultText = this.allowOnlyDefaultTextCheckBox.Checked;
            }
            else
            {
                this.defaultTextValueRefTextBox.Text = wizard.SmsDefaultText;
                this.allowOnlyDefaultTextCheckBox.Checked = wizard.SmsForceUseDefaultText;

                UpdateControls();
            }
        }
    }
}
