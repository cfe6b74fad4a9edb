/*
 * Edits the settings of one web interface configuration at a time, with the configurations held by
 * the WebInterfaceConfigurationManager singleton. The top menu picks the active configuration.
 * configurationChanged fetches it into the configuration field, and UpdateData(false) pushes its
 * settings into the tab controls, while UpdateData(true) copies the controls back into the same
 * objects. Every tab page starts disabled and is filled the first time it is selected, so a
 * disabled page means its controls have not been loaded yet. Saving runs ValidateData, then the
 * manager's SaveConfigurations, then writes the favicon bytes cached in favIcons for each
 * configuration type whose favicon was changed. The add, remove and restore actions re-initialize
 * the manager and the form afterwards, so the menu and controls reflect what those dialogs
 * changed.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;

    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.WinForms.Common;
    using Daldalio.Adaxes.WinForms.Common.MVP;
    using Daldalio.Adaxes.WinForms.Common.Utils;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls.FormMain;
    using Daldalio.Adaxes.Web.UI.Configuration.Controls.FormMain.Reports;
    using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs;
    using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig;
    using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.NewConfig;
    using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeConfig.RemoveConfig;
    using Daldalio.Adaxes.Web.UI.Configuration.Settings;
    using Daldalio.Adaxes.Web.UI.Configuration.Utils;
    using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

    using Strings = Daldalio.Adaxes.Web.UI.Configuration.Resources.Strings;

    /// <summary>
    /// The main form for configuring the web interface settings.
    /// </summary>
    internal class MainForm : ConfigurationSettingsBaseForm, IConfigurationContext
    {
        /// <summary>
        /// The culture used to format the informational messages.
        /// </summary>
        private static readonly CultureInfo FormatCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// The comparer used for web interface configuration types.
        /// </summary>
        private static readonly StringComparer TypeComparer = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// The resource manager providing localizable resources for the form.
        /// </summary>
        private ComponentResourceManager resources;

        /// <summary>
        /// Contains favicons for all website types(include deleted from list) in current settings
        /// </summary>
        private Dictionary<string, byte[]> favIcons = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The associated web interfaces configuration manager
        /// </summary>
        /// <remarks>The value contains the last data loaded from the server(ADAXES-6533)</remarks>
        private WebInterfaceConfiguration configuration;

        /// <summary>
        /// Flag indicating the favicon is changed
        /// </summary>
        private bool faviconModified;

        /// <summary>
        /// The configuration types whose favicon was changed since the last save.
        /// </summary>
        private readonly HashSet<string> faviconModifiedTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Flag indicating that the favicon change message has been shown.
        /// </summary>
        private bool changeFaviconMessageShown;

        /// <summary>
        /// Container for non-control components; the context menus are created with it,
        /// BalloonHelper receives it when showing validation errors, and Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl mainTab;
        private System.Windows.Forms.TabPage generalTab;
        private System.Windows.Forms.TabPage searchTab;
        private System.Windows.Forms.TabPage managementTab;
        private System.Windows.Forms.TabPage browsingTab;
        private System.Windows.Forms.TabPage reportsTab;
        private System.Windows.Forms.TabPage componentsTab;
        private System.Windows.Forms.TabPage signinTab;
        private System.Windows.Forms.TabPage accessControlTab;
        private System.Windows.Forms.TabPage miscellaneousTab;
        private Daldalio.Adaxes.Web.UI.Configuration.Controls.FormMain.Reports.ReportsTabPane reportsTabPane;
        private Daldalio.Adaxes.Web.UI.Configuration.Controls.SignInPaneControl signInPaneControl;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.Button backupConfigurationButton;
        private System.Windows.Forms.Button restoreConfigurationButton;
        private System.Windows.Forms.GroupBox logoColorsGroupBox;
        private System.Windows.Forms.Label logoColorsLabel;
        private System.Windows.Forms.Button logoColorsConfigureButton;
        private System.Windows.Forms.GroupBox objectTypesGroupBox;
        private System.Windows.Forms.Label objectTypesLabel;
        private System.Windows.Forms.Button objectTypesConfigureButton;
        private System.Windows.Forms.GroupBox formsViewsGroupBox;
        private System.Windows.Forms.Label formsViewsLabel;
        private System.Windows.Forms.Button formsViewsConfigureButton;
        private System.Windows.Forms.GroupBox operationsGroupBox;
        private System.Windows.Forms.Label operationsLabel;
        private System.Windows.Forms.Button operationsConfigureButton;
        private System.Windows.Forms.GroupBox changeResetPasswordGroupBox;
        private System.Windows.Forms.Label changeResetPasswordLabel;
        private System.Windows.Forms.Button changeResetPasswordConfigureButton;
        private System.Windows.Forms.GroupBox executionLogGroupBox;
        private System.Windows.Forms.Label executionLogLabel;
        private System.Windows.Forms.Label executionLogTitleLabel;
        private System.Windows.Forms.RadioButton executionLogShowAlwaysRadioButton;
        private System.Windows.Forms.RadioButton executionLogShowOnlyErrorsRadioButton;
        private System.Windows.Forms.GroupBox gridColumnsGroupBox;
        private System.Windows.Forms.Label gridColumnsLabel;
        private System.Windows.Forms.Button gridColumnsConfigureButton;
        private System.Windows.Forms.GroupBox navigationBarGroupBox;
        private System.Windows.Forms.CheckBox browseButtonAndObjectPathsCheckBox;
        private System.Windows.Forms.Label browseButtonAndObjectPathsLabel;
        private System.Windows.Forms.CheckBox displayActiveDirectoryNodeCheckBox;
        private System.Windows.Forms.CheckBox displayBusinessUnitNodeCheckBox;
        private System.Windows.Forms.CheckBox searchDisableCheckBox;
        private System.Windows.Forms.Label searchDisableLabel;
        private System.Windows.Forms.TabControl searchTabControl;
        private System.Windows.Forms.TabPage simpleSearchTab;
        private System.Windows.Forms.TabPage alphabeticalSearchTab;
        private System.Windows.Forms.TabPage quickSearchTab;
        private System.Windows.Forms.Label simpleSearchPropertiesTitleLabel;
        private System.Windows.Forms.Label simpleSearchPropertiesLabel;
        private Daldalio.Adaxes.Web.UI.Configuration.Controls.ListViewEx simpleSearchObjectTypesList;
        private System.Windows.Forms.Label simpleSearchObjectTypesTitleLabel;
        private System.Windows.Forms.ContextMenuStrip searchObjectTypesListContextMenuStrip;
        private Daldalio.Adaxes.WinForms.Common.Controls.ListViewSelectAllStripMenuItem searchListViewSelectAllStripMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem searchListViewToggleStripMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem searchListViewCopyStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip searchPropertiesListContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem listBoxAddStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem listBoxDeleteStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator listBoxSeparatorMenuItem;
        private System.Windows.Forms.ToolStripMenuItem listBoxCopyStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip myPanelListContextMenuStrip;
        private Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem myPanelListViewCopyStripMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem myPanelListViewToggleStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator myPanelSeparatorMenuItem;
        private Daldalio.Adaxes.WinForms.Common.Controls.ListViewSelectAllStripMenuItem myPanelListViewSelectAllStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator separatorMenuItem;
        private System.Windows.Forms.Label simpleSearchObjectTypesLabel;
        private System.Windows.Forms.Button simpleSearchPropertiesDeleteButton;
        private System.Windows.Forms.Button simpleSearchPropertiesAddButton;
        private Daldalio.Adaxes.Web.UI.Configuration.Controls.ListBoxEx simpleSearchPropertiesListBox;
        private System.Windows.Forms.Label alphaSearchObjectTypesTitleLabel;
        private Daldalio.Adaxes.Web.UI.Configuration.Controls.ListViewEx alphaSearchObjectTypesList;
        private System.Windows.Forms.Label alphaSearchObjectTypesLabel;
        private System.Windows.Forms.Label quickSearchObjectTypesTitleLabel;
        private Daldalio.Adaxes.Web.UI.Configuration.Controls.ListViewEx quickSearchObjectTypesList;
        private System.Windows.Forms.Label quickSearchObjectTypesLabel;
        private System.Windows.Forms.GroupBox homePageGroupBox;
        private System.Windows.Forms.CheckBox homePageActionsCheckBox;
        private System.Windows.Forms.Label homePageActionsLabel;
        private System.Windows.Forms.Button homePageActionsConfigureButton;
        private System.Windows.Forms.CheckBox homePageBusinessUnitsCheckBox;
        private System.Windows.Forms.CheckBox homePageActiveDirectoryCheckBox;
        private System.Windows.Forms.Label homePageActiveDirectoryLabel;
        private System.Windows.Forms.Button homePageActiveDirectoryConfigureButton;
        private System.Windows.Forms.Label homePageLabel;
        private System.Windows.Forms.CheckBox homePageDisableCheckBox;
        private System.Windows.Forms.Label favoritesDisableLabel;
        private System.Windows.Forms.CheckBox favoritesDisableCheckBox;
        private System.Windows.Forms.Label basketDisableLabel;
        private System.Windows.Forms.CheckBox basketDisableCheckBox;
        private System.Windows.Forms.GroupBox pwdSelfServiceGroupBox;
        private System.Windows.Forms.CheckBox pwdSelfServiceDisableCheckBox;
        private System.Windows.Forms.Button pwdSelfServiceConfigButton;
        private System.Windows.Forms.Label pwdSelfServiceDisableLabel;
        private System.Windows.Forms.GroupBox myPanelGroupBox;
        private System.Windows.Forms.Label myPanelDescriptionLabel;
        private System.Windows.Forms.ListView myPanelList;
        private System.Windows.Forms.Label accessControlLabel1;
        private System.Windows.Forms.Label accessControlLabel2;
        private System.Windows.Forms.RadioButton accessControlAllowAllRadioButton;
        private System.Windows.Forms.RadioButton accessControlAllowSpecificRadioButton;
        private System.Windows.Forms.Label accessControlAllowSpecificUsersLabel;
        private System.Windows.Forms.TextBox accessControlAllowSpecificUsersTextBox;
        private System.Windows.Forms.Label accessControlAllowSpecificUsersExampleLabel;
        private System.Windows.Forms.Label accessControlAllowSpecificGroupsLabel;
        private System.Windows.Forms.TextBox accessControlAllowSpecificGroupsTextBox;
        private System.Windows.Forms.Label accessControlAllowSpecificGroupsExampleLabel;
        private System.Windows.Forms.RadioButton accessControlDenySpecificRadioButton;
        private System.Windows.Forms.Label accessControlDenySpecificUsersLabel;
        private System.Windows.Forms.TextBox accessControlDenySpecificUsersTextBox;
        private System.Windows.Forms.Label accessControlDenySpecificUsersExampleLabel;
        private System.Windows.Forms.Label accessControlDenySpecificGroupsLabel;
        private System.Windows.Forms.TextBox accessControlDenySpecificGroupsTextBox;
        private System.Windows.Forms.Label accessControlDenySpecificGroupsExampleLabel;
        private System.Windows.Forms.GroupBox footerGroupBox;
        private System.Windows.Forms.Label customizeFooterLabel;
        private System.Windows.Forms.Button customizeFooterButton;
        private System.Windows.Forms.GroupBox userImagesGroupBox;
        private System.Windows.Forms.CheckBox displayUserImagesCheckBox;
        private System.Windows.Forms.Label displayUserImagesLabel;
        private System.Windows.Forms.Label imageSizeLabel;
        private System.Windows.Forms.NumericUpDown imageWidthSpin;
        private System.Windows.Forms.Label xLabel;
        private System.Windows.Forms.NumericUpDown imageHeightSpin;
        private System.Windows.Forms.Label pixelsLabel;
        private System.Windows.Forms.GroupBox faviconGroupBox;
        private System.Windows.Forms.Label faviconLabel;
        private System.Windows.Forms.Label faviconPictureLabel;
        private System.Windows.Forms.Button changeFaviconButton;
        private System.Windows.Forms.Button resetToDefaultsFaviconButton;
        private System.Windows.Forms.Button applyToAllFaviconButton;
        private System.Windows.Forms.Panel miscPaneGap01Panel;
        private System.Windows.Forms.Panel miscPaneGap02Panel;
        private System.Windows.Forms.Panel miscPaneGap03Panel;
        private System.Windows.Forms.GroupBox helpSupportGroupBox;
        private System.Windows.Forms.Label customizeHelpSupportLabel;
        private System.Windows.Forms.Button customizeHelpSupportButton;
        /// <summary>
        /// Drop-down style header that selects the active configuration type; its click events are
        /// wired in InitializeComponent, while its SelectedConfigChanging and SelectedConfigChanged
        /// events are attached in Initialize.
        /// </summary>
        private Daldalio.Adaxes.Web.UI.Configuration.Controls.FormMain.TopMenuControl topMenu;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainForm"/> class.
        /// </summary>
        ///
        /// <exception cref="IOException">An I/O error occurs (e.g. file operations). </exception>
        public MainForm()
        {
            // Builds every control, wires the button and list handlers, and hooks Load to
            // mainForm_Load, which performs the first Initialize.
            this.InitializeComponent();
            // Leaves no tab selected (index -1), so that Initialize later selecting generalTab is
            // a real index change and raises SelectedIndexChanged.
            this.mainTab.SelectedTab = null;
            // A disabled page is the marker that its data has not been pushed into its controls
            // yet; OnMainTabOnSelectedIndexChanged loads a page and enables it on its first
            // selection.
            this.generalTab.Enabled =
                this.browsingTab.Enabled =
                this.managementTab.Enabled =
                this.searchTab.Enabled =
                this.reportsTab.Enabled =
                this.componentsTab.Enabled =
                this.signinTab.Enabled =
                this.accessControlTab.Enabled =
                this.miscellaneousTab.Enabled = false;
            // Removing the handler before adding it keeps it attached exactly once, so a selection
            // change never triggers the page load twice.
            this.mainTab.SelectedIndexChanged -= this.OnMainTabOnSelectedIndexChanged;
            this.mainTab.SelectedIndexChanged += this.OnMainTabOnSelectedIndexChanged;
        }

        /// <summary>
        /// Gets a value indicating the options for displaying a message box 
        /// that displays text messages in a right-to-left reading order on operating systems that are configured 
        /// for right-to-left languages
        /// </summary>
        ///
        /// <value>
        /// Defines the options for displaying a message box that displays text
        /// messages in a right-to-left reading order on operating systems that are configured for right-to-left
        /// languages.(Or zerro, if the UI is configured to a left-to-right language.)
        /// </value>
        public static MessageBoxOptions CurrentCultureMessageBoxOptions
        {
            // Computed on every read from the current culture rather than cached, and passed to
            // every MessageBox.Show in this form.
            get
            {
                // Starts with no flags; a left-to-right culture gets this zero value unchanged.
                var result = (MessageBoxOptions)0;
                if (CultureInfo.CurrentCulture.TextInfo.IsRightToLeft)
                {
                    // For a right-to-left culture both flags are set, so text is right-aligned and
                    // read right to left.
                    result |= MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;
                }

                return result;
            }
        }

        #region Event handlers

        #region TopMenuControl

        /// <summary>
        /// Attempt to change the active configuration.
        /// </summary>
        private void SelectedConfigChanging(object sender, CancelEventArgs eventArgs)
        {
            // Validation shows a balloon and switches to the offending tab on failure; cancelling
            // keeps the current configuration selected so the invalid values are not lost by the
            // switch.
            bool validated = this.ValidateData();

            // If validating succeeded, allow switching the configurations
            eventArgs.Cancel = !validated;
        }

        /// <summary>
        /// The active config is successfully changed.
        /// </summary>
        private void SelectedConfigChanged(object sender, EventArgs eventArgs)
        {
            // Runs while the configuration field still holds the previously selected
            // configuration, so control values are written into the configuration being left; only
            // then does configurationChanged replace the field and load the new one.
            this.UpdateData(true);
            // Reads the newly selected configuration from the top menu, loads its settings into
            // the controls and refreshes its favicon.
            this.configurationChanged();
        }

        /// <summary>
        /// The add new config button handler
        /// </summary>
        private void AddNewConfigItemClick(object sender, EventArgs eventArgs)
        {
            // Tool is applicable for IIS7+ and w32 based user interfaces only
            if (!IIS7Helper.DemandIIS7(this, this.Text + " - " + Strings.MissingDLLErrorCaptionText))
            {
                // Without the IIS support this tool needs, nothing is added.
                return;
            }

            // Invalid values on the current configuration stop the add before any dialog opens.
            if (!this.ValidateData())
            {
                return;
            }

            // A new configuration is attached to a site (NewConfigOnAccept passes data.SiteId), so
            // with no site found the user is told and nothing else happens.
            if (AuthSettingIISHelper.GetSiteInfos().Length < 1)
            {
                MessageBox.Show(
                    this,
                    Strings.CannotFindAnySiteErrorText,
                    this.Text + " - " + Strings.CannotFindAnySiteErrorCaptionText,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand,
                    MessageBoxDefaultButton.Button1,
                    CurrentCultureMessageBoxOptions);
                return;
            }

            // Pending edits are offered for saving first: Yes saves and stops if the save fails,
            // No continues with the edits unsaved, and Cancel aborts the add.
            if (this.IsModified())
            {
                DialogResult saveResult = MessageBox.Show(
                    Strings.ConfigurationSettingsModifiedMessage,
                    this.Text,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1,
                    MainForm.CurrentCultureMessageBoxOptions);

                // Any result other than Cancel and Yes, in practice No, falls through to the
                // dialog.
                switch (saveResult)
                {
                    case DialogResult.Cancel:
                        return;
                    case DialogResult.Yes:
                        if (!this.SaveSettings())
                        {
                            return;
                        }

                        // After a successful save the Apply button state is refreshed to reflect
                        // that nothing is pending.
                        this.UpdateApplyButtonState();
                        break;
                }
            }

            // The dialog performs the work by enumerating NewConfigOnAccept when the user accepts.
            using (var dialog = new NewConfigDialog())
            {
                dialog.AcceptDelegate = NewConfigOnAccept;
                var dialogResult = dialog.ShowDialog(this);
                // The manager and the form are re-initialized whatever the dialog result is, so
                // the top menu and controls match whatever the dialog did, even if it was closed
                // without OK.
                WebInterfaceConfigurationManager.Instance.Initialize(true);
                this.Initialize();
                if (dialogResult == DialogResult.OK)
                {
                    // Dialog data holds the type name chosen for the new configuration, used both
                    // in the message and to select it.
                    var data = dialog.GetDialogData();
                    // The OK/Cancel answer of this informational box is not used; the new
                    // configuration is selected either way.
                    MessageBox.Show(
                        this,
                        string.Format(
                                    FormatCulture,
                                    Strings.WebInterfaceAddedTemplate,
                                    data.ConfigurationType),
                        dialog.Text,
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1,
                        CurrentCultureMessageBoxOptions);
                    // Switching goes through the top menu's events, so SelectedConfigChanging
                    // validation and SelectedConfigChanged loading apply as for a manual switch.
                    this.topMenu.TryChangeCurrentConfigTo(data.ConfigurationType);
                }
            }

            // Runs on every path that reached the dialog, including a cancelled one.
            this.UpdateApplyButtonState();
        }

        /// <summary>
        /// A lazy step sequence for the new-configuration dialog: nothing runs until the dialog
        /// enumerates it, and each yielded null marks the end of one step with no error to report.
        /// It resolves the folder of the chosen base configuration and hands the new type, site and
        /// base folder to RestoreProgress.
        /// </summary>
        private static IEnumerable<IErrorInfo> NewConfigOnAccept(DialogData data)
        {
            var mgr = WebInterfaceConfigurationManager.Instance;
            // Step boundary after taking the manager instance.
            yield return null;
            // The configuration the new one is based on, looked up by its type name.
            var baseCfg = mgr.GetConfiguration(data.BaseConfigurationType);
            yield return null;
            // The folder of the base configuration, used as the source path for the scheduled
            // addition.
            var basePath = baseCfg.GetFolderPath();
            yield return null;

            // Schedule for later
            Settings.ConfigurationManager.RestoreProgress.AddConfig(
                data.ConfigurationType,
                null,
                data.SiteId,
                basePath,
                null);
            // Final step boundary after the addition has been scheduled.
            yield return null;
        }

        /// <summary>
        /// The remove config button handler
        /// </summary>
        private void RemoveConfigItemClick(object sender, EventArgs eventArgs)
        {
            // Tool is applicable for IIS7+ and w32 based user interfaces only
            if (!IIS7Helper.DemandIIS7(this, this.Text + " - " + Strings.MissingDLLErrorCaptionText))
            {
                // Without the IIS support this tool needs, nothing is removed.
                return;
            }

            // Invalid values on the current configuration stop the removal before any dialog
            // opens.
            if (!this.ValidateData())
            {
                return;
            }

            // Same save prompt as in AddNewConfigItemClick: Yes saves and stops on failure, No
            // continues unsaved, Cancel aborts.
            if (this.IsModified())
            {
                DialogResult saveResult = MessageBox.Show(
                    Strings.ConfigurationSettingsModifiedMessage,
                    this.Text,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1,
                    MainForm.CurrentCultureMessageBoxOptions);

                switch (saveResult)
                {
                    case DialogResult.Cancel:
                        return;
                    case DialogResult.Yes:
                        if (!this.SaveSettings())
                        {
                            return;
                        }

                        // After a successful save the Apply button state is refreshed to reflect
                        // that nothing is pending.
                        this.UpdateApplyButtonState();
                        break;
                }
            }

            // The dialog removes configurations by enumerating RemoveConfigsOnAccept when the user
            // accepts.
            using (var dialog = new RemoveConfigDialog())
            {
                // Captured before the dialog runs because Initialize below rebuilds the top menu
                // selection; it is used at the end to return to the configuration that was active.
                var initialType = this.configuration.ConfigurationType;
                dialog.AcceptDelegate = RemoveConfigsOnAccept;
                var dialogResult = dialog.ShowDialog(this);
                // The manager and the form are re-initialized whatever the dialog result is, so
                // removed configurations disappear from the menu before the result is checked.
                WebInterfaceConfigurationManager.Instance.Initialize(true);
                this.Initialize();
                if (dialogResult != DialogResult.OK)
                {
                    return;
                }

                var data = dialog.GetDialogData();
                // The remaining types plus the removed ones, merged case-insensitively without
                // duplicates, form the full set GetConfigurationTitle works with, so titles can
                // still be built for types the manager no longer holds.
                var types = WebInterfaceConfigurationManager.Instance
                                                            .Configurations
                                                            .Select(c => c.ConfigurationType)
                                                            .Union(data.RemovedTypes, TypeComparer)
                                                            .ToList();

                // A single removed type uses the single-item message template; several use the
                // list template below.
                if (data.RemovedTypes.Count < 2)
                {
                    MessageBox.Show(this, string.Format(
                                                    FormatCulture,
                                                    Strings.WebInterfaceSingleRemovedTemplate,
                                                    WebInterfaceConfiguration.GetConfigurationTitle(
                                                        data.RemovedTypes[0],
                                                        types)),
                        dialog.Text,
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Information,
                        MessageBoxDefaultButton.Button1,
                        CurrentCultureMessageBoxOptions);
                }
                else
                {
                    // Each removed title goes on its own line with an indent and dash; for removed
                    // types A and B the result is a newline, "    - A", a newline, "    - B".
                    var titles = string.Empty;
                    foreach (var t in data.RemovedTypes)
                    {
                        titles += Environment.NewLine + "    - " +
                                  WebInterfaceConfiguration.GetConfigurationTitle(t,
                                                                                  types);
                    }

                    MessageBox.Show(this, 
                                    string.Format(
                                                FormatCulture,
                                                Strings.WebInterfacesMultiRemovedTemplate,
                                                titles),
                                    dialog.Text,
                                    MessageBoxButtons.OKCancel,
                                    MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1,
                                    CurrentCultureMessageBoxOptions);
                }

                // Returns the menu to the configuration that was active before the dialog;
                // selection goes through the usual changing and changed events.
                this.topMenu.TryChangeCurrentConfigTo(initialType);
            }

            // Runs on the cancelled path as well as after the removal messages.
            this.UpdateApplyButtonState();
        }

        /// <summary>
        /// A lazy step sequence for the remove dialog: each removed type is removed in turn and a
        /// null is yielded after each, so the dialog advances one removal per step. An empty
        /// RemovedTypes list yields nothing.
        /// </summary>
        private static IEnumerable<IErrorInfo> RemoveConfigsOnAccept(RemoveConfigDialog.DialogData data)
        {
            if (data.RemovedTypes.Count >= 1)
            {
                var mgr = WebInterfaceConfigurationManager.Instance;
                // The outer wait cursor stays active across every yield, so it lasts for the whole
                // removal run.
                using (new WaitCursor())
                {
                    // Lazy query: GetConfiguration is called per type while the foreach runs,
                    // after earlier removals have happened, and types the manager does not know
                    // are skipped.
                    var types = data.RemovedTypes
                                    .Select(type => new {type, config = mgr.GetConfiguration(type)})
                                    .Where(a => a.config != null)
                                    .Select(a => a.type);
                    foreach (var type in types)
                    {
                        using (new WaitCursor())
                        {
                            // Removes the configuration of this type; the yield below then hands
                            // control back to the dialog before the next type.
                            Helper.RemoveConfig(type);
                            yield return null;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Loads the data of the selected tab page when it is shown for the first time.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="eventArgs">Event information.</param>
        private void OnMainTabOnSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            // An index of -1 occurs when SelectedTab is set to null in the constructor and in
            // Initialize; there is no page to load then.
            if (this.mainTab.SelectedIndex < 0)
            {
                return;
            }

            var curPage = this.mainTab.SelectedTab;
            // An enabled page has already been loaded, so later selections of it do nothing here.
            if (curPage == null || curPage.Enabled)
            {
                return;
            }

            // IsBusy stays raised for the whole load and is cleared at the end of this method.
            this.IsBusy = true;

            // Load data from the server using with(=this.SetDataToControls(curPage);) the wait cursor 
            // and don't let user in to show the tab until data has been loaded.
            using (new WaitCursor())
            {
                // Repaints the page before the possibly slow load from the server begins.
                curPage.Refresh();
                // Fills only this page's controls from the current configuration.
                this.SetDataToControls(curPage);
                // Enabling the page marks it as loaded, so later selections skip the load.
                curPage.Enabled = true;
            }

            // Cleared after the wait cursor is disposed.
            this.IsBusy = false;
        }

        /// <summary>
        /// Maps a tab page to its Update method in load direction (save = false); returns false,
        /// and loads nothing, for a page that is none of the nine main tabs.
        /// </summary>
        private bool SetDataToControls(TabPage page)
        {
            if (this.generalTab == page)
            {
                this.UpdateHomeSettings(false);
            }
            else if (this.browsingTab == page)
            {
                this.UpdateBrowsingSettings(false);
            }
            else if (this.managementTab == page)
            {
                this.UpdateManagementSettings(false);
            }
            else if (this.searchTab == page)
            {
                // Load property list (get properties from service only)
                this.configuration.ConfigurationSettings.SearchComponent.LoadDataFromService();
                // The search controls are filled only after the property data has been fetched
                // from the service.
                this.UpdateSearchComponent(false);
            }
            else if (this.reportsTab == page)
            {
                this.UpdateReportsComponent(false);
            }
            else if (this.componentsTab == page)
            {
                this.UpdateComponents(false);
            }
            else if (this.signinTab == page)
            {
                this.UpdateSignInTabPage(false);
            }
            else if (this.accessControlTab == page)
            {
                this.UpdateAccessControl(false);
            }
            else if (this.miscellaneousTab == page)
            {
                this.UpdateMiscellaneous(false);
            }
            else
            {
                // Only reached for a page outside the nine known tabs.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called when the form is loaded.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void mainForm_Load(object sender, EventArgs e)
        {
            // Fills the top menu, loads the selected configuration and selects generalTab, which
            // triggers the first page load.
            this.Initialize();
            // Moves focus to the configuration selector once loading is done.
            this.topMenu.Select();
        }

        /// <summary>
        /// Called when using search object types list context menu
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Cancel event information</param>
        private void searchObjectTypesListContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The same menu serves the simple, alphabetical and quick search lists, so the list
            // that opened it is taken from SourceControl.
            var listView = GetSourceListView(sender);

            // Opened from something that is not a list view, the menu items keep their previous
            // enabled state.
            if (listView == null)
            {
                return;
            }

            // Copy needs a focused item to act on.
            this.searchListViewCopyStripMenuItem.Enabled = (listView.FocusedItem != null);
            // Select All is disabled only when every item is already selected; with 5 items and 5
            // selected it is off, with 5 items and 3 selected it is on.
            this.searchListViewSelectAllStripMenuItem.Enabled = (listView.Items.Count != listView.SelectedItems.Count);
        }

        private void myPanelListContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // The list view that opened the My Panel menu, or null.
            var listView = GetSourceListView(sender);

            if (listView == null)
            {
                return;
            }

            // Toggle and Copy both need a focused item; Select All follows the same rule as in the
            // search menu.
            this.myPanelListViewToggleStripMenuItem.Enabled = (listView.FocusedItem != null);
            this.myPanelListViewCopyStripMenuItem.Enabled = (listView.FocusedItem != null);
            this.myPanelListViewSelectAllStripMenuItem.Enabled = (listView.Items.Count != listView.SelectedItems.Count);
        }

        /// <summary>
        /// Called when using property context menu "Copy".
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Click event information</param>
        private void listBoxCopyStripMenuItem_Click(object sender, EventArgs e)
        {
            // Joins the selected properties' display strings with line breaks; selecting "a" and
            // "b" copies "a", a newline, "b".
            StringBuilder stringBuilder = new StringBuilder();
            foreach (object item in this.simpleSearchPropertiesListBox.SelectedItems)
            {
                // A separator goes before every item except the first, so there is no trailing
                // line break.
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(Environment.NewLine);
                }
                stringBuilder.Append(item);
            }
            // Nothing selected leaves the clipboard untouched; Clipboard.SetText would reject an
            // empty string.
            if (stringBuilder.Length == 0)
            {
                return;
            }
            Clipboard.SetText(stringBuilder.ToString());
        }

        /// <summary>
        /// Called when the configuration back up button is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void backupConfigurationButton_Click(object sender, EventArgs e)
        {
            // Tool is applicable for IIS7+ and w32 based user interfaces only
            if (!IIS7Helper.DemandIIS7(this, this.Text + " - " + Strings.MissingDLLErrorCaptionText))
            {
                // Without the IIS support this tool needs, no backup is made.
                return;
            }

            // The wizard is disposed when it closes; its result is not checked.
            using (var wizard = new Wizards.BackupConfiguration.BackupConfigurationWizard())
            {
                if (wizard.StartPosition == FormStartPosition.CenterParent)
                {
                    // Centers the wizard over this form when it asks for CenterParent placement.
                    this.TuneCenterParent(wizard);
                }

                wizard.ShowDialog(this);
            }
        }

        /// <summary>
        /// Called when the configurations restore button is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void restoreConfigurationButton_Click(object sender, EventArgs e)
        {
            // Tool is applicable for IIS7+ and w32 based user interfaces only
            if (!IIS7Helper.DemandIIS7(this, this.Text + " - " + Strings.MissingDLLErrorCaptionText))
            {
                // Without the IIS support this tool needs, nothing is restored.
                return;
            }

            // A restore has no site to target when none is found, so the user is told and the
            // wizard is not opened.
            if (AuthSettingIISHelper.GetSiteInfos().Length < 1)
            {
                MessageBox.Show(
                    this,
                    Strings.CannotFindAnySiteErrorText,
                    this.Text + " - " + Strings.CannotFindAnySiteErrorCaptionText,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand,
                    MessageBoxDefaultButton.Button1,
                    CurrentCultureMessageBoxOptions);
                // Nothing is restored and the form is left as it was.
                return;
            }

            using (var wizard = new Wizards.RestoreConfiguration.RestoreConfigurationWizard())
            {
                // The wizard starts with the currently active configuration type proposed.
                wizard.DefaultConfigurationType = this.configuration.ConfigurationType;
                wizard.ShowDialog(this);
                // Cached favicon bytes may no longer match the restored files, so the cache is
                // emptied and each configuration reloads its favicon from disk on its next
                // selection.
                this.favIcons.Clear();
                // Reloads the menu and the controls from the manager after the wizard, whatever
                // its result.
                this.Initialize();
            }
        }

        /// <summary>
        /// Resets the active config to default.
        /// </summary>
        private void resetToDefaultButton_Click(object sender, EventArgs e)
        {
            // Yes, No and Cancel are offered; only Yes resets.
            DialogResult confirmed = MessageBox.Show(
                this.resources.GetString("configurationResetToDefaultConfirmation"),
                this.Text,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                CurrentCultureMessageBoxOptions);

            // The reset runs only after Yes, and the information entry is logged only when every
            // reset step reported success.
            if (confirmed == DialogResult.Yes && this.ResetToDefault())
            {
                ConfiguratorLogger.Log(MessageType.Information, this.resources.GetString("configurationResetToDefaultMessage"));
            }
        }

        /// <summary>
        /// Called when the online tutorials link is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void tutorialsLink_Click(object sender, EventArgs e)
        {
            // Opens the URL stored in the resources; if the entry is missing the resource key
            // itself is passed to Process.Start.
            Process.Start(this.resources.GetString("tutorialsLink.Url") ?? Fail("tutorialsLink.Url"));
        }

        /// <summary>
        /// Called when the open in browser link is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void openInBrowserLink_Click(object sender, EventArgs e)
        {
            // Tool is applicable for IIS7+ and w32 based user interfaces only
            if (!IIS7Helper.DemandIIS7(this, this.Text + " - " + Strings.MissingDLLErrorCaptionText))
            {
                // Without the IIS support this tool needs, no URL can be resolved.
                return;
            }

            // Use web site URL instead of the specific paths (ADAXES-6554)
            var folderPath = this.configuration.GetFolderPath();
            // The URL is resolved from the configuration's folder path.
            string url = AuthSettingIISHelper.GetUrl(folderPath);

            // A null or empty URL means none could be found for this configuration; a warning
            // names the configuration by its title.
            if (string.IsNullOrEmpty(url))
            {
                MessageBox.Show(
                    this,
                    string.Format(FormatCulture, Strings.CantFindUrlForWebInterfaceTextTemplate, this.configuration.Title),
                    Strings.CantFindUrlForWebInterfaceTextCaption,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1,
                    CurrentCultureMessageBoxOptions);
                return;
            }

            // Hands the URL to the shell, which opens it in the default browser.
            Process.Start(url);
        }

        /// <summary>
        /// Returns the resource key in place of a missing resource string.
        /// </summary>
        /// <param name="invalidKey">The key of the missing resource.</param>
        /// <returns>The key itself.</returns>
        private static string Fail(string invalidKey)
        {
            // Used as the right side of ?? after a resource lookup, so a missing resource yields
            // its key instead of null.
            return invalidKey;
        }

        #endregion
        #region Control events

        /// <summary>
        /// Called when the Homepage actions configure button is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void homePageActionsConfigureButton_Click(object sender, EventArgs e)
        {
            // The dialog receives the settings of the current configuration; its result is not
            // checked here.
            using (var dlg = new HomePageActionsDialog(this.configuration.ConfigurationSettings))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Called when the Homepage active directory configure button is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void homePageActiveDirectoryConfigureButton_Click(object sender, EventArgs e)
        {
            // The dialog gets the configuration type and the Active Directory panel settings of
            // the home component of the current configuration.
            using (
                var dlg =
                    new ConfigureActiveDirectoryPaneDialog(this.configuration.ConfigurationType,
                                                           this.configuration.ConfigurationSettings.HomeComponent
                                                               .ActiveDirectoryPanel))
            {
                // Shown without an owner; its result is not checked.
                dlg.ShowDialog();
            }
        }

        private void objectViewsTypesConfigureButton_Click(object sender, EventArgs e)
        {
            // Wired to objectTypesConfigureButton; the dialog receives the browse settings of the
            // current configuration.
            using (ConfigureObjectTypesDialog dlg = new ConfigureObjectTypesDialog(configuration.ConfigurationSettings.BrowseADSettings))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Called when the configure locations button is clicked.
        /// </summary>
        ///
        /// <param name="arg">Event information.</param>
        private void browsingConfigureButton_Click(object sender, EventArgs arg)
        {
            // Declared outside the using so it can be built under the wait cursor and shown after
            // the cursor is restored.
            ObjectsViewsSectionsDialog dlg;
            using (new WaitCursor())
            {
                // Fetching the service can be slow, hence the wait cursor; the empty callback
                // means nothing is done with anything GetService reports through it.
                var service =
                    WebInterfaceConfigurationManager.Instance.GetService(this.configuration.ConfigurationType,
                                                                         e => { });

                dlg = new ObjectsViewsSectionsDialog(
                    this.configuration.ConfigurationSettings,
                    service);
            }

            // Disposes the dialog after it closes; if its constructor threw, the exception leaves
            // the method before this point.
            using (dlg)
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Called when the configure management operations button is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void operationsConfigureButton_Click(object sender, EventArgs e)
        {
            // The dialog edits the operations settings of the current configuration; its result is
            // not checked.
            using (var dlg = new Dialogs.CustomizeOperations.CustomizationDialog(this.configuration.ConfigurationSettings.OperationsSettings))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Called when the configure change and reset password options button is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void changeResetPasswordConfigureButton_Click(object sender, EventArgs e)
        {
            // The dialog receives the password management settings of the current configuration.
            using (var dlg = new PasswordCustomizationDialog(this.configuration.ConfigurationSettings.PasswordManagement))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Called when the configure grid columns button is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void gridColumnsConfigureButton_Click(object sender, EventArgs e)
        {
            // The dialog receives the grid column collection of the current configuration.
            using (var dlg = new ConfigureColumnsDialog(this.configuration.ConfigurationSettings.GridSettings.Columns))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// This method redirects different <see langword="event"/>s to invoke <see cref="UpdateControls()"/> method.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void updateControlsEvent(object sender, EventArgs e)
        {
            // Shared handler for checkboxes, radio buttons and list selections whose state enables
            // or disables other controls.
            this.UpdateControls();
        }

        /// <summary>
        /// Handles the delete button click in the simple search properties box.
        /// </summary>
        private void simpleSearchPropertiesDeleteButton_Click(object sender, EventArgs e)
        {
            // Also reached from the Delete context menu item and its Delete shortcut, so an empty
            // selection is ignored without a prompt.
            if (this.simpleSearchPropertiesListBox.SelectedItems.Count == 0)
            {
                return;
            }

            // The plural confirmation text is used when more than one property is selected;
            // anything but Yes keeps the list unchanged.
            if (
                MessageBox.Show(
                    this.simpleSearchPropertiesListBox.SelectedItems.Count > 1
                        ? Strings.ConfirmPropertiesDeletion
                        : Strings.ConfirmPropertyDeletion,
                    Strings.ConfirmDeletion,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Warning,
                    MessageBoxDefaultButton.Button1,
                    CurrentCultureMessageBoxOptions) != DialogResult.Yes)
            {
                return;
            }

            // SelectedIndex gives the lowest selected index, so each pass removes the first
            // selected item; with items 1 and 3 selected, item 1 goes first, the former item 3
            // becomes index 2 and goes next.
            while (this.simpleSearchPropertiesListBox.SelectedItems.Count > 0)
            {
                this.simpleSearchPropertiesListBox.Items.RemoveAt(
                    this.simpleSearchPropertiesListBox.SelectedIndex);
            }

            // Focus returns to the list; the selection change from the removals has already
            // refreshed the Delete button through updateControlsEvent.
            this.simpleSearchPropertiesListBox.Focus();
        }

        /// <summary>
        /// Handles the add button click in the simple search properties box, opens "Add Property" window.
        /// </summary>
        private void simpleSearchPropertiesAddButton_Click(object sender, EventArgs arg)
        {
            // Declared outside the using so it can be built under the wait cursor and shown after
            // the cursor is restored.
            AddPropertyDialog dialog;
            using (new WaitCursor())
            {
                // Fetching the schema can be slow, hence the wait cursor; the empty callback means
                // nothing is done with anything reported through it.
                var schema = WebInterfaceConfigurationManager.Instance.GetServiceSchema(
                    this.configuration.ConfigurationType,
                    e => { });

                dialog = new AddPropertyDialog(schema);
            }

            using (dialog)
            {
                dialog.Title = this.resources.GetString("addColumnDialogTitle");
                // Only OK changes the list; any other result just refreshes the control states
                // below.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The list is matched by display name, so picking a property already listed
                    // only selects the existing entry instead of adding a duplicate.
                    int existingIndex = this.simpleSearchPropertiesListBox.FindStringExact(dialog.PropertyDisplayName);
                    int index = existingIndex;
                    if (index == -1)
                    {
                        // The new property is tied to the current configuration type and carries
                        // both the property name and its display name.
                        var property = new WebInterfacePropertySettings(this.configuration.ConfigurationType);
                        property.Name = dialog.PropertyName;
                        property.DisplayName = dialog.PropertyDisplayName;
                        // The list is sorted, so Add returns the item's sorted position; adding
                        // "b" to "a","c" returns 1.
                        index = this.simpleSearchPropertiesListBox.Items.Add(property);
                    }

                    // Clears the multi-selection first so only the added or found item ends up
                    // selected.
                    this.simpleSearchPropertiesListBox.SelectedItems.Clear();
                    this.simpleSearchPropertiesListBox.SelectedIndex = index;
                    this.simpleSearchPropertiesListBox.Focus();
                }
            }

            // Refreshes control states, including the Delete button, after the dialog closes.
            this.UpdateControls();
        }

        /// <summary>
        /// Called when the logo and colors configuration button is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void logoColorsConfigureButton_Click(object sender, EventArgs e)
        {
            // The dialog edits the brandable settings of the current configuration; its result is
            // not checked.
            using (var dlg = new LogoAndColorsDialog(this.configuration.ConfigurationSettings.BrandableSettings))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Called when the customise footer configuration button is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void customizeFooterButton_Click(object sender, EventArgs e)
        {
            // The dialog edits the page footer settings of the current configuration; its result
            // is not checked.
            using (var dlg = new CustomizeFooterDialog(this.configuration.ConfigurationSettings.PageFooter))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Called when change favicon button is clicked.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void changeFaviconButton_Click(object sender, EventArgs e)
        {
            // The informational message appears only after the first successful favicon change
            // while this form is open.
            if (this.ChangeFavicon() && !this.changeFaviconMessageShown)
            {
                MessageBox.Show(
                    this.resources.GetString("faviconChangeMessage"),
                    this.Text,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information,
                    MessageBoxDefaultButton.Button1,
                    CurrentCultureMessageBoxOptions);

                // Set once and never reset, so later changes in this session skip the message.
                this.changeFaviconMessageShown = true;
            }
        }

        /// <summary>
        /// Called when reset favicon button is clicked.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void resetToDefaultsFaviconButton_Click(object sender, EventArgs e)
        {
            // Yes, No and Cancel are offered; only Yes resets the favicon.
            DialogResult confirmed = MessageBox.Show(
                this.resources.GetString("faviconResetConfirmation"),
                this.Text,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                CurrentCultureMessageBoxOptions);

            // The information entry is logged only if both the reset on disk and the reload of the
            // file succeed.
            if (confirmed == DialogResult.Yes && this.ResetToDefaultFavicon())
            {
                ConfiguratorLogger.Log(MessageType.Information, this.resources.GetString("faviconResetMessage"));
            }
        }

        private void applyToAllFaviconButton_Click(object sender, EventArgs e)
        {
            // Writes go straight to disk here instead of waiting for Save, so they take effect
            // even if the form is later cancelled.
            bool saved;
            using (new WaitCursor())
            {
                // Uses the favicon bytes cached for the current configuration type and stops at
                // the first failed write.
                saved = this.SaveFaviconToAllWebInetrfaces();
            }

            if (saved)
            {
                // Logged only when every configuration received the favicon.
                ConfiguratorLogger.Log(MessageType.Information, Strings.SettingsAppliedToAllWebInterfaces);
            }
        }

        #endregion

        /// <summary>
        /// Saves the settings to the web interface configuration manager.<br />
        /// </summary>
        ///
        /// <returns>
        /// Boolean result of the validation processes.
        /// </returns>
        protected override bool SaveSettings()
        {
            // Validate the configuration settings before saving
            if (!this.ValidateData())
            {
                // A failed validation has already switched to the offending tab and shown a
                // balloon.
                return false;
            }

            // Save the settings
            var mgr = WebInterfaceConfigurationManager.Instance;
            // Configurations are saved before any favicon file is written, so a failed save writes
            // no favicon.
            if (!mgr.SaveConfigurations())
            {
                return false;
            }

            // Save the favicon files if modified
            byte[] favicon;
            // A favicon file is written only when it was changed, for each changed configuration
            // type, and only if non-empty bytes are cached.
            if (this.faviconModified)
            {
                foreach (var type in this.faviconModifiedTypes)
                {
                    // A configuration removed since its favicon was picked has no folder to write to.
                    if (mgr.GetConfiguration(type) != null &&
                        this.favIcons.TryGetValue(type, out favicon) &&
                        favicon != null &&
                        favicon.Length > 0 &&
                        !this.SaveFavicon(type, ref favicon))
                    {
                        // SaveFavicon clears faviconModified after each successful write, so the
                        // flag is set again to keep the failed favicon reported as pending by
                        // IsModified.
                        this.faviconModified = true;
                        // Leaves faviconModifiedTypes intact so the next save retries the same
                        // types.
                        return false;
                    }
                }
            }

            // Reached after every changed favicon was written or skipped, so the pending set is
            // emptied.
            this.faviconModifiedTypes.Clear();

            // Nothing is pending any more from the favicon side.
            this.faviconModified = false;
            return true;
        }

        /// <summary>
        /// Updates the specified user data.
        /// </summary>
        /// <param name="save">
        /// If <see langword="true"/> the object updates from controls; otherwise - vice versa.
        /// </param>
        /// <remarks>
        /// Does nothing if no configuration is selected.
        /// </remarks>
        protected override void UpdateData(bool save)
        {
            // With no configuration selected there is nothing to read from or write to.
            if (this.configuration == null)
            {
                return;
            }
            if (!save)
            {
                // IsBusy is raised only in the load direction, while the controls are being
                // filled.
                this.IsBusy = true;
            }

            // Each section is handled in both directions by the same method; the sign-in pane
            // comes last.
            this.UpdateHomeSettings(save);
            this.UpdateBrowsingSettings(save);
            this.UpdateManagementSettings(save);
            this.UpdateSearchComponent(save);
            this.UpdateReportsComponent(save);
            this.UpdateComponents(save);
            this.UpdateAccessControl(save);
            this.UpdateMiscellaneous(save);
            this.UpdateSignInTabPage(save);

            if (!save)
            {
                // After loading, enabled states are recomputed from the new checkbox and radio
                // values.
                this.UpdateControls();
                // Cleared only in the load direction, matching where it was raised.
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the favicon or the configurations are changed.
        /// </summary>
        protected override bool IsModified()
        {
            // Pending favicon changes count as modifications even when the manager reports no
            // configuration change.
            return this.faviconModified || WebInterfaceConfigurationManager.Instance.AreConfigurationsModified();
        }

        /// <summary>
        /// Rebuilds the top menu and reloads the selected configuration. Called on form load and
        /// after the add, remove and restore dialogs.
        /// </summary>
        private void Initialize()
        {
            // Detached so that repopulating the menu does not run validation and save-back for a
            // configuration that is being replaced.
            this.topMenu.SelectedConfigChanging -= this.SelectedConfigChanging;
            this.topMenu.SelectedConfigChanged -= this.SelectedConfigChanged;

            // Refills the menu from the manager; its resulting selection is what
            // configurationChanged reads below.
            this.topMenu.Initialize();

            // Reattached after the menu is filled, so later user switches are validated and saved
            // back.
            this.topMenu.SelectedConfigChanging += this.SelectedConfigChanging;
            this.topMenu.SelectedConfigChanged += this.SelectedConfigChanged;

            // Clears the tab selection so that selecting generalTab afterwards is a real index
            // change.
            this.mainTab.SelectedTab = null;
            // Loads the menu's selected configuration into the field and the controls.
            this.configurationChanged();
            // The sign-in pane receives this form as its IConfigurationContext.
            this.signInPaneControl.Initialize(this);
            // Raises SelectedIndexChanged; if the general page is still disabled, it is loaded and
            // enabled there.
            this.mainTab.SelectedTab = this.generalTab;
        }

        #region Data update methods

        /// <summary>
        /// True copies the three navigation checkboxes into the settings; false copies the settings
        /// into them.
        /// </summary>
        private void UpdateBrowsingSettings(bool save)
        {
            if (save)
            {
                // Each checkbox maps directly to its setting, without inversion.
                this.configuration.ConfigurationSettings.DisplayBrowseControls = this.browseButtonAndObjectPathsCheckBox.Checked;
                this.configuration.ConfigurationSettings.DisplayBrowseActiveDirectoryNode = this.displayActiveDirectoryNodeCheckBox.Checked;
                this.configuration.ConfigurationSettings.DisplayBrowseBusinessUnitsNode = this.displayBusinessUnitNodeCheckBox.Checked;
            }
            else
            {
                // Load direction; the two node checkboxes are enabled or disabled later by
                // UpdateControls according to the first one.
                this.browseButtonAndObjectPathsCheckBox.Checked = this.configuration.ConfigurationSettings.DisplayBrowseControls;
                this.displayActiveDirectoryNodeCheckBox.Checked = this.configuration.ConfigurationSettings.DisplayBrowseActiveDirectoryNode;
                this.displayBusinessUnitNodeCheckBox.Checked = this.configuration.ConfigurationSettings.DisplayBrowseBusinessUnitsNode;

            }
        }

        /// <summary>
        /// The execution log choice is stored as one flag: ShowAlwaysExecutionLog is true only when
        /// the "show always" radio button is checked.
        /// </summary>
        private void UpdateManagementSettings(bool save)
        {
            if (save)
            {
                this.configuration.ConfigurationSettings.ShowAlwaysExecutionLog = this.executionLogShowAlwaysRadioButton.Checked;
            }
            else
            {
                // Checking one radio button unchecks the other in the same group box, so exactly
                // one is set on load.
                if (this.configuration.ConfigurationSettings.ShowAlwaysExecutionLog)
                {
                    this.executionLogShowAlwaysRadioButton.Checked = true;
                }
                else
                {
                    this.executionLogShowOnlyErrorsRadioButton.Checked = true;
                }
            }
        }

        /// <summary>
        /// Moves the search settings between the settings object and the three search tabs; the
        /// properties list is rebuilt wholesale in both directions.
        /// </summary>
        private void UpdateSearchComponent(bool save)
        {
            if (save)
            {
                // The checkbox means disabled, so its value is inverted into Enabled.
                this.configuration.ConfigurationSettings.SearchComponent.Enabled = !this.searchDisableCheckBox.Checked;

                // The stored property list is replaced by the list box contents, in the list box's
                // sorted order.
                this.configuration.ConfigurationSettings.SearchComponent.SimpleSearchProperties.Clear();
                foreach (WebInterfacePropertySettings property in this.simpleSearchPropertiesListBox.Items)
                {
                    this.configuration.ConfigurationSettings.SearchComponent.SimpleSearchProperties.Add(property);
                }

                // Items whose Tag is not a search object type set are skipped.
                foreach (ListViewItem item in this.simpleSearchObjectTypesList.Items)
                {
                    WebInterfaceSearchObjectTypeSetSettings searchObjectTypeSet =
                        item.Tag as WebInterfaceSearchObjectTypeSetSettings;

                    if (searchObjectTypeSet != null)
                    {
                        searchObjectTypeSet.Visible = item.Checked;
                        // The second column's Tag carries the default flag placed there by
                        // AddSearchObjectTypeItem.
                        searchObjectTypeSet.Default = Convert.ToBoolean(item.SubItems[1].Tag, CultureInfo.CurrentCulture);
                    }
                }

                // Same copy for the alphabetical search list.
                foreach (ListViewItem item in this.alphaSearchObjectTypesList.Items)
                {
                    WebInterfaceSearchObjectTypeSetSettings searchObjectTypeSet =
                        item.Tag as WebInterfaceSearchObjectTypeSetSettings;

                    if (searchObjectTypeSet != null)
                    {
                        searchObjectTypeSet.Visible = item.Checked;
                        searchObjectTypeSet.Default = Convert.ToBoolean(item.SubItems[1].Tag, CultureInfo.CurrentCulture);
                    }
                }

                // Same copy for the quick search list.
                foreach (ListViewItem item in this.quickSearchObjectTypesList.Items)
                {
                    WebInterfaceSearchObjectTypeSetSettings searchObjectTypeSet =
                        item.Tag as WebInterfaceSearchObjectTypeSetSettings;

                    if (searchObjectTypeSet != null)
                    {
                        searchObjectTypeSet.Visible = item.Checked;
                        searchObjectTypeSet.Default = Convert.ToBoolean(item.SubItems[1].Tag, CultureInfo.CurrentCulture);
                    }
                }
            }
            else
            {
                // Disabled
                this.searchDisableCheckBox.Checked = !this.configuration.ConfigurationSettings.SearchComponent.Enabled;

                // The list box is emptied first so reloading never duplicates entries.
                this.simpleSearchPropertiesListBox.Items.Clear();
                foreach (WebInterfacePropertySettings property in this.configuration.ConfigurationSettings.SearchComponent.SimpleSearchProperties)
                {
                    this.simpleSearchPropertiesListBox.Items.Add(property);
                }

                // Simple Search
                this.simpleSearchObjectTypesList.Items.Clear();

                foreach (WebInterfaceSearchObjectTypeSetSettings searchObjectTypeSet in this.configuration.ConfigurationSettings.SearchComponent.SimpleSearchObjectTypeSets)
                {
                    AddSearchObjectTypeItem(this.simpleSearchObjectTypesList, searchObjectTypeSet);
                }

                // Alphabetical Search
                this.alphaSearchObjectTypesList.Items.Clear();

                foreach (WebInterfaceSearchObjectTypeSetSettings searchObjectTypeSet in this.configuration.ConfigurationSettings.SearchComponent.AplhabeticalSearchObjectTypeSets)
                {
                    AddSearchObjectTypeItem(this.alphaSearchObjectTypesList, searchObjectTypeSet);
                }

                // Quick Search
                this.quickSearchObjectTypesList.Items.Clear();
                foreach (WebInterfaceSearchObjectTypeSetSettings searchObjectTypeSet in this.configuration.ConfigurationSettings.SearchComponent.QuickSearchObjectTypeSets)
                {
                    AddSearchObjectTypeItem(this.quickSearchObjectTypesList, searchObjectTypeSet);
                }
            }
        }

        /// <summary>
        /// Moves the home page settings; the disable checkbox is inverted against
        /// HomeComponent.Enabled while the three pane checkboxes map directly.
        /// </summary>
        private void UpdateHomeSettings(bool save)
        {
            if (save)
            {
                // Checked "disable" means HomeComponent.Enabled becomes false.
                this.configuration.ConfigurationSettings.HomeComponent.Enabled = !this.homePageDisableCheckBox.Checked;
                this.configuration.ConfigurationSettings.HomeComponent.ActionsPaneVisible = this.homePageActionsCheckBox.Checked;
                this.configuration.ConfigurationSettings.HomeComponent.ActiveDirectoryPaneVisible = this.homePageActiveDirectoryCheckBox.Checked;
                this.configuration.ConfigurationSettings.HomeComponent.BusinessUnitsPaneVisible = this.homePageBusinessUnitsCheckBox.Checked;
            }
            else
            {
                // Load direction: Enabled false shows as a checked disable box.
                this.homePageDisableCheckBox.Checked = !this.configuration.ConfigurationSettings.HomeComponent.Enabled;
                this.homePageActionsCheckBox.Checked = this.configuration.ConfigurationSettings.HomeComponent.ActionsPaneVisible;
                this.homePageActiveDirectoryCheckBox.Checked = this.configuration.ConfigurationSettings.HomeComponent.ActiveDirectoryPaneVisible;
                this.homePageBusinessUnitsCheckBox.Checked = this.configuration.ConfigurationSettings.HomeComponent.BusinessUnitsPaneVisible;
            }
        }

        /// <summary>
        /// Delegates both directions to the reports pane, passing the reports component of the
        /// current configuration.
        /// </summary>
        private void UpdateReportsComponent(bool fromControls)
        {
            if (fromControls)
            {
                reportsTabPane.GetDataFromControls(configuration.ConfigurationSettings.ReportsComponent);
            }
            else
            {
                reportsTabPane.SetData(configuration.ConfigurationSettings.ReportsComponent);
            }
        }

        /// <summary>
        /// Moves the component settings between the settings object and the components tab; the My
        /// Panel list is rebuilt from scratch on load.
        /// </summary>
        private void UpdateComponents(bool save)
        {
            if (save)
            {
                // These three checkboxes map directly to Enabled, without the inversion used for
                // search and home.
                this.configuration.ConfigurationSettings.BasketComponent.Enabled = this.basketDisableCheckBox.Checked;
                this.configuration.ConfigurationSettings.MyFavoritesComponent.Enabled = this.favoritesDisableCheckBox.Checked;
                this.configuration.ConfigurationSettings.PasswordSelfService.Enabled = this.pwdSelfServiceDisableCheckBox.Checked;

                // Each My Panel item's checked state is written back to the component object kept
                // in its Tag.
                foreach (ListViewItem listItem in this.myPanelList.Items)
                {
                    WebInterfaceComponentSettings componentSettings = listItem.Tag as WebInterfaceComponentSettings;
                    if (componentSettings != null)
                    {
                        componentSettings.Enabled = listItem.Checked;
                    }
                }
            }
            else
            {
                this.basketDisableCheckBox.Checked = this.configuration.ConfigurationSettings.BasketComponent.Enabled;
                this.favoritesDisableCheckBox.Checked = this.configuration.ConfigurationSettings.MyFavoritesComponent.Enabled;
                this.pwdSelfServiceDisableCheckBox.Checked = this.configuration.ConfigurationSettings.PasswordSelfService.Enabled;

                // Emptied first so reloading never duplicates entries.
                this.myPanelList.Items.Clear();
                // Six components are added in a fixed order whose image indexes 0 to 5 match the
                // image order built in CreateMyPanelImageList.
                this.AddMyPanelComponent("MyProperties", this.configuration.ConfigurationSettings.MyPropertiesComponent,
                                         0);
                this.AddMyPanelComponent("MyTeam", this.configuration.ConfigurationSettings.MyTeamComponent, 1);
                this.AddMyPanelComponent("MyDepartment", this.configuration.ConfigurationSettings.MyDepartmentComponent,
                                         2);
                this.AddMyPanelComponent("MyManagedObjects",
                                         this.configuration.ConfigurationSettings.MyManagedObjectsComponent, 3);
                this.AddMyPanelComponent("MyApprovals", this.configuration.ConfigurationSettings.ApprovalsComponent, 4);
                this.AddMyPanelComponent("MySettings", this.configuration.ConfigurationSettings.MySettingsComponent, 5);
            }
        }

        /// <summary>
        /// Moves the access control settings; all four name lists are saved whatever mode is
        /// chosen, so names typed for an unselected mode are kept.
        /// </summary>
        private void UpdateAccessControl(bool save)
        {
            if (save)
            {
                // The checked radio button picks the authorization type; with neither specific
                // option checked it falls back to AllowAllUsers.
                if (this.accessControlAllowSpecificRadioButton.Checked)
                {
                    this.configuration.AuthorizationSettings.AuthorizationType =
                        WebInterfaceAuthorizationType.AllowSpecificOnly;
                }
                else if (this.accessControlDenySpecificRadioButton.Checked)
                {
                    this.configuration.AuthorizationSettings.AuthorizationType =
                        WebInterfaceAuthorizationType.DenyScpecific;
                }
                else
                {
                    this.configuration.AuthorizationSettings.AuthorizationType =
                        WebInterfaceAuthorizationType.AllowAllUsers;
                }

                // Each list is cleared and refilled from its comma-separated text box.
                this.configuration.AuthorizationSettings.AllowUsers.Clear();
                this.configuration.AuthorizationSettings.AllowUsers.AddRange(
                    GetStringListFromText(this.accessControlAllowSpecificUsersTextBox.Text));

                this.configuration.AuthorizationSettings.AllowGroups.Clear();
                this.configuration.AuthorizationSettings.AllowGroups.AddRange(
                    GetStringListFromText(this.accessControlAllowSpecificGroupsTextBox.Text));

                this.configuration.AuthorizationSettings.DenyUsers.Clear();
                this.configuration.AuthorizationSettings.DenyUsers.AddRange(
                    GetStringListFromText(this.accessControlDenySpecificUsersTextBox.Text));

                this.configuration.AuthorizationSettings.DenyGroups.Clear();
                this.configuration.AuthorizationSettings.DenyGroups.AddRange(
                    GetStringListFromText(this.accessControlDenySpecificGroupsTextBox.Text));
            }
            else
            {
                // Any type other than the two specific ones checks the allow-all button.
                if (this.configuration.AuthorizationSettings.AuthorizationType ==
                    WebInterfaceAuthorizationType.AllowSpecificOnly)
                {
                    this.accessControlAllowSpecificRadioButton.Checked = true;
                }
                else if (this.configuration.AuthorizationSettings.AuthorizationType ==
                         WebInterfaceAuthorizationType.DenyScpecific)
                {
                    this.accessControlDenySpecificRadioButton.Checked = true;
                }
                else
                {
                    this.accessControlAllowAllRadioButton.Checked = true;
                }

                // Lists are shown as comma-separated text, the inverse of GetStringListFromText.
                this.accessControlAllowSpecificUsersTextBox.Text =
                    GetTextFromStringList(this.configuration.AuthorizationSettings.AllowUsers);
                this.accessControlAllowSpecificGroupsTextBox.Text =
                    GetTextFromStringList(this.configuration.AuthorizationSettings.AllowGroups);
                this.accessControlDenySpecificUsersTextBox.Text =
                    GetTextFromStringList(this.configuration.AuthorizationSettings.DenyUsers);
                this.accessControlDenySpecificGroupsTextBox.Text =
                    GetTextFromStringList(this.configuration.AuthorizationSettings.DenyGroups);
            }
        }

        /// <summary>
        /// Moves the user photo settings between the settings object and the checkbox and two spin
        /// boxes.
        /// </summary>
        private void UpdateMiscellaneous(bool save)
        {
            if (save)
            {
                this.configuration.ConfigurationSettings.UserPhotos.Enabled =
                    this.displayUserImagesCheckBox.Checked;
                // The spin values are decimals cut to int; their Minimum is 1.
                this.configuration.ConfigurationSettings.UserPhotos.Width = (int)this.imageWidthSpin.Value;
                this.configuration.ConfigurationSettings.UserPhotos.Height = (int)this.imageHeightSpin.Value;
            }
            else
            {
                this.displayUserImagesCheckBox.Checked = this.configuration.ConfigurationSettings.UserPhotos.Enabled;

                // Maximum is raised to the stored width when it exceeds 100, because assigning a
                // Value above Maximum throws; a stored width of 120 sets Maximum to 120.
                this.imageWidthSpin.Maximum = Math.Max(100, this.configuration.ConfigurationSettings.UserPhotos.Width);
                this.imageWidthSpin.Value = this.configuration.ConfigurationSettings.UserPhotos.Width;

                // Same guard for the height spin box.
                this.imageHeightSpin.Maximum = Math.Max(100, this.configuration.ConfigurationSettings.UserPhotos.Height);
                this.imageHeightSpin.Value = this.configuration.ConfigurationSettings.UserPhotos.Height;
            }
        }

        private void UpdateSignInTabPage(bool saveFromControls)
        {
            // The sign-in pane handles both directions itself.
            this.signInPaneControl.UpdateData(saveFromControls);
        }

        #endregion

        #region Favicon

        /// <summary>
        /// Writes the given bytes to the favicon file path of the given configuration type; any
        /// failure is logged and returns false instead of throwing.
        /// </summary>
        private bool SaveFavicon(string type, ref byte[] favicon)
        {
            // The manager decides where each type's favicon file lives.
            string faviconFile = WebInterfaceConfigurationManager.GetFavIconFilePath(type);
            try
            {
                // File.Create overwrites an existing file, so the new bytes replace the old
                // favicon.
                using (var stream = File.Create(faviconFile))
                {
                    stream.Write(favicon, 0, favicon.Length);
                    stream.Flush();
                }
            }
            catch (Exception errMsg)
            {
                // A missing resource template falls back to its key through Fail.
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    this.resources.GetString("errorSavingFaviconTemplate") ?? Fail("errorSavingFaviconTemplate"),
                    errMsg.Message);

                ConfiguratorLogger.Log(MessageType.Error, message);
                return false;
            }

            // Clears the form-wide flag after each successful write; SaveSettings sets it again if
            // a later type fails.
            this.faviconModified = false;
            return true;
        }

        /// <summary>
        /// Reads a favicon file, caches its bytes under the current configuration type and shows it
        /// scaled in faviconPictureLabel; with no path, the current type's own favicon file is
        /// read.
        /// </summary>
        private bool LoadFavicon(string filePath = null)
        {
            // Cleared first so a failed load leaves no stale image on screen.
            faviconPictureLabel.Image = null;
            var faviconFile = filePath;
            if (string.IsNullOrEmpty(faviconFile))
            {
                faviconFile = WebInterfaceConfigurationManager.GetFavIconFilePath(this.configuration.ConfigurationType);
            }
            try
            {
                var favicon = File.ReadAllBytes(faviconFile);
                // Bytes from a user-chosen file are cached here too, so they become the bytes
                // SaveSettings writes for this type.
                this.favIcons[this.configuration.ConfigurationType] = favicon;
                // The temporary image is disposed after scaling; only the scaled copy is kept on
                // the label.
                using (Image img = ImageHelper.GetImage(ref favicon))
                {
                    // Scaled to the label's size, which InitializeComponent sets to 16 by 16.
                    var scaled = ImageHelper.ScaleImage(img, faviconPictureLabel.Width, faviconPictureLabel.Height);
                    faviconPictureLabel.Image = scaled;
                }
            }
            catch (FileNotFoundException e)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    this.resources.GetString("faviconNotFoundTemplate") ?? Fail("faviconNotFoundTemplate"),
                    e.Message);
                // A null cache entry makes configurationChanged read the file from disk again on
                // the next selection.
                this.favIcons[this.configuration.ConfigurationType] = null;
                ConfiguratorLogger.Log(MessageType.Error, message);
                return false;
            }
            catch (Exception e)
            {
                string message = string.Format(
                    CultureInfo.CurrentCulture,
                    this.resources.GetString("faviconLoadingErrorTemplate") ?? Fail("faviconLoadingErrorTemplate"),
                    e.Message);
                // Same null marker for any other load error, so the next selection retries from
                // disk.
                this.favIcons[this.configuration.ConfigurationType] = null;
                ConfiguratorLogger.Log(MessageType.Error, message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the favicon cached for the current type to every configuration the manager holds,
        /// writing each file immediately.
        /// </summary>
        private bool SaveFaviconToAllWebInetrfaces()
        {
            byte[] favicon;
            // With nothing cached for the current type there is nothing to copy, and false is
            // returned.
            if (!this.favIcons.TryGetValue(this.configuration.ConfigurationType, out favicon))
            {
                return false;
            }

            foreach (WebInterfaceConfiguration webInterfaceCfg in WebInterfaceConfigurationManager.Instance.Configurations)
            {
                // Stops at the first failed write; files already written for earlier
                // configurations stay written.
                if (!this.SaveFavicon(webInterfaceCfg.ConfigurationType, ref favicon))
                {
                    return false;
                }

                // Each type's cache entry now holds the same bytes that were written.
                this.favIcons[webInterfaceCfg.ConfigurationType] = favicon;
            }

            return true;
        }

        private bool ResetToDefaultFavicon()
        {
            // The manager restores the default favicon file on disk for the current type.
            if (!WebInterfaceConfigurationManager.ResetFavIcon(this.configuration.ConfigurationType))
            {
                return false;
            }

            // Reloads from the current type's favicon path so the cache and the picture show the
            // restored file.
            return this.LoadFavicon();
        }

        private bool ChangeFavicon()
        {
            // Only a file picked with OK and loaded successfully marks the favicon as changed.
            using (var dialog = new OpenFileDialog())
            {
                // The file filter text comes from the form resources.
                dialog.Filter = this.resources.GetString("faviconFileFilter");
                if (dialog.ShowDialog() == DialogResult.OK && this.LoadFavicon(dialog.FileName))
                {
                    this.faviconModified = true;
                    // Records the type so SaveSettings writes this favicon later.
                    this.faviconModifiedTypes.Add(this.configuration.ConfigurationType);
                    return true;
                }
            }

            return false;
        }

        #endregion


        /// <summary>
        /// Updates the state of the controls on the forms, e.g. checkbox states.
        /// </summary>
        private void UpdateControls()
        {
            // Recomputes which controls are enabled from the current checkbox, radio and selection
            // states; safe to call repeatedly since it only sets properties.
            this.searchTabControl.Enabled = !this.searchDisableCheckBox.Checked;
            // Delete needs at least one selected property.
            this.simpleSearchPropertiesDeleteButton.Enabled = (this.simpleSearchPropertiesListBox.SelectedIndex != -1);

            this.homePageActionsCheckBox.Enabled = !this.homePageDisableCheckBox.Checked;
            // The actions Configure button needs the actions pane checked and the home page not
            // disabled.
            this.homePageActionsConfigureButton.Enabled = this.homePageActionsCheckBox.Checked && !this.homePageDisableCheckBox.Checked;
            this.homePageActiveDirectoryCheckBox.Enabled = !this.homePageDisableCheckBox.Checked;
            this.homePageActiveDirectoryConfigureButton.Enabled = this.homePageActiveDirectoryCheckBox.Checked &&
                                                             !this.homePageDisableCheckBox.Checked;
            this.homePageBusinessUnitsCheckBox.Enabled = !this.homePageDisableCheckBox.Checked;

            // Both node checkboxes are usable only while the browse controls checkbox is checked.
            this.displayActiveDirectoryNodeCheckBox.Enabled = this.browseButtonAndObjectPathsCheckBox.Checked;
            this.displayBusinessUnitNodeCheckBox.Enabled = this.browseButtonAndObjectPathsCheckBox.Checked;

            ListViewItem selectedListViewItem = null;
            if (this.myPanelList.SelectedItems.Count > 0)
            {
                selectedListViewItem = this.myPanelList.SelectedItems[0];
            }
            // The selected My Panel item's Name is its resource key, so its description is looked
            // up as key + ".Description"; with no selection the label's default text is shown.
            this.myPanelDescriptionLabel.Text = selectedListViewItem != null ? this.resources.GetString(selectedListViewItem.Name + ".Description") : this.resources.GetString("myPanelDescriptionLabel.Text");

            bool isDisabled = this.pwdSelfServiceDisableCheckBox.Checked;
            // The configure button follows the checkbox directly, so it is enabled exactly when
            // the checkbox is checked.
            this.pwdSelfServiceConfigButton.Enabled = isDisabled;

            // Access Control
            this.accessControlAllowSpecificUsersTextBox.Enabled = this.accessControlAllowSpecificRadioButton.Checked;
            // Each name box is usable only under its own radio button; the boxes keep their text
            // when disabled.
            this.accessControlAllowSpecificGroupsTextBox.Enabled = this.accessControlAllowSpecificRadioButton.Checked;
            this.accessControlDenySpecificUsersTextBox.Enabled = this.accessControlDenySpecificRadioButton.Checked;
            this.accessControlDenySpecificGroupsTextBox.Enabled = this.accessControlDenySpecificRadioButton.Checked;

            // The size controls follow the display images checkbox.
            bool isEnabled = this.displayUserImagesCheckBox.Checked;
            this.imageSizeLabel.Enabled = isEnabled;
            this.imageWidthSpin.Enabled = isEnabled;
            this.xLabel.Enabled = isEnabled;
            this.imageHeightSpin.Enabled = isEnabled;
            this.pixelsLabel.Enabled = isEnabled;

            // Reset to defaults is offered only when a configuration is selected and it has a
            // default configuration object.
            this.topMenu.ResetToDefaultsEnabled = this.configuration != null && this.configuration.DefaultConfigurationObject != null;
        }

        /// <summary>
        /// Creates and initializes the <see cref="System.Windows.Forms.ImageList" /> control 
        /// which displays the <see cref="System.Windows.Forms.ListView" /> items. 
        /// </summary>
        /// <exception cref="System.OutOfMemoryException">
        /// There is not enough memory to continue the execution of the program
        /// </exception>
        /// <returns>The new instance of the <see cref="System.Windows.Forms.ImageList" />. </returns>
        private static ImageList CreateMyPanelImageList()
        {
            // Builds a new list with the six My Panel images; it is called once for SmallImageList
            // and once for LargeImageList, so each list gets its own instance.
            ImageList imageList = new ImageList();
            try
            {
                Image[] images =
                    new[]
                        {
                            ResourceRetriever.GetImageResource("myproperties.small.png"),
                            ResourceRetriever.GetImageResource("myteam.small.png"), ResourceRetriever.GetImageResource("mydepartment.small.png"),
                            ResourceRetriever.GetImageResource("mymanagedobjects.small.png"), ResourceRetriever.GetImageResource("myapprovals.small.png"),
                            ResourceRetriever.GetImageResource("mysettings.small.png")
                        };

                int height = 0;
                int width = 0;
                foreach (Image image in images)
                {
                    if (height < image.Height)
                    {
                        height = image.Height;
                    }
                    if (width < image.Width)
                    {
                        width = image.Width;
                    }
                }
                // Images are stored at the system's small icon size with 32-bit color.
                imageList.ImageSize = SystemInformation.SmallIconSize;
                imageList.ColorDepth = ColorDepth.Depth32Bit;
                imageList.TransparentColor = Color.Transparent;
                // Image indexes follow this array order: 0 MyProperties through 5 MySettings,
                // matching AddMyPanelComponent calls.
                imageList.Images.AddRange(images);
            }
            catch
            {
                // On any failure the partly built list is disposed before the exception
                // propagates.
                imageList.Dispose();
                throw;
            }

            return imageList;
        }

        /// <summary>
        /// Adds a new element to MyPanel list. 
        /// The key name of the <paramref name="component"/> enabled state for the MyPanel list item.
        /// </summary>
        /// <param name="resourceKey">element name</param>
        /// <param name="component">the component</param>
        /// <param name="imageIndex">item image index value</param>
        private void AddMyPanelComponent(string resourceKey, WebInterfaceComponentSettings component, int imageIndex)
        {
            // The display text comes from the Strings resources under the same key that becomes
            // the item's Name.
            ListViewItem listItem = new ListViewItem(Strings.ResourceManager.GetString(resourceKey));
            listItem.Checked = component.Enabled;
            listItem.Name = resourceKey;
            // The component object in Tag is what UpdateComponents writes the checked state back
            // to.
            listItem.Tag = component;
            listItem.ImageIndex = imageIndex;
            this.myPanelList.Items.Add(listItem);
        }

        private static ListView GetSourceListView(object source)
        {
            // Returns null when the sender is not a context menu strip or the menu was not opened
            // from a ListView.
            var contextMenuStrip = source as ContextMenuStrip;
            return (contextMenuStrip == null) ? null : contextMenuStrip.SourceControl as ListView;
        }

        /// <summary>
        /// Gets the selected configuration.
        /// </summary>
        /// <returns>The selected configuration or <see langword="null"/>, if none is selected.</returns>
        private WebInterfaceConfiguration GetSelectedConfiguration()
        {
            // A null or empty menu selection yields null instead of a lookup.
            var selected = this.topMenu.SelectedConfigurationType;
            return String.IsNullOrEmpty(selected)
                ? null
                : WebInterfaceConfigurationManager.Instance.GetConfiguration(selected);
        }

        /// <summary>
        /// Called whenever the active configuration may differ: after a menu switch, in Initialize
        /// and after a reset.
        /// </summary>
        private void configurationChanged()
        {
            // The field is replaced before UpdateData(false), so the controls receive the new
            // configuration's settings.
            this.configuration = this.GetSelectedConfiguration();
            this.UpdateData(false);
            // With no configuration selected the favicon picture is left as it was.
            if (this.configuration == null)
            {
                return;
            }
            // A type not yet in the cache loads its favicon from disk.
            if (!this.favIcons.ContainsKey(this.configuration.ConfigurationType))
            {
                this.LoadFavicon(null);
            }
            else
            {
                var favicon = this.favIcons[this.configuration.ConfigurationType];
                // A null or empty cached entry marks an earlier failed load or an empty file, so
                // the file is read again.
                if (favicon == null || favicon.Length < 1)
                {
                    this.LoadFavicon(null);
                }
                else
                {
                    // Otherwise the cached bytes are shown, which may be a picked favicon not yet
                    // saved to disk.
                    using (Image img = ImageHelper.GetImage(ref favicon))
                    {
                        var scaled = ImageHelper.ScaleImage(img, faviconPictureLabel.Width, faviconPictureLabel.Height);
                        faviconPictureLabel.Image = scaled;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the search object type item.
        /// </summary>
        /// <param name="listView">The list view.</param>
        /// <param name="searchObjectTypeSet">The search object type set.</param>
        private static void AddSearchObjectTypeItem(ListView listView, WebInterfaceSearchObjectTypeSetSettings searchObjectTypeSet)
        {
            // The item text is the set's name and its checkbox reflects Visible.
            ListViewItem item = new ListViewItem(searchObjectTypeSet.Name);
            item.Checked = searchObjectTypeSet.Visible;
            item.Tag = searchObjectTypeSet;

            ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
            // The default flag is kept as a boxed bool in the second column's Tag and read back
            // with Convert.ToBoolean on save.
            subItem.Tag = searchObjectTypeSet.Default;
            item.SubItems.Add(subItem);

            listView.Items.Add(item);
        }

        /// <summary>
        /// Converts a list of string to a form text in which the strings are separated by a comma.
        /// </summary>
        ///
        /// <param name="list">The list of strings.</param>
        ///
        /// <returns>The string of entered strings separated by a comma.</returns>
        private static string GetTextFromStringList(IList<string> list)
        {
            // Joins entries with ", ": ["a", "b"] gives "a, b", and an empty list gives an empty
            // string.
            StringBuilder builder = new StringBuilder();
            foreach (string listEntry in list)
            {
                // A separator goes before every entry except the first.
                if (builder.Length != 0)
                {
                    builder.Append(", ");
                }

                builder.Append(listEntry);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Converts a form text in which the strings are separated by a comma to a list of string.
        /// </summary>
        ///
        /// <param name="text">A string containing the desired strings separated by a comma.</param>
        ///
        /// <returns>The list of entered strings.</returns>
        private static IList<string> GetStringListFromText(string text)
        {
            // Splits on commas, trims each piece and drops empty ones: " a, ,b ," gives ["a",
            // "b"].
            var list = new List<string>();

            foreach (string values in text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string trimmed = values.Trim();
                // Pieces made only of spaces are dropped after trimming.
                if (trimmed.Length > 0)
                {
                    list.Add(trimmed);
                }
            }

            return list;
        }

        /// <summary>
        /// Checks if the all fields on the configuration form are filled in correctly.
        /// </summary>
        ///
        /// <returns>
        /// Boolean result of the validation processes.
        /// </returns>
        private bool ValidateData()
        {
            // Checks access control, then search, then miscellaneous, stopping at the first
            // failure so only one tab switch and one balloon happen.
            if (!this.ValidateAccessControls())
            {
                return false;
            }

            if (!this.ValidateSearchControls())
            {
                return false;
            }

            if (!this.ValidateMiscellaneousControls())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the search controls contain correct values.
        /// </summary>
        ///
        /// <returns>
        /// Boolean result of the responsive validation processes.
        /// </returns>
        private bool ValidateSearchControls()
        {
            // Search is disabled
            if(this.searchDisableCheckBox.Checked)
            {
                // Disabled search needs no object types or properties.
                return true;
            }

            // No object types?
            if (this.simpleSearchObjectTypesList.CheckedItems.Count < 1)
            {
                // Switch to result page
                this.mainTab.SelectedTab = this.searchTab;
                // Shows the simple search sub-tab so the balloon points at a visible list.
                this.searchTabControl.SelectedTab = this.simpleSearchTab;

                // Inform the user
                BalloonHelper.ShowBalloon(this.simpleSearchObjectTypesList, this.components, ToolTipIcon.Error, Strings.SimpleSearchAbsentObjectTypeTitle, Strings.SimpleSearchAbsentObjectTypeMessage);

                return false;
            }

            // No properties?
            if (this.simpleSearchPropertiesListBox.Items.Count < 1)
            {
                // Switch to result page
                this.mainTab.SelectedTab = this.searchTab;
                // Same tab switch for the missing properties case.
                this.searchTabControl.SelectedTab = this.simpleSearchTab;

                // Inform the user
                BalloonHelper.ShowBalloon(this.simpleSearchPropertiesListBox, this.components, ToolTipIcon.Error, Strings.SimpleSearchAbsentPropertyTitle, Strings.SimpleSearchAbsentPropertyMessage);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the miscellaneous controls contain correct values.
        /// </summary>
        ///
        /// <returns>
        /// Boolean result of the responsive validation processes.
        /// </returns>
        private bool ValidateMiscellaneousControls()
        {
            // Height is checked first; if it fails the width spin box is not validated.
            if (!this.imageHeightSpin.Validate() || !this.imageWidthSpin.Validate())
            {
                // Shows the tab holding the spin boxes.
                this.mainTab.SelectedTab = this.miscellaneousTab;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the all access control edit boxes contain correct values.
        /// </summary>
        ///
        /// <returns>
        /// Boolean result of the responsive validation processes.
        /// </returns>
        private bool ValidateAccessControls()
        {
            // Stays false unless every check below passes.
            bool validated = false;

            IList<string> groups = null;
            IList<string> principals = null;

            // The two lists are read only for the checked specific mode; in allow-all mode both
            // stay null and the checks below are skipped.
            if (this.accessControlAllowSpecificRadioButton.Checked)
            {
                principals = GetStringListFromText(this.accessControlAllowSpecificUsersTextBox.Text);
                groups = GetStringListFromText(this.accessControlAllowSpecificGroupsTextBox.Text);
            }
            else if (this.accessControlDenySpecificRadioButton.Checked)
            {
                principals = GetStringListFromText(this.accessControlDenySpecificUsersTextBox.Text);
                groups = GetStringListFromText(this.accessControlDenySpecificGroupsTextBox.Text);
            }

            string head = null;
            string text = null;
            Control control = null;

            // Both lists empty in a specific mode is an error reported on the users box of that
            // mode.
            if (principals != null && principals.Count == 0 && groups != null && groups.Count == 0)
            {
                control = this.accessControlAllowSpecificRadioButton.Checked ? this.accessControlAllowSpecificUsersTextBox : this.accessControlDenySpecificUsersTextBox;
                head = this.resources.GetString("unspecifiedValue");
                text = this.resources.GetString("unspecifiedUserNamesErrorMessage");
            }
            else
            {
                // Users may be in NTLM or Kerberos style; the first invalid name is put into the
                // message.
                if (principals != null && !ValidatePrincipals(principals, PrincipalStyle.Ntlm | PrincipalStyle.Kerberos, out string invalidPrincipal))
                {
                    control = this.accessControlAllowSpecificRadioButton.Checked ? this.accessControlAllowSpecificUsersTextBox : this.accessControlDenySpecificUsersTextBox;
                    head = this.resources.GetString("invalidValue");
                    text = string.Format(CultureInfo.CurrentCulture, this.resources.GetString("invalidUserNameErrorMessageTemplate") ?? Fail("invalidUserNameErrorMessageTemplate"), invalidPrincipal);
                }
                else if (groups != null && !ValidatePrincipals(groups, PrincipalStyle.Ntlm, out invalidPrincipal))
                {
                    control = this.accessControlAllowSpecificRadioButton.Checked ? this.accessControlAllowSpecificGroupsTextBox : this.accessControlDenySpecificGroupsTextBox;
                    head = this.resources.GetString("invalidValue");
                    text = string.Format(CultureInfo.CurrentCulture, this.resources.GetString("invalidGroupNameErrorMessageTemplate") ?? Fail("invalidGroupNameErrorMessageTemplate"), invalidPrincipal);
                }
                else
                {
                    // Allow-all mode reaches this branch too, since both lists are null.
                    validated = true;
                }
            }

            if (!validated)
            {
                // On failure the access control tab is shown and the balloon is attached to the
                // box holding the offending value.
                this.mainTab.SelectedTab = this.accessControlTab;
                BalloonHelper.ShowBalloon(
                    control,
                    this.components,
                    ToolTipIcon.Error,
                    head,
                    text);
            }

            return validated;
        }

        /// <summary>
        /// Validates the principles.
        /// </summary>
        /// <param name="principals">The list of principles.</param>
        /// <param name="allowedStyle">The allowed principal style.</param>
        /// <param name="invalidPrincipal">The value of an invalid principal or <see langword="null"/>.</param>
        /// <returns>Returns <see langword="true"/>, if every principal is of a valid name style; otherwise <see langword="false"/>.</returns>
        private static bool ValidatePrincipals(IList<string> principals, PrincipalStyle allowedStyle, out string invalidPrincipal)
        {
            // Returns on the first name that cannot be parsed or whose style is not in the allowed
            // mask; an empty list is valid.
            invalidPrincipal = null;
            foreach (var principal in principals)
            {
                PrincipalCracker cracker;
                try
                {
                    // A FormatException from parsing counts as an invalid name.
                    cracker = new PrincipalCracker(principal);
                }
                catch (FormatException)
                {
                    invalidPrincipal = principal;
                    return false;
                }

                // Styles are bit flags, so any overlap with allowedStyle accepts the name.
                if ((cracker.Style & allowedStyle) == 0)
                {
                    invalidPrincipal = principal;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resets the current web interface configuration to default.
        /// </summary>
        /// <returns><see langword="true"/>, if every reset step succeeded; otherwise <see langword="false"/>.</returns>
        private bool ResetToDefault()
        {
            // Runs every reset step even after one fails; each failure only turns the result
            // false.
            var cfgType = this.configuration.ConfigurationType;
            var mgr = WebInterfaceConfigurationManager.Instance;
            bool succsess = mgr.ResetToDefault(cfgType);

            // Reads the selected configuration again through the top menu after the manager's
            // reset.
            var site = this.GetSelectedConfiguration();
            // Captured before the authentication change below, so it can be written back to the
            // web config if that change throws.
            bool autologon = site.ConfigurationSettings.AutoLogon.Enabled;

            // Reset favicon settings
            if (!WebInterfaceConfigurationManager.ResetFavIcon(cfgType))
            {
                succsess = false;
            }

            try
            {
                // Reset auto-login
                AuthSettingIISHelper.SetAuthSetting(
                    mgr,
                    site,
                    false);
            }
            catch (Exception errMsg)
            {
                // On failure the captured autologon value is written back to the web config and
                // the error is logged.
                AuthSettingIISHelper.SetAutologonInWebConfig(
                    mgr,
                    site,
                    autologon);
                ConfiguratorLogger.Log(MessageType.Error, errMsg);
                succsess = false;
            }

            // Dropping the cached favicon makes configurationChanged reload the reset file from
            // disk.
            this.favIcons.Remove(cfgType);

            // Reload search settings
            site.ConfigurationSettings.SearchComponent.LoadDataFromService();
            // Reloads the reset settings into the controls and the favicon picture.
            this.configurationChanged();

            return succsess;
        }

        /// <summary>
        /// Getter for the current context.
        /// </summary>
        /// <returns>The delegate returns selected configuration type in the drop down list control.</returns>
        public WebInterfaceConfiguration GetCurrentConfiguration()
        {
            // Reads from the top menu each time rather than returning the configuration field.
            return this.GetSelectedConfiguration();
        }

        /// <summary>
        /// Called when the customise help and support links button is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void customizeHelpSupportButton_Click(
          object sender, EventArgs e)
        {
            // This dialog receives the whole configuration object rather than a settings section.
            using (var dlg = new CustomizeHelpAndSupportLinksDialog(
      this.configuration))
            {
                dlg.ShowDialog();
            }
        }

        /// <summary>
        /// Called when the PwdSelfService configure button is clicked.
        /// </summary>
        ///
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event information.</param>
        private void pwdSelfServiceConfigButton_Click(
          object sender, EventArgs e)
        {
            using (var dlg = new Forms.Dialogs.SelfPasswordReset.ConfigureSelfPasswordResetDialog())
            {
                // The settings are copied into the dialog and copied back only when the dialog
                // returns OK.
                dlg.SetData(this.configuration.ConfigurationSettings.PasswordSelfService);
                var dialogResult = dlg.ShowDialog(this);

                if (dialogResult != DialogResult.OK)
                    return;

                // The Apply button state is refreshed after the accepted changes are copied back.
                dlg.GetDataFromControls(this.configuration.ConfigurationSettings.PasswordSelfService);
                this.UpdateApplyButtonState();
            }
        }

        public void ContextChangeHandler()
        {
            // Refreshes the buttons through UpdateButtons.
            UpdateButtons();
        }

        protected override void Dispose(bool disposing)
        {
            // The component container, including the context menus created with it, is disposed
            // before the base form.
            if (disposing && (this.components != null))
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, sets layout from literals and resource entries, and wires the
        /// button, list and top menu click handlers; the top menu's SelectedConfigChanging and
        /// SelectedConfigChanged events are attached later in Initialize, and Load is hooked last
        /// so mainForm_Load runs the first Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.Icon = ResourceRetriever.GetIconResource("Application.ico");
            this.components = new System.ComponentModel.Container();
            this.mainTab = new System.Windows.Forms.TabControl();
            this.generalTab = new System.Windows.Forms.TabPage();
            this.logoColorsGroupBox = new System.Windows.Forms.GroupBox();
            this.logoColorsConfigureButton = new System.Windows.Forms.Button();
            this.logoColorsLabel = new System.Windows.Forms.Label();
            this.searchTab = new System.Windows.Forms.TabPage();
            this.searchTabControl = new System.Windows.Forms.TabControl();
            this.simpleSearchTab = new System.Windows.Forms.TabPage();
            this.simpleSearchObjectTypesLabel = new System.Windows.Forms.Label();
            this.simpleSearchObjectTypesList = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ListViewEx();
            this.separatorMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.searchObjectTypesListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.searchListViewCopyStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem();
            this.searchListViewToggleStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem();
            this.searchListViewSelectAllStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewSelectAllStripMenuItem();
            this.searchPropertiesListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.listBoxAddStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listBoxDeleteStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listBoxSeparatorMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.listBoxCopyStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.myPanelListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.myPanelListViewCopyStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem();
            this.myPanelListViewToggleStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewToggleStripMenuItem();
            this.myPanelSeparatorMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.myPanelListViewSelectAllStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewSelectAllStripMenuItem();
            this.simpleSearchObjectTypesTitleLabel = new System.Windows.Forms.Label();
            this.simpleSearchPropertiesTitleLabel = new System.Windows.Forms.Label();
            this.simpleSearchPropertiesDeleteButton = new System.Windows.Forms.Button();
            this.simpleSearchPropertiesAddButton = new System.Windows.Forms.Button();
            this.simpleSearchPropertiesListBox = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ListBoxEx();
            this.simpleSearchPropertiesLabel = new System.Windows.Forms.Label();
            this.alphabeticalSearchTab = new System.Windows.Forms.TabPage();
            this.alphaSearchObjectTypesTitleLabel = new System.Windows.Forms.Label();
            this.alphaSearchObjectTypesList = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ListViewEx();
            this.alphaSearchObjectTypesLabel = new System.Windows.Forms.Label();
            this.quickSearchTab = new System.Windows.Forms.TabPage();
            this.quickSearchObjectTypesTitleLabel = new System.Windows.Forms.Label();
            this.quickSearchObjectTypesList = new Daldalio.Adaxes.Web.UI.Configuration.Controls.ListViewEx();
            this.quickSearchObjectTypesLabel = new System.Windows.Forms.Label();
            this.searchDisableLabel = new System.Windows.Forms.Label();
            this.searchDisableCheckBox = new System.Windows.Forms.CheckBox();
            this.managementTab = new System.Windows.Forms.TabPage();
            this.homePageGroupBox = new System.Windows.Forms.GroupBox();
            this.homePageActionsCheckBox = new System.Windows.Forms.CheckBox();
            this.homePageActionsLabel = new System.Windows.Forms.Label();
            this.homePageActionsConfigureButton = new System.Windows.Forms.Button();
            this.homePageBusinessUnitsCheckBox = new System.Windows.Forms.CheckBox();
            this.homePageActiveDirectoryCheckBox = new System.Windows.Forms.CheckBox();
            this.homePageActiveDirectoryLabel = new System.Windows.Forms.Label();
            this.homePageActiveDirectoryConfigureButton = new System.Windows.Forms.Button();
            this.homePageLabel = new System.Windows.Forms.Label();
            this.homePageDisableCheckBox = new System.Windows.Forms.CheckBox();
            this.browsingTab = new System.Windows.Forms.TabPage();
            this.objectTypesGroupBox = new System.Windows.Forms.GroupBox();
            this.objectTypesLabel = new System.Windows.Forms.Label();
            this.objectTypesConfigureButton = new System.Windows.Forms.Button();
            this.formsViewsGroupBox = new System.Windows.Forms.GroupBox();
            this.formsViewsConfigureButton = new System.Windows.Forms.Button();
            this.formsViewsLabel = new System.Windows.Forms.Label();
            this.operationsGroupBox = new System.Windows.Forms.GroupBox();
            this.operationsConfigureButton = new System.Windows.Forms.Button();
            this.operationsLabel = new System.Windows.Forms.Label();
            this.changeResetPasswordGroupBox = new System.Windows.Forms.GroupBox();
            this.changeResetPasswordConfigureButton = new System.Windows.Forms.Button();
            this.changeResetPasswordLabel = new System.Windows.Forms.Label();
            this.executionLogGroupBox = new System.Windows.Forms.GroupBox();
            this.executionLogLabel = new System.Windows.Forms.Label();
            this.executionLogTitleLabel = new System.Windows.Forms.Label();
            this.executionLogShowAlwaysRadioButton = new System.Windows.Forms.RadioButton();
            this.executionLogShowOnlyErrorsRadioButton = new System.Windows.Forms.RadioButton();
            this.gridColumnsGroupBox = new System.Windows.Forms.GroupBox();
            this.gridColumnsLabel = new System.Windows.Forms.Label();
            this.gridColumnsConfigureButton = new System.Windows.Forms.Button();
            this.navigationBarGroupBox = new System.Windows.Forms.GroupBox();
            this.browseButtonAndObjectPathsCheckBox = new System.Windows.Forms.CheckBox();
            this.browseButtonAndObjectPathsLabel = new System.Windows.Forms.Label();
            this.displayActiveDirectoryNodeCheckBox = new System.Windows.Forms.CheckBox();
            this.displayBusinessUnitNodeCheckBox = new System.Windows.Forms.CheckBox();
            this.reportsTab = new System.Windows.Forms.TabPage();
            this.reportsTabPane = new Daldalio.Adaxes.Web.UI.Configuration.Controls.FormMain.Reports.ReportsTabPane();
            this.componentsTab = new System.Windows.Forms.TabPage();
            this.signinTab = new System.Windows.Forms.TabPage();
            this.signInPaneControl = new Daldalio.Adaxes.Web.UI.Configuration.Controls.SignInPaneControl();
            this.favoritesDisableLabel = new System.Windows.Forms.Label();
            this.favoritesDisableCheckBox = new System.Windows.Forms.CheckBox();
            this.basketDisableLabel = new System.Windows.Forms.Label();
            this.basketDisableCheckBox = new System.Windows.Forms.CheckBox();
            this.pwdSelfServiceGroupBox = new System.Windows.Forms.GroupBox();
            this.pwdSelfServiceDisableCheckBox = new System.Windows.Forms.CheckBox();
            this.pwdSelfServiceDisableLabel = new System.Windows.Forms.Label();
            this.pwdSelfServiceConfigButton = new System.Windows.Forms.Button();
            this.myPanelGroupBox = new System.Windows.Forms.GroupBox();
            this.myPanelDescriptionLabel = new System.Windows.Forms.Label();
            this.myPanelList = new System.Windows.Forms.ListView();
            this.accessControlTab = new System.Windows.Forms.TabPage();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            this.backupConfigurationButton = new System.Windows.Forms.Button();
            this.restoreConfigurationButton = new System.Windows.Forms.Button();
            this.accessControlLabel1 = new System.Windows.Forms.Label();
            this.accessControlLabel2 = new System.Windows.Forms.Label();
            this.accessControlAllowAllRadioButton = new System.Windows.Forms.RadioButton();
            this.accessControlAllowSpecificRadioButton = new System.Windows.Forms.RadioButton();
            this.accessControlAllowSpecificUsersLabel = new System.Windows.Forms.Label();
            this.accessControlAllowSpecificUsersTextBox = new System.Windows.Forms.TextBox();
            this.accessControlAllowSpecificUsersExampleLabel = new System.Windows.Forms.Label();
            this.accessControlAllowSpecificGroupsLabel = new System.Windows.Forms.Label();
            this.accessControlAllowSpecificGroupsTextBox = new System.Windows.Forms.TextBox();
            this.accessControlAllowSpecificGroupsExampleLabel = new System.Windows.Forms.Label();
            this.accessControlDenySpecificRadioButton = new System.Windows.Forms.RadioButton();
            this.accessControlDenySpecificUsersLabel = new System.Windows.Forms.Label();
            this.accessControlDenySpecificUsersTextBox = new System.Windows.Forms.TextBox();
            this.accessControlDenySpecificUsersExampleLabel = new System.Windows.Forms.Label();
            this.accessControlDenySpecificGroupsLabel = new System.Windows.Forms.Label();
            this.accessControlDenySpecificGroupsTextBox = new System.Windows.Forms.TextBox();
            this.accessControlDenySpecificGroupsExampleLabel = new System.Windows.Forms.Label();
            this.miscellaneousTab = new System.Windows.Forms.TabPage();
            this.footerGroupBox = new System.Windows.Forms.GroupBox();
            this.customizeFooterLabel = new System.Windows.Forms.Label();
            this.customizeFooterButton = new System.Windows.Forms.Button();
            this.userImagesGroupBox = new System.Windows.Forms.GroupBox();
            this.displayUserImagesCheckBox = new System.Windows.Forms.CheckBox();
            this.displayUserImagesLabel = new System.Windows.Forms.Label();
            this.imageSizeLabel = new System.Windows.Forms.Label();
            this.imageWidthSpin = new System.Windows.Forms.NumericUpDown();
            this.xLabel = new System.Windows.Forms.Label();
            this.imageHeightSpin = new System.Windows.Forms.NumericUpDown();
            this.pixelsLabel = new System.Windows.Forms.Label();
            this.faviconGroupBox = new System.Windows.Forms.GroupBox();
            this.faviconLabel = new System.Windows.Forms.Label();
            this.faviconPictureLabel = new System.Windows.Forms.Label();
            this.changeFaviconButton = new System.Windows.Forms.Button();
            this.resetToDefaultsFaviconButton = new System.Windows.Forms.Button();
            this.applyToAllFaviconButton = new System.Windows.Forms.Button();
            this.miscPaneGap01Panel = new System.Windows.Forms.Panel();
            this.miscPaneGap02Panel = new System.Windows.Forms.Panel();
            this.miscPaneGap03Panel = new System.Windows.Forms.Panel();
            this.helpSupportGroupBox = new System.Windows.Forms.GroupBox();
            this.customizeHelpSupportLabel = new System.Windows.Forms.Label();
            this.customizeHelpSupportButton = new System.Windows.Forms.Button();
            this.topMenu = new Daldalio.Adaxes.Web.UI.Configuration.Controls.FormMain.TopMenuControl();
            this.mainTab.SuspendLayout();
            this.generalTab.SuspendLayout();
            this.logoColorsGroupBox.SuspendLayout();
            this.objectTypesGroupBox.SuspendLayout();
            this.formsViewsGroupBox.SuspendLayout();
            this.operationsGroupBox.SuspendLayout();
            this.changeResetPasswordGroupBox.SuspendLayout();
            this.executionLogGroupBox.SuspendLayout();
            this.gridColumnsGroupBox.SuspendLayout();
            this.searchTab.SuspendLayout();
            this.searchTabControl.SuspendLayout();
            this.simpleSearchTab.SuspendLayout();
            this.searchObjectTypesListContextMenuStrip.SuspendLayout();
            this.searchPropertiesListContextMenuStrip.SuspendLayout();
            this.myPanelListContextMenuStrip.SuspendLayout();
            this.alphabeticalSearchTab.SuspendLayout();
            this.quickSearchTab.SuspendLayout();
            this.managementTab.SuspendLayout();
            this.browsingTab.SuspendLayout();
            this.footerGroupBox.SuspendLayout();
            this.userImagesGroupBox.SuspendLayout();
            this.faviconGroupBox.SuspendLayout();
            this.homePageGroupBox.SuspendLayout();
            this.reportsTab.SuspendLayout();
            this.reportsTabPane.SuspendLayout();
            this.componentsTab.SuspendLayout();
            this.signinTab.SuspendLayout();
            this.signInPaneControl.SuspendLayout();
            this.pwdSelfServiceGroupBox.SuspendLayout();
            this.myPanelGroupBox.SuspendLayout();
            this.accessControlTab.SuspendLayout();
            this.miscellaneousTab.SuspendLayout();
            this.miscPaneGap01Panel.SuspendLayout();
            this.miscPaneGap02Panel.SuspendLayout();
            this.miscPaneGap03Panel.SuspendLayout();
            this.helpSupportGroupBox.SuspendLayout();
            this.customizeHelpSupportLabel.SuspendLayout();
            this.customizeHelpSupportButton.SuspendLayout();
            this.topMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // topMenu
            // 
            this.topMenu.Name = "topMenu";
            this.topMenu.Dock = System.Windows.Forms.DockStyle.Top;
            this.topMenu.Height = 55;
            this.topMenu.TabStop = true;
            this.topMenu.TutorialsClicked += this.tutorialsLink_Click;
            this.topMenu.ResetToDefaultsClicked += this.resetToDefaultButton_Click;
            this.topMenu.OpenInBrowserClicked += this.openInBrowserLink_Click;
            this.topMenu.AddNewItemClicked += this.AddNewConfigItemClick;
            this.topMenu.RemoveItemClicked += this.RemoveConfigItemClick;
            // 
            // mainTab
            // 
            this.mainTab.Controls.Add(this.generalTab);
            this.mainTab.Controls.Add(this.browsingTab);
            this.mainTab.Controls.Add(this.managementTab);
            this.mainTab.Controls.Add(this.searchTab);
            this.mainTab.Controls.Add(this.reportsTab);
            this.mainTab.Controls.Add(this.componentsTab);
            this.mainTab.Controls.Add(this.signinTab);
            this.mainTab.Controls.Add(this.accessControlTab);
            this.mainTab.Controls.Add(this.miscellaneousTab);
            this.mainTab.Location = new System.Drawing.Point(7, 45);
            this.mainTab.Name = "mainTab";
            this.mainTab.SelectedIndex = 0;
            this.mainTab.Size = new System.Drawing.Size(655, 379);
            this.mainTab.TabIndex = 3;
            // 
            // generalTab
            // 
            this.generalTab.Controls.Add(this.logoColorsGroupBox);
            this.generalTab.Controls.Add(this.homePageGroupBox);
            this.generalTab.Location = new System.Drawing.Point(4, 22);
            this.generalTab.Name = "generalTab";
            this.generalTab.Padding = new System.Windows.Forms.Padding(3);
            this.generalTab.Size = new System.Drawing.Size(647, 353);
            this.generalTab.TabIndex = 0;
            this.generalTab.Text = this.resources.GetString("generalTab.Text");
            this.generalTab.UseVisualStyleBackColor = true;
            // 
            // logoColorsGroupBox
            // 
            this.logoColorsGroupBox.Controls.Add(this.logoColorsConfigureButton);
            this.logoColorsGroupBox.Controls.Add(this.logoColorsLabel);
            this.logoColorsGroupBox.Location = new System.Drawing.Point(9, 16);
            this.logoColorsGroupBox.Name = "logoColorsGroupBox";
            this.logoColorsGroupBox.Size = new System.Drawing.Size(626, 66);
            this.logoColorsGroupBox.TabIndex = 1;
            this.logoColorsGroupBox.TabStop = false;
            this.logoColorsGroupBox.Text = this.resources.GetString("logoColorsGroupBox.Text");
            // 
            // logoColorsLabel
            // 
            this.logoColorsLabel.Location = new System.Drawing.Point(11, 27);
            this.logoColorsLabel.Name = "logoColorsLabel";
            this.logoColorsLabel.Size = new System.Drawing.Size(611, 16);
            this.logoColorsLabel.TabIndex = 0;
            this.logoColorsLabel.Text = this.resources.GetString("logoColorsLabel.Text");
            // 
            // logoColorsConfigureButton
            // 
            this.logoColorsConfigureButton.Location = new System.Drawing.Point(445, 23);
            this.logoColorsConfigureButton.Name = "logoColorsConfigureButton";
            this.logoColorsConfigureButton.Size = new System.Drawing.Size(165, 23);
            this.logoColorsConfigureButton.TabIndex = 1;
            this.logoColorsConfigureButton.Text = this.resources.GetString("logoColorsConfigureButton.Text");
            this.logoColorsConfigureButton.UseVisualStyleBackColor = true;
            this.logoColorsConfigureButton.Click += new System.EventHandler(this.logoColorsConfigureButton_Click);
            // 
            // objectTypesGroupBox
            // 
            this.objectTypesGroupBox.Controls.Add(this.objectTypesLabel);
            this.objectTypesGroupBox.Controls.Add(this.objectTypesConfigureButton);
            this.objectTypesGroupBox.Location = new System.Drawing.Point(9, 16);
            this.objectTypesGroupBox.Name = "objectTypesGroupBox";
            this.objectTypesGroupBox.Size = new System.Drawing.Size(626, 65);
            this.objectTypesGroupBox.TabIndex = 0;
            this.objectTypesGroupBox.TabStop = false;
            this.objectTypesGroupBox.Text = this.resources.GetString("objectTypesGroupBox.Text");
            // 
            // objectTypesConfigureButton
            // 
            this.objectTypesConfigureButton.Location = new System.Drawing.Point(445, 23);
            this.objectTypesConfigureButton.Name = "objectTypesConfigureButton";
            this.objectTypesConfigureButton.Size = new System.Drawing.Size(165, 23);
            this.objectTypesConfigureButton.TabIndex = 1;
            this.objectTypesConfigureButton.Text = this.resources.GetString("objectTypesConfigureButton.Text");
            this.objectTypesConfigureButton.UseVisualStyleBackColor = true;
            this.objectTypesConfigureButton.Click += new System.EventHandler(this.objectViewsTypesConfigureButton_Click);
            // 
            // objectTypesLabel
            // 
            this.objectTypesLabel.Location = new System.Drawing.Point(11, 27);
            this.objectTypesLabel.Name = "objectTypesLabel";
            this.objectTypesLabel.Size = new System.Drawing.Size(411, 14);
            this.objectTypesLabel.TabIndex = 0;
            this.objectTypesLabel.Text = this.resources.GetString("objectTypesLabel.Text");
            // 
            // formsViewsGroupBox
            // 
            this.formsViewsGroupBox.Controls.Add(this.formsViewsLabel);
            this.formsViewsGroupBox.Controls.Add(this.formsViewsConfigureButton);
            this.formsViewsGroupBox.Location = new System.Drawing.Point(9, 16);
            this.formsViewsGroupBox.Name = "formsViewsGroupBox";
            this.formsViewsGroupBox.Size = new System.Drawing.Size(626, 70);
            this.formsViewsGroupBox.TabIndex = 0;
            this.formsViewsGroupBox.TabStop = false;
            this.formsViewsGroupBox.Text = this.resources.GetString("formsViewsGroupBox.Text");
            // 
            // formsViewsConfigureButton
            // 
            this.formsViewsConfigureButton.Location = ((System.Drawing.Point)(this.resources.GetObject("formsViewsConfigureButton.Location")));
            this.formsViewsConfigureButton.Name = "formsViewsConfigureButton";
            this.formsViewsConfigureButton.Size = ((System.Drawing.Size)(this.resources.GetObject("formsViewsConfigureButton.Size")));
            this.formsViewsConfigureButton.TabIndex = 1;
            this.formsViewsConfigureButton.Text = this.resources.GetString("formsViewsConfigureButton.Text");
            this.objectTypesConfigureButton.UseVisualStyleBackColor = true;
            this.formsViewsConfigureButton.Click += new System.EventHandler(this.browsingConfigureButton_Click);
            // 
            // formsViewsLabel
            // 
            this.formsViewsLabel.Location = new System.Drawing.Point(11, 27);
            this.formsViewsLabel.Name = "formsViewsLabel";
            this.formsViewsLabel.Size = ((System.Drawing.Size)(this.resources.GetObject("formsViewsLabel.Size")));
            this.formsViewsLabel.TabIndex = 0;
            this.formsViewsLabel.Text = this.resources.GetString("formsViewsLabel.Text");
            // 
            // objectTypesLabel
            // 
            this.objectTypesLabel.Location = new System.Drawing.Point(11, 27);
            this.objectTypesLabel.Name = "objectTypesLabel";
            this.objectTypesLabel.Size = new System.Drawing.Size(411, 28);
            this.objectTypesLabel.TabIndex = 0;
            this.objectTypesLabel.Text = this.resources.GetString("objectTypesLabel.Text");
            // 
            // operationsGroupBox
            // 
            this.operationsGroupBox.Controls.Add(this.operationsLabel);
            this.operationsGroupBox.Controls.Add(this.operationsConfigureButton);
            this.operationsGroupBox.Location = new System.Drawing.Point(9, 98);
            this.operationsGroupBox.Name = "operationsGroupBox";
            this.operationsGroupBox.Size = new System.Drawing.Size(626, 70);
            this.operationsGroupBox.TabIndex = 1;
            this.operationsGroupBox.TabStop = false;
            this.operationsGroupBox.Text = this.resources.GetString("operationsGroupBox.Text");
            // 
            // operationsConfigureButton
            // 
            this.operationsConfigureButton.Location = ((System.Drawing.Point)(this.resources.GetObject("operationsConfigureButton.Location")));
            this.operationsConfigureButton.Name = "operationsConfigureButton";
            this.operationsConfigureButton.Size = ((System.Drawing.Size)(this.resources.GetObject("operationsConfigureButton.Size")));
            this.operationsConfigureButton.TabIndex = 1;
            this.operationsConfigureButton.Text = this.resources.GetString("operationsConfigureButton.Text");
            this.operationsConfigureButton.UseVisualStyleBackColor = true;
            this.operationsConfigureButton.Click += new System.EventHandler(this.operationsConfigureButton_Click);
            // 
            // operationsLabel
            // 
            this.operationsLabel.Location = new System.Drawing.Point(11, 27);
            this.operationsLabel.Name = "operationsLabel";
            this.operationsLabel.Size = new System.Drawing.Size(361, 30);
            this.operationsLabel.TabIndex = 0;
            this.operationsLabel.Text = this.resources.GetString("operationsLabel.Text");
            // 
            // changeResetPasswordGroupBox
            // 
            this.changeResetPasswordGroupBox.Controls.Add(this.changeResetPasswordLabel);
            this.changeResetPasswordGroupBox.Controls.Add(this.changeResetPasswordConfigureButton);
            this.changeResetPasswordGroupBox.Location = new System.Drawing.Point(9, 179);
            this.changeResetPasswordGroupBox.Name = "changeResetPasswordGroupBox";
            this.changeResetPasswordGroupBox.Size = new System.Drawing.Size(626, 65);
            this.changeResetPasswordGroupBox.TabIndex = 2;
            this.changeResetPasswordGroupBox.TabStop = false;
            this.changeResetPasswordGroupBox.Text = this.resources.GetString("changeResetPasswordGroupBox.Text");
            // 
            // changeResetPasswordConfigureButton
            // 
            this.changeResetPasswordConfigureButton.Location = ((System.Drawing.Point)(this.resources.GetObject("changeResetPasswordConfigureButton.Location")));
            this.changeResetPasswordConfigureButton.Name = "changeResetPasswordConfigureButton";
            this.changeResetPasswordConfigureButton.Size = ((System.Drawing.Size)(this.resources.GetObject("changeResetPasswordConfigureButton.Size")));
            this.changeResetPasswordConfigureButton.TabIndex = 1;
            this.changeResetPasswordConfigureButton.Text = this.resources.GetString("changeResetPasswordConfigureButton.Text");
            this.changeResetPasswordConfigureButton.UseVisualStyleBackColor = true;
            this.changeResetPasswordConfigureButton.Click += new System.EventHandler(this.changeResetPasswordConfigureButton_Click);
            // 
            // changeResetPasswordLabel
            // 
            this.changeResetPasswordLabel.Location = new System.Drawing.Point(11, 27);
            this.changeResetPasswordLabel.Name = "changeResetPasswordLabel";
            this.changeResetPasswordLabel.Size = ((System.Drawing.Size)(this.resources.GetObject("changeResetPasswordLabel.Size")));
            this.changeResetPasswordLabel.TabIndex = 0;
            this.changeResetPasswordLabel.Text = this.resources.GetString("changeResetPasswordLabel.Text");
            // 
            // executionLogGroupBox
            // 
            this.executionLogGroupBox.Controls.Add(this.executionLogTitleLabel);
            this.executionLogGroupBox.Controls.Add(this.executionLogLabel);
            this.executionLogGroupBox.Controls.Add(this.executionLogShowAlwaysRadioButton);
            this.executionLogGroupBox.Controls.Add(this.executionLogShowOnlyErrorsRadioButton);
            this.executionLogGroupBox.Location = new System.Drawing.Point(9, 255);
            this.executionLogGroupBox.Name = "executionLogGroupBox";
            this.executionLogGroupBox.Size = ((System.Drawing.Size)(this.resources.GetObject("executionLogGroupBox.Size")));
            this.executionLogGroupBox.TabIndex = 3;
            this.executionLogGroupBox.TabStop = false;
            this.executionLogGroupBox.Text = this.resources.GetString("executionLogGroupBox.Text");
            // 
            // executionLogShowAlwaysRadioButton
            // 
            this.executionLogShowAlwaysRadioButton.AutoSize = true;
            this.executionLogShowAlwaysRadioButton.Location = ((System.Drawing.Point)(this.resources.GetObject("executionLogShowAlwaysRadioButton.Location")));
            this.executionLogShowAlwaysRadioButton.Name = "executionLogShowAlwaysRadioButton";
            this.executionLogShowAlwaysRadioButton.Size = new System.Drawing.Size(45, 17);
            this.executionLogShowAlwaysRadioButton.TabIndex = 1;
            this.executionLogShowAlwaysRadioButton.Text = this.resources.GetString("executionLogShowAlwaysRadioButton.Text");
            this.executionLogShowAlwaysRadioButton.UseVisualStyleBackColor = true;
            // 
            // executionLogShowOnlyErrorsRadioButton
            // 
            this.executionLogShowOnlyErrorsRadioButton.AutoSize = true;
            this.executionLogShowOnlyErrorsRadioButton.Location = ((System.Drawing.Point)(this.resources.GetObject("executionLogShowOnlyErrorsRadioButton.Location")));
            this.executionLogShowOnlyErrorsRadioButton.Name = "executionLogShowOnlyErrorsRadioButton";
            this.executionLogShowOnlyErrorsRadioButton.Size = new System.Drawing.Size(65, 17);
            this.executionLogShowOnlyErrorsRadioButton.TabIndex = 2;
            this.executionLogShowOnlyErrorsRadioButton.Text = this.resources.GetString("executionLogShowOnlyErrorsRadioButton.Text");
            this.executionLogShowOnlyErrorsRadioButton.UseVisualStyleBackColor = true;
            // 
            // executionLogTitleLabel
            // 
            this.executionLogTitleLabel.Location = new System.Drawing.Point(11, 18);
            this.executionLogTitleLabel.Name = "executionLogTitleLabel";
            this.executionLogTitleLabel.Size = ((System.Drawing.Size)(this.resources.GetObject("executionLogTitleLabel.Size")));
            this.executionLogTitleLabel.TabIndex = 0;
            this.executionLogTitleLabel.Text = this.resources.GetString("executionLogTitleLabel.Text");
            // 
            // executionLogLabel
            // 
            this.executionLogLabel.AutoSize = true;
            this.executionLogLabel.Location = ((System.Drawing.Point)(this.resources.GetObject("executionLogLabel.Location")));
            this.executionLogLabel.Name = "executionLogLabel";
            this.executionLogLabel.Size = new System.Drawing.Size(50, 13);
            this.executionLogLabel.TabIndex = 0;
            this.executionLogLabel.Text = this.resources.GetString("executionLogLabel.Text");
            // 
            // gridColumnsGroupBox
            // 
            this.gridColumnsGroupBox.Controls.Add(this.gridColumnsLabel);
            this.gridColumnsGroupBox.Controls.Add(this.gridColumnsConfigureButton);
            this.gridColumnsGroupBox.Location = new System.Drawing.Point(9, 100);
            this.gridColumnsGroupBox.Name = "gridColumnsGroupBox";
            this.gridColumnsGroupBox.Size = new System.Drawing.Size(626, 70);
            this.gridColumnsGroupBox.TabIndex = 1;
            this.gridColumnsGroupBox.TabStop = false;
            this.gridColumnsGroupBox.Text = this.resources.GetString("gridColumnsGroupBox.Text");
            // 
            // gridColumnsConfigureButton
            // 
            this.gridColumnsConfigureButton.Location = new System.Drawing.Point(445, 25);
            this.gridColumnsConfigureButton.Name = "gridColumnsConfigureButton";
            this.gridColumnsConfigureButton.Size = new System.Drawing.Size(165, 23);
            this.gridColumnsConfigureButton.TabIndex = 1;
            this.gridColumnsConfigureButton.Text = this.resources.GetString("gridColumnsConfigureButton.Text");
            this.gridColumnsConfigureButton.UseVisualStyleBackColor = true;
            this.gridColumnsConfigureButton.Click += new System.EventHandler(this.gridColumnsConfigureButton_Click);
            // 
            // gridColumnsLabel
            // 
            this.gridColumnsLabel.Location = new System.Drawing.Point(11, 28);
            this.gridColumnsLabel.Name = "gridColumnLabel";
            this.gridColumnsLabel.Size = new System.Drawing.Size(431, 30);
            this.gridColumnsLabel.TabIndex = 0;
            this.gridColumnsLabel.Text = this.resources.GetString("gridColumnsLabel.Text");
            // 
            // navigationBarGroupBox
            // 
            this.navigationBarGroupBox.Controls.Add(this.browseButtonAndObjectPathsCheckBox);
            this.navigationBarGroupBox.Controls.Add(this.browseButtonAndObjectPathsLabel);
            this.navigationBarGroupBox.Controls.Add(this.displayActiveDirectoryNodeCheckBox);
            this.navigationBarGroupBox.Controls.Add(this.displayBusinessUnitNodeCheckBox);
            this.navigationBarGroupBox.Location = new System.Drawing.Point(9, 189);
            this.navigationBarGroupBox.Name = "navigationBarGroupBox";
            this.navigationBarGroupBox.Size = new System.Drawing.Size(626, 120);
            this.navigationBarGroupBox.TabIndex = 1;
            this.navigationBarGroupBox.TabStop = false;
            this.navigationBarGroupBox.Text = this.resources.GetString("navigationBarGroupBox.Text");
            // 
            // browseButtonAndObjectPathsCheckBox
            // 
            this.browseButtonAndObjectPathsCheckBox.AutoSize = true;
            this.browseButtonAndObjectPathsCheckBox.Location = new System.Drawing.Point(18, 22);
            this.browseButtonAndObjectPathsCheckBox.Name = "browseButtonAndObjectPathsCheckBox";
            this.browseButtonAndObjectPathsCheckBox.Size = new System.Drawing.Size(226, 17);
            this.browseButtonAndObjectPathsCheckBox.TabIndex = 2;
            this.browseButtonAndObjectPathsCheckBox.Text = this.resources.GetString("browseButtonAndObjectPathsCheckBox.Text");
            this.browseButtonAndObjectPathsCheckBox.UseVisualStyleBackColor = true;
            this.browseButtonAndObjectPathsCheckBox.Click += new System.EventHandler(this.updateControlsEvent);
            // 
            // browseButtonAndObjectPathsLabel
            // 
            this.browseButtonAndObjectPathsLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.browseButtonAndObjectPathsLabel.Location = new System.Drawing.Point(36, 40);
            this.browseButtonAndObjectPathsLabel.Name = "browseButtonAndObjectPathsLabel";
            this.browseButtonAndObjectPathsLabel.Size = new System.Drawing.Size(557, 28);
            this.browseButtonAndObjectPathsLabel.Text = this.resources.GetString("browseButtonAndObjectPathsLabel.Text");
            // 
            // displayActiveDirectoryNodeCheckBox
            // 
            this.displayActiveDirectoryNodeCheckBox.AutoSize = true;
            this.displayActiveDirectoryNodeCheckBox.Location = new System.Drawing.Point(36, 71);
            this.displayActiveDirectoryNodeCheckBox.Name = "displayActiveDirectoryNodeCheckBox";
            this.displayActiveDirectoryNodeCheckBox.Size = new System.Drawing.Size(226, 17);
            this.displayActiveDirectoryNodeCheckBox.TabIndex = 2;
            this.displayActiveDirectoryNodeCheckBox.Text = this.resources.GetString("displayActiveDirectoryNodeCheckBox.Text");
            this.displayActiveDirectoryNodeCheckBox.UseVisualStyleBackColor = true;
            // 
            // displayBusinessUnitNodeCheckBox
            // 
            this.displayBusinessUnitNodeCheckBox.AutoSize = true;
            this.displayBusinessUnitNodeCheckBox.Location = new System.Drawing.Point(36, 91);
            this.displayBusinessUnitNodeCheckBox.Name = "displayBusinessUnitNodeCheckBox";
            this.displayBusinessUnitNodeCheckBox.Size = new System.Drawing.Size(226, 17);
            this.displayBusinessUnitNodeCheckBox.TabIndex = 2;
            this.displayBusinessUnitNodeCheckBox.Text = this.resources.GetString("displayBusinessUnitNodeCheckBox.Text");
            this.displayBusinessUnitNodeCheckBox.UseVisualStyleBackColor = true;
            // 
            // searchTab
            // 
            this.searchTab.Controls.Add(this.searchTabControl);
            this.searchTab.Controls.Add(this.searchDisableLabel);
            this.searchTab.Controls.Add(this.searchDisableCheckBox);
            this.searchTab.Location = new System.Drawing.Point(4, 22);
            this.searchTab.Name = "searchTab";
            this.searchTab.Padding = new System.Windows.Forms.Padding(3);
            this.searchTab.Size = new System.Drawing.Size(647, 353);
            this.searchTab.TabIndex = 3;
            this.searchTab.Text = this.resources.GetString("searchTab.Text");
            this.searchTab.UseVisualStyleBackColor = true;
            // 
            // searchTabControl
            // 
            this.searchTabControl.Controls.Add(this.simpleSearchTab);
            this.searchTabControl.Controls.Add(this.alphabeticalSearchTab);
            this.searchTabControl.Controls.Add(this.quickSearchTab);
            this.searchTabControl.Location = new System.Drawing.Point(9, 68);
            this.searchTabControl.Name = "searchTabControl";
            this.searchTabControl.SelectedIndex = 0;
            this.searchTabControl.Size = new System.Drawing.Size(628, 275);
            this.searchTabControl.TabIndex = 2;
            // 
            // searchObjectTypesListContextMenuStrip
            // 
            this.searchObjectTypesListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.searchListViewCopyStripMenuItem,
            this.searchListViewToggleStripMenuItem,
            this.separatorMenuItem,
            this.searchListViewSelectAllStripMenuItem});
            this.searchObjectTypesListContextMenuStrip.Name = "searchObjectTypesListContextMenuStrip";
            this.searchObjectTypesListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.searchObjectTypesListContextMenuStrip_Opening);
            // 
            // searchPropertiesListContextMenuStrip
            // 
            this.searchPropertiesListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.listBoxAddStripMenuItem,
            this.listBoxDeleteStripMenuItem,
            this.listBoxSeparatorMenuItem,
            this.listBoxCopyStripMenuItem});
            this.searchPropertiesListContextMenuStrip.Name = "searchPropertiesListContextMenuStrip";
            // 
            // listBoxAddStripMenuItem
            // 
            this.listBoxAddStripMenuItem.Name = "listBoxAddStripMenuItem";
            this.listBoxAddStripMenuItem.Text = Strings.Add;
            this.listBoxAddStripMenuItem.ShortcutKeys = ((Keys)(((Keys.A | Keys.Control))));
            this.listBoxAddStripMenuItem.ShowShortcutKeys = true;
            this.listBoxAddStripMenuItem.Click += new System.EventHandler(this.simpleSearchPropertiesAddButton_Click);
            // 
            // listBoxDeleteStripMenuItem
            // 
            this.listBoxDeleteStripMenuItem.Name = "listBoxDeleteStripMenuItem";
            this.listBoxDeleteStripMenuItem.Text = Strings.Delete;
            this.listBoxDeleteStripMenuItem.ShortcutKeys = Keys.Delete;
            this.listBoxDeleteStripMenuItem.ShowShortcutKeys = true;
            this.listBoxDeleteStripMenuItem.Click += new System.EventHandler(this.simpleSearchPropertiesDeleteButton_Click);
            // 
            // listBoxCopyStripMenuItem
            // 
            this.listBoxCopyStripMenuItem.Name = "listBoxCopyStripMenuItem";
            this.listBoxCopyStripMenuItem.Text = Strings.Copy;
            this.listBoxCopyStripMenuItem.ShortcutKeys = ((Keys)(((Keys.C | Keys.Control))));
            this.listBoxCopyStripMenuItem.ShowShortcutKeys = true;
            this.listBoxCopyStripMenuItem.Click += new System.EventHandler(this.listBoxCopyStripMenuItem_Click);
            // 
            // myPanelListContextMenuStrip
            // 
            this.myPanelListContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.myPanelListViewCopyStripMenuItem,
            this.myPanelListViewToggleStripMenuItem,
            this.myPanelSeparatorMenuItem,
            this.myPanelListViewSelectAllStripMenuItem});
            this.myPanelListContextMenuStrip.Name = "myPanelListContextMenuStrip";
            this.myPanelListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.myPanelListContextMenuStrip_Opening);
            // 
            // simpleSearchTab
            // 
            this.simpleSearchTab.Controls.Add(this.simpleSearchPropertiesTitleLabel);
            this.simpleSearchTab.Controls.Add(this.simpleSearchPropertiesDeleteButton);
            this.simpleSearchTab.Controls.Add(this.simpleSearchPropertiesAddButton);
            this.simpleSearchTab.Controls.Add(this.simpleSearchPropertiesListBox);
            this.simpleSearchTab.Controls.Add(this.simpleSearchPropertiesLabel);
            this.simpleSearchTab.Controls.Add(this.simpleSearchObjectTypesTitleLabel);
            this.simpleSearchTab.Controls.Add(this.simpleSearchObjectTypesLabel);
            this.simpleSearchTab.Controls.Add(this.simpleSearchObjectTypesList);
            this.simpleSearchTab.Location = new System.Drawing.Point(4, 22);
            this.simpleSearchTab.Name = "simpleSearchTab";
            this.simpleSearchTab.Padding = new System.Windows.Forms.Padding(3);
            this.simpleSearchTab.Size = new System.Drawing.Size(620, 175);
            this.simpleSearchTab.TabIndex = 0;
            this.simpleSearchTab.Text = this.resources.GetString("simpleSearchTab.Text");
            this.simpleSearchTab.UseVisualStyleBackColor = true;
            // 
            // searchObjectTypesTitleLabel
            // 
            this.simpleSearchObjectTypesTitleLabel.Location = new System.Drawing.Point(8, 11);
            this.simpleSearchObjectTypesTitleLabel.Name = "simpleSearchObjectTypesTitleLabel";
            this.simpleSearchObjectTypesTitleLabel.Size = new System.Drawing.Size(324, 14);
            this.simpleSearchObjectTypesTitleLabel.TabIndex = 0;
            this.simpleSearchObjectTypesTitleLabel.Font = new Font(this.simpleSearchObjectTypesTitleLabel.Font, FontStyle.Bold);
            this.simpleSearchObjectTypesTitleLabel.Text = this.resources.GetString("searchObjectTypesTitleLabel.Text");
            // 
            // searchObjectTypesList
            // 
            this.simpleSearchObjectTypesList.FullRowSelect = true;
            this.simpleSearchObjectTypesList.Location = ((System.Drawing.Point)(this.resources.GetObject("simpleSearchObjectTypesList.Location")));
            this.simpleSearchObjectTypesList.Name = "simpleSearchObjectTypesList";
            this.simpleSearchObjectTypesList.Size = ((System.Drawing.Size)(this.resources.GetObject("simpleSearchObjectTypesList.Size")));
            this.simpleSearchObjectTypesList.TabIndex = 2;
            this.simpleSearchObjectTypesList.UseCompatibleStateImageBehavior = false;
            this.simpleSearchObjectTypesList.View = System.Windows.Forms.View.Details;
            this.simpleSearchObjectTypesList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.simpleSearchObjectTypesList.CheckBoxes = true;
            this.simpleSearchObjectTypesList.Columns.Add(resources.GetString("searchList.ObjectTypes"), (int)resources.GetObject("simpleSearchObjectTypesList.ObjectTypesColum.Width"));
            simpleSearchObjectTypesList.AddColumn(resources.GetString("searchList.SelectedByDefault"), -2, HorizontalAlignment.Center, true);
            this.simpleSearchObjectTypesList.ContextMenuStrip = searchObjectTypesListContextMenuStrip;
            // 
            // searchObjectTypesLabel
            // 
            this.simpleSearchObjectTypesLabel.Location = new System.Drawing.Point(8, 30);
            this.simpleSearchObjectTypesLabel.Name = "simpleSearchObjectTypesLabel";
            this.simpleSearchObjectTypesLabel.Size = ((System.Drawing.Size)(this.resources.GetObject("simpleSearchObjectTypesLabel.Size")));
            this.simpleSearchObjectTypesLabel.TabIndex = 1;
            this.simpleSearchObjectTypesLabel.Text = this.resources.GetString("searchObjectTypesLabel.Text");
            // 
            // simpleSearchPropertiesTitleLabel
            // 
            this.simpleSearchPropertiesTitleLabel.Location = new System.Drawing.Point(344, 11);
            this.simpleSearchPropertiesTitleLabel.Name = "simpleSearchPropertiesTitleLabel";
            this.simpleSearchPropertiesTitleLabel.Size = new System.Drawing.Size(264, 14);
            this.simpleSearchPropertiesTitleLabel.TabIndex = 3;
            this.simpleSearchPropertiesTitleLabel.Font = new Font(this.simpleSearchPropertiesTitleLabel.Font, FontStyle.Bold);
            this.simpleSearchPropertiesTitleLabel.Text = this.resources.GetString("simpleSearchPropertiesTitleLabel.Text");
            // 
            // simpleSearchPropertiesDeleteButton
            // 
            this.simpleSearchPropertiesDeleteButton.Location = ((System.Drawing.Point)(this.resources.GetObject("simpleSearchPropertiesDeleteButton.Location")));
            this.simpleSearchPropertiesDeleteButton.Name = "simpleSearchPropertiesDeleteButton";
            this.simpleSearchPropertiesDeleteButton.Size = ((System.Drawing.Size)(this.resources.GetObject("simpleSearchPropertiesDeleteButton.Size")));
            this.simpleSearchPropertiesDeleteButton.TabIndex = 7;
            this.simpleSearchPropertiesDeleteButton.Text = this.resources.GetString("simpleSearchPropertiesDeleteButton.Text");
            this.simpleSearchPropertiesDeleteButton.UseVisualStyleBackColor = true;
            this.simpleSearchPropertiesDeleteButton.Click += new System.EventHandler(this.simpleSearchPropertiesDeleteButton_Click);
            // 
            // simpleSearchPropertiesAddButton
            // 
            this.simpleSearchPropertiesAddButton.Location = ((System.Drawing.Point)(this.resources.GetObject("simpleSearchPropertiesAddButton.Location")));
            this.simpleSearchPropertiesAddButton.Name = "simpleSearchPropertiesAddButton";
            this.simpleSearchPropertiesAddButton.Size = ((System.Drawing.Size)(this.resources.GetObject("simpleSearchPropertiesAddButton.Size")));
            this.simpleSearchPropertiesAddButton.TabIndex = 6;
            this.simpleSearchPropertiesAddButton.Text = Strings.Add;
            this.simpleSearchPropertiesAddButton.UseVisualStyleBackColor = true;
            this.simpleSearchPropertiesAddButton.Click += new System.EventHandler(this.simpleSearchPropertiesAddButton_Click);
            // 
            // simpleSearchPropertiesListBox
            // 
            this.simpleSearchPropertiesListBox.Location = ((System.Drawing.Point)(this.resources.GetObject("simpleSearchPropertiesListBox.Location")));
            this.simpleSearchPropertiesListBox.Name = "simpleSearchPropertiesListBox";
            this.simpleSearchPropertiesListBox.Size = ((System.Drawing.Size)(this.resources.GetObject("simpleSearchPropertiesListBox.Size")));
            this.simpleSearchPropertiesListBox.TabIndex = 5;
            this.simpleSearchPropertiesListBox.Sorted = true;
            this.simpleSearchPropertiesListBox.SelectionMode = SelectionMode.MultiExtended;
            this.simpleSearchPropertiesListBox.SelectedIndexChanged += new System.EventHandler(this.updateControlsEvent);
            this.simpleSearchPropertiesListBox.ContextMenuStrip = this.searchPropertiesListContextMenuStrip;
            // 
            // simpleSearchPropertiesLabel
            // 
            this.simpleSearchPropertiesLabel.Location = new System.Drawing.Point(344, 30);
            this.simpleSearchPropertiesLabel.Name = "simpleSearchPropertiesLabel";
            this.simpleSearchPropertiesLabel.Size = ((System.Drawing.Size)(this.resources.GetObject("simpleSearchPropertiesLabel.Size")));
            this.simpleSearchPropertiesLabel.TabIndex = 4;
            this.simpleSearchPropertiesLabel.Text = this.resources.GetString("simpleSearchPropertiesLabel.Text");
            // 
            // alphabeticalSearchTab
            // 
            this.alphabeticalSearchTab.Controls.Add(this.alphaSearchObjectTypesTitleLabel);
            this.alphabeticalSearchTab.Controls.Add(this.alphaSearchObjectTypesList);
            this.alphabeticalSearchTab.Controls.Add(this.alphaSearchObjectTypesLabel);
            this.alphabeticalSearchTab.Location = new System.Drawing.Point(4, 22);
            this.alphabeticalSearchTab.Name = "alphabeticalSearchTab";
            this.alphabeticalSearchTab.Padding = new System.Windows.Forms.Padding(3);
            this.alphabeticalSearchTab.Size = new System.Drawing.Size(620, 175);
            this.alphabeticalSearchTab.TabIndex = 1;
            this.alphabeticalSearchTab.Text = this.resources.GetString("alphabeticalSearchTab.Text");
            this.alphabeticalSearchTab.UseVisualStyleBackColor = true;
            // 
            // alphaSearchObjectTypesTitleLabel
            // 
            this.alphaSearchObjectTypesTitleLabel.Location = new System.Drawing.Point(8, 11);
            this.alphaSearchObjectTypesTitleLabel.Name = "alphaSearchObjectTypesGroupBox";
            this.alphaSearchObjectTypesTitleLabel.Size = new System.Drawing.Size(590, 14);
            this.alphaSearchObjectTypesTitleLabel.TabIndex = 0;
            this.alphaSearchObjectTypesTitleLabel.Font = new Font(this.alphaSearchObjectTypesTitleLabel.Font, FontStyle.Bold);
            this.alphaSearchObjectTypesTitleLabel.Text = this.resources.GetString("searchObjectTypesTitleLabel.Text");
            // 
            // alphaSearchObjectTypesList
            // 
            this.alphaSearchObjectTypesList.FullRowSelect = true;
            this.alphaSearchObjectTypesList.Location = new System.Drawing.Point(10, 47);
            this.alphaSearchObjectTypesList.Name = "alphaSearchObjectTypesList";
            this.alphaSearchObjectTypesList.Size = new System.Drawing.Size(590, 186);
            this.alphaSearchObjectTypesList.TabIndex = 1;
            this.alphaSearchObjectTypesList.UseCompatibleStateImageBehavior = false;
            this.alphaSearchObjectTypesList.View = System.Windows.Forms.View.Details;
            this.alphaSearchObjectTypesList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.alphaSearchObjectTypesList.CheckBoxes = true;
            this.alphaSearchObjectTypesList.Columns.Add(resources.GetString("searchList.ObjectTypes"), 3 * alphaSearchObjectTypesList.Width / 4);
            alphaSearchObjectTypesList.AddColumn(resources.GetString("searchList.SelectedByDefault"), -2, HorizontalAlignment.Center, true);
            this.alphaSearchObjectTypesList.ContextMenuStrip = searchObjectTypesListContextMenuStrip;
            // 
            // alphaSearchObjectTypesLabel
            // 
            this.alphaSearchObjectTypesLabel.Location = new System.Drawing.Point(8, 30);
            this.alphaSearchObjectTypesLabel.Name = "alphaSearchObjectTypesLabel";
            this.alphaSearchObjectTypesLabel.Size = new System.Drawing.Size(590, 14);
            this.alphaSearchObjectTypesLabel.TabIndex = 0;
            this.alphaSearchObjectTypesLabel.Text = this.resources.GetString("searchObjectTypesLabel.Text");
            // 
            // quickSearchTab
            // 
            this.quickSearchTab.Controls.Add(this.quickSearchObjectTypesTitleLabel);
            this.quickSearchTab.Controls.Add(this.quickSearchObjectTypesList);
            this.quickSearchTab.Controls.Add(this.quickSearchObjectTypesLabel);
            this.quickSearchTab.Location = new System.Drawing.Point(4, 22);
            this.quickSearchTab.Name = "quickSearchTab";
            this.quickSearchTab.Size = new System.Drawing.Size(620, 175);
            this.quickSearchTab.TabIndex = 2;
            this.quickSearchTab.Text = this.resources.GetString("quickSearchTab.Text");
            this.quickSearchTab.UseVisualStyleBackColor = true;
            // 
            // quickSearchObjectTypesTitleLabel
            // 
            this.quickSearchObjectTypesTitleLabel.Location = new System.Drawing.Point(8, 11);
            this.quickSearchObjectTypesTitleLabel.Name = "quickSearchObjectTypesTitleLabel";
            this.quickSearchObjectTypesTitleLabel.Size = new System.Drawing.Size(590, 14);
            this.quickSearchObjectTypesTitleLabel.TabIndex = 0;
            this.quickSearchObjectTypesTitleLabel.Font = new Font(this.quickSearchObjectTypesTitleLabel.Font, FontStyle.Bold);
            this.quickSearchObjectTypesTitleLabel.Text = this.resources.GetString("searchObjectTypesTitleLabel.Text");
            // 
            // quickSearchObjectTypesList
            // 
            this.quickSearchObjectTypesList.FullRowSelect = true;
            this.quickSearchObjectTypesList.Location = new System.Drawing.Point(10, 47);
            this.quickSearchObjectTypesList.Name = "quickSearchObjectTypesList";
            this.quickSearchObjectTypesList.Size = new System.Drawing.Size(590, 186);
            this.quickSearchObjectTypesList.TabIndex = 1;
            this.quickSearchObjectTypesList.View = System.Windows.Forms.View.Details;
            this.quickSearchObjectTypesList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.quickSearchObjectTypesList.CheckBoxes = true;
            this.quickSearchObjectTypesList.UseCompatibleStateImageBehavior = false;
            this.quickSearchObjectTypesList.Columns.Add(resources.GetString("searchList.ObjectTypes"), 3 * quickSearchObjectTypesList.Width / 4);
            this.quickSearchObjectTypesList.AddColumn(resources.GetString("searchList.SelectedByDefault"), -2, HorizontalAlignment.Center, true);
            this.quickSearchObjectTypesList.ContextMenuStrip = searchObjectTypesListContextMenuStrip;
            // 
            // quickSearchObjectTypesListInfo
            // 
            this.quickSearchObjectTypesLabel.Location = new System.Drawing.Point(8, 30);
            this.quickSearchObjectTypesLabel.Name = "quickSearchObjectTypesLabel";
            this.quickSearchObjectTypesLabel.Size = new System.Drawing.Size(590, 14);
            this.quickSearchObjectTypesLabel.TabIndex = 0;
            this.quickSearchObjectTypesLabel.Text = this.resources.GetString("searchObjectTypesLabel.Text");
            // 
            // searchDisableLabel
            // 
            this.searchDisableLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.searchDisableLabel.Location = new System.Drawing.Point(26, 38);
            this.searchDisableLabel.Name = "searchDisableLabel";
            this.searchDisableLabel.Size = new System.Drawing.Size(604, 27);
            this.searchDisableLabel.TabIndex = 1;
            this.searchDisableLabel.Text = this.resources.GetString("searchDisableLabel.Text");
            // 
            // searchDisableCheckBox
            // 
            this.searchDisableCheckBox.AutoSize = true;
            this.searchDisableCheckBox.Location = new System.Drawing.Point(9, 21);
            this.searchDisableCheckBox.Name = "searchDisableCheckBox";
            this.searchDisableCheckBox.Size = new System.Drawing.Size(217, 17);
            this.searchDisableCheckBox.TabIndex = 0;
            this.searchDisableCheckBox.Text = this.resources.GetString("searchDisableCheckBox.Text");
            this.searchDisableCheckBox.UseVisualStyleBackColor = true;
            this.searchDisableCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // browsingTab
            // 
            this.browsingTab.Controls.Add(this.objectTypesGroupBox);
            this.browsingTab.Controls.Add(this.gridColumnsGroupBox);
            this.browsingTab.Controls.Add(this.navigationBarGroupBox);
            this.browsingTab.Location = new System.Drawing.Point(4, 22);
            this.browsingTab.Name = "browsingTab";
            this.browsingTab.Size = new System.Drawing.Size(647, 353);
            this.browsingTab.TabIndex = 1;
            this.browsingTab.Text = this.resources.GetString("browsingTab.Text");
            this.browsingTab.UseVisualStyleBackColor = true;
            // 
            // managementTab
            // 
            this.managementTab.Controls.Add(this.formsViewsGroupBox);
            this.managementTab.Controls.Add(this.operationsGroupBox);
            this.managementTab.Controls.Add(this.changeResetPasswordGroupBox);
            this.managementTab.Controls.Add(this.executionLogGroupBox);
            this.managementTab.Location = new System.Drawing.Point(4, 22);
            this.managementTab.Name = "managementTab";
            this.managementTab.Size = new System.Drawing.Size(647, 353);
            this.managementTab.TabIndex = 2;
            this.managementTab.Text = this.resources.GetString("managementTab.Text");
            this.managementTab.UseVisualStyleBackColor = true;
            // 
            // homePageGroupBox
            // 
            this.homePageGroupBox.Controls.Add(this.homePageDisableCheckBox);
            this.homePageGroupBox.Controls.Add(this.homePageBusinessUnitsCheckBox);
            this.homePageGroupBox.Controls.Add(this.homePageActiveDirectoryConfigureButton);
            this.homePageGroupBox.Controls.Add(this.homePageActiveDirectoryCheckBox);
            this.homePageGroupBox.Controls.Add(this.homePageActiveDirectoryLabel);
            this.homePageGroupBox.Controls.Add(this.homePageActionsConfigureButton);
            this.homePageGroupBox.Controls.Add(this.homePageActionsLabel);
            this.homePageGroupBox.Controls.Add(this.homePageActionsCheckBox);
            this.homePageGroupBox.Controls.Add(this.homePageLabel);
            this.homePageGroupBox.Location = new System.Drawing.Point(9, 100);
            this.homePageGroupBox.Name = "homePageGroupBox";
            this.homePageGroupBox.Size = new System.Drawing.Size(626, 177);
            this.homePageGroupBox.TabIndex = 1;
            this.homePageGroupBox.TabStop = false;
            this.homePageGroupBox.Text = this.resources.GetString("homePageGroupBox.Text");
            // 
            // homePageBusinessUnitsCheckBox
            // 
            this.homePageBusinessUnitsCheckBox.AutoSize = true;
            this.homePageBusinessUnitsCheckBox.Location = new System.Drawing.Point(31, 148);
            this.homePageBusinessUnitsCheckBox.Name = "homePageBusinessUnitsCheckBox";
            this.homePageBusinessUnitsCheckBox.Size = new System.Drawing.Size(151, 17);
            this.homePageBusinessUnitsCheckBox.TabIndex = 4;
            this.homePageBusinessUnitsCheckBox.Text = this.resources.GetString("homePageBusinessUnitsCheckBox.Text");
            this.homePageBusinessUnitsCheckBox.UseVisualStyleBackColor = true;
            // 
            // homePageActiveDirectoryConfigureButton
            // 
            this.homePageActiveDirectoryConfigureButton.Location = ((System.Drawing.Point)(this.resources.GetObject("homePageActiveDirectoryConfigureButton.Location")));
            this.homePageActiveDirectoryConfigureButton.Name = "homePageActiveDirectoryConfigureButton";
            this.homePageActiveDirectoryConfigureButton.Size = ((System.Drawing.Size)(this.resources.GetObject("homePageActiveDirectoryConfigureButton.Size")));
            this.homePageActiveDirectoryConfigureButton.TabIndex = 2;
            this.homePageActiveDirectoryConfigureButton.Text = this.resources.GetString("homePageActiveDirectoryConfigureButton.Text");
            this.homePageActiveDirectoryConfigureButton.UseVisualStyleBackColor = true;
            this.homePageActiveDirectoryConfigureButton.Click += new System.EventHandler(this.homePageActiveDirectoryConfigureButton_Click);
            // 
            // homePageActiveDirectoryCheckBox
            // 
            this.homePageActiveDirectoryCheckBox.AutoSize = true;
            this.homePageActiveDirectoryCheckBox.Location = new System.Drawing.Point(31, 111);
            this.homePageActiveDirectoryCheckBox.Name = "homePageActiveDirectoryCheckBox";
            this.homePageActiveDirectoryCheckBox.Size = new System.Drawing.Size(154, 17);
            this.homePageActiveDirectoryCheckBox.TabIndex = 3;
            this.homePageActiveDirectoryCheckBox.Text = this.resources.GetString("homePageActiveDirectoryCheckBox.Text");
            this.homePageActiveDirectoryCheckBox.UseVisualStyleBackColor = true;
            this.homePageActiveDirectoryCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // homePageActiveDirectoryLabel
            // 
            this.homePageActiveDirectoryLabel.AutoSize = true;
            this.homePageActiveDirectoryLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.homePageActiveDirectoryLabel.Location = new System.Drawing.Point(46, 129);
            this.homePageActiveDirectoryLabel.Name = "homePageActiveDirectoryLabel";
            this.homePageActiveDirectoryLabel.Size = new System.Drawing.Size(537, 16);
            this.homePageActiveDirectoryLabel.Text = this.resources.GetString("homePageActiveDirectoryLabel.Text");
            // 
            // homePageActionsConfigureButton
            // 
            this.homePageActionsConfigureButton.Location = ((System.Drawing.Point)(this.resources.GetObject("homePageActionsConfigureButton.Location")));
            this.homePageActionsConfigureButton.Name = "homePageActionsConfigureButton";
            this.homePageActionsConfigureButton.Size = ((System.Drawing.Size)(this.resources.GetObject("homePageActionsConfigureButton.Size")));
            this.homePageActionsConfigureButton.TabIndex = 2;
            this.homePageActionsConfigureButton.Text = this.resources.GetString("homePageActionsConfigureButton.Text");
            this.homePageActionsConfigureButton.UseVisualStyleBackColor = true;
            this.homePageActionsConfigureButton.Click += new System.EventHandler(this.homePageActionsConfigureButton_Click);
            // 
            // homePageActionsLabel
            // 
            this.homePageActionsLabel.AutoSize = true;
            this.homePageActionsLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.homePageActionsLabel.Location = new System.Drawing.Point(46, 92);
            this.homePageActionsLabel.Name = "homePageActionsLabel";
            this.homePageActionsLabel.Size = new System.Drawing.Size(537, 16);
            this.homePageActionsLabel.Text = this.resources.GetString("homePageActionsLabel.Text");
            // 
            // homePageActionsCheckBox
            // 
            this.homePageActionsCheckBox.AutoSize = true;
            this.homePageActionsCheckBox.Location = new System.Drawing.Point(31, 74);
            this.homePageActionsCheckBox.Name = "homePageActionsCheckBox";
            this.homePageActionsCheckBox.Size = new System.Drawing.Size(151, 17);
            this.homePageActionsCheckBox.TabIndex = 1;
            this.homePageActionsCheckBox.Text = this.resources.GetString("homePageActionsCheckBox.Text");
            this.homePageActionsCheckBox.UseVisualStyleBackColor = true;
            this.homePageActionsCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // homePageLabel
            // 
            this.homePageLabel.Location = new System.Drawing.Point(13, 54);
            this.homePageLabel.Name = "homePageLabel";
            this.homePageLabel.Size = new System.Drawing.Size(537, 27);
            this.homePageLabel.Text = this.resources.GetString("homePageLabel.Text");
            // 
            // homePageDisableCheckBox
            // 
            this.homePageDisableCheckBox.AutoSize = true;
            this.homePageDisableCheckBox.Location = new System.Drawing.Point(15, 26);
            this.homePageDisableCheckBox.Name = "homePageDisableCheckBox";
            this.homePageDisableCheckBox.Size = new System.Drawing.Size(226, 17);
            this.homePageDisableCheckBox.TabIndex = 0;
            this.homePageDisableCheckBox.Text = this.resources.GetString("homePageDisableCheckBox.Text");
            this.homePageDisableCheckBox.UseVisualStyleBackColor = true;
            this.homePageDisableCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // reportsTabPane
            // 
            this.reportsTabPane.Dock = DockStyle.Fill;
            this.reportsTab.Controls.Add(this.reportsTabPane);
            this.reportsTab.Location = new System.Drawing.Point(4, 22);
            this.reportsTab.Name = "reportsTab";
            this.reportsTab.Size = new System.Drawing.Size(647, 353);
            this.reportsTab.TabIndex = 4;
            this.reportsTab.Text = this.resources.GetString("reportsTab.Text");
            this.reportsTab.UseVisualStyleBackColor = true;
            // 
            // componentsTab
            // 
            this.componentsTab.Controls.Add(this.favoritesDisableLabel);
            this.componentsTab.Controls.Add(this.favoritesDisableCheckBox);
            this.componentsTab.Controls.Add(this.basketDisableLabel);
            this.componentsTab.Controls.Add(this.basketDisableCheckBox);
            this.componentsTab.Controls.Add(this.pwdSelfServiceGroupBox);
            this.componentsTab.Controls.Add(this.myPanelGroupBox);
            this.componentsTab.Location = new System.Drawing.Point(4, 22);
            this.componentsTab.Name = "componentsTab";
            this.componentsTab.Size = new System.Drawing.Size(647, 353);
            this.componentsTab.TabIndex = 5;
            this.componentsTab.Text = this.resources.GetString("componentsTab.Text");
            this.componentsTab.UseVisualStyleBackColor = true;
            // 
            // favoritesDisableLabel
            // 
            this.favoritesDisableLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.favoritesDisableLabel.Location = new System.Drawing.Point(36, 38);
            this.favoritesDisableLabel.Name = "favoritesDisableLabel";
            this.favoritesDisableLabel.Size = new System.Drawing.Size(604, 27);
            this.favoritesDisableLabel.TabIndex = 9;
            this.favoritesDisableLabel.Text = this.resources.GetString("favoritesDisableLabel.Text");
            // 
            // favoritesDisableCheckBox
            // 
            this.favoritesDisableCheckBox.AutoSize = true;
            this.favoritesDisableCheckBox.Location = new System.Drawing.Point(19, 21);
            this.favoritesDisableCheckBox.Name = "favoritesDisableCheckBox";
            this.favoritesDisableCheckBox.Size = new System.Drawing.Size(198, 17);
            this.favoritesDisableCheckBox.TabIndex = 8;
            this.favoritesDisableCheckBox.Text = this.resources.GetString("favoritesDisableCheckBox.Text");
            this.favoritesDisableCheckBox.UseVisualStyleBackColor = true;
            this.favoritesDisableCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // basketDisableLabel
            // 
            this.basketDisableLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.basketDisableLabel.Location = new System.Drawing.Point(36, 86);
            this.basketDisableLabel.Name = "basketDisableLabel";
            this.basketDisableLabel.Size = ((System.Drawing.Size)(this.resources.GetObject("basketDisableLabel.Size")));
            this.basketDisableLabel.TabIndex = 12;
            this.basketDisableLabel.Text = this.resources.GetString("basketDisableLabel.Text");
            // 
            // basketDisableCheckBox
            // 
            this.basketDisableCheckBox.AutoSize = true;
            this.basketDisableCheckBox.Location = new System.Drawing.Point(19, 69);
            this.basketDisableCheckBox.Name = "basketDisableCheckBox";
            this.basketDisableCheckBox.Size = new System.Drawing.Size(171, 17);
            this.basketDisableCheckBox.TabIndex = 11;
            this.basketDisableCheckBox.Text = this.resources.GetString("basketDisableCheckBox.Text");
            this.basketDisableCheckBox.UseVisualStyleBackColor = true;
            this.basketDisableCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // pwdSelfServiceGroupBox
            // 
            this.pwdSelfServiceGroupBox.Controls.Add(this.pwdSelfServiceConfigButton);
            this.pwdSelfServiceGroupBox.Controls.Add(this.pwdSelfServiceDisableCheckBox);
            this.pwdSelfServiceGroupBox.Controls.Add(this.pwdSelfServiceDisableLabel);
            this.pwdSelfServiceGroupBox.Location = new System.Drawing.Point(10, 116);
            this.pwdSelfServiceGroupBox.Name = "pwdSelfServiceGroupBox";
            this.pwdSelfServiceGroupBox.Size = ((System.Drawing.Size)(this.resources.GetObject("pwdSelfServiceGroupBox.Size")));
            this.pwdSelfServiceGroupBox.TabIndex = 12;
            this.pwdSelfServiceGroupBox.TabStop = false;
            this.pwdSelfServiceGroupBox.Text = this.resources.GetString("pwdSelfServiceGroupBox.Text");
            // 
            // pwdSelfServiceDisableCheckBox
            // 
            this.pwdSelfServiceDisableCheckBox.AutoSize = true;
            this.pwdSelfServiceDisableCheckBox.Location = new System.Drawing.Point(9, 0);
            this.pwdSelfServiceDisableCheckBox.Name = "pwdSelfServiceDisableCheckBox";
            this.pwdSelfServiceDisableCheckBox.Size = ((System.Drawing.Size)(this.resources.GetObject("pwdSelfServiceDisableCheckBox.Size")));
            this.pwdSelfServiceDisableCheckBox.TabIndex = 0;
            this.pwdSelfServiceDisableCheckBox.Text = this.resources.GetString("pwdSelfServiceDisableCheckBox.Text");
            this.pwdSelfServiceDisableCheckBox.UseVisualStyleBackColor = true;
            this.pwdSelfServiceDisableCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // pwdSelfServiceDisableLabel
            // 
            this.pwdSelfServiceDisableLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.pwdSelfServiceDisableLabel.Location = new System.Drawing.Point(12, 32);
            this.pwdSelfServiceDisableLabel.Name = "pwdSelfServiceDisableLabel";
            this.pwdSelfServiceDisableLabel.Size = ((System.Drawing.Size)(this.resources.GetObject("pwdSelfServiceDisableLabel.Size")));
            this.pwdSelfServiceDisableLabel.TabIndex = 1;
            this.pwdSelfServiceDisableLabel.Text = this.resources.GetString("pwdSelfServiceDisableLabel.Text");
            // 
            // pwdSelfServiceConfigButton
            // 
            this.pwdSelfServiceConfigButton.Location = ((System.Drawing.Point)(this.resources.GetObject("pwdSelfServiceConfigButton.Location")));
            this.pwdSelfServiceConfigButton.Name = "pwdSelfServiceConfigButton";
            this.pwdSelfServiceConfigButton.Size = ((System.Drawing.Size)(this.resources.GetObject("pwdSelfServiceConfigButton.Size")));
            this.pwdSelfServiceConfigButton.TabIndex = 1;
            this.pwdSelfServiceConfigButton.Text = this.resources.GetString("pwdSelfServiceConfigButton.Text");
            this.objectTypesConfigureButton.UseVisualStyleBackColor = true;
            this.pwdSelfServiceConfigButton.Click += new System.EventHandler(this.pwdSelfServiceConfigButton_Click);
            // 
            // myPanelGroupBox
            // 
            this.myPanelGroupBox.Controls.Add(this.myPanelList);
            this.myPanelGroupBox.Controls.Add(this.myPanelDescriptionLabel);
            this.myPanelGroupBox.Location = new System.Drawing.Point(10, 215);
            this.myPanelGroupBox.Name = "myPanelGroupBox";
            this.myPanelGroupBox.Size = new System.Drawing.Size(625, 116);
            this.myPanelGroupBox.TabIndex = 13;
            this.myPanelGroupBox.TabStop = false;
            this.myPanelGroupBox.Text = this.resources.GetString("myPanelGroupBox.Text");
            // 
            // myPanelDescriptionLabel
            // 
            this.myPanelDescriptionLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.myPanelDescriptionLabel.Location = new System.Drawing.Point(385, 23);
            this.myPanelDescriptionLabel.Name = "myPanelDescriptionLabel";
            this.myPanelDescriptionLabel.Size = new System.Drawing.Size(232, 78);
            this.myPanelDescriptionLabel.TabIndex = 1;
            this.myPanelDescriptionLabel.Text = this.resources.GetString("myPanelDescriptionLabel.Text");
            this.myPanelDescriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // myPanelList
            // 
            this.myPanelList.Location = new System.Drawing.Point(15, 23);
            this.myPanelList.Name = "myPanelList";
            this.myPanelList.Size = new System.Drawing.Size(364, 78);
            this.myPanelList.TabIndex = 0;
            this.myPanelList.UseCompatibleStateImageBehavior = false;
            this.myPanelList.View = System.Windows.Forms.View.List;
            this.myPanelList.HideSelection = false;
            this.myPanelList.SmallImageList = CreateMyPanelImageList();
            this.myPanelList.LargeImageList = CreateMyPanelImageList();
            this.myPanelList.CheckBoxes = true;
            this.myPanelList.SelectedIndexChanged += new System.EventHandler(this.updateControlsEvent);
            this.myPanelList.ContextMenuStrip = this.myPanelListContextMenuStrip;
            // 
            // signinTab
            // 
            this.signinTab.Controls.Add(this.signInPaneControl);
            this.signinTab.Location = new System.Drawing.Point(4, 22);
            this.signinTab.Name = "signinTab";
            this.signinTab.Size = new System.Drawing.Size(647, 353);
            this.signinTab.TabIndex = 5;
            this.signinTab.Text = this.resources.GetString("signinTab.Text");
            this.signinTab.UseVisualStyleBackColor = true;
            // 
            // signInPaneControl
            // 
            this.signInPaneControl.Dock = DockStyle.Top;
            // 
            // accessControlTab
            // 
            this.accessControlTab.Controls.Add(this.accessControlLabel1);
            this.accessControlTab.Controls.Add(this.accessControlLabel2);
            this.accessControlTab.Controls.Add(this.accessControlAllowAllRadioButton);
            this.accessControlTab.Controls.Add(this.accessControlAllowSpecificRadioButton);
            this.accessControlTab.Controls.Add(this.accessControlAllowSpecificUsersLabel);
            this.accessControlTab.Controls.Add(this.accessControlAllowSpecificUsersTextBox);
            this.accessControlTab.Controls.Add(this.accessControlAllowSpecificUsersExampleLabel);
            this.accessControlTab.Controls.Add(this.accessControlAllowSpecificGroupsLabel);
            this.accessControlTab.Controls.Add(this.accessControlAllowSpecificGroupsTextBox);
            this.accessControlTab.Controls.Add(this.accessControlAllowSpecificGroupsExampleLabel);
            this.accessControlTab.Controls.Add(this.accessControlDenySpecificRadioButton);
            this.accessControlTab.Controls.Add(this.accessControlDenySpecificUsersLabel);
            this.accessControlTab.Controls.Add(this.accessControlDenySpecificUsersTextBox);
            this.accessControlTab.Controls.Add(this.accessControlDenySpecificUsersExampleLabel);
            this.accessControlTab.Controls.Add(this.accessControlDenySpecificGroupsLabel);
            this.accessControlTab.Controls.Add(this.accessControlDenySpecificGroupsTextBox);
            this.accessControlTab.Controls.Add(this.accessControlDenySpecificGroupsExampleLabel);
            this.accessControlTab.Location = new System.Drawing.Point(4, 22);
            this.accessControlTab.Name = "accessControlTab";
            this.accessControlTab.Size = new System.Drawing.Size(647, 353);
            this.accessControlTab.TabIndex = 7;
            this.accessControlTab.Text = this.resources.GetString("accessControlTab.Text");
            this.accessControlTab.UseVisualStyleBackColor = true;
            // 
            // accessControlLabel1
            // 
            this.accessControlLabel1.Location = new System.Drawing.Point(11, 20);
            this.accessControlLabel1.Name = "accessControlLabel1";
            this.accessControlLabel1.Size = new System.Drawing.Size(620, 28);
            this.accessControlLabel1.TabIndex = 0;
            this.accessControlLabel1.Text = this.resources.GetString("accessControlLabel1.Text");
            // 
            // accessControlLabel2
            // 
            this.accessControlLabel2.Location = new System.Drawing.Point(11, 61);
            this.accessControlLabel2.Name = "accessControlLabel2";
            this.accessControlLabel2.Size = new System.Drawing.Size(620, 14);
            this.accessControlLabel2.TabIndex = 0;
            this.accessControlLabel2.Text = this.resources.GetString("accessControlLabel2.Text");
            // 
            // accessControlAllowAllRadioButton
            // 
            this.accessControlAllowAllRadioButton.AutoSize = true;
            this.accessControlAllowAllRadioButton.Font = new System.Drawing.Font(this.accessControlAllowAllRadioButton.Font, System.Drawing.FontStyle.Bold);
            this.accessControlAllowAllRadioButton.Location = new System.Drawing.Point(16, 89);
            this.accessControlAllowAllRadioButton.Name = "accessControlAllowAllRadioButton";
            this.accessControlAllowAllRadioButton.Size = new System.Drawing.Size(143, 17);
            this.accessControlAllowAllRadioButton.TabIndex = 0;
            this.accessControlAllowAllRadioButton.Text = this.resources.GetString("accessControlAllowAllRadioButton.Text");
            // 
            // accessControlAllowSpecificRadioButton
            // 
            this.accessControlAllowSpecificRadioButton.AutoSize = true;
            this.accessControlAllowSpecificRadioButton.Font = new System.Drawing.Font(this.accessControlAllowSpecificRadioButton.Font, System.Drawing.FontStyle.Bold);
            this.accessControlAllowSpecificRadioButton.Location = new System.Drawing.Point(16, 116);
            this.accessControlAllowSpecificRadioButton.Name = "accessControlAllowSpecificRadioButton";
            this.accessControlAllowSpecificRadioButton.Size = new System.Drawing.Size(190, 17);
            this.accessControlAllowSpecificRadioButton.TabIndex = 0;
            this.accessControlAllowSpecificRadioButton.Text = this.resources.GetString("accessControlAllowSpecificRadioButton.Text");
            this.accessControlAllowSpecificRadioButton.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // accessControlAllowSpecificUsersLabel
            // 
            this.accessControlAllowSpecificUsersLabel.AutoSize = true;
            this.accessControlAllowSpecificUsersLabel.Location = new System.Drawing.Point(33, 138);
            this.accessControlAllowSpecificUsersLabel.Name = "accessControlAllowSpecificUsersLabel";
            this.accessControlAllowSpecificUsersLabel.Size = new System.Drawing.Size(393, 14);
            this.accessControlAllowSpecificUsersLabel.TabIndex = 0;
            this.accessControlAllowSpecificUsersLabel.Text = this.resources.GetString("usersLabel.Text");
            // 
            // accessControlAllowSpecificUsersTextBox
            // 
            this.accessControlAllowSpecificUsersTextBox.Location = ((System.Drawing.Point)(this.resources.GetObject("accessControlAllowSpecificUsersTextBox.Location")));
            this.accessControlAllowSpecificUsersTextBox.Name = "accessControlAllowSpecificUsersTextBox";
            this.accessControlAllowSpecificUsersTextBox.Size = ((System.Drawing.Size)(this.resources.GetObject("accessControlTextBox.Size")));
            this.accessControlAllowSpecificUsersTextBox.TabIndex = 0;
            // 
            // accessControlUsersExampleLabel
            // 
            this.accessControlAllowSpecificUsersExampleLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.accessControlAllowSpecificUsersExampleLabel.Location = new System.Drawing.Point(233, 159);
            this.accessControlAllowSpecificUsersExampleLabel.Name = "accessControlAllowSpecificUsersExampleLabel";
            this.accessControlAllowSpecificUsersExampleLabel.Size = new System.Drawing.Size(393, 14);
            this.accessControlAllowSpecificUsersExampleLabel.TabIndex = 0;
            this.accessControlAllowSpecificUsersExampleLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.accessControlAllowSpecificUsersExampleLabel.Text = this.resources.GetString("accessControlUsersExampleLabel.Text");
            // 
            // accessControlAllowSpecificGroupsLabel
            // 
            this.accessControlAllowSpecificGroupsLabel.AutoSize = true;
            this.accessControlAllowSpecificGroupsLabel.Location = new System.Drawing.Point(33, 179);
            this.accessControlAllowSpecificGroupsLabel.Name = "accessControlAllowSpecificGroupsLabel";
            this.accessControlAllowSpecificGroupsLabel.Size = new System.Drawing.Size(393, 14);
            this.accessControlAllowSpecificGroupsLabel.TabIndex = 0;
            this.accessControlAllowSpecificGroupsLabel.Text = this.resources.GetString("groupsLabel.Text");
            // 
            // accessControlAllowSpecificGroupsTextBox
            // 
            this.accessControlAllowSpecificGroupsTextBox.Location = ((System.Drawing.Point)(this.resources.GetObject("accessControlAllowSpecificGroupsTextBox.Location")));
            this.accessControlAllowSpecificGroupsTextBox.Name = "accessControlAllowSpecificGroupsTextBox";
            this.accessControlAllowSpecificGroupsTextBox.Size = ((System.Drawing.Size)(this.resources.GetObject("accessControlTextBox.Size")));
            this.accessControlAllowSpecificGroupsTextBox.TabIndex = 0;
            // 
            // accessControlGroupsExampleLabel
            // 
            this.accessControlAllowSpecificGroupsExampleLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.accessControlAllowSpecificGroupsExampleLabel.Location = new System.Drawing.Point(233, 200);
            this.accessControlAllowSpecificGroupsExampleLabel.Name = "accessControlAllowSpecificGroupsExampleLabel";
            this.accessControlAllowSpecificGroupsExampleLabel.Size = new System.Drawing.Size(393, 14);
            this.accessControlAllowSpecificGroupsExampleLabel.TabIndex = 0;
            this.accessControlAllowSpecificGroupsExampleLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.accessControlAllowSpecificGroupsExampleLabel.Text = this.resources.GetString("accessControlGroupsExampleLabel.Text");
            // 
            // accessControlDenySpecificRadioButton
            // 
            this.accessControlDenySpecificRadioButton.AutoSize = true;
            this.accessControlDenySpecificRadioButton.Font = new System.Drawing.Font(this.accessControlDenySpecificRadioButton.Font, System.Drawing.FontStyle.Bold);
            this.accessControlDenySpecificRadioButton.Location = new System.Drawing.Point(16, 227);
            this.accessControlDenySpecificRadioButton.Name = "accessControlDenySpecificRadioButton";
            this.accessControlDenySpecificRadioButton.Size = new System.Drawing.Size(220, 17);
            this.accessControlDenySpecificRadioButton.TabIndex = 0;
            this.accessControlDenySpecificRadioButton.Text = this.resources.GetString("accessControlDenySpecificRadioButton.Text");
            this.accessControlDenySpecificRadioButton.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // accessControlDenySpecificUsersLabel
            // 
            this.accessControlDenySpecificUsersLabel.AutoSize = true;
            this.accessControlDenySpecificUsersLabel.Location = new System.Drawing.Point(33, 249);
            this.accessControlDenySpecificUsersLabel.Name = "accessControlDenySpecificUsersLabel";
            this.accessControlDenySpecificUsersLabel.Size = new System.Drawing.Size(393, 14);
            this.accessControlDenySpecificUsersLabel.TabIndex = 0;
            this.accessControlDenySpecificUsersLabel.Text = this.resources.GetString("usersLabel.Text");
            // 
            // accessControlDenySpecificUsersTextBox
            // 
            this.accessControlDenySpecificUsersTextBox.Location = ((System.Drawing.Point)(this.resources.GetObject("accessControlDenySpecificUsersTextBox.Location")));
            this.accessControlDenySpecificUsersTextBox.Name = "accessControlDenySpecificUsersTextBox";
            this.accessControlDenySpecificUsersTextBox.Size = ((System.Drawing.Size)(this.resources.GetObject("accessControlTextBox.Size")));
            this.accessControlDenySpecificUsersTextBox.TabIndex = 0;
            // 
            // accessControlUsersExampleLabel
            // 
            this.accessControlDenySpecificUsersExampleLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.accessControlDenySpecificUsersExampleLabel.Location = new System.Drawing.Point(233, 270);
            this.accessControlDenySpecificUsersExampleLabel.Name = "accessControlDenySpecificUsersExampleLabel";
            this.accessControlDenySpecificUsersExampleLabel.Size = new System.Drawing.Size(393, 14);
            this.accessControlDenySpecificUsersExampleLabel.TabIndex = 0;
            this.accessControlDenySpecificUsersExampleLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.accessControlDenySpecificUsersExampleLabel.Text = this.resources.GetString("accessControlUsersExampleLabel.Text");
            // 
            // accessControlDenySpecificGroupsLabel
            // 
            this.accessControlDenySpecificGroupsLabel.AutoSize = true;
            this.accessControlDenySpecificGroupsLabel.Location = new System.Drawing.Point(33, 290);
            this.accessControlDenySpecificGroupsLabel.Name = "accessControlDenySpecificGroupsLabel";
            this.accessControlDenySpecificGroupsLabel.Size = new System.Drawing.Size(393, 14);
            this.accessControlDenySpecificGroupsLabel.TabIndex = 0;
            this.accessControlDenySpecificGroupsLabel.Text = this.resources.GetString("groupsLabel.Text");
            // 
            // accessControlDenySpecificGroupsTextBox
            // 
            this.accessControlDenySpecificGroupsTextBox.Location = ((System.Drawing.Point)(this.resources.GetObject("accessControlDenySpecificGroupsTextBox.Location")));
            this.accessControlDenySpecificGroupsTextBox.Name = "accessControlDenySpecificGroupsTextBox";
            this.accessControlDenySpecificGroupsTextBox.Size = ((System.Drawing.Size)(this.resources.GetObject("accessControlTextBox.Size")));
            this.accessControlDenySpecificGroupsTextBox.TabIndex = 0;
            // 
            // accessControlGroupsExampleLabel
            // 
            this.accessControlDenySpecificGroupsExampleLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.accessControlDenySpecificGroupsExampleLabel.Location = new System.Drawing.Point(233, 311);
            this.accessControlDenySpecificGroupsExampleLabel.Name = "accessControlDenySpecificGroupsExampleLabel";
            this.accessControlDenySpecificGroupsExampleLabel.Size = new System.Drawing.Size(393, 14);
            this.accessControlDenySpecificGroupsExampleLabel.TabIndex = 0;
            this.accessControlDenySpecificGroupsExampleLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.accessControlDenySpecificGroupsExampleLabel.Text = this.resources.GetString("accessControlGroupsExampleLabel.Text");
            // 
            // miscellaneousTab
            // 
            this.miscellaneousTab.Controls.Add(this.helpSupportGroupBox);
            this.miscellaneousTab.Controls.Add(this.miscPaneGap03Panel);
            this.miscellaneousTab.Controls.Add(this.faviconGroupBox);
            this.miscellaneousTab.Controls.Add(this.miscPaneGap02Panel);
            this.miscellaneousTab.Controls.Add(this.userImagesGroupBox);
            this.miscellaneousTab.Controls.Add(this.miscPaneGap01Panel);
            this.miscellaneousTab.Controls.Add(this.footerGroupBox);
            this.miscellaneousTab.Location = new System.Drawing.Point(4, 22);
            this.miscellaneousTab.Name = "miscellaneousTab";
            this.miscellaneousTab.Size = new System.Drawing.Size(647, 353);
            this.miscellaneousTab.TabIndex = 7;
            this.miscellaneousTab.Text = this.resources.GetString("miscellaneousTab.Text");
            this.miscellaneousTab.UseVisualStyleBackColor = true;
            miscellaneousTab.Padding = new Padding(9, 16, 12, 12);
            // 
            // footerGroupBox
            // 
            this.footerGroupBox.Controls.Add(this.customizeFooterLabel);
            this.footerGroupBox.Controls.Add(this.customizeFooterButton);
            this.footerGroupBox.Name = "footerGroupBox";
            this.footerGroupBox.Size = new Size(626, 55);
            this.footerGroupBox.Dock = DockStyle.Top;
            this.footerGroupBox.TabIndex = 1;
            this.footerGroupBox.TabStop = false;
            this.footerGroupBox.Text = resources.GetString("footerGroupBox.Text");
            // 
            // customizeFooterLabel
            // 
            this.customizeFooterLabel.AutoSize = true;
            this.customizeFooterLabel.Location = new System.Drawing.Point(11, 24);
            this.customizeFooterLabel.Name = "customizeFooterLabel";
            this.customizeFooterLabel.Size = new System.Drawing.Size(611, 16);
            this.customizeFooterLabel.TabIndex = 0;
            this.customizeFooterLabel.Text = this.resources.GetString("customizeFooterLabel.Text");
            // 
            // customizeFooterButton
            // 
            this.customizeFooterButton.Location = new System.Drawing.Point(445, 19);
            this.customizeFooterButton.Name = "customizeFooterButton";
            this.customizeFooterButton.Size = new System.Drawing.Size(165, 23);
            this.customizeFooterButton.TabIndex = 1;
            this.customizeFooterButton.Text = this.resources.GetString("customizeFooterButton.Text");
            this.customizeFooterButton.UseVisualStyleBackColor = true;
            this.customizeFooterButton.Click += new System.EventHandler(this.customizeFooterButton_Click);
            //
            // miscPaneGap01Panel
            //
            miscPaneGap01Panel.Size = new Size(100, 12);
            miscPaneGap01Panel.Dock = DockStyle.Top;
            // 
            // userImagesGroupBox
            // 
            this.userImagesGroupBox.Controls.Add(this.displayUserImagesCheckBox);
            this.userImagesGroupBox.Controls.Add(this.displayUserImagesLabel);
            this.userImagesGroupBox.Controls.Add(this.imageSizeLabel);
            this.userImagesGroupBox.Controls.Add(this.imageWidthSpin);
            this.userImagesGroupBox.Controls.Add(this.xLabel);
            this.userImagesGroupBox.Controls.Add(this.imageHeightSpin);
            this.userImagesGroupBox.Controls.Add(this.pixelsLabel);
            this.userImagesGroupBox.Name = "userImagesGroupBox";
            this.userImagesGroupBox.Size = new Size(626, 80);
            this.userImagesGroupBox.Dock = DockStyle.Top;
            this.userImagesGroupBox.TabIndex = 2;
            this.userImagesGroupBox.TabStop = false;
            this.userImagesGroupBox.Text = this.resources.GetString("userImagesGroupBox.Text");
            // 
            // displayUserImagesCheckBox
            // 
            this.displayUserImagesCheckBox.AutoSize = true;
            this.displayUserImagesCheckBox.Location = new System.Drawing.Point(14, 24);
            this.displayUserImagesCheckBox.Name = "displayUserImagesCheckBox";
            this.displayUserImagesCheckBox.Size = new System.Drawing.Size(217, 17);
            this.displayUserImagesCheckBox.TabIndex = 2;
            this.displayUserImagesCheckBox.Text = this.resources.GetString("displayUserImagesCheckBox.Text");
            this.displayUserImagesCheckBox.UseVisualStyleBackColor = true;
            this.displayUserImagesCheckBox.CheckedChanged += new System.EventHandler(this.updateControlsEvent);
            // 
            // displayUserImagesLabel
            // 
            this.displayUserImagesLabel.ForeColor = Daldalio.Adaxes.WinForms.Common.Utils.ColorUtils.FadedWindowTextColor;
            this.displayUserImagesLabel.Location = new System.Drawing.Point(33, 43);
            this.displayUserImagesLabel.Name = "imageSizeLabel";
            this.displayUserImagesLabel.Size = new System.Drawing.Size(290, 28);
            this.displayUserImagesLabel.TabIndex = 3;
            this.displayUserImagesLabel.Text = this.resources.GetString("displayUserImagesLabel.Text");
            // 
            // imageSizeLabel
            // 
            this.imageSizeLabel.AutoSize = true;
            this.imageSizeLabel.Location = new System.Drawing.Point(408, 27);
            this.imageSizeLabel.Name = "imageSizeLabel";
            this.imageSizeLabel.Size = new System.Drawing.Size(60, 16);
            this.imageSizeLabel.TabIndex = 4;
            this.imageSizeLabel.Text = this.resources.GetString("imageSizeLabel.Text");
            // 
            // imageWidthSpin
            // 
            this.imageWidthSpin.Location = new System.Drawing.Point(470, 24);
            this.imageWidthSpin.Minimum = ((decimal)(1));
            this.imageWidthSpin.Maximum = ((decimal)(100));
            this.imageWidthSpin.Name = "imageWidthSpin";
            this.imageWidthSpin.Size = new System.Drawing.Size(46, 20);
            this.imageWidthSpin.TabIndex = 5;
            // 
            // xLabel
            // 
            this.xLabel.AutoSize = true;
            this.xLabel.Location = new System.Drawing.Point(520, 27);
            this.xLabel.Name = "xLabel";
            this.xLabel.Size = new System.Drawing.Size(10, 16);
            this.xLabel.TabIndex = 6;
            this.xLabel.Text = "x";
            // 
            // imageHeightSpin
            // 
            this.imageHeightSpin.Location = new System.Drawing.Point(534, 24);
            this.imageHeightSpin.Minimum = ((decimal)(1));
            this.imageHeightSpin.Maximum = ((decimal)(100));
            this.imageHeightSpin.Name = "imageHeightSpin";
            this.imageHeightSpin.Size = new System.Drawing.Size(46, 20);
            this.imageHeightSpin.TabIndex = 7;
            // 
            // pixelsLabel
            // 
            this.pixelsLabel.AutoSize = true;
            this.pixelsLabel.Location = new System.Drawing.Point(583, 27);
            this.pixelsLabel.Name = "pixelsLabel";
            this.pixelsLabel.Size = new System.Drawing.Size(317, 16);
            this.pixelsLabel.TabIndex = 8;
            this.pixelsLabel.Text = this.resources.GetString("pixelsLabel.Text");
            //
            // miscPaneGap02Panel
            //
            miscPaneGap02Panel.Size = new Size(100, 13);
            miscPaneGap02Panel.Dock = DockStyle.Top;
            // 
            // faviconGroupBox
            // 
            this.faviconGroupBox.Controls.Add(this.faviconLabel);
            this.faviconGroupBox.Controls.Add(this.faviconPictureLabel);
            this.faviconGroupBox.Controls.Add(this.changeFaviconButton);
            this.faviconGroupBox.Controls.Add(this.resetToDefaultsFaviconButton);
            this.faviconGroupBox.Controls.Add(this.applyToAllFaviconButton);
            this.faviconGroupBox.Name = "faviconGroupBox";
            this.faviconGroupBox.Size = new Size(626, 93);
            this.faviconGroupBox.Dock = DockStyle.Top;
            this.faviconGroupBox.TabIndex = 3;
            this.faviconGroupBox.TabStop = false;
            this.faviconGroupBox.Text = this.resources.GetString("faviconGroupBox.Text");
            // 
            // faviconLabel
            // 
            this.faviconLabel.Location = new System.Drawing.Point(12, 26);
            this.faviconLabel.Name = "faviconLabel";
            this.faviconLabel.Size = new System.Drawing.Size(345, 42);
            this.faviconLabel.TabIndex = 0;
            this.faviconLabel.Text = this.resources.GetString("faviconLabel.Text");
            // 
            // faviconPictureLabel
            // 
            this.faviconPictureLabel.Location = ((System.Drawing.Point)(this.resources.GetObject("faviconPictureLabel.Location")));
            this.faviconPictureLabel.Name = "faviconPictureLabel";
            this.faviconPictureLabel.Size = new System.Drawing.Size(16, 16);
            this.faviconPictureLabel.TabIndex = 1;
            // 
            // changeFaviconButton
            // 
            this.changeFaviconButton.Location = ((System.Drawing.Point)(this.resources.GetObject("changeFaviconButton.Location")));
            this.changeFaviconButton.Name = "changeFaviconButton";
            this.changeFaviconButton.Size = ((System.Drawing.Size)(this.resources.GetObject("changeFaviconButton.Size")));
            this.changeFaviconButton.TabIndex = 2;
            this.changeFaviconButton.Text = this.resources.GetString("changeFaviconButton.Text");
            this.changeFaviconButton.UseVisualStyleBackColor = true;
            this.changeFaviconButton.Click += new System.EventHandler(this.changeFaviconButton_Click);
            // 
            // resetToDefaultsFaviconButton
            // 
            this.resetToDefaultsFaviconButton.Location = ((System.Drawing.Point)(this.resources.GetObject("resetToDefaultsFaviconButton.Location")));
            this.resetToDefaultsFaviconButton.Name = "resetToDefaultsFaviconButton";
            this.resetToDefaultsFaviconButton.Size = ((System.Drawing.Size)(this.resources.GetObject("resetToDefaultsFaviconButton.Size")));
            this.resetToDefaultsFaviconButton.TabIndex = 3;
            this.resetToDefaultsFaviconButton.Text = Strings.ResetToDefaults;
            this.resetToDefaultsFaviconButton.UseVisualStyleBackColor = true;
            this.resetToDefaultsFaviconButton.Click += new System.EventHandler(this.resetToDefaultsFaviconButton_Click);
            // 
            // applyToAllFaviconButton
            // 
            this.applyToAllFaviconButton.Location = ((System.Drawing.Point)(this.resources.GetObject("applyToAllFaviconButton.Location")));
            this.applyToAllFaviconButton.Name = "applyToAllFaviconButton";
            this.applyToAllFaviconButton.Size = ((System.Drawing.Size)(this.resources.GetObject("applyToAllFaviconButton.Size")));
            this.applyToAllFaviconButton.TabIndex = 4;
            this.applyToAllFaviconButton.Text = Strings.ApplyToAll;
            this.applyToAllFaviconButton.UseVisualStyleBackColor = true;
            this.applyToAllFaviconButton.Click += new System.EventHandler(this.applyToAllFaviconButton_Click);
            //
            // miscPaneGap03Panel
            //
            miscPaneGap03Panel.Size = new Size(100, 12);
            miscPaneGap03Panel.Dock = DockStyle.Top;
            // 
            // helpSupportGroupBox
            // 
            this.helpSupportGroupBox.Controls.Add(this.customizeHelpSupportLabel);
            this.helpSupportGroupBox.Controls.Add(this.customizeHelpSupportButton);
            this.helpSupportGroupBox.Name = "helpSupportGroupBox";
            this.helpSupportGroupBox.Size = new Size(626, 55);
            this.helpSupportGroupBox.Dock = DockStyle.Top;
            this.helpSupportGroupBox.TabIndex = 1;
            this.helpSupportGroupBox.TabStop = false;
            this.helpSupportGroupBox.Text = resources.GetString("helpSupportGroupBox.Text");
            // 
            // customizeHelpSupportLabel
            // 
            this.customizeHelpSupportLabel.AutoSize = true;
            this.customizeHelpSupportLabel.Location = new System.Drawing.Point(11, 24);
            this.customizeHelpSupportLabel.Name = "customizeHelpSupportLabel";
            this.customizeHelpSupportLabel.Size = new System.Drawing.Size(611, 16);
            this.customizeHelpSupportLabel.TabIndex = 0;
            this.customizeHelpSupportLabel.Text = this.resources.GetString("customizeHelpSupportLabel.Text");
            // 
            // customizeHelpSupportButton
            // 
            this.customizeHelpSupportButton.Location = new System.Drawing.Point(416, 19);
            this.customizeHelpSupportButton.Name = "customizeHelpSupportButton";
            this.customizeHelpSupportButton.Size = new System.Drawing.Size(194, 23);
            this.customizeHelpSupportButton.TabIndex = 1;
            this.customizeHelpSupportButton.Text = this.resources.GetString("customizeHelpSupportButton.Text");
            this.customizeHelpSupportButton.UseVisualStyleBackColor = true;
            this.customizeHelpSupportButton.Click += new System.EventHandler(this.customizeHelpSupportButton_Click);
            // 
            // okButton
            // 
            this.okButton.Location = ((System.Drawing.Point)(this.resources.GetObject("okButton.Location")));
            this.okButton.Name = "okButton";
            this.okButton.Size = ((System.Drawing.Size)(this.resources.GetObject("okButton.Size")));
            this.okButton.TabIndex = 6;
            this.okButton.Text = Strings.Ok;
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Location = ((System.Drawing.Point)(this.resources.GetObject("cancelButton.Location")));
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = ((System.Drawing.Size)(this.resources.GetObject("cancelButton.Size")));
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = Strings.Cancel;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // applyButton
            // 
            this.applyButton.Location = ((System.Drawing.Point)(this.resources.GetObject("applyButton.Location")));
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = ((System.Drawing.Size)(this.resources.GetObject("applyButton.Size")));
            this.applyButton.TabIndex = 8;
            this.applyButton.Text = Strings.Apply;
            this.applyButton.UseVisualStyleBackColor = true;
            // 
            // backupConfigurationButton
            // 
            this.backupConfigurationButton.Location = new System.Drawing.Point(7, 433);
            this.backupConfigurationButton.Name = "backupConfigurationButton";
            this.backupConfigurationButton.Size = ((System.Drawing.Size)(this.resources.GetObject("backupConfigurationButton.Size")));
            this.backupConfigurationButton.TabIndex = 4;
            this.backupConfigurationButton.Text = this.resources.GetString("backupConfigurationButton.Text");
            this.backupConfigurationButton.UseVisualStyleBackColor = true;
            this.backupConfigurationButton.Click += new System.EventHandler(this.backupConfigurationButton_Click);
            // 
            // restoreConfigurationButton
            // 
            this.restoreConfigurationButton.Location = ((System.Drawing.Point)(this.resources.GetObject("restoreConfigurationButton.Location")));
            this.restoreConfigurationButton.Name = "restoreConfigurationButton";
            this.restoreConfigurationButton.Size = ((System.Drawing.Size)(this.resources.GetObject("restoreConfigurationButton.Size")));
            this.restoreConfigurationButton.TabIndex = 5;
            this.restoreConfigurationButton.Text = this.resources.GetString("restoreConfigurationButton.Text");
            this.restoreConfigurationButton.UseVisualStyleBackColor = true;
            this.restoreConfigurationButton.Click += new System.EventHandler(this.restoreConfigurationButton_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(668, 466);
            this.Controls.Add(this.mainTab);
            this.Controls.Add(this.topMenu);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.restoreConfigurationButton);
            this.Controls.Add(this.backupConfigurationButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "MainForm";
            this.Text = Strings.ApplicationTitle;
            this.MaximizeBox = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.mainTab.ResumeLayout(false);
            this.generalTab.ResumeLayout(false);
            this.logoColorsGroupBox.ResumeLayout(false);
            this.browsingTab.ResumeLayout(false);
            this.browsingTab.PerformLayout();
            this.objectTypesGroupBox.ResumeLayout(false);
            this.formsViewsGroupBox.ResumeLayout(false);
            this.formsViewsGroupBox.PerformLayout();
            this.operationsGroupBox.ResumeLayout(false);
            this.operationsGroupBox.PerformLayout();
            this.changeResetPasswordGroupBox.ResumeLayout(false);
            this.changeResetPasswordGroupBox.PerformLayout();
            this.executionLogGroupBox.ResumeLayout();
            this.executionLogGroupBox.PerformLayout();
            this.gridColumnsGroupBox.ResumeLayout(false);
            this.gridColumnsGroupBox.PerformLayout();
            this.searchTab.ResumeLayout(false);
            this.searchTab.PerformLayout();
            this.searchObjectTypesListContextMenuStrip.ResumeLayout(false);
            this.searchPropertiesListContextMenuStrip.ResumeLayout(false);
            this.myPanelListContextMenuStrip.ResumeLayout(false);
            this.searchTabControl.ResumeLayout(false);
            this.simpleSearchTab.ResumeLayout(false);
            this.alphabeticalSearchTab.ResumeLayout(false);
            this.quickSearchTab.ResumeLayout(false);
            this.managementTab.ResumeLayout(false);
            this.managementTab.PerformLayout();
            this.homePageGroupBox.ResumeLayout(false);
            this.homePageGroupBox.PerformLayout();
            this.footerGroupBox.ResumeLayout(false);
            this.footerGroupBox.PerformLayout();
            this.userImagesGroupBox.ResumeLayout(false);
            this.userImagesGroupBox.PerformLayout();
            this.faviconGroupBox.ResumeLayout(false);
            this.faviconGroupBox.PerformLayout();
            this.reportsTabPane.ResumeLayout(false);
            this.reportsTabPane.PerformLayout();
            this.reportsTab.ResumeLayout(false);
            this.reportsTab.PerformLayout();
            this.componentsTab.ResumeLayout(false);
            this.componentsTab.PerformLayout();
            this.signInPaneControl.ResumeLayout(false);
            this.signInPaneControl.PerformLayout();
            this.signinTab.ResumeLayout(false);
            this.signinTab.PerformLayout();
            this.myPanelGroupBox.ResumeLayout();
            this.accessControlTab.ResumeLayout(false);
            this.miscellaneousTab.ResumeLayout(false);
            this.miscPaneGap01Panel.ResumeLayout(false);
            this.miscPaneGap02Panel.ResumeLayout(false);
            this.miscPaneGap03Panel.ResumeLayout(false);
            this.helpSupportGroupBox.ResumeLayout(false);
            this.customizeHelpSupportLabel.ResumeLayout(false);
            this.customizeHelpSupportButton.ResumeLayout(false);
            this.topMenu.ResumeLayout(false);
            this.topMenu.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

            this.Load += new System.EventHandler(this.mainForm_Load);
        }

    }
}
