/*
 * Lets the user choose between automatic database selection and one database from a list, and
 * writes each change of the radio buttons or the list selection straight into the ControlData
 * passed to InitializeComponent. InitializeComponent must run first: until it does, the data
 * reference is null and the event handlers only toggle whether the list is enabled. The host reads
 * the result back from that same ControlData object, and calls IsValid to refuse a specific choice
 * that has no database selected.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages
{
    /// <summary>
    /// Picks how a mailbox database is chosen: automatically, or the database selected in the
    /// list of the databases offered (store and server). It edits the <see cref="ControlData"/>
    /// it is given in place.
    /// </summary>
    internal class MailboxDbsControl : UserControl
    {
        private readonly RadioButton autoRadioButton;
        private readonly RadioButton specifiedRadioButton;
        private readonly ListView storagesListView;
        /// <summary>
        /// The object being edited. It is null before InitializeComponent and while that method
        /// refills the controls, so the selection and check events raised during the refill change
        /// no data.
        /// </summary>
        private ControlData data;

        public MailboxDbsControl()
        {
            this.autoRadioButton = new RadioButton { Name = "autoRadioButton", Text = Strings.MailboxStorageSelectOptionAuto, AutoSize = true, Location = new Point(0, 0) };
            this.specifiedRadioButton = new RadioButton { Name = "specifiedRadioButton", Text = Strings.MailboxStorageSelectOptionSpecified, AutoSize = true, Location = new Point(0, 24) };
            this.storagesListView = new ListView
            {
                Name = "storagesListView",
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false,
                Location = new Point(16, 48),
                Size = new Size(300, 150),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            };
            // The column headers are empty; the first column shows the store and the second the
            // server, in the subitem order that InitializeComponent builds.
            this.storagesListView.Columns.Add(string.Empty, 150);
            this.storagesListView.Columns.Add(string.Empty, 130);

            // Switching the radio buttons raises CheckedChanged on both of them, so UpdateData
            // runs twice per switch. Each run recomputes everything from the control state, so the
            // second run gives the same result.
            this.autoRadioButton.CheckedChanged += (s, e) => this.UpdateData();
            this.specifiedRadioButton.CheckedChanged += (s, e) => this.UpdateData();
            this.storagesListView.SelectedIndexChanged += (s, e) => this.UpdateData();
            this.storagesListView.DoubleClick += (s, e) =>
            {
                var handler = this.ItemDoubleClicked;
                // The event is raised only when a row is selected, so a handler can read the
                // selection without first checking that there is one.
                if (handler != null && this.storagesListView.SelectedItems.Count > 0)
                {
                    handler(this, EventArgs.Empty);
                }
            };

            this.Controls.Add(this.autoRadioButton);
            this.Controls.Add(this.specifiedRadioButton);
            this.Controls.Add(this.storagesListView);
            this.Size = new Size(320, 200);
        }

        /// <summary>Occurs when a database in the list is double-clicked.</summary>
        internal event EventHandler ItemDoubleClicked;

        /// <summary>Fills the controls from the data, which they then edit.</summary>
        public void InitializeComponent(ControlData dataArg)
        {
            this.data = null;
            this.storagesListView.BeginUpdate();
            this.storagesListView.Items.Clear();
            foreach (var storage in dataArg.Storages ?? Enumerable.Empty<IMailboxStorageInfo>())
            {
                var item = new ListViewItem(new[] { storage.Store, storage.Server }) { Tag = storage };
                item.Selected = string.Equals(storage.Id, dataArg.StorageId, StringComparison.OrdinalIgnoreCase);
                this.storagesListView.Items.Add(item);
            }
            this.storagesListView.EndUpdate();

            this.specifiedRadioButton.Checked = dataArg.SelectOption == StorageSelectOption.Specified;
            this.autoRadioButton.Checked = !this.specifiedRadioButton.Checked;
            this.storagesListView.Enabled = this.specifiedRadioButton.Checked;
            this.data = dataArg;
        }

        /// <summary>Whether a database is selected when the selection is not automatic.</summary>
        internal bool IsValid()
        {
            // The check passes when no data is loaded, when the choice is automatic, or when an id
            // is set. For example, Specified with an empty StorageId, meaning no row is selected,
            // shows the warning balloon on the list and returns false.
            if (this.data == null || this.data.SelectOption != StorageSelectOption.Specified || !string.IsNullOrEmpty(this.data.StorageId))
            {
                return true;
            }
            BalloonHelper.ShowBalloon(this.storagesListView, ToolTipIcon.Warning, Strings.MailboxDbNotSelectedTitle, Strings.MailboxDbNotSelectedText);
            return false;
        }

        private void UpdateData()
        {
            // The list is usable only for a specific choice, and this holds even before any data
            // is attached.
            this.storagesListView.Enabled = this.specifiedRadioButton.Checked;
            if (this.data == null)
            {
                return;
            }
            if (this.specifiedRadioButton.Checked)
            {
                this.data.SelectOption = StorageSelectOption.Specified;
                // Each row's Tag holds the IMailboxStorageInfo it was built from. With no row
                // selected the id becomes empty, which IsValid then rejects.
                var selected = this.storagesListView.SelectedItems.Count > 0 ? (IMailboxStorageInfo)this.storagesListView.SelectedItems[0].Tag : null;
                this.data.StorageId = selected == null ? string.Empty : selected.Id;
            }
            else
            {
                // Switching to automatic discards the id. Switching back reads it again from the
                // list row, which stays selected because the list never clears it.
                this.data.SelectOption = StorageSelectOption.Auto;
                this.data.StorageId = string.Empty;
            }
        }
    }
}
