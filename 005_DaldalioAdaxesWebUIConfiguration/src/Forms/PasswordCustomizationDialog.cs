/*
 * Edits the two optional custom messages for changing and resetting a password, each with an
 * override flag. The constructor loads the caller's settings object and copies it into the
 * controls. UpdateData(true) copies the controls back, and SaveSettings passes that same object to
 * the configuration manager. Each check box enables its own text box through UpdateControls, which
 * runs on every CheckedChanged and after the controls are filled.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    internal class PasswordCustomizationDialog : ConfigurationSettingsBaseForm
    {
        /// <summary>
        /// Caller-supplied instance used for every read, write, reload and save, so edits land
        /// directly in the caller's object.
        /// </summary>
        private WebInterfacePasswordManagementSettings passwordSettings;

        private IContainer components;
        private Label titleLabel;
        private GroupBox changePasswordGroupBox;
        private TextBox changePasswordTextBox;
        private CheckBox changePasswordCheckBox;
        private GroupBox resetPasswordGroupBox;
        private TextBox resetPasswordTextBox;
        private CheckBox resetPasswordCheckBox;
        private IconLabel informationIcon;
        private Label informationLabel;
        private Label separatorLabel;
        private Button okButton;
        private Button cancelButton;
        private Button applyButton;

        /// <summary>
        /// InitializeComponent must run first because UpdateData(false) writes into the controls it
        /// creates.
        /// </summary>
        public PasswordCustomizationDialog(WebInterfacePasswordManagementSettings passwordSettings)
        {
            InitializeComponent();

            this.passwordSettings = passwordSettings;
            this.passwordSettings.Load();

            UpdateData(false);
        }

        private void updateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Always reports success; the manager receives whatever values the settings object holds
        /// at this point.
        /// </summary>
        protected override bool SaveSettings()
        {
            Settings.WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(passwordSettings, null);

            return true;
        }

        protected override void LoadSettings()
        {
            passwordSettings.Load();
        }

        /// <summary>
        /// With save true, the four control values go into the settings object; with false, they
        /// come back out, and the text boxes are then enabled to match the freshly set check boxes.
        /// </summary>
        protected override void UpdateData(bool save)
        {
            if (save)
            {
                passwordSettings.ChangePasswordCustomMessage = changePasswordTextBox.Text;
                passwordSettings.ResetPasswordCustomMessage = resetPasswordTextBox.Text;
                passwordSettings.OverrideChangePasswordCustomMessage = changePasswordCheckBox.Checked;
                passwordSettings.OverrideResetPasswordCustomMessage = resetPasswordCheckBox.Checked;
            }
            else
            {
                this.IsBusy = true;

                changePasswordTextBox.Text = passwordSettings.ChangePasswordCustomMessage;
                resetPasswordTextBox.Text = passwordSettings.ResetPasswordCustomMessage;
                changePasswordCheckBox.Checked = passwordSettings.OverrideChangePasswordCustomMessage;
                resetPasswordCheckBox.Checked = passwordSettings.OverrideResetPasswordCustomMessage;

                this.IsBusy = false;

                UpdateControls();
            }
        }

        protected override bool IsModified()
        {
            return passwordSettings.IsModified();
        }

        /// <summary>
        /// Unchecking reset disables resetPasswordTextBox but keeps its text, which
        /// UpdateData(true) still saves.
        /// </summary>
        private void UpdateControls()
        {
            changePasswordTextBox.Enabled = changePasswordCheckBox.Checked;
            resetPasswordTextBox.Enabled = resetPasswordCheckBox.Checked;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordCustomizationDialog));
            this.titleLabel = new System.Windows.Forms.Label();
            this.changePasswordGroupBox = new System.Windows.Forms.GroupBox();
            this.changePasswordCheckBox = new System.Windows.Forms.CheckBox();
            this.changePasswordTextBox = new System.Windows.Forms.TextBox();
            this.resetPasswordGroupBox = new System.Windows.Forms.GroupBox();
            this.resetPasswordCheckBox = new System.Windows.Forms.CheckBox();
            this.resetPasswordTextBox = new System.Windows.Forms.TextBox();
            this.informationIcon = new Daldalio.Adaxes.WinForms.Common.Controls.IconLabel();
            this.informationLabel = new System.Windows.Forms.Label();
            this.separatorLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            this.changePasswordGroupBox.SuspendLayout();
            this.resetPasswordGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // propertyNameLabel
            // 
            this.titleLabel.Location = new System.Drawing.Point(13, 15);
            this.titleLabel.Name = "propertyNameLabel";
            this.titleLabel.Size = new System.Drawing.Size(580, 27);
            this.titleLabel.TabIndex = 0;
            this.titleLabel.Text = resources.GetString("titleLabel.Text");
            // 
            // changePasswordGroupBox
            // 
            this.changePasswordGroupBox.Controls.Add(this.changePasswordTextBox);
            this.changePasswordGroupBox.Controls.Add(this.changePasswordCheckBox);
            this.changePasswordGroupBox.Location = new System.Drawing.Point(15, 49);
            this.changePasswordGroupBox.Name = "changePasswordGroupBox";
            this.changePasswordGroupBox.Size = new System.Drawing.Size(579, 114);
            this.changePasswordGroupBox.TabIndex = 1;
            // 
            // changePasswordCheckBox
            // 
            this.changePasswordCheckBox.AutoSize = true;
            this.changePasswordCheckBox.Location = new System.Drawing.Point(8, 0);
            this.changePasswordCheckBox.Name = "changePasswordCheckBox";
            this.changePasswordCheckBox.Size = new System.Drawing.Size(80, 17);
            this.changePasswordCheckBox.TabIndex = 2;
            this.changePasswordCheckBox.Text = resources.GetString("changePasswordCheckBox.Text");
            this.changePasswordCheckBox.UseVisualStyleBackColor = true;
            this.changePasswordCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // changePasswordTextBox
            // 
            this.changePasswordTextBox.AcceptsReturn = true;
            this.changePasswordTextBox.Location = new System.Drawing.Point(27, 22);
            this.changePasswordTextBox.Multiline = true;
            this.changePasswordTextBox.Name = "changePasswordTextBox";
            this.changePasswordTextBox.Size = new System.Drawing.Size(520, 76);
            this.changePasswordTextBox.TabIndex = 3;
            // 
            // resetPasswordGroupBox
            // 
            this.resetPasswordGroupBox.Controls.Add(this.resetPasswordTextBox);
            this.resetPasswordGroupBox.Controls.Add(this.resetPasswordCheckBox);
            this.resetPasswordGroupBox.Location = new System.Drawing.Point(15, 179);
            this.resetPasswordGroupBox.Name = "resetPasswordGroupBox";
            this.resetPasswordGroupBox.Size = new System.Drawing.Size(579, 114);
            this.resetPasswordGroupBox.TabIndex = 4;
            // 
            // resetPasswordCheckBox
            // 
            this.resetPasswordCheckBox.AutoSize = true;
            this.resetPasswordCheckBox.Location = new System.Drawing.Point(8, 0);
            this.resetPasswordCheckBox.Name = "resetPasswordCheckBox";
            this.resetPasswordCheckBox.Size = new System.Drawing.Size(80, 17);
            this.resetPasswordCheckBox.TabIndex = 5;
            this.resetPasswordCheckBox.Text = resources.GetString("resetPasswordCheckBox.Text");
            this.resetPasswordCheckBox.UseVisualStyleBackColor = true;
            this.resetPasswordCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // resetPasswordTextBox
            // 
            this.resetPasswordTextBox.AcceptsReturn = true;
            this.resetPasswordTextBox.Location = new System.Drawing.Point(27, 22);
            this.resetPasswordTextBox.Multiline = true;
            this.resetPasswordTextBox.Name = "resetPasswordTextBox";
            this.resetPasswordTextBox.Size = new System.Drawing.Size(520, 76);
            this.resetPasswordTextBox.TabIndex = 6;
            // 
            // informationIcon
            // 
            this.informationIcon.Icon = Daldalio.Adaxes.WinForms.Common.Controls.IconLabel.IconType.Information;
            this.informationIcon.Location = new System.Drawing.Point(14, 309);
            this.informationIcon.Name = "informationIcon";
            // 
            // informationsLabel
            // 
            this.informationLabel.Location = new System.Drawing.Point(32, 311);
            this.informationLabel.Name = "informationLabel";
            this.informationLabel.Size = new System.Drawing.Size(540, 85);
            this.informationLabel.TabIndex = 8;
            this.informationLabel.Text = resources.GetString("informationLabel.Text");
            // 
            // separatorLabel
            // 
            this.separatorLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separatorLabel.Location = new System.Drawing.Point(1, 417);
            this.separatorLabel.Name = "separatorLabel";
            this.separatorLabel.Size = new System.Drawing.Size(605, 2);
            this.separatorLabel.TabIndex = 9;
            // 
            // okButton
            // 
            this.okButton.Location = ( (System.Drawing.Point)( resources.GetObject( "okButton.Location" ) ) );
            this.okButton.Name = "okButton";
            this.okButton.Size = ( (System.Drawing.Size)( resources.GetObject( "okButton.Size" ) ) );
            this.okButton.TabIndex = 10;
            this.okButton.Text = Strings.Ok;
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = ( (System.Drawing.Point)( resources.GetObject( "cancelButton.Location" ) ) );
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = ( (System.Drawing.Size)( resources.GetObject( "cancelButton.Size" ) ) );
            this.cancelButton.TabIndex = 11;
            this.cancelButton.Text = Strings.Cancel;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // applyButton
            // 
            this.applyButton.Location = ( (System.Drawing.Point)( resources.GetObject( "applyButton.Location" ) ) );
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = ( (System.Drawing.Size)( resources.GetObject( "applyButton.Size" ) ) );
            this.applyButton.TabIndex = 12;
            this.applyButton.Text = Strings.Apply;
            this.applyButton.UseVisualStyleBackColor = true;
            // 
            // PasswordCustomizationDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(609, 465);
            this.Controls.Add( this.applyButton );
            this.Controls.Add( this.cancelButton );
            this.Controls.Add( this.okButton );
            this.Controls.Add( this.separatorLabel );
            this.Controls.Add(this.informationLabel);
            this.Controls.Add(this.informationIcon);
            this.Controls.Add(this.resetPasswordGroupBox);
            this.Controls.Add(this.changePasswordGroupBox);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordCustomizationDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = resources.GetString("caption.Text");
            this.changePasswordGroupBox.ResumeLayout(false);
            this.changePasswordGroupBox.PerformLayout();
            this.resetPasswordGroupBox.ResumeLayout(false);
            this.resetPasswordGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
