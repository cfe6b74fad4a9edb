/*
 * Edits the logo and colour branding of one web interface, held in a WebInterfaceBrandableSettings
 * object. UpdateData moves values between the checkbox, the colour buttons and that object in
 * either direction. LoadLogo fills the picture box from a file, and SaveLogo writes the box's
 * image back as PNG to the logo path for a configuration type. Every save goes through
 * SaveBrandableSettings, which validates, saves the settings through
 * WebInterfaceConfigurationManager and then saves the logo. Saving reads the settings object
 * rather than the controls, so UpdateData(true) has to run first, as applyToAllButton_Click does.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    internal class LogoAndColorsDialog : ConfigurationSettingsBaseForm
    {
        /// <summary>
        /// Fills the controls from the given settings, then loads the stored logo for its
        /// configuration type without size warnings, so an oversized stored logo is shown without
        /// asking.
        /// </summary>
        public LogoAndColorsDialog(WebInterfaceBrandableSettings brandableSettings)
        {
            this.InitializeComponent();
            this.brandableSettings = brandableSettings;
            this.UpdateData(false);
            this.LoadLogo(false);
        }

        #region Members
        private const string logoTempFileName = "logo.tmp";
        /// <summary>
        /// LoadLogo warns only when an image is wider than this or taller than maximumImageHeight;
        /// a larger image can still be accepted.
        /// </summary>
        private const int maximumImageWidth = 330;
        private const int maximumImageHeight = 70;

        /// <summary>
        /// Created in InitializeComponent and used after construction for message, filter and
        /// balloon strings.
        /// </summary>
        private System.ComponentModel.ComponentResourceManager resources;

        private WebInterfaceBrandableSettings brandableSettings;
        /// <summary>
        /// Set only when ChangeLogo loads a file successfully, and cleared after a successful save
        /// or reset, so a failed save keeps the change pending.
        /// </summary>
        private bool logoModified;
        #endregion

        private void showCompanyLogoCheckBox_Click(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void applyToAllButton_Click(object sender, EventArgs e)
        {
            // Controls are copied into brandableSettings first, because SaveAllSettings copies
            // from that object, not from the form.
            bool result;
            UpdateData(true);
            using (new Daldalio.Adaxes.WinForms.Common.Utils.WaitCursor())
            {
                result = SaveAllSettings();
            }
            
            // Nothing is logged on failure here, since the failing step has already logged or
            // shown its own error.
            if (result)
            {
                ConfiguratorLogger.Log(MessageType.Information, Strings.SettingsAppliedToAllWebInterfaces);
            }
        }

        private void resetToDefaultsButton_Click(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(
                Strings.ResetSettingsConfirmation,
                this.Text,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                MainForm.CurrentCultureMessageBoxOptions);

            // Only Yes resets; No and Cancel both leave everything unchanged.
            if (result == DialogResult.Yes && ResetToDefault())
            {
                ConfiguratorLogger.Log(MessageType.Information, this.resources.GetString("configurationSettingsResetMessage"));
            }
        }

        private void changeLogoButton_Click(object sender, EventArgs e)
        {
            ChangeLogo();
        }

        protected override bool SaveSettings()
        {
            if (!SaveBrandableSettings(brandableSettings))
            {
                return false;
            }

            // Cleared only after both the settings and, when shown, the logo were saved.
            logoModified = false;
            return true;
        }

        protected override void LoadSettings()
        {
            brandableSettings.Load();
        }

        protected override void UpdateData(bool save)
        {
            if (save)
            {
                this.brandableSettings.DisplayLogo = this.showCompanyLogoCheckBox.Checked;

                this.brandableSettings.NavigationPanelBackColor = this.navigationBarBackgroundButton.Color;
                this.brandableSettings.NavigationPanelTextColor = this.navigationBarTextButton.Color;
                this.brandableSettings.ActiveTabBackColor = this.activeTabBackgroundButton.Color;
                this.brandableSettings.ActiveTabTextColor = this.activeTabTextButton.Color;
                this.brandableSettings.InactiveTabBackColor = this.inactiveTabBackgroundButton.Color;
                this.brandableSettings.InactiveTabTextColor = this.inactiveTabTextButton.Color;

                this.brandableSettings.DefaultButtonBackgroundColor = this.defaultButtonBackgroundButton.Color;
                this.brandableSettings.FormCaptionBackgroundColor = this.formCaptionBackgroundButton.Color;
            }
            else
            {
                // IsBusy is raised around the control writes that follow and lowered before
                // UpdateControls runs.
                this.IsBusy = true;

                this.showCompanyLogoCheckBox.Checked = this.brandableSettings.DisplayLogo;

                this.navigationBarBackgroundButton.Color = this.brandableSettings.NavigationPanelBackColor;
                this.navigationBarTextButton.Color = this.brandableSettings.NavigationPanelTextColor;
                this.activeTabBackgroundButton.Color = this.brandableSettings.ActiveTabBackColor;
                this.activeTabTextButton.Color = this.brandableSettings.ActiveTabTextColor;
                this.inactiveTabBackgroundButton.Color = this.brandableSettings.InactiveTabBackColor;
                this.inactiveTabTextButton.Color = this.brandableSettings.InactiveTabTextColor;

                this.defaultButtonBackgroundButton.Color = this.brandableSettings.DefaultButtonBackgroundColor;
                this.formCaptionBackgroundButton.Color = this.brandableSettings.FormCaptionBackgroundColor;

                this.IsBusy = false;

                UpdateControls();
            }
        }

        protected override bool IsModified()
        {
            // A new logo counts as a change only while DisplayLogo is set, so picking a logo and
            // then turning the logo off reports no change from the logo alone.
            return (this.brandableSettings.IsModified() || (this.logoModified && this.brandableSettings.DisplayLogo));
        }

        private void UpdateControls()
        {
            // Reset is offered only when a default configuration object exists to reset to.
            this.resetToDefaultsButton.Enabled = (this.brandableSettings.DefaultConfigurationObject != null);

            // Follows the checkbox, not brandableSettings.DisplayLogo, so it reflects unsaved
            // toggling.
            bool canConfigureLogo = this.showCompanyLogoCheckBox.Checked;
            this.logoPictureBox.Enabled = canConfigureLogo;
            this.changeLogoButton.Enabled = canConfigureLogo;
        }

        private bool ValidateData()
        {
            // Blocks saving when the logo is switched on but the picture box is empty, which
            // happens after a failed or declined LoadLogo.
            if (this.showCompanyLogoCheckBox.Checked && this.logoPictureBox.Image == null)
            {
                Daldalio.Adaxes.WinForms.Common.Utils.BalloonHelper.ShowBalloon(this.changeLogoButton, this.components,
                    ToolTipIcon.Error, this.resources.GetString("emptyLogo.Title"), this.resources.GetString("emptyLogo.Message"));

                return false;
            }

            return true;
        }

        private bool SaveAllSettings()
        {
            // Stops at the first failure and returns false. Configurations saved before that point
            // stay saved, and logoModified stays set. Because ValidateData checks the form rather
            // than the configuration, an empty logo with the box checked fails on the first pass
            // before anything is written.
            foreach (var configuration in WebInterfaceConfigurationManager.Instance.Configurations)
            {
                // Copy this item unless we're saving it now
                if (configuration.ConfigurationType != brandableSettings.ConfigurationType)
                {
                    // Every configuration of another type receives a copy of the current settings.
                    // The one matching this dialog's type is saved as it is, without copying.
                    brandableSettings.CopyTo(configuration.ConfigurationSettings.BrandableSettings);
                }

                // Each configuration gets the same picture box image written to its own type's
                // logo path.
                if (!SaveBrandableSettings(configuration.ConfigurationSettings.BrandableSettings))
                {
                    return false;
                }
            }

            this.logoModified = false;

            return true;
        }

        private bool ResetToDefault()
        {
            // The settings object is reset before the save, so if the save fails,
            // brandableSettings already holds defaults while the controls still show the old
            // values.
            this.brandableSettings.ResetToDefault();

            if (!WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(this.brandableSettings, null))
            {
                return false;
            }

            // Refreshes the controls from the reset values before the logo file is reset.
            UpdateData(false);

            if (!WebInterfaceConfigurationManager.ResetLogoFile(this.brandableSettings.ConfigurationType))
            {
                return false;
            }

            this.logoModified = false;

            // Reloads from the type's logo path, now reset, without size warnings.
            LoadLogo(false);

            return true;
        }

        private bool SaveBrandableSettings(WebInterfaceBrandableSettings settings)
        {
            if (!ValidateData())
            {
                return false;
            }

            // Settings are saved before the logo, so a failing SaveLogo leaves the new settings
            // saved and returns false.
            if (!WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(settings, null))
            {
                return false;
            }
            
            // When the logo is switched off, the existing logo file is left untouched.
            if (this.showCompanyLogoCheckBox.Checked && !SaveLogo(settings.ConfigurationType))
            {
                return false;
            }

            return true;
        }

        private void ChangeLogo()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = this.resources.GetString("logoFileFilter");
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // A declined or failed load leaves the picture box empty and logoModified
                    // unchanged.
                    if (LoadLogo(true, dialog.FileName))
                    {
                        this.logoModified = true;
                    }
                }
            }
        }

        private bool SaveLogo(string type)
        {
            // Writes PNG whatever the source format was; any exception is logged with its message
            // and reported as false.
            string path = WebInterfaceConfigurationManager.GetLogoFilePath(type);
            try
            {
                this.logoPictureBox.Image.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            catch (Exception e)
            {
                string message = String.Format(System.Globalization.CultureInfo.CurrentCulture, 
                    this.resources.GetString("errorSavingLogoTemplate"), e.Message);
                ConfiguratorLogger.Log(MessageType.Error, message);
                return false;
            }
            return true;
        }

        private bool LoadLogo(bool showWarnings, string filePath = null)
        {
            // Cleared first, so every failure path and a declined size warning leave the box
            // empty.
            this.logoPictureBox.Image = null;

            string logoPath = filePath;
            // Null or empty means reload the stored logo for this dialog's configuration type.
            if (String.IsNullOrEmpty(logoPath))
            {
                logoPath = WebInterfaceConfigurationManager.GetLogoFilePath(this.brandableSettings.ConfigurationType);
            }

            System.Drawing.Image image;
            try
            {
                // Image.FromFile keeps the file open until the image is disposed. The scaled copy
                // is kept so that the file is released when this block ends.
                using (System.Drawing.Image original = System.Drawing.Image.FromFile(logoPath))
                {
                    image = Web.UI.Configuration.Utils.ImageHelper.ScaleImage(original, original.Width, original.Height);
                }

                // Example: a 400x60 image triggers the prompt because 400 > 330; a 300x70 image
                // does not.
                if (showWarnings &&
                    (image.Width > maximumImageWidth || image.Height > maximumImageHeight))
                {
                    if (DialogResult.Yes != MessageBox.Show(
                        this.resources.GetString("confirmImageSize"),
                        this.Text,
                        MessageBoxButtons.YesNoCancel,
                        MessageBoxIcon.Warning,
                        MessageBoxDefaultButton.Button1,
                        MainForm.CurrentCultureMessageBoxOptions))
                    {
                        return false;
                    }
                }

                logoPictureBox.Image = image;
            }
            catch (FileNotFoundException e)
            {
                var notFoundMessage = String.Format(System.Globalization.CultureInfo.CurrentCulture, 
                    this.resources.GetString("logoNotFoundTemplate"), e.Message);
                ConfiguratorLogger.Log(MessageType.Error, notFoundMessage);
                return false;
            }
            catch (Exception uncaughtException)
            {
                ConfiguratorLogger.Log(MessageType.Error, uncaughtException);
                return false;
            }

            return true;
        }

        #region Clone Settings
        /// <summary>
        /// Copies the display flag and the eight colour values; no logo image is copied.
        /// </summary>
        private static void CopyBrandableSettings(
            WebInterfaceBrandableSettings source,
            WebInterfaceBrandableSettings destination)
        {
            destination.DisplayLogo = source.DisplayLogo;

            destination.ActiveTabBackColor = source.ActiveTabBackColor;
            destination.ActiveTabTextColor = source.ActiveTabTextColor;
            destination.InactiveTabBackColor = source.InactiveTabBackColor;
            destination.InactiveTabTextColor = source.InactiveTabTextColor;
            destination.NavigationPanelBackColor = source.NavigationPanelBackColor;
            destination.NavigationPanelTextColor = source.NavigationPanelTextColor;

            destination.DefaultButtonBackgroundColor = source.DefaultButtonBackgroundColor;
            destination.FormCaptionBackgroundColor = source.FormCaptionBackgroundColor;
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // components holds the balloon tooltips created by ValidateData, so disposing it
            // releases them along with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label companyLogoLabel;
        private System.Windows.Forms.CheckBox showCompanyLogoCheckBox;
        private System.Windows.Forms.PictureBox logoPictureBox;
        private System.Windows.Forms.Button changeLogoButton;
        private System.Windows.Forms.Label maximumSizeLabel;
        private System.Windows.Forms.Label imageFormatLabel;
        private System.Windows.Forms.Label separatorLabel1;
        private System.Windows.Forms.Label mainMenuColorsLabel;
        private System.Windows.Forms.GroupBox activeTabGroupBox;
        private Controls.ColorButton activeTabTextButton;
        private Controls.ColorButton activeTabBackgroundButton;
        private System.Windows.Forms.Label activeTabTextLabel;
        private System.Windows.Forms.Label activeTabBackgroundLabel;
        private System.Windows.Forms.GroupBox inactiveTabGroupBox;
        private Controls.ColorButton inactiveTabTextButton;
        private Controls.ColorButton inactiveTabBackgroundButton;
        private System.Windows.Forms.Label inactiveTabTextLabel;
        private System.Windows.Forms.Label inactiveTabBackgroundLabel;
        private System.Windows.Forms.GroupBox navigationBarGroupBox;
        private Controls.ColorButton navigationBarTextButton;
        private Controls.ColorButton navigationBarBackgroundButton;
        private System.Windows.Forms.Label navigationBarTextLabel;
        private System.Windows.Forms.Label navigationBarBackgroundLabel;
        private System.Windows.Forms.Label separatorLabel2;
        private System.Windows.Forms.GroupBox formCaptionGroupBox;
        private System.Windows.Forms.Label formCaptionBackgroundLabel;
        private Controls.ColorButton formCaptionBackgroundButton;
        private System.Windows.Forms.GroupBox defaultButtonGroupBox;
        private System.Windows.Forms.Label defaultButtonBackgroundLabel;
        private Controls.ColorButton defaultButtonBackgroundButton;
        private System.Windows.Forms.Label separatorLabel3;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.Button applyToAllButton;
        private System.Windows.Forms.Button resetToDefaultsButton;

        /// <summary>
        /// Creates resources before any control text is read from it. Only the checkbox, change
        /// logo, apply to all and reset buttons get Click handlers here. AcceptButton and
        /// CancelButton map Enter and Escape to okButton and cancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(LogoAndColorsDialog));
            this.companyLogoLabel = new System.Windows.Forms.Label();
            this.showCompanyLogoCheckBox = new System.Windows.Forms.CheckBox();
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.changeLogoButton = new System.Windows.Forms.Button();
            this.maximumSizeLabel = new System.Windows.Forms.Label();
            this.imageFormatLabel = new System.Windows.Forms.Label();
            this.separatorLabel1 = new System.Windows.Forms.Label();
            this.mainMenuColorsLabel = new System.Windows.Forms.Label();
            this.activeTabGroupBox = new System.Windows.Forms.GroupBox();
            this.activeTabTextButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ColorButton();
            this.activeTabBackgroundButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ColorButton();
            this.activeTabTextLabel = new System.Windows.Forms.Label();
            this.activeTabBackgroundLabel = new System.Windows.Forms.Label();
            this.inactiveTabGroupBox = new System.Windows.Forms.GroupBox();
            this.inactiveTabTextButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ColorButton();
            this.inactiveTabBackgroundButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ColorButton();
            this.inactiveTabTextLabel = new System.Windows.Forms.Label();
            this.inactiveTabBackgroundLabel = new System.Windows.Forms.Label();
            this.navigationBarGroupBox = new System.Windows.Forms.GroupBox();
            this.navigationBarTextButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ColorButton();
            this.navigationBarBackgroundButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ColorButton();
            this.navigationBarTextLabel = new System.Windows.Forms.Label();
            this.navigationBarBackgroundLabel = new System.Windows.Forms.Label();
            this.separatorLabel2 = new System.Windows.Forms.Label();
            this.formCaptionGroupBox = new System.Windows.Forms.GroupBox();
            this.formCaptionBackgroundLabel = new System.Windows.Forms.Label();
            this.formCaptionBackgroundButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ColorButton();
            this.defaultButtonGroupBox = new System.Windows.Forms.GroupBox();
            this.defaultButtonBackgroundLabel = new System.Windows.Forms.Label();
            this.defaultButtonBackgroundButton = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ColorButton();
            this.separatorLabel3 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            this.applyToAllButton = new System.Windows.Forms.Button();
            this.resetToDefaultsButton = new System.Windows.Forms.Button();
            this.activeTabGroupBox.SuspendLayout();
            this.inactiveTabGroupBox.SuspendLayout();
            this.navigationBarGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // companyLogoLabel
            // 
            this.companyLogoLabel.AutoSize = true;
            this.companyLogoLabel.Font = new System.Drawing.Font(this.companyLogoLabel.Font, System.Drawing.FontStyle.Bold);
            this.companyLogoLabel.Location = new System.Drawing.Point(11, 14);
            this.companyLogoLabel.Name = "companyLogoLabel";
            this.companyLogoLabel.Size = new System.Drawing.Size(49, 13);
            this.companyLogoLabel.TabIndex = 0;
            this.companyLogoLabel.Text = resources.GetString("companyLogoLabel.Text");
            // 
            // showCompanyLogoCheckBox
            // 
            this.showCompanyLogoCheckBox.AutoSize = true;
            this.showCompanyLogoCheckBox.Location = new System.Drawing.Point(29, 38);
            this.showCompanyLogoCheckBox.Name = "showCompanyLogoCheckBox";
            this.showCompanyLogoCheckBox.Size = new System.Drawing.Size(158, 17);
            this.showCompanyLogoCheckBox.TabIndex = 1;
            this.showCompanyLogoCheckBox.Text = resources.GetString("showAllPropertiesCheckBox.Text");
            this.showCompanyLogoCheckBox.UseVisualStyleBackColor = true;
            this.showCompanyLogoCheckBox.Click += new System.EventHandler(this.showCompanyLogoCheckBox_Click);
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.BackColor = System.Drawing.Color.White;
            this.logoPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.logoPictureBox.Location = new System.Drawing.Point(47, 58);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(332, 72);
            this.logoPictureBox.TabIndex = 15;
            // 
            // changeLogoButton
            // 
            this.changeLogoButton.Location = new System.Drawing.Point(387, 57);
            this.changeLogoButton.Name = "changeLogoButton";
            this.changeLogoButton.Size = new System.Drawing.Size(114, 23);
            this.changeLogoButton.TabIndex = 3;
            this.changeLogoButton.Text = resources.GetString("changeLogoButton.Text");
            this.changeLogoButton.UseVisualStyleBackColor = true;
            this.changeLogoButton.Click += new System.EventHandler(this.changeLogoButton_Click);
            // 
            // maximumSizeLabel
            // 
            this.maximumSizeLabel.AutoSize = true;
            this.maximumSizeLabel.Location = new System.Drawing.Point(388, 91);
            this.maximumSizeLabel.Name = "maximumSizeLabel";
            this.maximumSizeLabel.Size = new System.Drawing.Size(84, 13);
            this.maximumSizeLabel.TabIndex = 4;
            this.maximumSizeLabel.Text = resources.GetString("maximumSizeLabel.Text");
            // 
            // imageFormatLabel
            // 
            this.imageFormatLabel.AutoSize = true;
            this.imageFormatLabel.Location = new System.Drawing.Point(388, 114);
            this.imageFormatLabel.Name = "imageFormatLabel";
            this.imageFormatLabel.Size = new System.Drawing.Size(77, 13);
            this.imageFormatLabel.TabIndex = 5;
            this.imageFormatLabel.Text = resources.GetString("imageFormatLabel.Text");
            // 
            // separatorLabel1
            // 
            this.separatorLabel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separatorLabel1.Location = new System.Drawing.Point(2, 146);
            this.separatorLabel1.Name = "separatorLabel1";
            this.separatorLabel1.Size = new System.Drawing.Size(558, 2);
            this.separatorLabel1.TabIndex = 6;
            // 
            // mainMenuColorsLabel
            // 
            this.mainMenuColorsLabel.AutoSize = true;
            this.mainMenuColorsLabel.Font = new System.Drawing.Font(this.mainMenuColorsLabel.Font, System.Drawing.FontStyle.Bold);
            this.mainMenuColorsLabel.Location = new System.Drawing.Point(15, 162);
            this.mainMenuColorsLabel.Name = "mainMenuColorsLabel";
            this.mainMenuColorsLabel.Size = new System.Drawing.Size(111, 13);
            this.mainMenuColorsLabel.TabIndex = 7;
            this.mainMenuColorsLabel.Text = resources.GetString("mainMenuColorsLabel.Text");
            // 
            // activeTabGroupBox
            // 
            this.activeTabGroupBox.Controls.Add(this.activeTabTextButton);
            this.activeTabGroupBox.Controls.Add(this.activeTabBackgroundButton);
            this.activeTabGroupBox.Controls.Add(this.activeTabTextLabel);
            this.activeTabGroupBox.Controls.Add(this.activeTabBackgroundLabel);
            this.activeTabGroupBox.Location = new System.Drawing.Point(30, 188);
            this.activeTabGroupBox.Name = "activeTabGroupBox";
            this.activeTabGroupBox.Size = new System.Drawing.Size(159, 87);
            this.activeTabGroupBox.TabIndex = 8;
            this.activeTabGroupBox.TabStop = false;
            this.activeTabGroupBox.Text = resources.GetString("activeTabGroupBox.Text");
            // 
            // activeTabTextButton
            // 
            this.activeTabTextButton.Location = new System.Drawing.Point(76, 49);
            this.activeTabTextButton.Name = "activeTabTextButton";
            this.activeTabTextButton.Size = new System.Drawing.Size(71, 23);
            this.activeTabTextButton.TabIndex = 3;
            this.activeTabTextButton.UseVisualStyleBackColor = true;
            // 
            // activeTabBackgroundButton
            // 
            this.activeTabBackgroundButton.Location = new System.Drawing.Point(76, 21);
            this.activeTabBackgroundButton.Name = "activeTabBackgroundButton";
            this.activeTabBackgroundButton.Size = new System.Drawing.Size(71, 23);
            this.activeTabBackgroundButton.TabIndex = 2;
            this.activeTabBackgroundButton.UseVisualStyleBackColor = true;
            // 
            // activeTabTextLabel
            // 
            this.activeTabTextLabel.Location = new System.Drawing.Point(6, 52);
            this.activeTabTextLabel.Name = "activeTabTextLabel";
            this.activeTabTextLabel.Size = new System.Drawing.Size(70, 13);
            this.activeTabTextLabel.TabIndex = 1;
            this.activeTabTextLabel.Text = resources.GetString("textLabel.Text");
            this.activeTabTextLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // activeTabBackgroundLabel
            // 
            this.activeTabBackgroundLabel.Location = new System.Drawing.Point(6, 26);
            this.activeTabBackgroundLabel.Name = "activeTabBackgroundLabel";
            this.activeTabBackgroundLabel.Size = new System.Drawing.Size(70, 13);
            this.activeTabBackgroundLabel.TabIndex = 0;
            this.activeTabBackgroundLabel.Text = resources.GetString("backgroundLabel.Text");
            this.activeTabBackgroundLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // inactiveTabGroupBox
            // 
            this.inactiveTabGroupBox.Controls.Add(this.inactiveTabTextButton);
            this.inactiveTabGroupBox.Controls.Add(this.inactiveTabBackgroundButton);
            this.inactiveTabGroupBox.Controls.Add(this.inactiveTabTextLabel);
            this.inactiveTabGroupBox.Controls.Add(this.inactiveTabBackgroundLabel);
            this.inactiveTabGroupBox.Location = new System.Drawing.Point(200, 188);
            this.inactiveTabGroupBox.Name = "inactiveTabGroupBox";
            this.inactiveTabGroupBox.Size = new System.Drawing.Size(159, 87);
            this.inactiveTabGroupBox.TabIndex = 9;
            this.inactiveTabGroupBox.TabStop = false;
            this.inactiveTabGroupBox.Text = resources.GetString("inactiveTabGroupBox.Text");
            // 
            // inactiveTabTextButton
            // 
            this.inactiveTabTextButton.Location = new System.Drawing.Point(76, 49);
            this.inactiveTabTextButton.Name = "inactiveTabTextButton";
            this.inactiveTabTextButton.Size = new System.Drawing.Size(71, 23);
            this.inactiveTabTextButton.TabIndex = 3;
            this.inactiveTabTextButton.UseVisualStyleBackColor = true;
            // 
            // inactiveTabBackgroundButton
            // 
            this.inactiveTabBackgroundButton.Location = new System.Drawing.Point(76, 21);
            this.inactiveTabBackgroundButton.Name = "inactiveTabBackgroundButton";
            this.inactiveTabBackgroundButton.Size = new System.Drawing.Size(71, 23);
            this.inactiveTabBackgroundButton.TabIndex = 2;
            this.inactiveTabBackgroundButton.UseVisualStyleBackColor = true;
            // 
            // inactiveTabTextLabel
            // 
            this.inactiveTabTextLabel.Location = new System.Drawing.Point(6, 52);
            this.inactiveTabTextLabel.Name = "inactiveTabTextLabel";
            this.inactiveTabTextLabel.Size = new System.Drawing.Size(70, 13);
            this.inactiveTabTextLabel.TabIndex = 1;
            this.inactiveTabTextLabel.Text = resources.GetString("textLabel.Text");
            this.inactiveTabTextLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // inactiveTabBackgroundLabel
            // 
            this.inactiveTabBackgroundLabel.Location = new System.Drawing.Point(6, 26);
            this.inactiveTabBackgroundLabel.Name = "inactiveTabBackgroundLabel";
            this.inactiveTabBackgroundLabel.Size = new System.Drawing.Size(70, 13);
            this.inactiveTabBackgroundLabel.TabIndex = 0;
            this.inactiveTabBackgroundLabel.Text = resources.GetString("backgroundLabel.Text");
            this.inactiveTabBackgroundLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // navigationBarGroupBox
            // 
            this.navigationBarGroupBox.Controls.Add(this.navigationBarTextButton);
            this.navigationBarGroupBox.Controls.Add(this.navigationBarBackgroundButton);
            this.navigationBarGroupBox.Controls.Add(this.navigationBarTextLabel);
            this.navigationBarGroupBox.Controls.Add(this.navigationBarBackgroundLabel);
            this.navigationBarGroupBox.Location = new System.Drawing.Point(370, 188);
            this.navigationBarGroupBox.Name = "navigationBarGroupBox";
            this.navigationBarGroupBox.Size = new System.Drawing.Size(159, 87);
            this.navigationBarGroupBox.TabIndex = 10;
            this.navigationBarGroupBox.TabStop = false;
            this.navigationBarGroupBox.Text = resources.GetString("navigationBarGroupBox.Text");
            // 
            // navigationBarTextButton
            // 
            this.navigationBarTextButton.Location = new System.Drawing.Point(76, 49);
            this.navigationBarTextButton.Name = "navigationBarTextButton";
            this.navigationBarTextButton.Size = new System.Drawing.Size(71, 23);
            this.navigationBarTextButton.TabIndex = 3;
            this.navigationBarTextButton.UseVisualStyleBackColor = true;
            // 
            // navigationBarBackgroundButton
            // 
            this.navigationBarBackgroundButton.Location = new System.Drawing.Point(76, 21);
            this.navigationBarBackgroundButton.Name = "navigationBarBackgroundButton";
            this.navigationBarBackgroundButton.Size = new System.Drawing.Size(71, 23);
            this.navigationBarBackgroundButton.TabIndex = 2;
            this.navigationBarBackgroundButton.UseVisualStyleBackColor = true;
            // 
            // navigationBarTextLabel
            // 
            this.navigationBarTextLabel.Location = new System.Drawing.Point(6, 52);
            this.navigationBarTextLabel.Name = "navigationBarTextLabel";
            this.navigationBarTextLabel.Size = new System.Drawing.Size(70, 13);
            this.navigationBarTextLabel.TabIndex = 1;
            this.navigationBarTextLabel.Text = resources.GetString("textLabel.Text");
            this.navigationBarTextLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // navigationBarBackgroundLabel
            // 
            this.navigationBarBackgroundLabel.Location = new System.Drawing.Point(6, 26);
            this.navigationBarBackgroundLabel.Name = "navigationBarBackgroundLabel";
            this.navigationBarBackgroundLabel.Size = new System.Drawing.Size(70, 13);
            this.navigationBarBackgroundLabel.TabIndex = 0;
            this.navigationBarBackgroundLabel.Text = resources.GetString("backgroundLabel.Text");
            this.navigationBarBackgroundLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // separatorLabel2
            // 
            this.separatorLabel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separatorLabel2.Location = new System.Drawing.Point(2, 297);
            this.separatorLabel2.Name = "separatorLabel2";
            this.separatorLabel2.Size = new System.Drawing.Size(558, 2);
            this.separatorLabel2.TabIndex = 11;
            // 
            // formCaptionGroupBox
            // 
            this.formCaptionGroupBox.Controls.Add(this.formCaptionBackgroundLabel);
            this.formCaptionGroupBox.Controls.Add(this.formCaptionBackgroundButton);
            this.formCaptionGroupBox.Location = new System.Drawing.Point(30, 314);
            this.formCaptionGroupBox.Name = "formCaptionGroupBox";
            this.formCaptionGroupBox.Size = new System.Drawing.Size(159, 58);
            this.formCaptionGroupBox.TabIndex = 12;
            this.formCaptionGroupBox.TabStop = false;
            this.formCaptionGroupBox.Text = resources.GetString("formCaptionGroupBox.Text");
            // 
            // formCaptionBackgroundLabel
            // 
            this.formCaptionBackgroundLabel.Location = new System.Drawing.Point(6, 26);
            this.formCaptionBackgroundLabel.Name = "formCaptionBackgroundLabel";
            this.formCaptionBackgroundLabel.Size = new System.Drawing.Size(70, 13);
            this.formCaptionBackgroundLabel.TabIndex = 1;
            this.formCaptionBackgroundLabel.Text = resources.GetString("backgroundLabel.Text");
            this.formCaptionBackgroundLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // formCaptionBackgroundButton
            // 
            this.formCaptionBackgroundButton.Location = new System.Drawing.Point(76, 21);
            this.formCaptionBackgroundButton.Name = "formCaptionBackgroundButton";
            this.formCaptionBackgroundButton.Size = new System.Drawing.Size(71, 23);
            this.formCaptionBackgroundButton.TabIndex = 2;
            this.formCaptionBackgroundButton.UseVisualStyleBackColor = true;
            // 
            // defaultButtonGroupBox
            // 
            this.defaultButtonGroupBox.Controls.Add(this.defaultButtonBackgroundLabel);
            this.defaultButtonGroupBox.Controls.Add(this.defaultButtonBackgroundButton);
            this.defaultButtonGroupBox.Location = new System.Drawing.Point(200, 314);
            this.defaultButtonGroupBox.Name = "defaultButtonGroupBox";
            this.defaultButtonGroupBox.Size = new System.Drawing.Size(159, 58);
            this.defaultButtonGroupBox.TabIndex = 13;
            this.defaultButtonGroupBox.TabStop = false;
            this.defaultButtonGroupBox.Text = resources.GetString("defaultButtonGroupBox.Text");
            // 
            // defaultButtonBackgroundLabel
            // 
            this.defaultButtonBackgroundLabel.Location = new System.Drawing.Point(6, 26);
            this.defaultButtonBackgroundLabel.Name = "defaultButtonBackgroundLabel";
            this.defaultButtonBackgroundLabel.Size = new System.Drawing.Size(70, 13);
            this.defaultButtonBackgroundLabel.TabIndex = 1;
            this.defaultButtonBackgroundLabel.Text = resources.GetString("backgroundLabel.Text");
            this.defaultButtonBackgroundLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // defaultButtonBackgroundButton
            // 
            this.defaultButtonBackgroundButton.Location = new System.Drawing.Point(76, 21);
            this.defaultButtonBackgroundButton.Name = "defaultButtonBackgroundButton";
            this.defaultButtonBackgroundButton.Size = new System.Drawing.Size(71, 23);
            this.defaultButtonBackgroundButton.TabIndex = 2;
            this.defaultButtonBackgroundButton.UseVisualStyleBackColor = true;
            // 
            // separatorLabel3
            // 
            this.separatorLabel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.separatorLabel3.Location = new System.Drawing.Point(2, 393);
            this.separatorLabel3.Name = "separatorLabel3";
            this.separatorLabel3.Size = new System.Drawing.Size(558, 2);
            this.separatorLabel3.TabIndex = 14;
            // 
            // okButton
            // 
            this.okButton.Location = ((System.Drawing.Point)(resources.GetObject("okButton.Location")));
            this.okButton.Name = "okButton";
            this.okButton.Size = ((System.Drawing.Size)(resources.GetObject("okButton.Size")));
            this.okButton.TabIndex = 15;
            this.okButton.Text = Strings.Ok;
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = ((System.Drawing.Point)(resources.GetObject("cancelButton.Location")));
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = ((System.Drawing.Size)(resources.GetObject("cancelButton.Size")));
            this.cancelButton.TabIndex = 16;
            this.cancelButton.Text = Strings.Cancel;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // applyButton
            // 
            this.applyButton.Location = ((System.Drawing.Point)(resources.GetObject("applyButton.Location")));
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = ((System.Drawing.Size)(resources.GetObject("applyButton.Size")));
            this.applyButton.TabIndex = 17;
            this.applyButton.Text = Strings.Apply;
            this.applyButton.UseVisualStyleBackColor = true;
            // 
            // applyToAllButton
            // 
            this.applyToAllButton.Location = ((System.Drawing.Point)(resources.GetObject("applyToAllButton.Location")));
            this.applyToAllButton.Name = "applyToAllButton";
            this.applyToAllButton.Size = ((System.Drawing.Size)(resources.GetObject("applyToAllButton.Size")));
            this.applyToAllButton.TabIndex = 18;
            this.applyToAllButton.Text = Strings.ApplyToAll;
            this.applyToAllButton.UseVisualStyleBackColor = true;
            this.applyToAllButton.Click += new System.EventHandler(this.applyToAllButton_Click);
            // 
            // resetToDefaultsButton
            // 
            this.resetToDefaultsButton.Location = ((System.Drawing.Point)(resources.GetObject("resetToDefaultsButton.Location")));
            this.resetToDefaultsButton.Name = "resetToDefaultsButton";
            this.resetToDefaultsButton.Size = ((System.Drawing.Size)(resources.GetObject("resetToDefaultsButton.Size")));
            this.resetToDefaultsButton.TabIndex = 28;
            this.resetToDefaultsButton.Text = Strings.ResetToDefaults;
            this.resetToDefaultsButton.UseVisualStyleBackColor = true;
            this.resetToDefaultsButton.Click += new System.EventHandler(this.resetToDefaultsButton_Click);
            // 
            // LogoAndColorsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(561, 453);
            this.Controls.Add(this.resetToDefaultsButton);
            this.Controls.Add(this.applyToAllButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.separatorLabel3);
            this.Controls.Add(this.defaultButtonGroupBox);
            this.Controls.Add(this.formCaptionGroupBox);
            this.Controls.Add(this.separatorLabel2);
            this.Controls.Add(this.navigationBarGroupBox);
            this.Controls.Add(this.inactiveTabGroupBox);
            this.Controls.Add(this.activeTabGroupBox);
            this.Controls.Add(this.mainMenuColorsLabel);
            this.Controls.Add(this.separatorLabel1);
            this.Controls.Add(this.imageFormatLabel);
            this.Controls.Add(this.maximumSizeLabel);
            this.Controls.Add(this.changeLogoButton);
            this.Controls.Add(this.logoPictureBox);
            this.Controls.Add(this.showCompanyLogoCheckBox);
            this.Controls.Add(this.companyLogoLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LogoAndColorsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = resources.GetString("caption.Text");
            this.activeTabGroupBox.ResumeLayout(false);
            this.inactiveTabGroupBox.ResumeLayout(false);
            this.navigationBarGroupBox.ResumeLayout(false);
            this.formCaptionGroupBox.ResumeLayout(false);
            this.defaultButtonGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
