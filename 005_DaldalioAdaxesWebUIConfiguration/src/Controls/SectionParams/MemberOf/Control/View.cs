/*
 * WinForms view of the MemberOf section parameters, bound two-way through a BindingSource to
 * ViewModel. The constructor builds the bindings against the ViewModel type. Init then stores the
 * presenter, syncs the derived flags and points the source at the real model, which activates the
 * bindings. Clicking the filter checkbox or the criteria button opens MemberOfCriteriaDialog on
 * the model's CriteriaDialogModel. FilterDisplayed is then recomputed from the dialog's two show
 * flags. Init must run before either click, because both handlers dereference presenter.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Dialogs;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.MVP;
using Daldalio.Adaxes.WinForms.Common.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.SectionParams.MemberOf.Control
{
	[System.ComponentModel.Localizable(true)]
	[System.ComponentModel.Description("MemberOf Section Parameters view")]
	internal partial class View : UserControl, IWinView<Presenter, ViewModel>
	{
		#region Fields

		/// <summary>
		/// Created in InitViewBindings and registered with components.
		/// </summary>
		private BindingSource bs;

		/// <summary>
		/// Stays null until Init; IsValid and ShowError treat a null presenter as nothing to check.
		/// </summary>
		private Presenter presenter;

		#endregion Fields

		#region Constructors

		public View()
		{
			InitializeComponent();
			InitViewBindings();
		}

		#endregion Constructors

		/// <summary>
		/// Dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				// fixes exception in VS designer
				// Control.DataBindings: members: [name] 'EmulationMode' 
				// is not a valid property which can be databound
				// on Control.Dispose()
				System.Windows.Forms.Control[] controls = this.FilterControls<System.Windows.Forms.Control>();
				foreach (System.Windows.Forms.Control control in controls)
				{
					ControlBindingsCollection dataBindings = control.DataBindings;
					if (dataBindings != null)
					{
						dataBindings.Clear();
					}
				}

				// With binding suspended, the source is pointed back at the ViewModel type,
				// dropping its reference to the model instance before it is cleared and disposed.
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

		#region Methods

		private void InitViewBindings()
		{
			// Create BindingSource and bind it to the ViewModel
			// At run-time, DataSource will be set to the provided ViewModel instance
			bs = new BindingSource(components);
			((System.ComponentModel.ISupportInitialize) (bs)).BeginInit();
			bs.AllowNew = false;
			// The type alone lets the bindings be declared now; Init supplies the instance.
			bs.DataSource = typeof(ViewModel);

			// CheckBoxes
			Bind(allowEditingChk, c => c.Checked,
				vm => vm.AllowEditing, bs);
			Bind(filterDisplayedChk, c => c.Checked,
				vm => vm.FilterDisplayed, bs);
			// The button's Enabled state follows SpecifyCriteriaEnabled, which the presenter
			// derives from FilterDisplayed.
			Bind(specifyCriteriaBtn, c => c.Enabled,
				vm => vm.SpecifyCriteriaEnabled, bs);
			((System.ComponentModel.ISupportInitialize) (bs)).EndInit();
		}

		/// <summary>
		/// Narrows the generic binding helper so the model-side expression is always typed against
		/// this ViewModel.
		/// </summary>
		private static void Bind<T>(
			T control,
			Expression<Func<T, object>> propA, 
			Expression<Func<ViewModel, object>> propB,
			BindingSource bs)
			where T : IBindableComponent
		{
			ViewModelBase.Bind(control, propA, propB, bs);
		}

		#endregion

		#region IView<ViewModel> Members

		public void Init(Presenter presenterInit)
		{
			// Back-reference to the presenter
			if (presenterInit == null)
			{
				throw new ArgumentNullException("presenterInit");
			}

			using (new WaitCursor())
			{
				presenter = presenterInit;
				var model = presenter.Model;
				// Runs before DataSource is set, so the controls show already-synced flags as soon
				// as the bindings activate.
				presenter.UpdateModel();

				// Bind the BindingSource to the current ViewModel
				// This will trigger the bindings to become activated
				bs.DataSource = model;
			}
		}

		public bool IsValid()
		{
			if (presenter == null)
			{
				return true;
			}
			// Valid only when the presenter reports no error.
			return (presenter.GetError() == null);
		}

		public void ShowError()
		{
			if (presenter == null)
			{
				return;
			}
			IErrorInfo errInfo = presenter.GetError();
		}

		private void specifyCriteriaBtn_Click(object sender, EventArgs e)
		{
			// Does nothing unless the filter checkbox is checked.
			if (!filterDisplayedChk.Checked)
			{
				return;
			}

			using (var dialog
				= new MemberOfCriteriaDialog(presenter.ConfigurationType))
			{
				ViewModel model = presenter.Model;
				var dialogModel = model.CriteriaDialogModel;
				dialog.SetData(dialogModel);

				DialogResult dr = dialog.ShowDialog(this);
				if (DialogResult.OK == dr)
				{
					// Only OK copies the dialog's controls into dialogModel; on cancel dialogModel
					// keeps its previous values.
					dialog.GetDataFromControls(dialogModel);
				}
				// Recomputed even after cancel. Example: both ShowLdapFilter and ShowSelected
				// false give FilterDisplayed false, which unchecks the box and disables the
				// button.
				model.FilterDisplayed = dialogModel.ShowLdapFilter
					|| dialogModel.ShowSelected;
			}
		}

		#endregion

		/// <summary>
		/// Opens the criteria dialog whether the click checks or unchecks the box; the box's final
		/// state comes from the dialog's show flags, not from the click.
		/// </summary>
		private void filterDisplayedChk_Click(object sender, EventArgs e)
		{
			using (var dialog
				= new MemberOfCriteriaDialog(presenter.ConfigurationType))
			{
				ViewModel model = presenter.Model;
				var dialogModel = model.CriteriaDialogModel;
				dialog.SetData(dialogModel);

				DialogResult dr = dialog.ShowDialog(this);
				if (DialogResult.OK == dr)
				{
					dialog.GetDataFromControls(dialogModel);
				}
				model.FilterDisplayed = dialogModel.ShowLdapFilter
					|| dialogModel.ShowSelected;
			}
		}
	}
}
