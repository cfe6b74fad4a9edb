/*
 * Drives the wizard page where the user picks the backup file to write or the file to restore
 * from, plus one option for each action: backing up credentials or restoring approval requests.
 * The wizard loads the page through UpdateData(false), which fills the controls from the wizard's
 * stored values and sets which controls are visible. When the user presses Next, OnNextPage runs
 * Validate and cancels the move if it fails. UpdateData(true) then copies the text box and the
 * checkbox for the current action back to the wizard. Each branch keys off the wizard's
 * ActionType, so backup-only and restore-only state never mix.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Daldalio.Adaxes.BackupRestore.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.BackupRestore.Wizard
{
    internal class FileNamePage : WizardPageBase
    {
        private readonly IBackupRestoreWizard wizard;
        /// <summary>
        /// Created in InitializeComponent and read again at run time by Validate and UpdateData for
        /// localized messages and label text.
        /// </summary>
        private ComponentResourceManager resources;
        /// <summary>
        /// Set once the user accepts overwriting an existing backup file, so returning to Next does
        /// not ask again for the same file name.
        /// </summary>
        private bool warningShown;
        /// <summary>
        /// File name the user agreed to overwrite, compared case-insensitively in Validate; it is
        /// meaningful only while warningShown is true.
        /// </summary>
        private string confirmedFileName;
        /// <summary>
        /// Set by UpdateData(false), and only for restore: true when the backend's
        /// ContainsApprovalRequests is unknown (null) or true. UpdateControls combines it with the
        /// checkbox state.
        /// </summary>
        private bool displayWarningIfRestoreApprovalOptionChecked;

        /// <summary>
        /// InitializeComponent runs first so every control and the resources field exist before the
        /// wizard calls UpdateData.
        /// </summary>
        public FileNamePage(IBackupRestoreWizard wizard)
        {
            this.InitializeComponent();
            this.wizard = wizard;
        }

        /// <summary>
        /// Left empty because the page draws its own heading in pageTitle and titleLabel.
        /// </summary>
        public override string Title
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Subtitle
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// A null argument throws. A failed Validate sets Cancel, which keeps the wizard on this
        /// page.
        /// </summary>
        public override void OnNextPage(CancelEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            if (!this.Validate())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Seeds the dialog from the current text and writes the result back only on OK. Neither
        /// dialog asks about overwriting or requires the file to exist; Validate checks both after
        /// Next.
        /// </summary>
        private void browseButton_Click(object sender, EventArgs e)
        {
            if (this.wizard.ActionType == BackupRestoreActionType.Backup)
            {
                using (var backupFileDialog = new SaveFileDialog())
                {
                    backupFileDialog.Title = this.wizard.Caption;
                    backupFileDialog.Filter = Strings.ConfigFileFilter;
                    backupFileDialog.OverwritePrompt = false;
                    try
                    {
                        // For a bare name such as "backup.cfg", GetDirectoryName returns an empty
                        // string, so the fallback below picks the default directory and the name
                        // is kept.
                        backupFileDialog.InitialDirectory = Path.GetDirectoryName(this.fileNameTextBox.Text);
                        backupFileDialog.FileName = Path.GetFileName(this.fileNameTextBox.Text);
                    }
                    catch (Exception)
                    {
                        // Exception may occur if path is invalid
                    }

                    // Also covers the case where the text could not be parsed, because
                    // InitialDirectory stays unset.
                    if (string.IsNullOrEmpty(backupFileDialog.InitialDirectory))
                    {
                        backupFileDialog.InitialDirectory = BackupFileNameHelper.DefaultDirectory;
                    }

                    if (backupFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        this.fileNameTextBox.Text = backupFileDialog.FileName;
                    }
                }
            }
            else
            {
                using (var backupFileDialog = new OpenFileDialog())
                {
                    backupFileDialog.Title = this.wizard.Caption;
                    backupFileDialog.Filter = Strings.ConfigFileFilter;
                    // The chosen name is used as typed, with no filter extension added.
                    backupFileDialog.AddExtension = false;
                    backupFileDialog.CheckFileExists = false;
                    try
                    {
                        backupFileDialog.InitialDirectory = Path.GetDirectoryName(this.fileNameTextBox.Text);
                        backupFileDialog.FileName = Path.GetFileName(this.fileNameTextBox.Text);
                    }
                    catch (Exception)
                    {
                        // Exception may occur if path is invalid
                    }

                    if (string.IsNullOrEmpty(backupFileDialog.InitialDirectory))
                    {
                        backupFileDialog.InitialDirectory = BackupFileNameHelper.DefaultDirectory;
                    }

                    if (backupFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        this.fileNameTextBox.Text = backupFileDialog.FileName;
                    }
                }
            }
        }

        /// <summary>
        /// The order matters: the loops set visibility by action, then the two restore warning
        /// controls are overridden by showWarning. In backup mode,
        /// displayWarningIfRestoreApprovalOptionChecked is false, so those warnings stay hidden.
        /// </summary>
        private void UpdateControls()
        {
            Control[] backupOnlyControls =
                {
                    this.backupCredentialsCheckBox,
                    this.backupCredentialsLabel,
                    this.backupCredentialsWarningIconLabel,
                    this.backupCredentialsWarningLabel
                };
            var isBackup = this.wizard.ActionType == BackupRestoreActionType.Backup;
            foreach (Control control in backupOnlyControls)
            {
                control.Visible = isBackup;
            }

            Control[] restoreOnlyControls =
                {
                    this.restoreApprovalRequestsCheckBox,
                    this.restoreApprovalRequestsLabel,
                    this.restoreApprovalRequestsWarningIconLabel,
                    this.restoreApprovalRequestsWarningLabel
                };
            var isRestore = this.wizard.ActionType == BackupRestoreActionType.Restore;
            foreach (Control control in restoreOnlyControls)
            {
                control.Visible = isRestore;
            }

            var showWarning = this.displayWarningIfRestoreApprovalOptionChecked && this.restoreApprovalRequestsCheckBox.Checked;
            this.restoreApprovalRequestsWarningIconLabel.Visible = showWarning;
            this.restoreApprovalRequestsWarningLabel.Visible = showWarning;

            // Next is always enabled, and Back only when the wizard lets the user change the
            // chosen action.
            var buttons = WizardButtons.Next;
            if (this.wizard.CanChangeAction)
            {
                buttons |= WizardButtons.Back;
            }

            this.wizard.SetWizardButtons(buttons);
        }

        /// <summary>
        /// Returns false to block navigation. The generic file name check runs first, so the checks
        /// that follow only see names that passed it.
        /// </summary>
        private bool Validate()
        {
            if (!FileNameEditorValidator.Validate(this.fileNameTextBox, this.components))
            {
                return false;
            }

            if (this.wizard.ActionType == BackupRestoreActionType.Backup)
            {
                // Prompts only for an existing file, and skips the prompt when the same name was
                // already confirmed. For example, after "C:\b.cfg" is confirmed, entering
                // "c:\B.CFG" goes through without asking again.
                if ((!this.warningShown || !string.Equals(this.confirmedFileName, this.fileNameTextBox.Text,
                        StringComparison.OrdinalIgnoreCase)) && File.Exists(this.fileNameTextBox.Text))
                {
                    DialogResult result = MessageBox.Show(
                        this.resources.GetString("fileAlreadyExists.Message", CultureInfo.InvariantCulture),
                        Strings.ApplicationTitle,
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        BackupRestoreWizard.CurrentCultureMessageBoxOptions);

                    // Both No and Cancel keep the user on the page, and the confirmed name is left
                    // unchanged.
                    if (result != DialogResult.Yes)
                    {
                        return false;
                    }

                    this.warningShown = true;
                    this.confirmedFileName = this.fileNameTextBox.Text;
                }
            }
            else
            {
                // For restore, a missing file shows an error balloon on the text box instead of a
                // message box.
                if (!File.Exists(this.fileNameTextBox.Text))
                {
                    BalloonHelper.ShowBalloon(this.fileNameTextBox, this.components,
                        ToolTipIcon.Error, this.resources.GetString("invalidFileName", CultureInfo.InvariantCulture),
                        this.resources.GetString("fileDoesNotExist.Message", CultureInfo.InvariantCulture));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The save direction writes only the fields that belong to the current action. The load
        /// direction refreshes the caption, labels and values, then calls UpdateControls last so
        /// visibility reflects the values just loaded.
        /// </summary>
        public override void UpdateData(bool save)
        {
            if (save)
            {
                if (this.wizard.ActionType == BackupRestoreActionType.Backup)
                {
                    this.wizard.BackupFileName = this.fileNameTextBox.Text;
                    this.wizard.BackupCredentials = this.backupCredentialsCheckBox.Checked;
                }
                else
                {
                    this.wizard.RestoreFileName = this.fileNameTextBox.Text;
                    this.wizard.RestoreApprovalRequests = this.restoreApprovalRequestsCheckBox.Checked;
                }
            }
            else
            {
                this.wizard.UpdateCaption(false);
                // Reset on every load so that a value from an earlier restore visit cannot carry
                // into a backup visit.
                this.displayWarningIfRestoreApprovalOptionChecked = false;
                if (this.wizard.ActionType == BackupRestoreActionType.Backup)
                {
                    this.fileNameLabel.Text = this.resources.GetString("backupToLabel.Text",
                        CultureInfo.InvariantCulture);

                    this.titleLabel.Text = this.resources.GetString("backupTitleLabel.Text",
                        CultureInfo.InvariantCulture);

                    this.fileNameTextBox.Text = this.wizard.BackupFileName;
                    this.backupCredentialsCheckBox.Checked = this.wizard.BackupCredentials;
                }
                else
                {
                    this.fileNameLabel.Text = this.resources.GetString("restoreFromLabel.Text",
                        CultureInfo.InvariantCulture);

                    this.titleLabel.Text = this.resources.GetString("restoreTitleLabel.Text",
                        CultureInfo.InvariantCulture);

                    this.fileNameTextBox.Text = this.wizard.RestoreFileName;
                    this.restoreApprovalRequestsCheckBox.Checked = this.wizard.RestoreApprovalRequests;
                    this.displayWarningIfRestoreApprovalOptionChecked =
                        !this.wizard.ServiceInfo.BackendInfo.ContainsApprovalRequests.HasValue ||
                        this.wizard.ServiceInfo.BackendInfo.ContainsApprovalRequests.Value;
                }

                this.UpdateControls();
            }
        }

        /// <summary>
        /// Checking the box is refused when IsStandAlong is known to be false. Setting Checked back
        /// to false raises this handler again, and that nested call refreshes the controls for the
        /// unchecked state before the message appears. A null IsStandAlong lets the check stand.
        /// </summary>
        private void RestoreApprovalRequestsCheckBoxOnCheckedChanged(object sender, EventArgs eventArgs)
        {
            var senderCb = (CheckBox)sender;
            if (senderCb.Checked)
            {
                var isStandAlong = this.wizard.ServiceInfo.IsStandAlong;
                if (isStandAlong.HasValue && !isStandAlong.Value)
                {
                    senderCb.Checked = false;
                    MessageBox.Show(
                        Strings.RestoreApprovalRequestsOptionCannotSelectWarning,
                        this.wizard.Caption,
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        BackupRestoreWizard.CurrentCultureMessageBoxOptions);

                }
            }

            this.UpdateControls();
        }

        /// <summary>
        /// Disposes the container that holds the components created in InitializeComponent,
        /// including the balloons and validators that receive it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.resources = new ComponentResourceManager(typeof(FileNamePage));
            this.pageTitle = new Label();
            this.titleLabel = new Label();
            this.fileNameLabel = new Label();
            this.fileNameTextBox = new TextBox();
            this.browseButton = new Button();
            this.backupCredentialsCheckBox = new CheckBox();
            this.backupCredentialsLabel = new Label();
            this.backupCredentialsWarningIconLabel = new IconLabel();
            this.backupCredentialsWarningLabel = new Label();
            this.restoreApprovalRequestsCheckBox = new CheckBox();
            this.restoreApprovalRequestsLabel = new Label();
            this.restoreApprovalRequestsWarningIconLabel = new IconLabel();
            this.restoreApprovalRequestsWarningLabel = new Label();
            //
            // pageTitle
            //
            this.pageTitle.AutoSize = true;
            this.pageTitle.Font = new System.Drawing.Font("Segoe UI", 12f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.pageTitle.Location = new System.Drawing.Point(38, 26);
            this.pageTitle.Name = "pageTitle";
            this.pageTitle.Size = new System.Drawing.Size(88, 21);
            this.pageTitle.TabIndex = 101;
            this.pageTitle.Text = this.resources.GetString("pageTitle.Text");
            //
            // titleLabel
            //
            this.titleLabel.Location = new System.Drawing.Point(40, 59);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = (System.Drawing.Size)this.resources.GetObject("titleLabel.Size");
            this.titleLabel.TabIndex = 102;
            this.titleLabel.Text = this.resources.GetString("titleLabel.Text");
            // 
            // fileNameLabel
            // 
            this.fileNameLabel.AutoSize = true;
            this.fileNameLabel.Location = new System.Drawing.Point(38, 118);
            this.fileNameLabel.Name = "titleLabel";
            this.fileNameLabel.Size = new System.Drawing.Size(368, 13);
            this.fileNameLabel.TabIndex = 103;
            this.fileNameLabel.Text = this.resources.GetString("fileNameLabel.Text");
            // 
            // fileNameTextBox
            // 
            this.fileNameTextBox.Location = new System.Drawing.Point(41, 135);
            this.fileNameTextBox.Name = "fileNameTextBox";
            this.fileNameTextBox.Size = (System.Drawing.Size)this.resources.GetObject("fileNameTextBox.Size");
            this.fileNameTextBox.TabIndex = 104;
            // 
            // browseButton
            // 
            this.browseButton.Location = (System.Drawing.Point)this.resources.GetObject("browseButton.Location");
            this.browseButton.Name = "okButton";
            this.browseButton.Size = (System.Drawing.Size)this.resources.GetObject("browseButton.Size");
            this.browseButton.TabIndex = 105;
            this.browseButton.Text = this.resources.GetString("browseButton.Text");
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new EventHandler(this.browseButton_Click);
            // 
            // backupCredentialsCheckBox
            // 
            this.backupCredentialsCheckBox.AutoSize = true;
            this.backupCredentialsCheckBox.Location = new System.Drawing.Point(41, 215);
            this.backupCredentialsCheckBox.Name = "backupCredentialsCheckBox";
            this.backupCredentialsCheckBox.Size = new System.Drawing.Size(226, 17);
            this.backupCredentialsCheckBox.TabIndex = 107;
            this.backupCredentialsCheckBox.Text = this.resources.GetString("backupCredentialsCheckBox.Text");
            this.backupCredentialsCheckBox.UseVisualStyleBackColor = true;
            // 
            // backupCredentialsLabel
            // 
            this.backupCredentialsLabel.AutoSize = true;
            this.backupCredentialsLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.backupCredentialsLabel.Location = new System.Drawing.Point(57, 240);
            this.backupCredentialsLabel.Name = "backupCredentialsLabel";
            this.backupCredentialsLabel.MaximumSize = new System.Drawing.Size(555, 0);
            this.backupCredentialsLabel.Text = this.resources.GetString("backupCredentialsLabel.Text");
            // 
            // backupCredentialsWarningIconLabel
            // 
            this.backupCredentialsWarningIconLabel.Icon = IconLabel.IconType.Warning;
            this.backupCredentialsWarningIconLabel.Location = (System.Drawing.Point)this.resources.GetObject("backupCredentialsWarningIconLabel.Location");
            this.backupCredentialsWarningIconLabel.Name = "backupCredentialsWarningIconLabel";
            //
            // backupCredentialsWarningLabel
            //
            this.backupCredentialsWarningLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.backupCredentialsWarningLabel.Location = (System.Drawing.Point)this.resources.GetObject("backupCredentialsWarningLabel.Location");
            this.backupCredentialsWarningLabel.Name = "backupCredentialsWarningLabel";
            this.backupCredentialsWarningLabel.Size = (System.Drawing.Size)this.resources.GetObject("backupCredentialsWarningLabel.Size");
            this.backupCredentialsWarningLabel.Text = this.resources.GetString("backupCredentialsWarningLabel.Text");
            // 
            // restoreApprovalRequestsCheckBox
            // 
            this.restoreApprovalRequestsCheckBox.AutoSize = true;
            this.restoreApprovalRequestsCheckBox.Location = new System.Drawing.Point(41, 215);
            this.restoreApprovalRequestsCheckBox.Name = "restoreApprovalRequestsCheckBox";
            this.restoreApprovalRequestsCheckBox.Size = new System.Drawing.Size(226, 17);
            this.restoreApprovalRequestsCheckBox.TabIndex = 109;
            this.restoreApprovalRequestsCheckBox.Text = this.resources.GetString("restoreApprovalRequestsCheckBox.Text");
            this.restoreApprovalRequestsCheckBox.UseVisualStyleBackColor = true;
            this.restoreApprovalRequestsCheckBox.CheckedChanged += this.RestoreApprovalRequestsCheckBoxOnCheckedChanged;
            //
            // restoreApprovalRequestsLabel
            //
            this.restoreApprovalRequestsLabel.AutoSize = true;
            this.restoreApprovalRequestsLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.restoreApprovalRequestsLabel.Location = new System.Drawing.Point(57, 240);
            this.restoreApprovalRequestsLabel.Name = "restoreApprovalRequestsLabel";
            this.restoreApprovalRequestsLabel.MaximumSize = (System.Drawing.Size)this.resources.GetObject("restoreApprovalRequestsLabel.MaximumSize");
            this.restoreApprovalRequestsLabel.Text = this.resources.GetString("restoreApprovalRequestsLabel.Text");
            //
            // restoreApprovalRequestsWarningIconLabel
            // 
            this.restoreApprovalRequestsWarningIconLabel.Icon = IconLabel.IconType.Warning;
            this.restoreApprovalRequestsWarningIconLabel.Location = (System.Drawing.Point)this.resources.GetObject("restoreApprovalRequestsWarningIconLabel.Location");
            this.restoreApprovalRequestsWarningIconLabel.Name = "restoreApprovalRequestsWarningIconLabel";
            //
            // restoreApprovalRequestsWarningLabel
            //
            this.restoreApprovalRequestsWarningLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.restoreApprovalRequestsWarningLabel.Location = (System.Drawing.Point)this.resources.GetObject("restoreApprovalRequestsWarningLabel.Location");
            this.restoreApprovalRequestsWarningLabel.Name = "restoreApprovalRequestsWarningLabel";
            this.restoreApprovalRequestsWarningLabel.Size = (System.Drawing.Size)this.resources.GetObject("restoreApprovalRequestsWarningLabel.Size");
            this.restoreApprovalRequestsWarningLabel.Text = this.resources.GetString("restoreApprovalRequestsWarningLabel.Text");
            // 
            // FileNamePage
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(617, 350);
            this.Controls.Add(this.pageTitle);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.fileNameLabel);
            this.Controls.Add(this.fileNameTextBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.backupCredentialsCheckBox);
            this.Controls.Add(this.backupCredentialsLabel);
            this.Controls.Add(this.backupCredentialsWarningIconLabel);
            this.Controls.Add(this.backupCredentialsWarningLabel);
            this.Controls.Add(this.restoreApprovalRequestsCheckBox);
            this.Controls.Add(this.restoreApprovalRequestsLabel);
            this.Controls.Add(this.restoreApprovalRequestsWarningIconLabel);
            this.Controls.Add(this.restoreApprovalRequestsWarningLabel);
            this.Name = "FileNamePage";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        private Label pageTitle;
        private Label titleLabel;
        private Label fileNameLabel;
        private TextBox fileNameTextBox;
        private Button browseButton;
        private CheckBox backupCredentialsCheckBox;
        private Label backupCredentialsLabel;
        private IconLabel backupCredentialsWarningIconLabel;
        private Label backupCredentialsWarningLabel;
        private CheckBox restoreApprovalRequestsCheckBox;
        private Label restoreApprovalRequestsLabel;
        private IconLabel restoreApprovalRequestsWarningIconLabel;
        private Label restoreApprovalRequestsWarningLabel;
    }
}
