/*
 * Base Windows Forms dialog for editing settings: it tracks whether the user changed anything and
 * drives the Apply, OK and Cancel buttons from that. On load it walks the control tree and hooks
 * change events on input controls. Each such event copies control values into data with
 * UpdateData(true) and then enables Apply when IsModified reports changes. On closing with unsaved
 * changes it asks the user to save, discard or stay. Derived forms must override SaveSettings,
 * UpdateData and IsModified, because the base versions throw; LoadSettings and IsDataValid have
 * defaults. IsBusy pauses Apply updates from when a list view's handle is created until that list
 * view first becomes visible.
 */
namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Controls;
    using Resources;
    using Utils;
    using Utils.Extensions;

    public class ConfigurationSettingsBaseForm : Form
    {
        /// <summary>
        /// Backing field for IsBusy; while it is true, UpdateApplyButtonState does nothing.
        /// </summary>
        private bool isBusy;

        public ConfigurationSettingsBaseForm()
        {
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            // On by default, so creating a ListView handle starts a busy period unless a derived
            // form turns this off.
            IsListviewHandleCreatedActive = true;
            IsBusy = false;
            Closing += ConfigurationSettingsBaseFormClosing;
            Load += ConfigurationSettingsBaseFormLoad;
        }

        /// <summary>
        /// When false, ListView_HandleCreated leaves IsBusy alone, so events fired while a list
        /// view fills are treated as user changes.
        /// </summary>
        internal bool IsListviewHandleCreatedActive
        {
            get;
            set;
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { isBusy = value; }
        }

        private void ConfigurationSettingsBaseFormClosing(object sender, CancelEventArgs e)
        {
            // When not closing with OK (for example the Cancel button or the window's close box),
            // control values are first copied into data so IsModified below sees the latest edits.
            if (DialogResult != DialogResult.OK)
                UpdateData(true);

            // A form with no unsaved changes closes without a prompt.
            if (!IsModified())
                return;

            var res = MessageBox.Show(
                Strings.ConfigurationSettingsModifiedMessage,
                Text,
                MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1,
                MainForm.CurrentCultureMessageBoxOptions);

            // Cancel keeps the form open. No reloads settings to discard edits and lets the close
            // go ahead. Yes validates, then saves.
            switch (res)
            {
                case DialogResult.Cancel:
                    e.Cancel = true;
                    break;
                case DialogResult.No:
                    LoadSettings();
                    break;
                case DialogResult.Yes:
                    // Invalid data keeps the form open and skips saving.
                    if (!IsDataValid())
                    {
                        e.Cancel = true;
                        return;
                    }

                    // SaveConfigurationSettings logs exceptions and returns false, so a failed
                    // save keeps the form open instead of throwing out of the Closing handler.
                    e.Cancel = !SaveConfigurationSettings();
                    if (!e.Cancel)
                        DialogResult = DialogResult.OK;
                    break;
            }
        }

        private void ConfigurationSettingsBaseFormLoad(object sender, EventArgs e)
        {
            // Handlers are attached before the buttons are set up. Apply starts disabled below and
            // is enabled only after the first detected change.
            AddOnChangeHandlerToInputControls(this);

            // Buttons are found by name, and any that are missing are skipped, so a form may omit
            // some of them.
            var button = this.GetApplyButton();
            if (button != null)
            {
                button.Enabled = false;
                button.Click += ApplyButton_Click;
            }
            button = this.GetOkButton();
            if (button != null)
            {
                // Making these the AcceptButton and CancelButton lets Enter and Esc trigger OK and
                // Cancel.
                AcceptButton = button;
                button.Click += OkButton_Click;
            }
            button = this.GetCancelButton();
            if (button != null)
            {
                CancelButton = button;
                button.Click += CancelButton_Click;
            }
        }

        private void InputControls_OnChange(object sender, EventArgs e)
        {
            UpdateApplyButtonState();
        }

        private void ListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            UpdateApplyButtonState();
        }

        private void ListView_SubItemChecked(object sender, ListViewEx.SubItemCheckedEventArgs e)
        {
            UpdateApplyButtonState();
        }

        /// <summary>
        /// Marks the form busy so item events raised while the list view is being filled do not
        /// recompute the Apply state; ListView_VisibleChanged clears the flag.
        /// </summary>
        private void ListView_HandleCreated(object sender, EventArgs e)
        {
            if (!IsListviewHandleCreatedActive)
                return;

            IsBusy = true;
        }

        /// <summary>
        /// IsBusy is a single flag shared by all list views, so the first VisibleChanged of any
        /// list view ends the busy period. The handler then unsubscribes, so only that first change
        /// counts.
        /// </summary>
        private void ListView_VisibleChanged(object sender, EventArgs e)
        {
            IsBusy = false;

            // Unsubscribe
            var listView = sender as ListView;
            if(listView != null)
               listView.VisibleChanged -= ListView_VisibleChanged;
        }

        private void TreeView_NodeStateChanged(object sender, TreeViewEventArgs e)
        {
            UpdateApplyButtonState();
        }

        private void TreeView_NodeCheckedChanged(object sender, TreeViewEventArgs e)
        {
            UpdateApplyButtonState();
        }

        private void TreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            UpdateApplyButtonState();
        }

        private void TreeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            UpdateApplyButtonState();
        }

        /// <summary>
        /// Copies control values into data and validates before saving. After a successful save the
        /// Apply state is recomputed, which disables Apply if IsModified no longer reports changes.
        /// </summary>
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            UpdateData(true);
            if (!IsDataValid())
                return;

            if (SaveSettings())
                UpdateApplyButtonState();
        }

        /// <summary>
        /// Setting DialogResult to None keeps the form open on invalid data, even if the button
        /// itself has a DialogResult. If the data is modified and the save fails, the form also
        /// stays open.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            UpdateData(true);
            if (!IsDataValid())
            {
                DialogResult = DialogResult.None;
                return;
            }

            if (IsModified())
            {
                if (SaveSettings())
                    Close();
            }
            else
                Close();
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Must be overridden; return true when the settings were saved. The Apply, OK and
        /// close-prompt paths all call it.
        /// </summary>
        protected virtual bool SaveSettings()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Default does nothing. It is called when the user picks No at the close prompt, to
        /// restore saved values.
        /// </summary>
        protected virtual void LoadSettings()
        {
        }

        /// <summary>
        /// Must be overridden. true copies control values into the data; false pushes data into the
        /// controls, as SetControlsData and GetDataFromControls show.
        /// </summary>
        protected virtual void UpdateData(bool fromControls)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Must be overridden. Its result sets whether Apply is enabled and whether closing prompts
        /// the user.
        /// </summary>
        protected virtual bool IsModified()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Non private UpdateApplyButtonState call gateway. Helps inheritators to update apply button.
        /// </summary>
        protected void UpdateButtons()
        {
            UpdateApplyButtonState();
        }

        /// <summary>
        /// Each detected change re-reads every control through UpdateData(true) before asking
        /// IsModified. Apply ends up enabled exactly when IsModified is true.
        /// </summary>
        protected void UpdateApplyButtonState()
        {
            if (IsBusy)
                return;

            UpdateData(true);
            var button = this.GetApplyButton();
            if (button != null)
            {
                var changed = IsModified();
                button.Enabled = changed;
            }
        }

        /// <summary>
        /// Walks the tree recursively, but descends only into controls that match none of the
        /// listed types. Each Button's click also counts as a change.
        /// </summary>
        protected void AddOnChangeHandlerToInputControls(Control ctrl)
        {
            if (ctrl == null)
                throw new ArgumentNullException("ctrl");

            foreach (Control c in ctrl.Controls)
            {
                // Hack: handle click on menu items of context menu 
                if (c.ContextMenuStrip != null)
                    foreach (var menuItem in c.ContextMenuStrip.Items)
                        ((ToolStripItem)menuItem).Click += InputControls_OnChange;

                // The "is" checks also match derived types. That is why TreeViewEx is tested
                // before TreeView: if it derives from TreeView, it still gets the NodeStateChanged
                // subscription. A ComboBox gets TextChanged as well, so typed text counts as a
                // change.
                if (c is TextBox)
                    c.TextChanged += InputControls_OnChange;
                else if (c is CheckBox)
                    ((CheckBox)c).CheckedChanged += InputControls_OnChange;
                else if (c is RadioButton)
                    ((RadioButton)c).CheckedChanged += InputControls_OnChange;
                else if (c is ListBox)
                    ((ListBox)c).SelectedIndexChanged += InputControls_OnChange;
                else if (c is ComboBox)
                {
                    ((ComboBox)c).SelectedIndexChanged += InputControls_OnChange;
                    c.TextChanged += InputControls_OnChange;
                }
                else if (c is ListView)
                {
                    var listView = (ListView)c;
                    listView.HandleCreated += ListView_HandleCreated;
                    listView.ItemActivate += InputControls_OnChange;
                    listView.ItemChecked += ListView_ItemChecked;
                    listView.VisibleChanged += ListView_VisibleChanged;

                    if (c is ListViewEx)
                        ((ListViewEx)c).SubItemChecked += ListView_SubItemChecked;
                }
                else if (c is TreeViewEx)
                {
                    var treeView = (TreeViewEx)c;
                    treeView.NodeStateChanged += TreeView_NodeStateChanged;
                    treeView.AfterCheck += TreeView_NodeCheckedChanged;
                    treeView.NodeMouseDoubleClick += TreeView_NodeMouseDoubleClick;
                    treeView.AfterLabelEdit += this.TreeView_AfterLabelEdit;
                }
                else if (c is TreeView)
                {
                    var treeView = (TreeView)c;
                    treeView.AfterCheck += TreeView_NodeCheckedChanged;
                    treeView.NodeMouseDoubleClick += TreeView_NodeMouseDoubleClick;
                    treeView.AfterLabelEdit += this.TreeView_AfterLabelEdit;
                }
                else if (c is Button)
                    c.Click += InputControls_OnChange;
                else if (c.Controls.Count > 0)
                    AddOnChangeHandlerToInputControls(c);
            }
        }

        /// <summary>
        /// Counterpart of AddOnChangeHandlerToInputControls. A null or childless control returns at
        /// once; containers are handled by recursion.
        /// </summary>
        protected void ReleaseChangeHandlerToInputControls(Control ctrl)
        {
            if (ctrl == null)
                return;
            if (ctrl.Controls.Count < 1)
                return; //HACK : interate children only. Other cases are taken from upper foreach-loop

            foreach (Control c in ctrl.Controls)
            {
                // Hack: handle click on menu items of context menu 
                if (c.ContextMenuStrip != null)
                    foreach (var menuItem in c.ContextMenuStrip.Items)
                        ((ToolStripItem)menuItem).Click -= InputControls_OnChange;

                // Unlike attaching, these checks compare exact runtime types, except the ListView
                // branch, which matches only types derived from ListView.
                Type cType = c.GetType();

                if (typeof(TextBox) == cType)
                    c.TextChanged -= InputControls_OnChange;
                else if (typeof(CheckBox) == cType)
                    ((CheckBox)c).CheckedChanged -= InputControls_OnChange;
                else if (typeof(RadioButton) == cType)
                    ((RadioButton)c).CheckedChanged -= InputControls_OnChange;
                else if (typeof(ListBox) == cType)
                    ((ListBox)c).SelectedIndexChanged -= InputControls_OnChange;
                else if (typeof(ComboBox) == cType)
                {
                    ((ComboBox)c).SelectedIndexChanged -= InputControls_OnChange;
                    c.TextChanged -= InputControls_OnChange;
                }
                else if (cType.IsSubclassOf(typeof(ListView)))
                {
                    var myList = (ListView)c;
                    myList.HandleCreated -= ListView_HandleCreated;
                    myList.ItemActivate -= InputControls_OnChange;
                    myList.ItemChecked -= ListView_ItemChecked;
                    myList.VisibleChanged -= ListView_VisibleChanged;

                    if (typeof(ListViewEx) == cType)
                        ((ListViewEx)c).SubItemChecked -= ListView_SubItemChecked;
                }
                else if (typeof(TreeViewEx) == cType)
                {
                    var myTreeView = (TreeViewEx)c;
                    myTreeView.NodeStateChanged -= TreeView_NodeStateChanged;
                    myTreeView.AfterCheck -= TreeView_NodeCheckedChanged;
                    myTreeView.NodeMouseDoubleClick -= TreeView_NodeMouseDoubleClick;
                    myTreeView.AfterLabelEdit -= this.TreeView_AfterLabelEdit;
                }
                else if (typeof(TreeView) == cType)
                {
                    var myTreeView = (TreeView)c;
                    myTreeView.AfterCheck -= TreeView_NodeCheckedChanged;
                    myTreeView.NodeMouseDoubleClick -= TreeView_NodeMouseDoubleClick;
                    myTreeView.AfterLabelEdit -= this.TreeView_AfterLabelEdit;
                }
                else if (typeof(Button) == cType)
                    c.Click -= InputControls_OnChange;
                else if (c.Controls.Count > 0)
                    ReleaseChangeHandlerToInputControls(c);
            }
        }

        /// <summary>
        /// Looks a button up by name and returns null when none is found; callers check for null.
        /// </summary>
        protected Button GetApplyButton()
        {
            return this.FirstOrDefaultButton("applyButton");
        }

        protected Button GetOkButton()
        {
            return this.FirstOrDefaultButton("okButton");
        }

        protected Button GetCancelButton()
        {
            return this.FirstOrDefaultButton("cancelButton");
        }

        /// <summary>
        /// Searches only direct children, because searchAllChildren is false, and returns the first
        /// match or null.
        /// </summary>
        [Obsolete("Replaced by FirstOrDefault")]
        protected Control GetControl(string controlName)
        {
            var found = Controls.Find(controlName, false);
            if (found.Length > 0)
                return found[0];
            return null;
        }

        /// <summary>
        /// Any exception from SaveSettings is logged as an error and reported as not saved.
        /// </summary>
        private bool SaveConfigurationSettings()
        {
            bool isSaved = false;
            try
            {
                isSaved = SaveSettings();
            }
            catch (Exception ex)
            {
                ConfiguratorLogger.Log(MessageType.Error, ex);
            }
            return isSaved;
        }

        /// <summary>
        /// Pushes the current data into the controls.
        /// </summary>
        protected void SetControlsData()
        {
            UpdateData(false);
        }

        /// <summary>
        /// Copies control values into the data.
        /// </summary>
        protected void GetDataFromControls()
        {
            UpdateData(true);
        }

        /// <summary>
        /// Default accepts any data. Overrides can block Apply, OK and saving on close.
        /// </summary>
        protected virtual bool IsDataValid()
        {
            return true;
        }
    }
}
