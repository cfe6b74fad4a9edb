/*
 * Lets the user pick the default form or a customized form for a home page action, and keep a list
 * of property names with predefined values. UpdateData(false) loads the wizard's UseCustomForm
 * flag and PredefinedFields into the radio buttons and the list view, and UpdateData(true) writes
 * them back. Each list row keeps the property name in its Tag and the raw value in its second
 * subitem's Tag. The visible texts come from the schema display name and from a property editor
 * control, cached per editor type and disposed with the page. Add and edit go through
 * AddDefaultPropertyValueDialog and merge the result into the list by case-insensitive name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.PropertyEditors.BaseControls;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.EditPropertyValue;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Controls;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
    /// <summary>
    /// <see cref="HomePageActionWizard"/> page for the form customization.
    /// </summary>
    internal class FormCustomizationPage : WizardPageBase
    {
        private const StringComparison oic = StringComparison.OrdinalIgnoreCase;
        /// <summary>
        /// Case-insensitive ordinal comparer for matching a dialog's chosen property name against
        /// row Tags, so "Name" and "name" count as the same property.
        /// </summary>
        private static readonly StringComparer cmp = StringComparer.OrdinalIgnoreCase;
        
        /// <summary>
        /// Associated wizard.
        /// </summary>
        private IHomePageActionWizard wizard;

        /// <summary>
        /// Resources of the page.
        /// </summary>
        private ComponentResourceManager resources;

        /// <summary>
        /// Property editor controls keyed by their runtime type. GetText passes this to
        /// PropertyEditorControlFactory.Create and registers new types through UpdateCache, and
        /// Dispose disposes every cached editor.
        /// </summary>
        private Dictionary<Type, AbstractLineEditor> cache = new Dictionary<Type, AbstractLineEditor>();
        #region Controls

        private IContainer components;

        #region Pane The Form Customization

        private Panel controlPanel;

        private RadioButton useDefaultFormRadioButton;
        private Label useDefaultFormLabel;

        private RadioButton useCustomizedFormRadioButton;
        private GroupBox useCustomizedFormGroupBox;
        private Label useCustomizedFormLabel;
        private Button useCustomizedFormButton;

        private GroupBox predefinedFieldsGroupBox;

        private Label defaultPropertyValuesLabel;
        private ListView defaultPropertyValuesListView;
        private ContextMenuStrip defaultPropertyValuesListContextMenuStrip;
        private ToolStripMenuItem defaultPropertyValuesListAddStripMenuItem;
        private ToolStripMenuItem defaultPropertyValuesListEditStripMenuItem;
        private ToolStripMenuItem defaultPropertyValuesListDeleteStripMenuItem;
        private ToolStripSeparator defaultPropertyValuesListSeparatorMenuItem;
        private ListViewCopyStripMenuItem defaultPropertyValuesListCopyStripMenuItem;
        private Button defaultPropertyValuesAddButton;
        private Button defaultPropertyValuesEditButton;
        private Button defaultPropertyValuesDeleteButton;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="FormCustomizationPage"/>.
        /// </summary>
        /// <param name="wizard"></param>
        public FormCustomizationPage(IHomePageActionWizard wizard)
        {
            this.wizard = wizard;
            // Creates the resource manager and all controls; Title, Subtitle and UpdateControls
            // read the resources field, so they need this call to have run.
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void useCustomizedFormButton_Click(object sender, EventArgs e)
        {
            CustomizeForm();
        }

        /// <summary>
        /// Shared handler for both radio buttons' Click and the list view's SelectedIndexChanged,
        /// so enabled states follow every choice and selection change.
        /// </summary>
        private void updateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void defaultPropertyValuesAddButton_Click(object sender, EventArgs e)
        {
            AddPredefinedField();
        }

        private void defaultPropertyValuesEditButton_Click(object sender, EventArgs e)
        {
            EditPredefinedField();
        }

        private void defaultPropertyValuesDeleteButton_Click(object sender, EventArgs e)
        {
            DeletePredefinedField();
        }

        private void defaultPropertyValuesListContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            // Edit and Delete mirror the buttons, whose Enabled state UpdateControls sets from the
            // list selection; Copy needs at least one selected row.
            defaultPropertyValuesListEditStripMenuItem.Enabled = defaultPropertyValuesEditButton.Enabled;
            defaultPropertyValuesListDeleteStripMenuItem.Enabled = defaultPropertyValuesDeleteButton.Enabled;
            defaultPropertyValuesListCopyStripMenuItem.Enabled = (defaultPropertyValuesListView.SelectedItems.Count > 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The cached property editors are disposed here; IsDisposed is checked so an
                // editor already disposed is skipped before the cache is emptied.
                foreach (var ctrl in this.cache.Values)
                {
                    if (!ctrl.IsDisposed)
                        ctrl.Dispose();
                }

                this.cache.Clear();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Works on a copy: the wizard's CustomFormSettings are copied into a new settings object
        /// of the wizard's configuration type, and the dialog edits that copy. Only an OK result
        /// copies it back, so Cancel leaves the wizard's settings as they were.
        /// </summary>
        private void CustomizeForm()
        {
            WebInterfaceObjectFormViewSettings settings
                = new WebInterfaceObjectFormViewSettings(wizard.ConfigurationType);

            wizard.CustomFormSettings.CopyTo(settings);
            settings.Save();

            settings.DefaultConfigurationObject =
                wizard.CustomFormSettings.DefaultConfigurationObject;

            Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeFormDialog dialog;
            // CreateNew and Copy both open the dialog in Creator mode; any other action type opens
            // it in Editor mode.
            switch (wizard.ActionType)
            {
                case HomePageActionType.CreateNew:
                    dialog = new Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeFormDialog(
                        settings,
                        WebInterfaceObjectControlType.Creator,
                        wizard.ActionObjectType,
                        wizard.AdmService);
                    break;
                case HomePageActionType.Copy:
                    dialog = new Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeFormDialog(
                        settings,
                        WebInterfaceObjectControlType.Creator,
                        wizard.ActionObjectType,
                        wizard.AdmService);
                    break;
                default:
                    dialog = new Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs.CustomizeFormDialog(
                        settings,
                        WebInterfaceObjectControlType.Editor,
                        wizard.ActionObjectType,
                        wizard.AdmService);
                    break;
            }

            // The using block disposes the dialog whatever its result.
            using (dialog)
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    settings.CopyTo(wizard.CustomFormSettings);
                }
            }
        }

        private void UpdateControls()
        {
            // Update texts according to wizard type
            if (wizard.ActionType == HomePageActionType.CreateNew)
            {
                defaultPropertyValuesLabel.Text = resources.GetString("createDefaultPropertyValuesLabel.Text");
                useDefaultFormLabel.Text = resources.GetString("createUseDefaultFormLabel.Text");
            }
            else if (HomePageActionType.Copy == wizard.ActionType)
            {
                defaultPropertyValuesLabel.Text = resources.GetString("createDefaultPropertyValuesLabel.Text");
                useDefaultFormLabel.Text = resources.GetString("createUseDefaultFormLabel.Text");
            }
            else
            {
                defaultPropertyValuesLabel.Text = resources.GetString("modifyDefaultPropertyValuesLabel.Text");
                useDefaultFormLabel.Text = resources.GetString("modifyUseDefaultFormLabel.Text");
            }

            // Update form settings button

            useDefaultFormRadioButton.Enabled = useDefaultFormRadioButton.Checked || wizard.IsDefaultFormAvailable();
            // The default-form radio stays enabled while it is checked even if
            // IsDefaultFormAvailable returns false, so the current choice is not greyed out; the
            // customize group is usable only while the customized option is checked.
            useCustomizedFormGroupBox.Enabled = useCustomizedFormRadioButton.Checked;

            // Edit and Delete act on the selection, so both need at least one selected row.
            var isAnySelected = defaultPropertyValuesListView.SelectedItems.Count > 0;
            defaultPropertyValuesEditButton.Enabled = isAnySelected;
            defaultPropertyValuesDeleteButton.Enabled = isAnySelected;

            // Back and Next are set on every update; whether the page may be left is decided in
            // ValidateData, not by disabling Next.
            wizard.SetWizardButtons((int)(WizardButtons.Back | WizardButtons.Next));
        }

        /// <summary>
        /// Adds a row through the dialog, opened with an empty name and value; GetExcludedNames
        /// passes every name already in the list as ExcludeProperties.
        /// </summary>
        private void AddPredefinedField()
        {
            using (var dlg = new AddDefaultPropertyValueDialog())
            {
                var data = new DialogData()
                {
                    ConfigType = this.wizard.ConfigurationType,
                    ObjectType = this.wizard.ActionObjectType,
                    PropertyName = string.Empty,
                    PropertyValue = string.Empty,

                    ExcludeProperties = GetExcludedNames(),

                    DialogCaption = null,
                };

                dlg.SetData(data);
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;

                var result = dlg.GetDataFromControls();
                ListViewItem target = null;
                // If a row already holds the chosen name, compared ignoring case, its value Tag
                // and display text are replaced instead of adding a duplicate row.
                foreach (ListViewItem item in this.defaultPropertyValuesListView.Items)
                {
                    if (cmp.Equals(item.Tag as string, result.SelectedPropertyName))
                    {
                        target = item;

                        target.SubItems[1].Tag = result.SelectedPropertyValue;
                        target.SubItems[1].Text = GetText(result.SelectedPropertyName, result.SelectedPropertyValue);

                        break;
                    }
                }

                // No matching row was found, so a new row is appended; either way the resulting
                // row is selected and scrolled into view.
                if (target == null)
                {
                    target = AddPropertyDefaultValueItem(
                        result.SelectedPropertyName,
                        result.SelectedPropertyValue);
                }

                if (target != null)
                    SelectPropertyItem(target);
            }
        }

        /// <summary>
        /// Turns a raw stored value into the value column text. The factory picks an editor for the
        /// property from the schema, reusing the cache; SetData gives it the configuration type,
        /// object type, name and value, and ConvertValueToDisplayString produces the text.
        /// </summary>
        private string GetText(string selectedPropertyName, string selectedPropertyValue)
        {
            var control = PropertyEditorControlFactory.Create(cache, this.wizard.AdmService.GetSchemaOrDefault(), selectedPropertyName);
            UpdateCache(cache, control);

            control.SetData(wizard.ConfigurationType, wizard.ActionObjectType, selectedPropertyName, selectedPropertyValue);
            string valDisplayText = control.ConvertValueToDisplayString(selectedPropertyValue);
            return valDisplayText;
        }

        /// <summary>
        /// Keeps the first editor seen for each runtime type; a later editor of a type already
        /// present is not stored, and a null cache or null item is ignored.
        /// </summary>
        static void UpdateCache(Dictionary<Type, AbstractLineEditor> cache, AbstractLineEditor item)
        {
            if (cache == null)
                return;
            if (item == null)
                return;

            var t = item.GetType();

            if (cache.ContainsKey(t))
                return;

            cache[t] = item;
        }

        /// <summary>
        /// Edits only the first selected row. The dialog is prefilled with its name from the row
        /// Tag and its raw value from the second subitem's Tag, and gets the edit caption.
        /// </summary>
        private void EditPredefinedField()
        {
            if (this.defaultPropertyValuesListView.SelectedItems.Count == 0)
                return;

            ListViewItem selItem = this.defaultPropertyValuesListView.SelectedItems[0];
          
            using (var dlg = new AddDefaultPropertyValueDialog())
            {
                var data = new DialogData()
                {
                    ConfigType = this.wizard.ConfigurationType,
                    ObjectType = this.wizard.ActionObjectType,
                    PropertyName = selItem.Tag as string,
                    PropertyValue = selItem.SubItems[1].Tag as string,

                    ExcludeProperties = GetExcludedNames(),

                    DialogCaption = Strings.PropertyList_EditCaptionText,
                };

                dlg.SetData(data);

                if (dlg.ShowDialog() != DialogResult.OK)
                    return;


                var result = dlg.GetDataFromControls();

                // The result carries both PropertyName, the name the dialog opened with, and
                // SelectedPropertyName, the name chosen, which UpdateOrInserProperty compares.
                UpdateOrInserProperty(result);
            }

        }

        /// <summary>
        /// Merges an edit result into the list. A row already holding the chosen name always
        /// receives the new value. If the name changed and no row holds the new name, the original
        /// name's row is rewritten in place; a new row is added only when neither exists. Example:
        /// editing "title" to "department" with no "department" row turns the "title" row into
        /// "department". If a "department" row exists, that row is updated and the "title" row is
        /// kept.
        /// </summary>
        private void UpdateOrInserProperty(DialogData data)
        {
            var target = FindPropertyItem(data.SelectedPropertyName);

            if (cmp.Equals(data.SelectedPropertyName, data.PropertyName))
            {
                //update current item
                if (target == null)
                {
                    target = AddPropertyDefaultValueItem(data.SelectedPropertyName, data.SelectedPropertyValue);
                    SelectPropertyItem(target);
                }
                else
                {
                    UpdateItem(target, data.SelectedPropertyName, data.SelectedPropertyValue);
                    SelectPropertyItem(target);
                }
            }
            else
            {
                if (target == null)
                {
                    target = FindPropertyItem(data.PropertyName);
                    if (target == null)
                    {
                        target = AddPropertyDefaultValueItem(data.SelectedPropertyName, data.SelectedPropertyValue);
                    }
                    else
                    {
                        UpdateItem(target, data.SelectedPropertyName, data.SelectedPropertyValue);
                    }
                    SelectPropertyItem(target);
                }
                else{
                    // It is found, just update it
                    UpdateItem(target, data.SelectedPropertyName, data.SelectedPropertyValue);
                    SelectPropertyItem(target);
                }
            }
        }

        /// <summary>
        /// Rewrites an existing row, possibly for another property: schema display name in Text,
        /// raw name in Tag. A second subitem is added if missing, so SubItems[1] can then take the
        /// raw value Tag and display text.
        /// </summary>
        private void UpdateItem(ListViewItem item, string propertyName, string propertyValue)
        {
            item.Text = WebInterfaceSchemaHelper.GetPropertyDisplayName(
                           propertyName, this.wizard.ActionObjectType, this.wizard.AdmService.GetSchemaOrDefault());
            item.Tag = propertyName;

            if (item.SubItems.Count < 2)
            {
                item.SubItems.Add("");
            }

            var sub = item.SubItems[1];
            sub.Tag = propertyValue;
            sub.Text = GetText(propertyName, propertyValue);
        }

        /// <summary>
        /// Returns the first row whose Tag equals the name ignoring case, or null. A null name
        /// returns null early, because the lambda calls Equals on the name.
        /// </summary>
        private ListViewItem FindPropertyItem(string propertyName)
        {
            if (propertyName == null)
                return null;

            var lv = this.defaultPropertyValuesListView;

            var item = lv.Items.OfType<ListViewItem>()
                                .FirstOrDefault(i => propertyName.Equals(i.Tag as string, StringComparison.OrdinalIgnoreCase));

            return item;
        }


        /// <summary>
        /// Collects the Tag of every row; OfType drops rows whose Tag is not a string.
        /// </summary>
        private List<string> GetExcludedNames()
        {
            var res = defaultPropertyValuesListView.Items
                                                      .OfType<ListViewItem>()
                                                      .Select(i => i.Tag)
                                                      .OfType<string>()
                                                      .ToList();
            return res;
        }

        /// <summary>
        /// Clears the old selection so only this row ends up selected, scrolls it into view and
        /// focuses the list so its shortcut keys act on it.
        /// </summary>
        private void SelectPropertyItem(ListViewItem item)
        {
            defaultPropertyValuesListView.SelectedItems.Clear();

            item.Selected = true;
            item.Focused = true;
            item.EnsureVisible();

            defaultPropertyValuesListView.Focus();
        }

        /// <summary>
        /// The confirmation text depends on whether one or several rows are selected; only Yes
        /// deletes, and both No and Cancel return without change.
        /// </summary>
        private void DeletePredefinedField()
        {
            if (defaultPropertyValuesListView.SelectedItems.Count == 0)
                return;

            string message = resources.GetString(
                defaultPropertyValuesListView.SelectedItems.Count > 1 ?
                    "confirmPropertiesDeletion" : "confirmPropertyDeletion");

            if (DialogResult.Yes != MessageBox.Show(message, Strings.ConfirmDeletion,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                MainForm.CurrentCultureMessageBoxOptions))
            {
                return;
            }

            foreach (ListViewItem item in defaultPropertyValuesListView.SelectedItems)
            {
                defaultPropertyValuesListView.Items.Remove(item);
            }
        }
        
        /// <summary>
        /// Builds and appends a row: schema display name in Text, raw name in Tag, and one subitem
        /// whose Tag keeps the raw value and whose Text comes from GetText. UpdateData(true) later
        /// reads both Tags back.
        /// </summary>
        private ListViewItem AddPropertyDefaultValueItem(string propertyName, string propertyValue)
        {
            var item = new ListViewItem();
            var objectType = wizard.ActionObjectType;
            item.Text = WebInterfaceSchemaHelper.GetPropertyDisplayName(
                           propertyName, objectType, this.wizard.AdmService.GetSchemaOrDefault());
            item.Tag = propertyName;

            var subItem = new ListViewItem.ListViewSubItem();

            subItem.Tag = propertyValue;
            subItem.Text = GetText(propertyName, propertyValue);

            item.SubItems.Add(subItem);

            defaultPropertyValuesListView.Items.Add(item);

            return item;
        }

        #endregion

        #region Overridden Members

        // WIZARD COMMON

        /// <summary>
        /// Caption of the wizard page. 
        /// </summary>
        public override string Title
        {
            get { return resources.GetString("title"); }
        }

        /// <summary>
        /// Subitle of the wizard page.
        /// </summary>
        public override string Subtitle
        {
            get
            {
                // Copy shares the create subtitle with CreateNew; any other action type gets the
                // modify subtitle.
                if (HomePageActionType.CreateNew == wizard.ActionType)
                    return resources.GetString("createSubtitle");
                if (HomePageActionType.Copy == wizard.ActionType)
                    return resources.GetString("createSubtitle");

                return resources.GetString("modifySubtitle");
            }
        }

        // DATA MANIPULATION SECTION
        /// <summary>
        /// Updates the UI with data in the wizard (save==false) or
        /// updates wizard data with data from UI (save==true).
        /// </summary>
        /// <param name="save">specifies if the data should be loaded 
        /// from or saved to wizard.</param>
        public override void UpdateData(bool save)
        {
            if (save)
            {
                wizard.UseCustomForm = useCustomizedFormRadioButton.Checked;

                // PredefinedFields is cleared and rebuilt from the rows, so rows deleted on this
                // page are dropped from the wizard.
                wizard.PredefinedFields.Clear();

                foreach (ListViewItem li in defaultPropertyValuesListView.Items)
                {
                    // The key is the row's raw property name and the value the second subitem's
                    // Tag; "as string" gives null if that Tag is not a string.
                    wizard.PredefinedFields[(string)li.Tag] = (li.SubItems[1].Tag as string);
                }
            }
            else
            {
                // Both radio buttons sit in controlPanel, so checking one unchecks the other.
                if (wizard.UseCustomForm)
                {
                    useCustomizedFormRadioButton.Checked = true;
                }
                else
                {
                    useDefaultFormRadioButton.Checked = true;
                }

                // The list is cleared before refilling, so loading the page again does not
                // duplicate rows.
                defaultPropertyValuesListView.Items.Clear();
                foreach (var item in wizard.PredefinedFields)
                {
                    AddPropertyDefaultValueItem(item.Key, item.Value);
                }

                // Labels, enabled states and wizard buttons are refreshed only after the radio
                // state and rows are loaded, because UpdateControls reads both.
                UpdateControls();
            }
        }

        /// <summary>
        /// Validates page data.
        /// </summary>
        /// <returns>Returns true if the data are correct. Otherwise
        /// shows error message and returns false.</returns>
        public override bool ValidateData()
        {
            // A customized form counts as unspecified only when it has no sections and no
            // predefined fields exist; then a balloon error points at the customize button and
            // false is returned. The default-form option always passes.
            if (useCustomizedFormRadioButton.Checked &&
                wizard.CustomFormSettings.Sections.Count == 0 &&
                defaultPropertyValuesListView.Items.Count == 0)
            {
                BalloonHelper.ShowBalloon(useCustomizedFormButton, this.components, ToolTipIcon.Error,
                    Strings.UnspecifiedParameter, resources.GetString("unspecifiedCustomForm.Message"));
                return false;
            }

            return true;
        }

        #endregion

        #region Init Components

        /// <summary>
        /// Builds the page in code: the component container and resource manager first, then every
        /// control. The two radio options, the customize group and the predefined-fields group go
        /// inside controlPanel, and the handlers are wired. Activating a row runs Edit, and the
        /// context menu items reuse the button handlers. The name column is a third of the list
        /// width and the value column two thirds minus the scrollbar width and 4 pixels; with the
        /// 516-pixel list the name column is 172.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();

            resources = new ComponentResourceManager(typeof(FormCustomizationPage));

            #region Controls Initialization

            this.controlPanel = new Panel();

            // Pane The Form Customization
            this.useDefaultFormRadioButton = new RadioButton();
            this.useDefaultFormLabel = new Label();

            this.useCustomizedFormRadioButton = new RadioButton();
            this.useCustomizedFormGroupBox = new GroupBox();
            this.useCustomizedFormLabel = new Label();
            this.useCustomizedFormButton = new Button();

            this.predefinedFieldsGroupBox = new GroupBox();
            this.defaultPropertyValuesLabel = new Label();
            this.defaultPropertyValuesListView = new ListView();
            this.defaultPropertyValuesListContextMenuStrip = new ContextMenuStrip();
            this.defaultPropertyValuesListAddStripMenuItem = new ToolStripMenuItem();
            this.defaultPropertyValuesListEditStripMenuItem = new ToolStripMenuItem();
            this.defaultPropertyValuesListDeleteStripMenuItem = new ToolStripMenuItem();
            this.defaultPropertyValuesListSeparatorMenuItem = new ToolStripSeparator();
            this.defaultPropertyValuesListCopyStripMenuItem = new ListViewCopyStripMenuItem();
            this.defaultPropertyValuesAddButton = new Button();
            this.defaultPropertyValuesEditButton = new Button();
            this.defaultPropertyValuesDeleteButton = new Button();

            this.components = new Container();

            #endregion

            #region Pane The Form Customization


            controlPanel.Controls.Add(this.predefinedFieldsGroupBox);
            controlPanel.Controls.Add(this.useCustomizedFormRadioButton);
            controlPanel.Controls.Add(this.useCustomizedFormGroupBox);
            controlPanel.Controls.Add(this.useDefaultFormRadioButton);
            controlPanel.Controls.Add(this.useDefaultFormLabel);
            controlPanel.Location = new System.Drawing.Point(10, 0);
            controlPanel.Size = new System.Drawing.Size(585, 469);

            

            // useDefaultFormRadioButton
            this.useDefaultFormRadioButton.AutoSize = true;
            this.useDefaultFormRadioButton.Location = new System.Drawing.Point(22, 43);
            this.useDefaultFormRadioButton.Name = "useDefaultFormRadioButton";
            this.useDefaultFormRadioButton.Size = new System.Drawing.Size(85, 17);
            this.useDefaultFormRadioButton.TabIndex = 3;
            this.useDefaultFormRadioButton.TabStop = true;
            this.useDefaultFormRadioButton.Text = resources.GetString("useDefaultFormRadioButton.Text");
            this.useDefaultFormRadioButton.UseVisualStyleBackColor = true;
            this.useDefaultFormRadioButton.Click += new EventHandler(updateControlsEvent);

            // useDefaultFormLabel
            this.useDefaultFormLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.useDefaultFormLabel.Location = ((Point)(resources.GetObject("useDefaultFormLabel.Location")));
            this.useDefaultFormLabel.Name = "useDefaultFormLabel";
            this.useDefaultFormLabel.Size = ((Size)(resources.GetObject("useDefaultFormLabel.Size")));
            this.useDefaultFormLabel.TabIndex = 3;


            // useCustomizedFormRadioButton
            this.useCustomizedFormRadioButton.AutoSize = true;
            this.useCustomizedFormRadioButton.Location = new System.Drawing.Point(22, 67);
            this.useCustomizedFormRadioButton.Name = "useCustomizedFormRadioButton";
            this.useCustomizedFormRadioButton.Size = new System.Drawing.Size(85, 17);
            this.useCustomizedFormRadioButton.TabIndex = 4;
            this.useCustomizedFormRadioButton.TabStop = true;
            this.useCustomizedFormRadioButton.Text = resources.GetString("useCustomizedFormRadioButton.Text");
            this.useCustomizedFormRadioButton.UseVisualStyleBackColor = true;
            this.useCustomizedFormRadioButton.Click += new EventHandler(updateControlsEvent);

            // useCustomizedFormGroupBox
            this.useCustomizedFormGroupBox.Controls.Add(this.useCustomizedFormButton);
            this.useCustomizedFormGroupBox.Controls.Add(this.useCustomizedFormLabel);
            this.useCustomizedFormGroupBox.Location = new System.Drawing.Point(13, 69);
            this.useCustomizedFormGroupBox.Name = "useCustomizedFormGroupBox";
            this.useCustomizedFormGroupBox.Size = new System.Drawing.Size(553, 68);

            // useCustomizedFormLabel
            this.useCustomizedFormLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.useCustomizedFormLabel.Location = new System.Drawing.Point(25, 25);
            this.useCustomizedFormLabel.Name = "useCustomizedFormLabel";
            this.useCustomizedFormLabel.Size = new System.Drawing.Size(376, 28);
            this.useCustomizedFormLabel.TabIndex = 5;
            this.useCustomizedFormLabel.Text = resources.GetString("useCustomizedFormLabel.Text");
            
            // useCustomizedFormButton
            this.useCustomizedFormButton.Location = new System.Drawing.Point(405, 24);
            this.useCustomizedFormButton.Name = "useCustomizedFormButton";
            this.useCustomizedFormButton.Size = new System.Drawing.Size(130, 23);
            this.useCustomizedFormButton.TabIndex = 6;
            this.useCustomizedFormButton.Text = resources.GetString("useCustomizedFormButton.Text");
            this.useCustomizedFormButton.UseVisualStyleBackColor = true;
            this.useCustomizedFormButton.Click += new EventHandler(useCustomizedFormButton_Click);


            // predefinedFieldsGroupBox
            this.predefinedFieldsGroupBox.Controls.Add(this.defaultPropertyValuesDeleteButton);
            this.predefinedFieldsGroupBox.Controls.Add(this.defaultPropertyValuesEditButton);
            this.predefinedFieldsGroupBox.Controls.Add(this.defaultPropertyValuesAddButton);
            this.predefinedFieldsGroupBox.Controls.Add(this.defaultPropertyValuesListView);
            this.predefinedFieldsGroupBox.Controls.Add(this.defaultPropertyValuesLabel);
            this.predefinedFieldsGroupBox.Location = new System.Drawing.Point(13, 162);
            this.predefinedFieldsGroupBox.Name = "predefinedFieldsGroupBox";
            this.predefinedFieldsGroupBox.Size = new System.Drawing.Size(553, 215);
            this.predefinedFieldsGroupBox.Text = resources.GetString("predefinedFieldsGroupBox.Text");

            // defaultPropertyValuesLabel
            this.defaultPropertyValuesLabel.AutoSize = true;
            this.defaultPropertyValuesLabel.Location = new System.Drawing.Point(16, 24);
            this.defaultPropertyValuesLabel.Name = "defaultPropertyValuesLabel";
            this.defaultPropertyValuesLabel.Size = new System.Drawing.Size(44, 13);
            this.defaultPropertyValuesLabel.TabIndex = 7;
            this.defaultPropertyValuesLabel.Text = resources.GetString("defaultPropertyValuesLabel.Text");

            // defaultPropertyValuesListView
            this.defaultPropertyValuesListView.ContextMenuStrip = this.defaultPropertyValuesListContextMenuStrip;
            this.defaultPropertyValuesListView.FullRowSelect = true;
            this.defaultPropertyValuesListView.HideSelection = false;
            this.defaultPropertyValuesListView.Location = new System.Drawing.Point(17, 40);
            this.defaultPropertyValuesListView.Name = "defaultPropertyValuesListView";
            this.defaultPropertyValuesListView.Size = new System.Drawing.Size(516, 129);
            this.defaultPropertyValuesListView.TabIndex = 8;
            this.defaultPropertyValuesListView.View = View.Details;
            this.defaultPropertyValuesListView.UseCompatibleStateImageBehavior = false;
            this.defaultPropertyValuesListView.Columns.Add(resources.GetString("defaultPropertyValuesListView.PropertyName"), defaultPropertyValuesListView.Width / 3);
            this.defaultPropertyValuesListView.Columns.Add(resources.GetString("defaultPropertyValuesListView.DefaultValue"),
                2 * defaultPropertyValuesListView.Width / 3 - SystemInformation.VerticalScrollBarWidth - 4);

            this.defaultPropertyValuesListView.SelectedIndexChanged += new EventHandler(updateControlsEvent);
            this.defaultPropertyValuesListView.ItemActivate += new EventHandler(defaultPropertyValuesEditButton_Click);


            this.defaultPropertyValuesListContextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.defaultPropertyValuesListAddStripMenuItem,
            this.defaultPropertyValuesListEditStripMenuItem,
            this.defaultPropertyValuesListDeleteStripMenuItem,
            this.defaultPropertyValuesListSeparatorMenuItem,
            this.defaultPropertyValuesListCopyStripMenuItem});
            this.defaultPropertyValuesListContextMenuStrip.Name = "defaultPropertyValuesListContextMenuStrip";
            this.defaultPropertyValuesListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.defaultPropertyValuesListContextMenuStrip_Opening);

            this.defaultPropertyValuesListAddStripMenuItem.Name = "defaultPropertyValuesListAddStripMenuItem";
            this.defaultPropertyValuesListAddStripMenuItem.Text = Strings.Add;
            this.defaultPropertyValuesListAddStripMenuItem.ShortcutKeys = Keys.Control | Keys.A;
            this.defaultPropertyValuesListAddStripMenuItem.Click += new EventHandler(defaultPropertyValuesAddButton_Click);

            this.defaultPropertyValuesListEditStripMenuItem.Name = "defaultPropertyValuesListEditStripMenuItem";
            this.defaultPropertyValuesListEditStripMenuItem.Text = Strings.Edit;
            this.defaultPropertyValuesListEditStripMenuItem.ShortcutKeys = Keys.Control | Keys.E;
            this.defaultPropertyValuesListEditStripMenuItem.Click += new EventHandler(defaultPropertyValuesEditButton_Click);

            this.defaultPropertyValuesListDeleteStripMenuItem.Name = "defaultPropertyValuesListDeleteStripMenuItem";
            this.defaultPropertyValuesListDeleteStripMenuItem.Text = Strings.Delete;
            this.defaultPropertyValuesListDeleteStripMenuItem.ShortcutKeys = Keys.Delete;
            this.defaultPropertyValuesListDeleteStripMenuItem.Click += new EventHandler(this.defaultPropertyValuesDeleteButton_Click);

            // defaultPropertyValuesAddButton
            this.defaultPropertyValuesAddButton.Location = ((Point)(resources.GetObject("defaultPropertyValuesAddButton.Location")));
            this.defaultPropertyValuesAddButton.Name = "defaultPropertyValuesAddButton";
            this.defaultPropertyValuesAddButton.Size = ((Size)(resources.GetObject("defaultPropertyValuesAddButton.Size")));
            this.defaultPropertyValuesAddButton.TabIndex = 9;
            this.defaultPropertyValuesAddButton.Text = Strings.Add;
            this.defaultPropertyValuesAddButton.UseVisualStyleBackColor = true;
            this.defaultPropertyValuesAddButton.Click += new EventHandler(defaultPropertyValuesAddButton_Click);

            // defaultPropertyValuesEditButton
            this.defaultPropertyValuesEditButton.Location = ((Point)(resources.GetObject("defaultPropertyValuesEditButton.Location")));
            this.defaultPropertyValuesEditButton.Name = "defaultPropertyValuesEditButton";
            this.defaultPropertyValuesEditButton.Size = ((Size)(resources.GetObject("defaultPropertyValuesEditButton.Size")));
            this.defaultPropertyValuesEditButton.TabIndex = 10;
            this.defaultPropertyValuesEditButton.Text = Strings.Edit;
            this.defaultPropertyValuesEditButton.UseVisualStyleBackColor = true;
            this.defaultPropertyValuesEditButton.Click += new EventHandler(defaultPropertyValuesEditButton_Click);

            // defaultPropertyValuesDeleteButton
            this.defaultPropertyValuesDeleteButton.Location = ((Point)(resources.GetObject("defaultPropertyValuesDeleteButton.Location")));
            this.defaultPropertyValuesDeleteButton.Name = "defaultPropertyValuesDeleteButton";
            this.defaultPropertyValuesDeleteButton.Size = ((Size)(resources.GetObject("defaultPropertyValuesDeleteButton.Size")));
            this.defaultPropertyValuesDeleteButton.TabIndex = 11;
            this.defaultPropertyValuesDeleteButton.Text = Strings.Delete;
            this.defaultPropertyValuesDeleteButton.UseVisualStyleBackColor = true;
            this.defaultPropertyValuesDeleteButton.Click += new EventHandler(this.defaultPropertyValuesDeleteButton_Click);

            #endregion

            #region Wizard Page

            this.ClientSize = new System.Drawing.Size(605, 520);
            this.Controls.Add(controlPanel);
            this.Name = "FormCustomizationPage";
            this.Text = resources.GetString("tabTitle");

            this.Controls.SetChildIndex(controlPanel, 0);

            this.ResumeLayout(false);
            this.PerformLayout();

            #endregion
        }

        #endregion

    }
}
