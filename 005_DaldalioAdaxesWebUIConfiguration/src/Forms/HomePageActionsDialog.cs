/*
 * Edits, in place, the ordered list of home page actions of one web interface and saves the whole
 * home component through the configuration manager. The list view mirrors Actions.Items in order:
 * each row's Tag is the action object, and its check box is that action's Enabled flag. Every
 * change first copies the check boxes into the actions with UpdateData(true), then changes
 * Actions.Items, then rebuilds the rows with UpdateData(false). That order keeps unsaved check-box
 * changes across the rebuild. UpdateControls sets the buttons from the selected row.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.Web.UI.Configuration.Settings.HomePage;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
    /// <summary>
    /// The home page actions of a web interface: the list of the actions of its home page action
    /// panel (checked ones are shown), added and edited in <see cref="HomePageActionWizard"/>,
    /// removed and reordered here. OK and Apply save the home page settings.
    /// </summary>
    internal class HomePageActionsDialog : ConfigurationSettingsBaseForm
    {
        /// <summary>
        /// Kept whole because the add/edit wizard takes the full configuration settings, not only
        /// the home component.
        /// </summary>
        private readonly WebInterfaceConfigurationSettings configurationSettings;
        /// <summary>
        /// The object that is saved, reloaded and checked for changes. Actions reads through it
        /// each time.
        /// </summary>
        private readonly WebInterfaceHomeComponentSettings homeComponent;

        private readonly ListView actionsListView;
        private readonly Button addButton;
        private readonly Button editButton;
        private readonly Button removeButton;
        private readonly Button moveUpButton;
        private readonly Button moveDownButton;

        public HomePageActionsDialog(WebInterfaceConfigurationSettings configurationSettingsInit)
        {
            if (configurationSettingsInit == null)
            {
                throw new ArgumentNullException("configurationSettingsInit");
            }
            this.configurationSettings = configurationSettingsInit;
            this.homeComponent = configurationSettingsInit.HomeComponent;

            this.actionsListView = new ListView
            {
                Name = "actionsListView",
                View = View.Details,
                CheckBoxes = true,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false,
                Location = new Point(12, 12),
                Size = new Size(440, 300),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            };
            this.actionsListView.Columns.Add(string.Empty, 180);
            this.actionsListView.Columns.Add(string.Empty, 240);
            this.actionsListView.SelectedIndexChanged += (s, e) => this.UpdateControls();
            this.actionsListView.DoubleClick += (s, e) => this.EditAction();

            // Side buttons sit 29 pixels apart. The larger step from 70 to 111 separates the move
            // buttons from add, edit and remove.
            this.addButton = this.CreateSideButton("addButton", Strings.Add, 12, (s, e) => this.AddAction());
            this.editButton = this.CreateSideButton("editButton", Strings.Edit, 41, (s, e) => this.EditAction());
            this.removeButton = this.CreateSideButton("removeButton", Strings.Remove, 70, (s, e) => this.RemoveAction());
            this.moveUpButton = this.CreateSideButton("moveUpButton", Strings.MoveUp, 111, (s, e) => this.MoveAction(-1));
            this.moveDownButton = this.CreateSideButton("moveDownButton", Strings.MoveDown, 140, (s, e) => this.MoveAction(1));

            var okButton = new Button { Name = "okButton", Text = Strings.Ok, DialogResult = DialogResult.OK, Location = new Point(296, 326), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var cancelButton = new Button { Name = "cancelButton", Text = Strings.Cancel, DialogResult = DialogResult.Cancel, Location = new Point(377, 326), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var applyButton = new Button { Name = "applyButton", Text = Strings.Apply, Location = new Point(458, 326), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };

            this.SuspendLayout();
            this.ClientSize = new Size(545, 361);
            this.Controls.Add(this.actionsListView);
            this.Controls.Add(okButton);
            this.Controls.Add(cancelButton);
            this.Controls.Add(applyButton);
            this.FormBorderStyle = FormBorderStyle.Sizable;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimumSize = new Size(400, 300);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Name = "HomePageActionsDialog";
            this.ResumeLayout(false);

            // Fills the list before the form is shown. Items.Count is 0 here, so there is no
            // selection to keep.
            this.UpdateData(false);
        }

        private WebInterfaceHomeActionsSettings Actions
        {
            get { return this.homeComponent.ActionPanel.Actions; }
        }

        protected override bool SaveSettings()
        {
            return WebInterfaceConfigurationManager.Instance.SaveConfigurationSettings(this.homeComponent, null);
        }

        protected override void LoadSettings()
        {
            this.homeComponent.Load();
        }

        protected override bool IsModified()
        {
            return this.homeComponent.IsModified();
        }

        /// <summary>True copies the check boxes into the actions; false fills the list from them.</summary>
        protected override void UpdateData(bool save)
        {
            if (save)
            {
                foreach (ListViewItem item in this.actionsListView.Items)
                {
                    ((WebInterfaceHomeActionSettings)item.Tag).Enabled = item.Checked;
                }
                return;
            }

            // Remembers the selected action so that the rebuilt row for the same object, matched
            // by reference, is selected again.
            var selected = this.actionsListView.Items.Count > 0 ? this.GetSelectedAction() : null;
            this.actionsListView.BeginUpdate();
            this.actionsListView.Items.Clear();
            foreach (var action in this.Actions.Items)
            {
                var item = new ListViewItem(new[] { action.Name, action.Description }) { Tag = action, Checked = action.Enabled };
                this.actionsListView.Items.Add(item);
                item.Selected = ReferenceEquals(action, selected);
            }
            this.actionsListView.EndUpdate();
            this.UpdateControls();
        }

        private Button CreateSideButton(string name, string text, int top, EventHandler click)
        {
            var button = new Button { Name = name, Text = text, Location = new Point(458, top), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            button.Click += click;
            this.Controls.Add(button);
            return button;
        }

        private WebInterfaceHomeActionSettings GetSelectedAction()
        {
            return this.actionsListView.SelectedItems.Count > 0
                ? (WebInterfaceHomeActionSettings)this.actionsListView.SelectedItems[0].Tag
                : null;
        }

        private void UpdateControls()
        {
            // −1 means no selection. With three rows and index 2, Move up is enabled and Move down
            // is not, because 2 < 2 is false.
            var index = this.actionsListView.SelectedIndices.Count > 0 ? this.actionsListView.SelectedIndices[0] : -1;
            this.editButton.Enabled = index >= 0;
            this.removeButton.Enabled = index >= 0;
            this.moveUpButton.Enabled = index > 0;
            this.moveDownButton.Enabled = index >= 0 && index < this.actionsListView.Items.Count - 1;
            this.UpdateApplyButtonState();
        }

        private void AddAction()
        {
            this.UpdateData(true);
            using (var wizard = new HomePageActionWizard(this.configurationSettings) { Mode = WizardMode.Add })
            {
                // On cancel, the list is not rebuilt, but the check boxes were already copied into
                // the actions.
                if (wizard.ShowDialog(this) != DialogResult.OK || wizard.ActionSettings == null)
                {
                    return;
                }
                // New actions go to the end of the list and are then selected.
                this.Actions.Items.Add(wizard.ActionSettings);
                this.UpdateData(false);
                this.SelectAction(wizard.ActionSettings);
            }
        }

        private void EditAction()
        {
            var action = this.GetSelectedAction();
            if (action == null)
            {
                return;
            }
            this.UpdateData(true);
            using (var wizard = new HomePageActionWizard(this.configurationSettings) { Mode = WizardMode.Edit, ActionSettings = action })
            {
                // The result is ignored. The wizard is given the action object itself, and the
                // list is rebuilt from whatever that object holds afterwards.
                wizard.ShowDialog(this);
            }
            this.UpdateData(false);
            this.SelectAction(action);
        }

        private void RemoveAction()
        {
            var action = this.GetSelectedAction();
            if (action == null)
            {
                return;
            }
            this.UpdateData(true);
            // The rebuild keeps looking for the removed action, so afterwards no row is selected
            // and Edit, Remove and the move buttons are disabled.
            this.Actions.Items.Remove(action);
            this.UpdateData(false);
        }

        private void MoveAction(int offset)
        {
            var action = this.GetSelectedAction();
            if (action == null)
            {
                return;
            }
            var items = this.Actions.Items;
            var index = items.IndexOf(action);
            var newIndex = index + offset;
            // Guards both ends. For example, index 0 with offset −1 gives −1 and returns without
            // change.
            if (newIndex < 0 || newIndex >= items.Count)
            {
                return;
            }
            this.UpdateData(true);
            // Remove and then insert at the new index. For example, moving B down in A,B,C gives
            // A,C then A,C,B.
            items.RemoveAt(index);
            items.Insert(newIndex, action);
            this.UpdateData(false);
            this.SelectAction(action);
        }

        private void SelectAction(WebInterfaceHomeActionSettings action)
        {
            foreach (ListViewItem item in this.actionsListView.Items)
            {
                // Also deselects every other row, so exactly the given action's row ends up
                // selected.
                item.Selected = ReferenceEquals(item.Tag, action);
                if (item.Selected)
                {
                    item.EnsureVisible();
                }
            }
            this.UpdateControls();
        }
    }
}
