/*
 * Lays out the mailbox move parameters in a three-column table of caption, value and hide-from-UI
 * check box, and binds each control to a ViewModel through one BindingSource. The bindings are
 * created in the constructor against the ViewModel type. Init then has the presenter fill its
 * model and sets that instance as the data source, so Init must run before the controls show real
 * values. Database choices go through BrowseDb: it loads the offered databases through Helper,
 * lets SelectMailboxStorageForm edit a ControlData, and passes the result to the presenter only on
 * OK. Validation and error balloons rely on the presenter's GetError.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Configuration.Home.Base;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox.Dialogs;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox
{
    /// <summary>
    /// The view of the mailbox move parameters, after the mailbox creation view: the move mode,
    /// the target and archive databases (picked in <see cref="SelectMailboxStorageForm"/>) and the
    /// bad and large item limits, each with a check box that hides it from the web interface's
    /// users. The controls are bound to the presenter's <see cref="ViewModel"/>.
    /// </summary>
    internal sealed class View : UserControl, IWinView<Presenter, ViewModel>
    {
        /// <summary>
        /// Owns the tool tip and the binding source, so disposing this container in Dispose
        /// releases both of them.
        /// </summary>
        private readonly IContainer components = new Container();
        private readonly BindingSource bs;
        private readonly ToolTip toolTip;
        private Presenter presenter;
        /// <summary>
        /// Passed by ref to Helper.TryGetMailboxStoragesInfo, so a service connection error is
        /// shown to the user once per view rather than on every browse.
        /// </summary>
        private bool serviceErrorShown;
        /// <summary>
        /// Maps a view model property name to the control that an error balloon points at. It is
        /// built in Init from the four properties listed there.
        /// </summary>
        private Dictionary<string, System.Windows.Forms.Control> scopeControlMap;

        private readonly ComboBox modeCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly CheckBox modeHideFromUIChk = new CheckBox { AutoSize = true };
        /// <summary>
        /// Holds the read-only text box and its two buttons. Its Enabled is bound, so the presenter
        /// can disable the whole target picker at once.
        /// </summary>
        private readonly Panel targetDbPanel = new Panel { Dock = DockStyle.Fill, Height = 24 };
        /// <summary>
        /// Read-only because it shows the display name the presenter sets after a database is
        /// chosen, not a value the user types.
        /// </summary>
        private readonly TextBox targetDbTb = new TextBox { ReadOnly = true, Dock = DockStyle.Fill };
        private readonly Button targetDbBrowseBtn = new Button { Text = "...", Width = 27, Dock = DockStyle.Right };
        private readonly Button targetDbClearBtn = new Button { Text = "X", Width = 27, Dock = DockStyle.Right };
        private readonly CheckBox targetDbHideFromUIChk = new CheckBox { AutoSize = true };
        private readonly Panel archiveDbPanel = new Panel { Dock = DockStyle.Fill, Height = 24 };
        private readonly TextBox archiveDbTb = new TextBox { ReadOnly = true, Dock = DockStyle.Fill };
        private readonly Button archiveDbBrowseBtn = new Button { Text = "...", Width = 27, Dock = DockStyle.Right };
        private readonly Button archiveDbClearBtn = new Button { Text = "X", Width = 27, Dock = DockStyle.Right };
        private readonly CheckBox archiveDbHideFromUIChk = new CheckBox { AutoSize = true };
        private readonly TextBox badItemLimitTb = new TextBox { Dock = DockStyle.Fill };
        private readonly CheckBox badItemLimitHideFromUIChk = new CheckBox { AutoSize = true };
        private readonly TextBox largeItemLimitTb = new TextBox { Dock = DockStyle.Fill };
        private readonly CheckBox largeItemLimitHideFromUIChk = new CheckBox { AutoSize = true };

        public View()
        {
            this.toolTip = new ToolTip(this.components);
            this.InitControls();

            this.bs = new BindingSource(this.components);
            ((System.ComponentModel.ISupportInitialize)this.bs).BeginInit();
            this.bs.AllowNew = false;
            this.bs.DataSource = typeof(ViewModel); // set to the ViewModel in Init
            // The bindings are made only here. Init just swaps the data source, so running Init
            // again with another presenter keeps the same bindings.
            this.InitViewBindings();
            ((System.ComponentModel.ISupportInitialize)this.bs).EndInit();
        }

        public void Init(Presenter presenterInit)
        {
            if (presenterInit == null)
                throw new ArgumentNullException("presenterInit");

            using (new WaitCursor())
            {
                this.presenter = presenterInit;

                // Turns a property expression into its name, so the map keys follow any rename of
                // the ViewModel properties.
                Func<Expression<Func<ViewModel, object>>, string> getPropName = ViewModelBase.GetPropertyName<ViewModel>;
                this.scopeControlMap = new Dictionary<string, System.Windows.Forms.Control>
                {
                    { getPropName(vm => vm.TargetDbHideFromUI), this.targetDbHideFromUIChk },
                    { getPropName(vm => vm.ArchiveDbHideFromUI), this.archiveDbHideFromUIChk },
                    { getPropName(vm => vm.BadItemLimit), this.badItemLimitTb },
                    { getPropName(vm => vm.LargeItemLimit), this.largeItemLimitTb },
                };

                // The model is filled before it becomes the data source, so the controls read the
                // loaded values as soon as the binding source switches to it.
                this.presenter.UpdateModel();
                this.bs.DataSource = this.presenter.Model;
            }
        }

        public bool IsValid()
        {
            // A view that has not been initialized counts as valid.
            return this.presenter == null || this.presenter.GetError() == null;
        }

        public void ShowError()
        {
            if (this.presenter == null)
                return;

            IErrorInfo error = this.presenter.GetError();
            if (error == null)
                return;

            // Passes the error to BalloonHelper together with the property-to-control map, so the
            // balloon can be placed on the control the error concerns.
            BalloonHelper.Show(this.toolTip, error, this.scopeControlMap);
        }

        private void InitControls()
        {
            // The item order sets the drop-down order. SelectedItem is bound to Mode, so the items
            // are MoveMailboxMode values and not text.
            this.modeCombo.Items.AddRange(new object[] { MoveMailboxMode.PrimaryAndArchive, MoveMailboxMode.PrimaryOnly, MoveMailboxMode.ArchiveOnly });

            // Docked controls are laid out starting from the last one added. The clear button
            // takes the right edge, the browse button sits to its left, and the Fill text box,
            // added first, takes the rest of the panel.
            this.targetDbPanel.Controls.Add(this.targetDbTb);
            this.targetDbPanel.Controls.Add(this.targetDbBrowseBtn);
            this.targetDbPanel.Controls.Add(this.targetDbClearBtn);
            this.archiveDbPanel.Controls.Add(this.archiveDbTb);
            this.archiveDbPanel.Controls.Add(this.archiveDbBrowseBtn);
            this.archiveDbPanel.Controls.Add(this.archiveDbClearBtn);

            this.targetDbBrowseBtn.Click += (s, e) => this.BrowseDb(false);
            this.archiveDbBrowseBtn.Click += (s, e) => this.BrowseDb(true);
            // The presenter is null until Init, so a click before then does nothing.
            this.targetDbClearBtn.Click += (s, e) => { if (this.presenter != null) this.presenter.ClearTargetDb(); };
            this.archiveDbClearBtn.Click += (s, e) => { if (this.presenter != null) this.presenter.ClearArchDb(); };

            // Column 0 holds the captions, column 1 stretches over all the remaining width, and
            // column 2 holds the hide check boxes.
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, AutoSize = true };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            AddRow(table, "Mode", this.modeCombo, this.modeHideFromUIChk);
            AddRow(table, "Target database", this.targetDbPanel, this.targetDbHideFromUIChk);
            AddRow(table, "Archive database", this.archiveDbPanel, this.archiveDbHideFromUIChk);
            AddRow(table, "Bad item limit", this.badItemLimitTb, this.badItemLimitHideFromUIChk);
            AddRow(table, "Large item limit", this.largeItemLimitTb, this.largeItemLimitHideFromUIChk);
            this.Controls.Add(table);
        }

        private void AddRow(TableLayoutPanel table, string caption, System.Windows.Forms.Control value, CheckBox hideFromUI)
        {
            // RowCount++ gives the old count as this row's index and also grows the table. The
            // first call uses row 0 and leaves RowCount at 1; the fifth call uses row 4.
            int row = table.RowCount++;
            table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            table.Controls.Add(value, 1, row);
            // Every hide check box gets the same caption; the label in the row tells which value
            // it hides.
            hideFromUI.Text = "Hide from UI";
            table.Controls.Add(hideFromUI, 2, row);
        }

        private void InitViewBindings()
        {
            Bind(this.modeCombo, c => c.SelectedItem, vm => vm.Mode);
            Bind(this.modeHideFromUIChk, c => c.Checked, vm => vm.ModeHideFromUI);

            Bind(this.targetDbTb, c => c.Text, vm => vm.TargetDbDisplay);
            Bind(this.targetDbHideFromUIChk, c => c.Checked, vm => vm.TargetDbHideFromUI);
            // The Enabled flags are bound through BindReadOnlyModel, while the value and check box
            // bindings use Bind, so these flags follow the model as the presenter sets them.
            BindROM(this.targetDbPanel, c => c.Enabled, vm => vm.TargetDbEnabled);
            BindROM(this.targetDbClearBtn, c => c.Enabled, vm => vm.TargetDbClearEnabled);

            Bind(this.archiveDbTb, c => c.Text, vm => vm.ArchiveDbDisplay);
            Bind(this.archiveDbHideFromUIChk, c => c.Checked, vm => vm.ArchiveDbHideFromUI);
            BindROM(this.archiveDbPanel, c => c.Enabled, vm => vm.ArchiveDbEnabled);
            BindROM(this.archiveDbClearBtn, c => c.Enabled, vm => vm.ArchiveDbClearEnabled);

            Bind(this.badItemLimitTb, c => c.Text, vm => vm.BadItemLimit);
            Bind(this.badItemLimitHideFromUIChk, c => c.Checked, vm => vm.BadItemLimitHideFromUI);
            Bind(this.largeItemLimitTb, c => c.Text, vm => vm.LargeItemLimit);
            Bind(this.largeItemLimitHideFromUIChk, c => c.Checked, vm => vm.LargeItemLimitHideFromUI);
        }

        private void Bind<T>(T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB) where T : IBindableComponent
        {
            ViewModelBase.Bind(control, propA, propB, this.bs);
        }

        private void BindROM<T>(T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB) where T : IBindableComponent
        {
            ViewModelBase.BindReadOnlyModel(control, propA, propB, this.bs);
        }

        private void BrowseDb(bool archive)
        {
            if (this.presenter == null)
                return;

            IList<IMailboxStorageInfo> storages;
            // Returns without opening a dialog when the service is unavailable; Helper has already
            // shown the error, at most once per view.
            if (!Helper.TryGetMailboxStoragesInfo(this, this.presenter.ConfigurationType, ref this.serviceErrorShown, out storages))
                return;

            var model = this.presenter.Model;
            // Seeded from the model's current choice for the database being browsed, so the list
            // opens with that database selected.
            var data = new ControlData
            {
                SelectOption = archive ? model.ArchiveDbSelectOption : model.TargetDbSelectOption,
                StorageId = archive ? model.ArchiveDbId : model.TargetDbId,
                Storages = storages,
            };

            using (var form = new SelectMailboxStorageForm(data))
            {
                // On cancel the model keeps its values, whatever the dialog changed in data.
                if (form.ShowDialog(this.ParentForm) != DialogResult.OK)
                    return;
            }

            // data is a plain object built here, so it still holds the dialog's choice after the
            // form is disposed. The presenter then updates the model from it.
            if (archive)
                this.presenter.SetArchiveDbOptions(data.SelectOption, data.StorageId);
            else
                this.presenter.SetTargetDbOptions(data.SelectOption, data.StorageId);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears the bindings on the view's direct child controls, then the components
                // container disposes the binding source and the tool tip.
                foreach (System.Windows.Forms.Control control in this.Controls)
                {
                    control.DataBindings.Clear();
                }
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
