/*
 * Edits alias and target database settings by binding controls to a view model that a presenter
 * owns. The constructor builds the controls and registers bindings against the ViewModel type
 * only. Init must then be called with a presenter: it refreshes the model and points the binding
 * source at it, so the bindings go live. Validation asks the presenter for an error, and ShowError
 * passes it to BalloonHelper with the tooltip and a property-to-control map. Target database
 * changes go through the presenter from the browse and clear buttons, not through the read-only
 * text box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;

using Daldalio.Adaxes.WinForms.Common;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MailboxStorages;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.MoveMailbox.Dialogs;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.CreateMailbox
{
	[Description("CreateMailbox parameters customization view")]
	[Localizable(true)]
	sealed partial class View : UserControl, IWinView<Presenter, ViewModel>
	{
		internal BindingSource bs;
		/// <summary>
		/// Passed by ref to Helper.TryGetMailboxStoragesInfo, so the flag's value carries over from
		/// one browse click to the next.
		/// </summary>
		private bool serviceErrorShown;
		private Presenter presenter;
		/// <summary>
		/// Keys are view-model property names and values are controls; ShowError uses this map to
		/// place an error. It stays null until Init runs.
		/// </summary>
		private Dictionary<string, Control> scopeControlMap;

		public View()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because the bindings refer to the controls it
			// creates.
			InitViewBindings();
		}

		public void Init(Presenter presenterInit)
		{
			if (presenterInit == null)
				throw new ArgumentNullException("presenterInit");

			using (new WaitCursor())
			{
				this.presenter = presenterInit;

				// Initializing the rest GUI parts:

				aliasTb.ConfigureAsSingleLine(this.presenter.ServiceSchema, new string[] { "user" });
				// Builds the map keys from property expressions instead of literal strings, so
				// renaming a view-model property keeps the keys in step.
				Func<Expression<Func<ViewModel, object>>, string> getPropName = ViewModelBase.GetPropertyName<ViewModel>;
				scopeControlMap = new Dictionary<string, Control>
													{
														{getPropName(vm => vm.Alias), aliasTb.EditBox},
														{getPropName(vm => vm.AliasHideFromUI), aliasHideFromUIChk},
														{getPropName(vm => vm.TargetDbUseValue), targetDbUseValueChk},
													};
				// Refreshes the model before attaching it, so the first binding pass reads current
				// values.
				this.presenter.UpdateModel();
				bs.DataSource = this.presenter.Model;
			}
		}

		#region Bindings

		private void InitViewBindings()
		{
			bs = new BindingSource(components);
			((System.ComponentModel.ISupportInitialize)bs).BeginInit();
			bs.AllowNew = false;
			bs.DataSource = typeof(ViewModel); // <-- will be set to the ViewModel in Init method

			// Alias value panel:
			Bind(aliasTb.EditBox ,  c => c.Text,    vm => vm.Alias, bs);
			Bind(aliasHideFromUIChk, c => c.Checked, vm => vm.AliasHideFromUI, bs);
			Bind(aliasUseValueChk, c => c.Checked, vm => vm.AliasUseValue, bs);
			// Enabled follows AliasUseValue through the read-only model binding, so the panel's
			// state comes only from the model.
			BindROM(aliasValuePanel, c => c.Enabled, vm => vm.AliasUseValue, bs);

			// Target DB:
			Bind(targetDbTb,        c => c.Text,    vm => vm.TargetDbDisplay, bs);
			Bind(targetDbHideFromUIChk, c => c.Checked, vm => vm.TargetDbHideFromUI, bs);
			Bind(targetDbUseValueChk, c => c.Checked, vm => vm.TargetDbUseValue, bs);
			BindROM(targetDbValuePanel, c => c.Enabled, vm => vm.TargetDbUseValue, bs);
			BindROM(targetDbClearBtn,   c => c.Enabled, vm => vm.TargetDbClearEnabled,      bs);

			((System.ComponentModel.ISupportInitialize)bs).EndInit();
		}

		private static void Bind<T>(T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB, BindingSource bs) where T : IBindableComponent
		{
			ViewModelBase.Bind(control, propA, propB, bs);
		}

		private static void BindROM<T>(T control, Expression<Func<T, object>> propA, Expression<Func<ViewModel, object>> propB, BindingSource bs) where T : IBindableComponent
		{
			ViewModelBase.BindReadOnlyModel(control, propA, propB, bs);
		}

		#endregion Bindings

		#region IValidatableView

		public bool IsValid()
		{
			// Without a presenter, Init has not run yet, so the view reports itself valid rather
			// than blocking.
			if (this.presenter == null)
				return true;

			if (this.presenter.GetError() == null)
				return true;

			return false;
		}

		public void ShowError()
		{
			if (this.presenter == null)
				return;

			IErrorInfo error = this.presenter.GetError();
			if (error == null)
				return;

			BalloonHelper.Show(toolTip, error, scopeControlMap);
		}

		#endregion IValidatableView

		#region Events Handling

		private void targetDbBrowseBtn_Click(object sender, EventArgs e)
		{
			IList<IMailboxStorageInfo> storages;
			// Returns without opening the dialog if the storage list cannot be obtained.
			if (!Helper.TryGetMailboxStoragesInfo(this, presenter.ConfigurationType, ref serviceErrorShown, out storages))
				return;

			// The dialog works on this object, and the selection is read back from it after the
			// dialog closes.
			ControlData data = new ControlData
			{
				SelectOption = presenter.Model.TargetDbSelectOption,
				StorageId = presenter.Model.TargetDbId,
				Storages = storages
			};

			using (SelectMailboxStorageForm form = new SelectMailboxStorageForm(data))
			{
				DialogResult ret = form.ShowDialog(this.ParentForm);
				if (DialogResult.OK != ret)
					return;

				// Runs only when the dialog returns OK; any other result discards the choice.
				presenter.SetTargetDbOptions(data.SelectOption, data.StorageId);
			}
		}

		private void targetDbClearBtn_Click(object sender, EventArgs e)
		{
			if (!targetDbClearBtn.Enabled)
				return; // should never happen

			presenter.ClearTargetDb();
		}

		#endregion Events Handling

		#region IDisposable methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				// Clears the bindings on each control that FilterControls returns, so those
				// controls release their links to bs and the model before disposal.
				Control[] controls = this.FilterControls<Control>();
				foreach (Control control in controls)
				{
					// reset explicit data bindings
					if (control.DataBindings != null)
						control.DataBindings.Clear();
				}

				// reset bindings source
				bs.SuspendBinding();
				// Pointing the source at a type drops its reference to the live model object.
				bs.DataSource = typeof(MoveMailbox.ViewModel);
				bs.DataMember = "";

				bs.ResumeBinding();
				bs.Clear();
				bs.Dispose();

				// reset tooltip
				toolTip.Active = false;
				toolTip.RemoveAll();

				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion IDisposable methods
	}
}
