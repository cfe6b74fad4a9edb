/*
 * First page of the restore wizard, where the user picks the backup file to migrate. The name can
 * be typed or chosen in an open-file dialog, and it is checked in ValidateData in this order: name
 * format, existence, not an application configuration file, and the backup's own content check.
 * When data is taken from the controls, the name is stored in the wizard and the wizard's
 * ConfigMap is filled from that file. This happens only if the name changed or the map is empty.
 * When data is pushed to the controls, the wizard's FileName is shown and only Next is enabled.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

using Daldalio.Adaxes.Web.Migration.UI.Resources;
using Daldalio.Adaxes.Web.Migration.UI.Utils;

namespace Daldalio.Adaxes.Web.Migration.UI.Forms.Wizards.RestoreConfiguration
{
    internal partial class FileNamePage : WizardPageBase
    {
        /// <summary>
        /// Shared wizard state; FileName and ConfigMap set here are what the later pages and the
        /// final migration read.
        /// </summary>
        private IMigrateConfigurationWizard wizard;

        public FileNamePage(IMigrateConfigurationWizard wizard)
        {
            InitializeComponent();

            this.wizard = wizard;
            pageTitle.ForeColor = Program.AccentColor;
        }

        /// <summary>
        /// Both headers are empty; the page shows its heading through its own pageTitle label.
        /// </summary>
        public override string Title
        {
            get { return String.Empty; }
        }

        public override string Subtitle
        {
            get { return String.Empty; }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = wizard.Caption;

                dialog.Filter = Strings.ConfigFileFilter;
                dialog.AddExtension = false;
                // The dialog accepts a name that does not exist, because existence is checked in
                // ValidateData, where a balloon reports it.
                dialog.CheckFileExists = false;

                // If the text box does not hold a usable path, these calls may throw; the failure
                // is ignored so the dialog still opens.
                try
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(fileNameTextBox.Text);
                    dialog.FileName = Path.GetFileName(fileNameTextBox.Text);
                }
                catch (Exception)
                {
                }

                // For example, the text "backup.xml" has no directory part, so the dialog starts
                // in the default backup directory instead.
                if (String.IsNullOrEmpty(dialog.InitialDirectory))
                    dialog.InitialDirectory = BackupFileNameHelper.DefaultDirectory;

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    this.fileNameTextBox.Text = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// This page is first in the wizard's order, so only Next is enabled.
        /// </summary>
        private void UpdateControls()
        {
            wizard.SetWizardButtons((int)WizardButtons.Next);
            fileNameTextBox.Select();
        }

        public override void UpdateData(bool fromControls)
        {
            if (fromControls)
            {
                using (new WinForms.Common.Utils.WaitCursor())
                {
                    // The file is re-read only for a different name (ordinal, case-insensitive) or
                    // an empty map. Coming back with the same name keeps the map already built.
                    if (!StringComparer.OrdinalIgnoreCase.Equals(wizard.FileName, fileNameTextBox.Text)
                    || wizard.ConfigMap.Count == 0)
                    {
                        wizard.FileName = fileNameTextBox.Text;
                        MigrationProgress.FillMap(wizard.FileName, wizard.ConfigMap);
                    }

                    // The current name is saved as the recent backup file each time data is taken
                    // from the controls, even when the map was not rebuilt.
                    BackupFileNameHelper.SetRecentBackupFileName(wizard.FileName);
                }
            }
            else
            {
                fileNameTextBox.Text = wizard.FileName;
                UpdateControls();
            }
        }

        public override bool ValidateData()
        {
            if (!FileNameEditorValidator.Validate(fileNameTextBox, components))
                return false;

            // Existence is checked here because the browse dialog does not enforce it.
            if (!File.Exists(fileNameTextBox.Text))
            {
                BalloonHelper.ShowBalloon(fileNameTextBox,
                    this.components,
                    ToolTipIcon.Error,
                    Strings.ErrorTitle,
                    Strings.FileDoesntExist);
                return false;
            }

            if (BackupFileHelper.IsApplicationConfigurationFile(fileNameTextBox.Text))
            {
                BalloonHelper.ShowBalloon(fileNameTextBox,
                    this.components,
                    ToolTipIcon.Error,
                    Strings.ErrorTitle,
                    Strings.ErrorNotSupportedBackupFile);
                return false;
            }

            // BackupFileHelper.Validate reports a bad backup by throwing; its message is shown in
            // a box and the page is not left.
            try
            {
                BackupFileHelper.Validate(fileNameTextBox.Text);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, wizard.Caption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    MessageBoxDefaultButton.Button1,
                    Program.CurrentCultureMessageBoxOptions);
                return false;
            }

            return true;
        }
    }
}
