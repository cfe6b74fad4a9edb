/*
 * Lets the user choose between the default form and a customized form for a home page action, and
 * keeps a list of property default values. The wizard object holds the state: UpdateData(false)
 * loads UseCustomForm and PredefinedFields into the radio buttons and list view, and
 * UpdateData(true) writes them back. The list view is the working copy; each row keeps the
 * property name in Tag, a display name in Text and the value in its second subitem. Form
 * customization edits a scratch copy of CustomFormSettings that reaches the wizard only when the
 * dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common.Controls;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
    /// <summary>
    /// Home page action wizard form customization settings page.
    /// </summary>
    internal class FormCustomizationPage : WizardPageBase
    {
        /// <summary>
        /// Created first in InitializeComponent; Title, Subtitle, UpdateControls and the delete and
        /// validation messages all read texts from it.
        /// </summary>
        private ComponentResourceManager resources;
        /// <summary>
        /// Shared state holder: read for the action type, object types and schema, and written by
        /// UpdateData(true) and by an accepted CustomizeForm.
        /// </summary>
        private IHomePageActionWizard wizard;
        /// <summary>
        /// Disposed in Dispose when not null.
        /// </summary>
        private IContainer components;
        
        //**************************************************************

        /// <summary>
        /// Initializes a new instance of the <see cref="FormCustomizationPage"/> class. 
        /// </summary>
        /// <param name="wizard"> Configurable wizard instance. </param>
        public FormCustomizationPage(IHomePageActionWizard wizard)
            : base()
        {
            this.wizard = wizard;

            // Only builds and wires the controls; the wizard's data is shown later, when
            // UpdateData(false) is called.
            InitializeComponent();
        }


        private void useCustomizedFormButton_Click(object sender, EventArgs e)
        {
            CustomizeForm();
        }

        /// <summary>
        /// Bound to both radio buttons' Click and to the list's SelectedIndexChanged, so each
        /// change of choice or selection recomputes labels and enabled states.
        /// </summary>
        private void updateControlsEvent(object sender, EventArgs e)
        {
            UpdateControls();
        }

        private void defaultPropertyValuesAddButton_Click(object sender, EventArgs e)
        {
            AddPredefinedField();
        }

        /// <summary>
        /// Also bound to the list's ItemActivate, so activating a row opens the edit dialog.
        /// </summary>
        private void defaultPropertyValuesEditButton_Click(object sender, EventArgs e)
        {
            EditPredefinedField();
        }

        private void defaultPropertyValuesDeleteButton_Click(object sender, EventArgs e)
        {
            DeletePredefinedField();
        }

        /// <summary>
        /// Edit and Delete mirror the buttons, which UpdateControls enables from the selection;
        /// Copy needs at least one selected row, and Add stays as it is.
        /// </summary>
        private void defaultPropertyValuesListContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            defaultPropertyValuesListEditStripMenuItem.Enabled = defaultPropertyValuesEditButton.Enabled;
            defaultPropertyValuesListDeleteStripMenuItem.Enabled = defaultPropertyValuesDeleteButton.Enabled;
            defaultPropertyValuesListCopyStripMenuItem.Enabled = defaultPropertyValuesListView.SelectedItems.Count > 0;
        }

        //**************************************************************

        /// <summary>
        /// Customize form.
        /// </summary>
        private void CustomizeForm()
        {
            // A scratch settings object is edited so that cancelling the dialog leaves
            // wizard.CustomFormSettings unchanged.
            WebInterfaceObjectFormViewSettings settings = 
                new WebInterfaceObjectFormViewSettings(wizard.ConfigurationType);
            wizard.CustomFormSettings.CopyTo(settings);
            settings.Save();
            settings.DefaultConfigurationObject = wizard.CustomFormSettings.DefaultConfigurationObject;

            CustomizeFormDialog dialog;
            // CreateNew and Copy open the dialog in Creator mode with their own object types;
            // every other action type opens Editor mode with ModifyActionObjectType.
            switch (wizard.ActionType)
            {
                case HomePageActionType.CreateNew:
                    dialog = new CustomizeFormDialog(settings,
                        WebInterfaceObjectControlType.Creator, wizard.CreateActionObjectType);
                    break;

                case HomePageActionType.Copy:
                    dialog = new CustomizeFormDialog(settings,
                        WebInterfaceObjectControlType.Creator, wizard.CopyActionObjectType);
                    break;

                default:
                    dialog = new CustomizeFormDialog(settings,
                        WebInterfaceObjectControlType.Editor, wizard.ModifyActionObjectType);
                    break;
            }

            // Disposes the dialog whichever branch created it.
            using (dialog)
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // Only OK copies the edited settings back into the wizard.
                    settings.CopyTo(wizard.CustomFormSettings);
                }
            }
        }

        private void UpdateControls()
        {
            // CreateNew and Copy show the same create texts; every other action type gets the
            // modify texts.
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

            // Enable default parameters only if default form is available for selected object type
            useDefaultFormRadioButton.Enabled = 
                useDefaultFormRadioButton.Checked || wizard.IsDefaultFormAvailable();
            // The group box holding the Customize button is usable only while the customized-form
            // option is checked.
            useCustomizedFormGroupBox.Enabled = useCustomizedFormRadioButton.Checked;

            // Edit and Delete need at least one selected row.
            bool selection = defaultPropertyValuesListView.SelectedItems.Count > 0;
            defaultPropertyValuesEditButton.Enabled = selection;
            defaultPropertyValuesDeleteButton.Enabled = selection;

            // Next, Previous and Cancel are offered regardless of the page's contents;
            // ValidateData does the checking.
            WizardButtons wizardButtons = WizardButtons.Next | WizardButtons.Previous | WizardButtons.Cancel;
            wizard.SetWizardButtons(wizardButtons);
        }

        private void AddPredefinedField()
        {
            ListViewItem result = null;
            using (AddDefaultPropertyValueDialog dialog = new AddDefaultPropertyValueDialog(wizard.Schema))
            {
                // CreateNew uses CreateActionObjectType; every other action type, Copy included,
                // uses ModifyActionObjectType.
                dialog.ObjectType = wizard.ActionType == HomePageActionType.CreateNew ?
                    wizard.CreateActionObjectType : wizard.ModifyActionObjectType;

                // Names already in the list, taken from each row's Tag, are excluded from the
                // dialog's choices.
                dialog.ExcludeProperties.Clear();
                foreach (ListViewItem item in defaultPropertyValuesListView.Items)
                {
                    dialog.ExcludeProperties.Add((string)item.Tag);
                }

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // A row whose text equals the dialog's display name, ignoring case, gets only its
                // value replaced instead of a second row; e.g. a row "Department" with "Sales" and
                // a dialog result "department" with "HR" leaves that row holding "HR".
                foreach (ListViewItem item in defaultPropertyValuesListView.Items)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(item.Text, dialog.PropertyDisplayName))
                    {
                        result = item;
                        result.SubItems[1].Text = dialog.PropertyValue;
                        break;
                    }
                }

                // No matching row, so a new one is appended.
                if (result == null)
                {
                    result = AddPropertyDefaultValueItem(dialog.PropertyName, dialog.PropertyValue);
                }
            }

            // Reached only after OK, when result holds either the matched row or the new one.
            SelectPropertyItem(result);
        }

        private void EditPredefinedField()
        {
            // Also reached from the menu and from ItemActivate, so an empty selection is a no-op.
            if (defaultPropertyValuesListView.SelectedItems.Count == 0)
            {
                return;
            }

            // With several rows selected, only the first is edited.
            ListViewItem result = defaultPropertyValuesListView.SelectedItems[0];
            using (AddDefaultPropertyValueDialog dialog = new AddDefaultPropertyValueDialog(wizard.Schema))
            {
                dialog.ObjectType = wizard.ActionType == HomePageActionType.CreateNew ?
                    wizard.CreateActionObjectType : wizard.ModifyActionObjectType;
                // The dialog opens preset with the row's property name and value.
                dialog.EditMode = true;

                dialog.PropertyName = (string)(result.Tag);
                dialog.PropertyValue = result.SubItems[1].Text;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // Only the value changes; Tag and the display text stay as they were.
                result.SubItems[1].Text = dialog.PropertyValue;
            }

            SelectPropertyItem(result);
        }

        /// <summary>
        /// Clearing first leaves exactly this row selected; the selection change raises
        /// SelectedIndexChanged, which reruns UpdateControls.
        /// </summary>
        private void SelectPropertyItem(ListViewItem item)
        {
            defaultPropertyValuesListView.SelectedItems.Clear();
            item.Selected = true;
            item.Focused = true;
            item.EnsureVisible();
            defaultPropertyValuesListView.Focus();
        }

        private void DeletePredefinedField()
        {
            if (defaultPropertyValuesListView.SelectedItems.Count == 0)
            {
                return;
            }

            // The plural confirmation text is used when more than one row is selected.
            string message = resources.GetString(defaultPropertyValuesListView.SelectedItems.Count > 1 ?
                "confirmPropertiesDeletion" : "confirmPropertyDeletion");
            // The box offers Yes, No and Cancel; only Yes goes on to delete, and No and Cancel
            // both return.
            if (DialogResult.Yes != MessageBox.Show(message, Strings.ConfirmDeletion,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1,
                MainForm.CurrentCultureMessageBoxOptions))
            {
                return;
            }

            foreach (ListViewItem item in defaultPropertyValuesListView.SelectedItems)
            {
                defaultPropertyValuesListView.Items.Remove(item);
            }
        }

        private ListViewItem AddPropertyDefaultValueItem(string propertyName, string propertyValue)
        {
            ListViewItem itemObj = new ListViewItem();

            // Text shows a name resolved through AdsiSchemaHelper for the current object type,
            // while Tag keeps the raw name that UpdateData saves and the dialogs work with.
            itemObj.Text = AdsiSchemaHelper.GetPropertyDisplayName(
                propertyName,
                wizard.ActionType == HomePageActionType.CreateNew ? wizard.CreateActionObjectType : wizard.ModifyActionObjectType,
                wizard.Schema);

            itemObj.Tag = propertyName;

            ListViewItem.ListViewSubItem value = new ListViewItem.ListViewSubItem();

            value.Text = propertyValue;

            // This becomes SubItems[1], the index that the edit, add and save code read the value
            // from.
            itemObj.SubItems.Add(value);

            defaultPropertyValuesListView.Items.Add(itemObj);

            return itemObj;
        }

        //**************************************************************

        #region WizardPageBase members

        /// <summary>
        /// Gets the title of the page.
        /// </summary>
        public override string Title
        {
            get
            {
                return this.resources.GetString("title");
            }
        }

        /// <summary>
        /// Gets the subtitle of the page.
        /// </summary>
        public override string Subtitle
        {
            get
            {
                // Copy shares the create subtitle; every other action type gets the modify
                // subtitle.
                if (HomePageActionType.CreateNew == this.wizard.ActionType)
                {
                    return this.resources.GetString("createSubtitle");
                }
                else if (HomePageActionType.Copy == this.wizard.ActionType)
                {
                    return this.resources.GetString("createSubtitle");
                }
                else
                {
                    return this.resources.GetString("modifySubtitle");
                }
            }
        }

        /// <summary>
        /// Updates the specified data in controls or from controls.
        /// </summary>
        /// <param name="save">If this parameter is <b>true</b> the dialog data is to be stored in
        /// the property holder (HomePageActionWizard instance), otherwise, the information
        /// from the property holder is to be displayed
        /// in the dialog controls.</param>
        public override void UpdateData(bool save)
        {
            if (save)
            {
                wizard.UseCustomForm = useCustomizedFormRadioButton.Checked;
                // Cleared and rebuilt from the rows, so deleted rows disappear from the wizard;
                // each value is stored under its row's Tag.
                wizard.PredefinedFields.Clear();
                foreach (ListViewItem item in defaultPropertyValuesListView.Items)
                {
                    wizard.PredefinedFields[(string)(item.Tag)] = item.SubItems[1].Text;
                }
            }
            else
            {
                // Exactly one of the two radio buttons ends up checked.
                if (wizard.UseCustomForm)
                {
                    useCustomizedFormRadioButton.Checked = true;
                }
                else
                {
                    useDefaultFormRadioButton.Checked = true;
                }

                // Cleared before repopulating, so loading twice does not duplicate rows.
                defaultPropertyValuesListView.Items.Clear();
                foreach (KeyValuePair<string, string> field in wizard.PredefinedFields)
                {
                    AddPropertyDefaultValueItem(field.Key, field.Value);
                }

                // Labels and enabled states are refreshed only when loading, after the controls
                // hold the wizard's data.
                this.UpdateControls();
            }
        }

        /// <summary>
        /// Validates the data.
        /// </summary>
        /// <returns>Returns true if validation passed; otherwise false.</returns>
        public override bool ValidateData()
        {
            // Fails only when the customized form is chosen with no sections and no default
            // values; e.g. a customized form with 0 sections but 1 default value passes.
            if (useCustomizedFormRadioButton.Checked &&
                wizard.CustomFormSettings.Sections.Count == 0 &&
                defaultPropertyValuesListView.Items.Count == 0)
            {
                // The error balloon points at the Customize button, where the missing sections can
                // be added.
                BalloonHelper.ShowBalloon(useCustomizedFormButton, ToolTipIcon.Error,
                    Strings.UnspecifiedParameter, resources.GetString("unspecifiedCustomForm.Message"));
                return false;
            }

            return true;
        }
	
        #endregion

        //**************************************************************
	
        #region Windows Form Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Owned components are released only on explicit disposal, not during finalization.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		
        /// <summary>
        /// resources is created first because many captions, locations and sizes are read from it.
        /// The list's first column is a third of its width and the second takes the rest minus the
        /// scrollbar and 4 pixels; e.g. a width of 516 gives 172, then 344 minus the scrollbar
        /// width minus 4.
        /// </summary>
        private void InitializeComponent()
        {
            this.resources = new ComponentResourceManager(typeof(FormCustomizationPage));
            this.controlPanel = new System.Windows.Forms.Panel();
            this.useDefaultFormRadioButton = new System.Windows.Forms.RadioButton();
            this.useDefaultFormLabel = new System.Windows.Forms.Label();
            this.useCustomizedFormRadioButton = new System.Windows.Forms.RadioButton();
            this.useCustomizedFormGroupBox = new System.Windows.Forms.GroupBox();
            this.useCustomizedFormLabel = new System.Windows.Forms.Label();
            this.useCustomizedFormButton = new System.Windows.Forms.Button();
            this.predefinedFieldsGroupBox = new System.Windows.Forms.GroupBox();
            this.defaultPropertyValuesLabel = new System.Windows.Forms.Label();
            this.defaultPropertyValuesListView = new System.Windows.Forms.ListView();
            this.defaultPropertyValuesListContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            this.defaultPropertyValuesListAddStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultPropertyValuesListEditStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultPropertyValuesListDeleteStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.defaultPropertyValuesListSeparatorMenuItem = new System.Windows.Forms.ToolStripSeparator();
            this.defaultPropertyValuesListCopyStripMenuItem = new Daldalio.Adaxes.WinForms.Common.Controls.ListViewCopyStripMenuItem();
            this.defaultPropertyValuesAddButton = new System.Windows.Forms.Button();
            this.defaultPropertyValuesEditButton = new System.Windows.Forms.Button();
            this.defaultPropertyValuesDeleteButton = new System.Windows.Forms.Button();
            this.components = new System.ComponentModel.Container();
            
            // Control Panel
            this.controlPanel.Controls.Add(this.predefinedFieldsGroupBox);
            this.controlPanel.Controls.Add(this.useCustomizedFormRadioButton);
            this.controlPanel.Controls.Add(this.useCustomizedFormGroupBox);
            this.controlPanel.Controls.Add(this.useDefaultFormRadioButton);
            this.controlPanel.Controls.Add(this.useDefaultFormLabel);
            this.controlPanel.Location = new System.Drawing.Point(10, 0);
            this.controlPanel.Size = new System.Drawing.Size(585, 469);

            // useDefaultFormRadioButton
            this.useDefaultFormRadioButton.AutoSize = true;
            this.useDefaultFormRadioButton.Location = new System.Drawing.Point(22, 43);
            this.useDefaultFormRadioButton.Name = "useDefaultFormRadioButton";
            this.useDefaultFormRadioButton.Size = new System.Drawing.Size(85, 17);
            this.useDefaultFormRadioButton.TabIndex = 3;
            this.useDefaultFormRadioButton.TabStop = true;
            this.useDefaultFormRadioButton.Text = this.resources.GetString("useDefaultFormRadioButton.Text");
            this.useDefaultFormRadioButton.UseVisualStyleBackColor = true;
            this.useDefaultFormRadioButton.Click += new System.EventHandler(this.updateControlsEvent);
            
            // useDefaultFormLabel
            this.useDefaultFormLabel.ForeColor = ColorUtils.FadedWindowTextColor;
            this.useDefaultFormLabel.Location = ((System.Drawing.Point)(this.resources.GetObject("useDefaultFormLabel.Location")));
            this.useDefaultFormLabel.Name = "useDefaultFormLabel";
            this.useDefaultFormLabel.Size = ((System.Drawing.Size)(this.resources.GetObject("useDefaultFormLabel.Size")));
            this.useDefaultFormLabel.TabIndex = 3;
            
            // useCustomizedFormRadioButton
            this.useCustomizedFormRadioButton.AutoSize = true;
            this.useCustomizedFormRadioButton.Location = new System.Drawing.Point(22, 67);
            this.useCustomizedFormRadioButton.Name = "useCustomizedFormRadioButton";
            this.useCustomizedFormRadioButton.Size = new System.Drawing.Size(85, 17);
            this.useCustomizedFormRadioButton.TabIndex = 4;
            this.useCustomizedFormRadioButton.TabStop = true;
            this.useCustomizedFormRadioButton.Text = this.resources.GetString("useCustomizedFormRadioButton.Text");
            this.useCustomizedFormRadioButton.UseVisualStyleBackColor = true;
            this.useCustomizedFormRadioButton.Click += new System.EventHandler(this.updateControlsEvent);
            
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
            this.useCustomizedFormLabel.Text = this.resources.GetString("useCustomizedFormLabel.Text");
            
            // useCustomizedFormButton
             this.useCustomizedFormButton.Location = new System.Drawing.Point(405, 24);
            this.useCustomizedFormButton.Name = "useCustomizedFormButton";
            this.useCustomizedFormButton.Size = new System.Drawing.Size(130, 23);
            this.useCustomizedFormButton.TabIndex = 6;
            this.useCustomizedFormButton.Text = this.resources.GetString("useCustomizedFormButton.Text");
            this.useCustomizedFormButton.UseVisualStyleBackColor = true;
            this.useCustomizedFormButton.Click += new System.EventHandler(this.useCustomizedFormButton_Click);
            
            // predefinedFieldsGroupBox
            this.predefinedFieldsGroupBox.Controls.Add(this.defaultPropertyValuesDeleteButton);
            this.predefinedFieldsGroupBox.Controls.Add(this.defaultPropertyValuesEditButton);
            this.predefinedFieldsGroupBox.Controls.Add(this.defaultPropertyValuesAddButton);
            this.predefinedFieldsGroupBox.Controls.Add(this.defaultPropertyValuesListView);
            this.predefinedFieldsGroupBox.Controls.Add(this.defaultPropertyValuesLabel);
            this.predefinedFieldsGroupBox.Location = new System.Drawing.Point(13, 162);
            this.predefinedFieldsGroupBox.Name = "predefinedFieldsGroupBox";
            this.predefinedFieldsGroupBox.Size = new System.Drawing.Size(553, 215);
            this.predefinedFieldsGroupBox.Text = this.resources.GetString("predefinedFieldsGroupBox.Text");

            // defaultPropertyValuesLabel
            this.defaultPropertyValuesLabel.AutoSize = true;
            this.defaultPropertyValuesLabel.Location = new System.Drawing.Point(16, 24);
            this.defaultPropertyValuesLabel.Name = "defaultPropertyValuesLabel";
            this.defaultPropertyValuesLabel.Size = new System.Drawing.Size(44, 13);
            this.defaultPropertyValuesLabel.TabIndex = 7;
            this.defaultPropertyValuesLabel.Text = this.resources.GetString("defaultPropertyValuesLabel.Text");
            
            // defaultPropertyValuesListView
            this.defaultPropertyValuesListView.ContextMenuStrip = this.defaultPropertyValuesListContextMenuStrip;
            this.defaultPropertyValuesListView.FullRowSelect = true;
            this.defaultPropertyValuesListView.HideSelection = false;
            this.defaultPropertyValuesListView.Location = new System.Drawing.Point(17, 40);
            this.defaultPropertyValuesListView.Name = "defaultPropertyValuesListView";
            this.defaultPropertyValuesListView.Size = new System.Drawing.Size(516, 129);
            this.defaultPropertyValuesListView.TabIndex = 8;
            this.defaultPropertyValuesListView.View = System.Windows.Forms.View.Details;
            this.defaultPropertyValuesListView.UseCompatibleStateImageBehavior = false;
            this.defaultPropertyValuesListView.Columns.Add(
                this.resources.GetString("defaultPropertyValuesListView.PropertyName"), this.defaultPropertyValuesListView.Width / 3);

            this.defaultPropertyValuesListView.Columns.Add(
                this.resources.GetString("defaultPropertyValuesListView.DefaultValue"),
                (2 * this.defaultPropertyValuesListView.Width / 3) - SystemInformation.VerticalScrollBarWidth - 4);

            this.defaultPropertyValuesListView.SelectedIndexChanged += new EventHandler(updateControlsEvent);
            this.defaultPropertyValuesListView.ItemActivate += new EventHandler(defaultPropertyValuesEditButton_Click);

            this.defaultPropertyValuesListContextMenuStrip.Items.AddRange(
                new System.Windows.Forms.ToolStripItem[] 
                {
                    this.defaultPropertyValuesListAddStripMenuItem,
                    this.defaultPropertyValuesListEditStripMenuItem,
                    this.defaultPropertyValuesListDeleteStripMenuItem,
                    this.defaultPropertyValuesListSeparatorMenuItem,
                    this.defaultPropertyValuesListCopyStripMenuItem
                });

            this.defaultPropertyValuesListContextMenuStrip.Name = "defaultPropertyValuesListContextMenuStrip";
            this.defaultPropertyValuesListContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.defaultPropertyValuesListContextMenuStrip_Opening);

            this.defaultPropertyValuesListAddStripMenuItem.Name = "defaultPropertyValuesListAddStripMenuItem";
            this.defaultPropertyValuesListAddStripMenuItem.Text = Strings.Add;

            this.defaultPropertyValuesListAddStripMenuItem.ShortcutKeys = Keys.A | Keys.Control;
            this.defaultPropertyValuesListAddStripMenuItem.Click += new System.EventHandler(this.defaultPropertyValuesAddButton_Click);
            
            this.defaultPropertyValuesListEditStripMenuItem.Name = "defaultPropertyValuesListEditStripMenuItem";
            this.defaultPropertyValuesListEditStripMenuItem.Text = Strings.Edit;

            this.defaultPropertyValuesListEditStripMenuItem.ShortcutKeys = Keys.E | Keys.Control;
            this.defaultPropertyValuesListEditStripMenuItem.Click += new System.EventHandler(this.defaultPropertyValuesEditButton_Click);

            this.defaultPropertyValuesListDeleteStripMenuItem.Name = "defaultPropertyValuesListDeleteStripMenuItem";
            this.defaultPropertyValuesListDeleteStripMenuItem.Text = Strings.Delete;

            this.defaultPropertyValuesListDeleteStripMenuItem.ShortcutKeys = Keys.Delete;
            this.defaultPropertyValuesListDeleteStripMenuItem.Click += new System.EventHandler(this.defaultPropertyValuesDeleteButton_Click);
            
            // defaultPropertyValuesAddButton
            this.defaultPropertyValuesAddButton.Location = ((System.Drawing.Point)(this.resources.GetObject("defaultPropertyValuesAddButton.Location")));
            this.defaultPropertyValuesAddButton.Name = "defaultPropertyValuesAddButton";
            this.defaultPropertyValuesAddButton.Size = ((System.Drawing.Size)(this.resources.GetObject("defaultPropertyValuesAddButton.Size")));
            this.defaultPropertyValuesAddButton.TabIndex = 9;
            this.defaultPropertyValuesAddButton.Text = Strings.Add;
            this.defaultPropertyValuesAddButton.UseVisualStyleBackColor = true;
            this.defaultPropertyValuesAddButton.Click += new System.EventHandler(this.defaultPropertyValuesAddButton_Click);
            
            // defaultPropertyValuesEditButton
            this.defaultPropertyValuesEditButton.Location = ((System.Drawing.Point)(this.resources.GetObject("defaultPropertyValuesEditButton.Location")));
            this.defaultPropertyValuesEditButton.Name = "defaultPropertyValuesEditButton";
            this.defaultPropertyValuesEditButton.Size = ((System.Drawing.Size)(this.resources.GetObject("defaultPropertyValuesEditButton.Size")));
            this.defaultPropertyValuesEditButton.TabIndex = 10;
            this.defaultPropertyValuesEditButton.Text = Strings.Edit;
            this.defaultPropertyValuesEditButton.UseVisualStyleBackColor = true;
            this.defaultPropertyValuesEditButton.Click += new System.EventHandler(this.defaultPropertyValuesEditButton_Click);

            // defaultPropertyValuesDeleteButton
            this.defaultPropertyValuesDeleteButton.Location = ((System.Drawing.Point)(this.resources.GetObject("defaultPropertyValuesDeleteButton.Location")));
            this.defaultPropertyValuesDeleteButton.Name = "defaultPropertyValuesDeleteButton";
            this.defaultPropertyValuesDeleteButton.Size = ((System.Drawing.Size)(this.resources.GetObject("defaultPropertyValuesDeleteButton.Size")));
            this.defaultPropertyValuesDeleteButton.TabIndex = 11;
            this.defaultPropertyValuesDeleteButton.Text = Strings.Delete;
            this.defaultPropertyValuesDeleteButton.UseVisualStyleBackColor = true;
            this.defaultPropertyValuesDeleteButton.Click += new System.EventHandler(this.defaultPropertyValuesDeleteButton_Click);

            // FormCustomizationPage
            this.ClientSize = new System.Drawing.Size(605, 520);
            this.Controls.Add(this.controlPanel);
            this.Name = "TargetObjectSelectionPage";
            this.Text = this.resources.GetString("tabTitle");
            this.Controls.SetChildIndex(this.controlPanel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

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
        /// <summary>
        /// Its enabled state is set in the context menu's Opening handler from the list selection.
        /// </summary>
        private ListViewCopyStripMenuItem defaultPropertyValuesListCopyStripMenuItem;
        private Button defaultPropertyValuesAddButton;
        private Button defaultPropertyValuesEditButton;
        private Button defaultPropertyValuesDeleteButton;
    }
}
