/*
 * Edits the help link and support link settings of one web interface configuration, moving values
 * between the dialog's controls and two WebInterfaceLinkSettings objects. The constructor builds
 * the controls, keeps the configuration and fills the controls from it with UpdateData(false);
 * UpdateData(true) copies the control values back into the settings. Saving writes this
 * configuration through the WebInterfaceConfigurationManager singleton. The two apply-to-all
 * handlers instead copy one link's settings into every configuration the manager lists and save
 * each one. Reset restores defaults, saves, then refills the controls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Controls;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs
{
    /// <summary>
    /// Dialog to customize help and support links.
    /// </summary>
    public partial class CustomizeHelpAndSupportLinksDialog : ConfigurationSettingsBaseForm
    {
        /// <summary>
        /// The configuration being edited; every read and write in this dialog goes through its
        /// ConfigurationSettings, and the apply-to-all handlers copy from it.
        /// </summary>
        private readonly WebInterfaceConfiguration settings;
        
        internal CustomizeHelpAndSupportLinksDialog(WebInterfaceConfiguration settings)
        {
            // InitializeComponent must run first, and settings must be assigned before
            // InternalInitialization, because UpdateData reads both the controls and settings.
            this.InitializeComponent();
            this.settings = settings;
            this.InternalInitialization();
        }

        private void InternalInitialization()
        {
            // Enter and Escape are mapped to the OK and Cancel buttons supplied by the base form.
            this.AcceptButton = this.GetOkButton();
            this.CancelButton = this.GetCancelButton();

            this.resetToDefaultsButton.Text = Strings.ResetToDefaults;
            
            // false selects the settings-to-controls direction, so the dialog opens showing the
            // stored values.
            this.UpdateData(false);
        }

        /// <summary>
        /// Responds to resetting settings to default values
        /// </summary>
        private void ResetToDefaultsButtonClick(object sender, EventArgs e)
        {
            DialogResult result = MessageBox.Show(
                Strings.ResetSettingsConfirmation, this.Text,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation,
                MessageBoxDefaultButton.Button1, MainForm.CurrentCultureMessageBoxOptions);

            // Only Yes resets; No and Cancel do nothing. The log entry is written only when
            // ResetToDefault reports that the save succeeded.
            if( (result == DialogResult.Yes) && this.ResetToDefault() )
            {
                ConfiguratorLogger.LogInfo(Strings.SettingsResetMessage);
            }
        }

        private void HelpLinkCheckCheckedChanged(object sender, EventArgs e)
        {
            this.UpdateControls();
        }

        /// <summary>
        /// Each detail panel follows its visibility checkbox. The reset button is enabled when at
        /// least one link has a default object, which matches ResetToDefault skipping any link
        /// without one.
        /// </summary>
        private void UpdateControls()
        {
            this.helpLinkPanel.Enabled = this.helpLinkCheck.Checked;
            this.supportLinkPanel.Enabled = this.supportLinkCheck.Checked;

            WebInterfaceLinkSettings supportLinkSettings = this.settings.ConfigurationSettings.SupportLinkSettings;
            WebInterfaceLinkSettings helpLinkSettings = this.settings.ConfigurationSettings.HelpLinkSettings;
            this.resetToDefaultsButton.Enabled =
                (supportLinkSettings.DefaultConfigurationObject != null) ||
                (helpLinkSettings.DefaultConfigurationObject != null);
        }

        private void SupportLinkCheckCheckedChanged(object sender, EventArgs e)
        {
            this.UpdateControls();
        }
        
        private void HelpLinkApplyToAllButtonClick(object sender, EventArgs e)
        {
            bool applied;
            // The WaitCursor object lives only for the save loop and is disposed before the result
            // is logged.
            using (new WaitCursor())
            {
                applied = this.HelpLinkSaveAllSettings();
            }

            if (applied)
            {
                ConfiguratorLogger.LogInfo(Strings.SettingsAppliedToAllWebInterfaces);
            }
        }

        private void SupportLinkApplyToAllButtonClick(object sender, EventArgs e)
        {
            bool applied;
            using (new WaitCursor())
            {
                applied = this.SupportLinkSaveAllSettings();
            }
            if (applied)
            {
                ConfiguratorLogger.LogInfo(Strings.SettingsAppliedToAllWebInterfaces);
            }
        }

        /// <summary>
        /// Copies this dialog's help link settings into each configuration and saves them in list
        /// order, stopping at the first failed save. With three configurations where the second
        /// save fails, the first is saved, the second has the copied values in memory but is
        /// unsaved, and the third is untouched. An empty list returns true.
        /// </summary>
        private bool HelpLinkSaveAllSettings()
        {
            WebInterfaceConfigurationManager m = WebInterfaceConfigurationManager.Instance;

            foreach (WebInterfaceConfiguration c in m.Configurations)
            {
                this.settings.ConfigurationSettings.HelpLinkSettings.CopyTo(c.ConfigurationSettings.HelpLinkSettings);

                if (!m.SaveConfigurationSettings(c.ConfigurationSettings.HelpLinkSettings, null))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same sequence as HelpLinkSaveAllSettings, applied to the support link settings.
        /// </summary>
        private bool SupportLinkSaveAllSettings()
        {
            WebInterfaceConfigurationManager m = WebInterfaceConfigurationManager.Instance;

            foreach (WebInterfaceConfiguration c in m.Configurations)
            {
                this.settings.ConfigurationSettings.SupportLinkSettings.CopyTo(c.ConfigurationSettings.SupportLinkSettings);

                if (!m.SaveConfigurationSettings(c.ConfigurationSettings.SupportLinkSettings, null))
                {
                    return false;
                }
            }
            return true;
        }

        protected override bool SaveSettings()
        {
            WebInterfaceConfigurationManager m = WebInterfaceConfigurationManager.Instance;
            // Saves this dialog's whole configuration object, not just its two link settings.
            return m.SaveConfigurationSettings(this.settings, null);
        }

        /// <summary>
        /// Calls Load on both link settings, support link first.
        /// </summary>
        protected override void LoadSettings()
        {
            this.settings.ConfigurationSettings.SupportLinkSettings.Load();

            this.settings.ConfigurationSettings.HelpLinkSettings.Load();
        }

        /// <summary>
        /// true copies five values per link from the controls into the settings; false copies the
        /// same values the other way. IsBusy stays true while the controls are being filled and is
        /// cleared afterwards.
        /// </summary>
        protected override void UpdateData(bool fromControls)
        {
            WebInterfaceLinkSettings supportLinkSettings = this.settings.ConfigurationSettings.SupportLinkSettings;
            WebInterfaceLinkSettings helpLinkSettings = this.settings.ConfigurationSettings.HelpLinkSettings;

            if (fromControls)
            {
                supportLinkSettings.AltText = this.supportLinkAltTextBox.Text;
                supportLinkSettings.TargetBlank = this.supportLinkTargetBlankCheck.Checked;
                supportLinkSettings.Text = this.supportLinkTextTextBox.Text;
                supportLinkSettings.Url = this.supportLinkUrlTextBox.Text;
                supportLinkSettings.Visible = this.supportLinkCheck.Checked;

                helpLinkSettings.AltText = this.helpLinkAltTextBox.Text;
                helpLinkSettings.TargetBlank = this.helpLinkTargetBlankCheck.Checked;
                helpLinkSettings.Text = this.helpLinkTextTextBox.Text;
                helpLinkSettings.Url = this.helpLinkUrlTextBox.Text;
                helpLinkSettings.Visible = this.helpLinkCheck.Checked;
            }
            else
            {
                this.IsBusy = true;

                this.supportLinkAltTextBox.Text = supportLinkSettings.AltText;
                this.supportLinkTargetBlankCheck.Checked = supportLinkSettings.TargetBlank;
                this.supportLinkTextTextBox.Text = supportLinkSettings.Text;
                this.supportLinkUrlTextBox.Text = supportLinkSettings.Url;
                this.supportLinkCheck.Checked = supportLinkSettings.Visible;

                this.helpLinkAltTextBox.Text = helpLinkSettings.AltText;
                this.helpLinkTargetBlankCheck.Checked = helpLinkSettings.TargetBlank;
                this.helpLinkTextTextBox.Text = helpLinkSettings.Text;
                this.helpLinkUrlTextBox.Text = helpLinkSettings.Url;
                this.helpLinkCheck.Checked = helpLinkSettings.Visible;

                // Setting Checked raises CheckedChanged only when the value actually changes. This
                // explicit call keeps the panels and the reset button correct when a loaded
                // visibility equals the checkbox's current state.
                this.UpdateControls();

                this.IsBusy = false;
            }
        }

        protected override bool IsModified()
        {
            // The dialog counts as modified when either link's settings report a change.
            WebInterfaceLinkSettings supportLinkSettings = this.settings.ConfigurationSettings.SupportLinkSettings;
            WebInterfaceLinkSettings helpLinkSettings = this.settings.ConfigurationSettings.HelpLinkSettings;

            return supportLinkSettings.IsModified() ||
                helpLinkSettings.IsModified();
        }

        /// <summary>
        /// Resets only links that have a default object, then saves. If the save fails, it returns
        /// false before UpdateData, so the controls keep their earlier values while the settings
        /// objects already hold the defaults.
        /// </summary>
        private bool ResetToDefault()
        {
            WebInterfaceLinkSettings supportLinkSettings = this.settings.ConfigurationSettings.SupportLinkSettings;
            WebInterfaceLinkSettings helpLinkSettings = this.settings.ConfigurationSettings.HelpLinkSettings;
            if (supportLinkSettings.DefaultConfigurationObject != null)
            {
                supportLinkSettings.ResetToDefault();
            }
            if (helpLinkSettings.DefaultConfigurationObject != null)
            {
                helpLinkSettings.ResetToDefault();
            }

            if( !this.SaveSettings() )
            {
                return false;
            }
                        
            this.UpdateData(false);
            return true;
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit dispose; the base class
            // always runs afterwards.
            if(disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
