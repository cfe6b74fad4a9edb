using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.BackupRestore.Wizard
{
    /// <summary>
    /// Last page: entering it runs the backup or restore command once; when the command fails
    /// the wizard stays on the file name page.
    /// </summary>
    internal class CompletionPage : WizardPageBase
    {
        private readonly BackupRestoreWizard wizard;
        private readonly Label messageLabel;
        private bool completed;

        public CompletionPage(BackupRestoreWizard wizard)
        {
            this.wizard = wizard;
            this.messageLabel = new Label
            {
                Dock = DockStyle.Fill,
                Padding = new Padding(38, 26, 38, 0)
            };
            this.Controls.Add(this.messageLabel);
        }

        public override string Title
        {
            get { return string.Empty; }
        }

        public override string Subtitle
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Called twice per entry (by the Next button and by the tab selection); the command runs
        /// only on the first call that finds it not yet completed.
        /// </summary>
        public override void OnBeforeShow(CancelEventArgs e)
        {
            if (!this.completed)
            {
                this.completed = this.wizard.RunCommand();
                e.Cancel = !this.completed;
            }
        }

        public override void UpdateData(bool save)
        {
            if (!save)
            {
                this.messageLabel.Text = this.wizard.ActionType == BackupRestoreActionType.Backup
                    ? Strings.ConfigurationBackedUp
                    : Strings.ConfigurationRestored;
                this.wizard.SetWizardButtons(WizardButtons.Finish);
            }
        }
    }
}
