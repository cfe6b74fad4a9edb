/*
 * Provides the editor for the O365 property settings. The constructor binds the checkboxes and
 * radio buttons to the ViewModel type, and Init later supplies the presenter, whose model becomes
 * the binding source's data. Checkbox and radio states flow both ways through the BindingSource,
 * while the license panel and list only follow the model's flags. The license list is not bound:
 * it is filled from the model and the known licenses, and its ItemCheck handler writes the
 * selected ids back into the model's Licenses list. IsValid and ShowError ask the presenter for
 * its current error and place a balloon on the mapped control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.O365
{
	internal partial class O365ParametersView : UserControl
	{
		private Presenter _presenter;

		/// <summary>
		/// Maps a model property name to the control a balloon should point at. Only the Licenses
		/// scope is mapped, which matches the scope of the presenter's license error.
		/// </summary>
		private Dictionary<string, Control> _scopeControlMap;

		public O365ParametersView()
		{
			InitializeComponent();
			// Bindings are made against the ViewModel type here, before any model instance exists;
			// Init supplies the instance later.
			InitViewBindings();
		}

		/// <summary>
		/// Until this runs, IsValid returns true and ShowError does nothing.
		/// </summary>
		public void Init(Presenter presenterInit)
		{
			if (presenterInit == null)
			{
				throw new ArgumentNullException(nameof(presenterInit));
			}

			using (new WaitCursor())
			{
				tenantCheck.Text = Resources.Strings.Tenant;
				locationCheck.Text = Resources.Strings.Location;
				signInStatusCheck.Text = Resources.Strings.SignInStatus;
				licensesCheck.Text = Resources.Strings.Licenses;
				allLicensesRb.Text = Resources.Strings.ShowAll;
				filterLicensesRb.Text = Resources.Strings.ShowSpecified;

				_presenter = presenterInit;

				ViewModel model = _presenter.Model;

				// Declare a dictionary so that when an error is created, it would
				// be possible to determine which control it's associated with.
				_scopeControlMap = new Dictionary<string, Control> {
					{ ViewModelBase.GetPropertyName<ViewModel>(m => m.Licenses), licensesLBox }
				};

				// Derived flags are synced before the model becomes the data source, so the bound
				// controls first read consistent values.
				_presenter.UpdateModel();
				bs.DataSource = model;

				FillLicensesList(model);
				// The handler is attached only after the list is filled, so filling the list never
				// runs it.
				licensesLBox.ItemCheck += LicensesLBoxOnItemCheck;
			}
		}

		private void LicensesLBoxOnItemCheck(object sender, ItemCheckEventArgs e)
		{
			// ItemCheck fires before the CheckedListBox applies the change, so this still reflects
			// the state before the click; the pending change is applied below.
			IEnumerable<LicenseItem> cheked = licensesLBox.CheckedItems.OfType<LicenseItem>();
			_presenter.Model.Licenses = cheked.Select(i => i.Id).ToList();

			// Items in CheckedListBox will not change immediatelly, so we must convert
			// list of items to indexes' map.
			List<string> isChecked = licensesLBox.Items.OfType<LicenseItem>().Select(i => i.Id).ToList();

			// e.Index addresses Items, so this list of every item's id in display order turns the
			// index into an id. For example, with items A, B, C and only A checked, checking C
			// gives Licenses [A] and id C, and after the add [A, C].
			string id = isChecked[e.Index];

			if (e.NewValue == CheckState.Checked)
			{
				if (_presenter.Model.Licenses.Contains(id))
				{
					return;
				}

				_presenter.Model.Licenses.Add(id);
			}
			else
			{
				if (!_presenter.Model.Licenses.Contains(id))
				{
					return;
				}

				_presenter.Model.Licenses.Remove(id);
			}
		}

		public bool IsValid()
		{
			if (_presenter == null)
			{
				return true;
			}

			if (_presenter.GetError() == null)
			{
				return true;
			}

			return false;
		}

		public void ShowError()
		{
			if (_presenter == null)
			{
				return;
			}

			IErrorInfo error = _presenter.GetError();
			if (error == null)
			{
				return;
			}

			BalloonHelper.Show(toolTip, error, _scopeControlMap);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				foreach (var c in this.FilterControls<Control>())
				{
					if (c.DataBindings != null)
					{
						c.DataBindings.Clear();
					}
				}

				// Resetting DataSource to the type detaches the model instance from the binding
				// source before the source is disposed.
				bs.SuspendBinding();
				bs.DataSource = typeof(ViewModel);
				bs.DataMember = "";
				bs.ResumeBinding();
				bs.Clear();
				bs.Dispose();

				toolTip.Active = false;
				toolTip.RemoveAll();

				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitViewBindings()
		{
			((ISupportInitialize)bs).BeginInit();
			bs.AllowNew = false;
			bs.DataSource = typeof(ViewModel);

			// This ensures that control change will invoke model change.
			Bind(tenantCheck, t => t.Checked, vm => vm.TenantChecked, bs);
			Bind(locationCheck, t => t.Checked, vm => vm.LocationChecked, bs);
			Bind(signInStatusCheck, t => t.Checked, vm => vm.SignInStatusChecked, bs);
			Bind(licensesCheck, t => t.Checked, vm => vm.LicensesChecked, bs);

			Bind(allLicensesRb, t => t.Checked, vm => vm.ShowAllChecked, bs);
			Bind(filterLicensesRb, t => t.Checked, vm => vm.ShowSpecifiedChecked, bs);

			// This ensures that control state change will be invoked when
			// the model changes.
			BindROM(licensesPanel, t => t.Enabled, vm => vm.LicensesChecked, bs);
			// The list sits inside the panel, which follows LicensesChecked, so the list is usable
			// only when LicensesChecked and ShowSpecifiedChecked both hold.
			BindROM(licensesLBox, t => t.Enabled, vm => vm.ShowSpecifiedChecked, bs);

			((ISupportInitialize)bs).EndInit();
		}

		private static void Bind<T>(T control, Expression<Func<T, Object>> propA, Expression<Func<ViewModel, Object>> propB,
			BindingSource bs)
			where T : IBindableComponent
		{
			ViewModelBase.Bind(control, propA, propB, bs);
		}

		//Bind one way, from model
		private static void BindROM<T>(T control, Expression<Func<T, Object>> propA,
			Expression<Func<ViewModel, Object>> propB, BindingSource bs)
			where T : IBindableComponent
		{
			ViewModelBase.BindReadOnlyModel(control, propA, propB, bs);
		}

		private void FillLicensesList(ViewModel model)
		{
			StringComparer cic = StringComparer.OrdinalIgnoreCase;

			// Here we expect that list may contain names of unknown LicenceType's.
			List<string> users = model.Licenses.ToList();
			// Union keeps the known keys first and then adds model ids not among them, comparing
			// without regard to case, so ids the resolver does not know still appear and stay
			// checked. For example, known {A, B} and model {b, X} give A unchecked, B checked and
			// X checked, with b dropped as a duplicate of B.
			Dictionary<string, string> knownMap = O365LicenseResolver.GetAllCached();
			List<string> unionLicenses = knownMap.Keys.Union(users, cic).ToList();

			CheckedListBox cb = licensesLBox;
			// BeginUpdate and EndUpdate hold off repainting while the items are added.
			cb.BeginUpdate();

			// Clearing removes any items already present, including those set in the designer.
			cb.Items.Clear();
			foreach (var licenseId in unionLicenses)
			{
				LicenseItem item = new LicenseItem
				{
					Id = licenseId,
					Text = O365LicenseResolver.ResolveCached(licenseId),
					IsChecked = users.Contains(licenseId, cic)
				};
				cb.Items.Add(item, item.IsChecked);
			}

			cb.EndUpdate();
		}
	}
}
