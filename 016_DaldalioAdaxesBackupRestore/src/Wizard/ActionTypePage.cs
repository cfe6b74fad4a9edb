using System.Drawing;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.BackupRestore.Wizard
{
    /// <summary>
    /// First page, shown only when the wizard may change its action: the user picks backup or
    /// restore.
    /// </summary>
    internal class ActionTypePage : WizardPageBase
    {
        /// <summary>
        /// Only the two buttons hold state. The rest is read from and written to the wizard in
        /// UpdateData.
        /// </summary>
        private readonly IBackupRestoreWizard wizard;
        private readonly RadioButton backupRadioButton;
        private readonly RadioButton restoreRadioButton;

        public ActionTypePage(IBackupRestoreWizard wizard)
        {
            this.wizard = wizard;
            this.backupRadioButton = new RadioButton
            {
                AutoSize = true,
                Location = new Point(38, 40),
                Text = "Back up the service configuration"
            };
            this.restoreRadioButton = new RadioButton
            {
                AutoSize = true,
                Location = new Point(38, 70),
                Text = "Restore the service configuration"
            };
            this.Controls.Add(this.backupRadioButton);
            this.Controls.Add(this.restoreRadioButton);
        }

        public override string Title
        {
            get { return string.Empty; }
        }

        public override string Subtitle
        {
            get { return string.Empty; }
        }

        public override void UpdateData(bool save)
        {
            if (save)
            {
                // The action is Restore only when its button is checked. With neither button
                // checked, the wizard goes on as a backup.
                this.wizard.ActionType = this.restoreRadioButton.Checked
                    ? BackupRestoreActionType.Restore
                    : BackupRestoreActionType.Backup;
            }
            else
            {
                this.wizard.UpdateCaption(false);
                this.backupRadioButton.Checked = this.wizard.ActionType == BackupRestoreActionType.Backup;
                // This is derived from the backup button, so exactly one button is always checked.
                // Any action type other than Backup shows as Restore.
                this.restoreRadioButton.Checked = !this.backupRadioButton.Checked;
                // Only Next is offered because this is the first page.
                this.wizard.SetWizardButtons(WizardButtons.Next);
            }
        }
    }
}
