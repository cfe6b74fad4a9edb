using System;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Utils;
using System.IO;
using System.Drawing;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.BackupConfiguration
{
    /// <summary>
    /// Name of backup file page
    /// </summary>
    internal class FileNamePage : Daldalio
        .Adaxes.WinForms.Common.Wizard.WizardPageBase
    {
        private IBackupConfigurationWizard wizard;
        private System.ComponentModel.ComponentResourceManager resources;

        private bool warningShown;
        private string confirmedFileName;

        #region constructors
        /// <summary>
        /// Creates new instance of name of backup file
        /// settings page 
        /// </summary>
        /// <param name="wizard">backup/restore
        /// configuration wizard</param>
        public FileNamePage(IBackupConfigurationWizard wizard)
        {
            InitializeComponent();
            this.wizard = wizard;
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets the title of the wizard page
        /// </summary>
        public override string Title
        {
            get { return String.Empty; }
        }

        /// <summary>
        /// Gets the subtitle of the wizard page
        /// </summary>
        public override string Subtitle
        {
            get { return String.Empty; }
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Handles click on 'Browse...' button
        /// </summary>
        /// <param name="sender">ignored</param>
        /// <param name="e">ignored</param>
        private void browseButton_Click(
            object sender, EventArgs e)
        {
            // The dialog lives only for this click; using disposes it even when ShowDialog throws.
            using (var fileSaveDialog = new SaveFileDialog())
            {
                fileSaveDialog.Title = wizard.Caption;
                fileSaveDialog.Filter = Strings.ConfigFileFilter;
                // The overwrite question is asked by ValidateData instead, so the dialog must not
                // ask it as well.
                fileSaveDialog.OverwritePrompt = false;

                // Path.GetDirectoryName and Path.GetFileName can throw on text that is not a legal
                // path; the error is ignored and the default directory below is used instead.
                try
                {
                    fileSaveDialog.InitialDirectory =
                        Path.GetDirectoryName(fileNameTextBox.Text);
                    fileSaveDialog.FileName =
                        Path.GetFileName(fileNameTextBox.Text);
                }
                catch (System.Exception)
                { }

                // Also covers a bare file name such as "backup.xml", which has no directory part.
                if (string.IsNullOrEmpty(fileSaveDialog.InitialDirectory))
                {
                    fileSaveDialog.InitialDirectory =
                        BackupFileNameHelper.DefaultDirectory;
                }

                if (fileSaveDialog.ShowDialog() == DialogResult.OK)
                {
                    fileNameTextBox.Text = fileSaveDialog.FileName;
                }
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Updates state of page controls
        /// </summary>
        private void UpdateControls()
        {
            // The mask is fixed and does not depend on what the page holds.
            wizard.SetWizardButtons(3);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Loads the setting of the wizard page
        /// to the controls when <c>save</c> is false
        /// and or the controls setings to wizard setting
        /// object when <c>save</c> is true.
        /// </summary>
        public override void UpdateData(bool save)
        {
            // Only loading refreshes the wizard buttons; saving writes the text unchanged, so the
            // wizard may receive an empty or invalid name.
            if (save)
            {
                wizard.FileName = fileNameTextBox.Text;
            }
            else
            {
                fileNameTextBox.Text = wizard.FileName;
                UpdateControls();
            }
        }

        /// <summary>
        /// Validates wizard page data.
        /// Returns true if data ot the page
        /// is valid. False if user should change
        /// entered data to make it valid
        /// </summary>
        /// <returns>true if wizard page
        /// data is ok</returns>
        public override bool ValidateData()
        {
            // Path checks come first, so an invalid name never reaches the overwrite question.
            if (!FileNameEditorValidator.Validate(this.fileNameTextBox, components))
            {
                return false;
            }

            // Once the user answers Yes, the question is not asked again for this page instance
            // while the file name stays the same.
            if ((!warningShown || !string.Equals(confirmedFileName, fileNameTextBox.Text,
                    StringComparison.OrdinalIgnoreCase)) && File.Exists(fileNameTextBox.Text))
            {
                var result = MessageBox.Show(
                    resources.GetString("fileAlreadyExists.Message"),
                    wizard.Caption,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1,
                    MainForm.CurrentCultureMessageBoxOptions);
                // No and Cancel both keep the user on the page; only Yes lets the wizard go on.
                if (result != DialogResult.Yes)
                {
                    return false;
                }
                // Set only after Yes, so No or Cancel leaves the question to be asked again next
                // time.
                warningShown = true;
                confirmedFileName = fileNameTextBox.Text;
            }

            return true;
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Releases the unmanaged resources used by the Form and optionally 
        /// releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged
        /// resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(FileNamePage));
            this.titleLabel = new System.Windows.Forms.Label();
            this.fileNameLabel = new System.Windows.Forms.Label();
            this.fileNameTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            //
            // titleLabel
            //
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new System.Drawing.Point(12, 20);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(35, 13);
            this.titleLabel.TabIndex = 101;
            this.titleLabel.Text = this.resources.GetString("titleLabel.Text");
            //
            // fileNameLabel
            //
            this.fileNameLabel.AutoSize = true;
            this.fileNameLabel.Font = new System.Drawing.Font(this.fileNameLabel.Font, System.Drawing.FontStyle.Bold);
            this.fileNameLabel.Location = new System.Drawing.Point(27, 54);
            this.fileNameLabel.Name = "titleLabel";
            this.fileNameLabel.Size = new System.Drawing.Size(368, 13);
            this.fileNameLabel.TabIndex = 102;
            this.fileNameLabel.Text = this.resources.GetString("fileNameLabel.Text");
            //
            // fileNameTextBox
            //
            this.fileNameTextBox.Location = new System.Drawing.Point(29, 70);
            this.fileNameTextBox.Name = "fileNameTextBox";
            this.fileNameTextBox.Size = (System.Drawing.Size)this.resources.GetObject("fileNameTextBox.Size");
            this.fileNameTextBox.TabIndex = 103;
            //
            // browseButton
            //
            this.browseButton.Location = (System.Drawing.Point)this.resources.GetObject("browseButton.Location");
            this.browseButton.Name = "okButton";
            this.browseButton.Size = (System.Drawing.Size)this.resources.GetObject("browseButton.Size");
            this.browseButton.TabIndex = 104;
            this.browseButton.Text = this.resources.GetString("browseButton.Text");
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            //
            // FileNamePage
            //
            this.ClientSize = new System.Drawing.Size(495, 315);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.fileNameLabel);
            this.Controls.Add(this.fileNameTextBox);
            this.Controls.Add(this.browseButton);
            this.Name = "SelectActionPage";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        
        #region Private fields

        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.Label fileNameLabel;
        private System.Windows.Forms.TextBox fileNameTextBox;
        private System.Windows.Forms.Button browseButton;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion        
    }
}
