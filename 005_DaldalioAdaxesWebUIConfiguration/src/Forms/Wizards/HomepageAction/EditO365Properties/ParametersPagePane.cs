/*
 * Edits the Office 365 parameter settings of a home page action wizard. UpdateData(false) loads
 * the wizard's EditO365Parameters into a new Presenter model and binds the view to it, and
 * UpdateData(true) translates that model back and stores the checkbox state. SetData has to run
 * before UpdateData, since both paths dereference the wizard field. When the checkbox is on,
 * ValidateData requires a valid view and at least one selected field. Toggling the checkbox
 * enables or disables the view.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Controls.O365;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.EditO365Properties;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction.EditO365Properties
{
	internal sealed partial class ParametersPagePane
		: WizardPaneControl,
		  IWizardPage
	{
		/// <summary>
		/// Assigned by SetData; its EditO365Parameters object is both the source and the
		/// destination of this page's data.
		/// </summary>
		private HomePageActionWizard wizard;
		/// <summary>
		/// Replaced with a fresh instance on every load, and null until UpdateData(false) has run
		/// once.
		/// </summary>
		private Presenter presenter;

		public ParametersPagePane()
		{
			InitializeComponent();
		}

		public string Title
		{
			get { return PageTitle; }
		}

		public string Subtitle
		{
			get { return PageSubtitle; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				// Bindings on every control are cleared before the container is disposed, and the
				// tooltip is deactivated so no balloon outlives the pane.
				var controls = this.FilterControls<Control>().ToArray();

				foreach (Control control in controls)
				{
					if (control.DataBindings != null)
					{
						control.DataBindings.Clear();
					}
				}

				toolTip.Active = false;
				toolTip.RemoveAll();
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		public void UpdateData(bool fromControls)
		{
			if (fromControls)
			{
				Translator.Translate(presenter.Model, wizard.EditO365Parameters);
				wizard.EditO365Parameters.DisplayOnlySpecificFields = displaySpecificCheck.Checked;
			}
			else
			{
				using (WaitCursor waitCursor = new WaitCursor())
				{
					// The handler is detached while Checked is set, so loading does not run
					// UpdateControls before the presenter and view exist; UpdateControls is called
					// once at the end instead.
					displaySpecificCheck.CheckedChanged -= displaySpecificCheck_CheckedChanged;
					displaySpecificCheck.Checked = wizard.EditO365Parameters.DisplayOnlySpecificFields;
					displaySpecificCheck.CheckedChanged += displaySpecificCheck_CheckedChanged;

					var model = Translator.Translate(wizard.EditO365Parameters);
					model.IsFormValidation = true;
					presenter = new Presenter(model);
					view.Init(presenter);

					UpdateControls();
				}
			}
		}

		public bool ValidateData()
		{
			// With the checkbox cleared no field selection is required, so the view is not checked
			// at all.
			if (!displaySpecificCheck.Checked)
			{
				return true;
			}

			if (!view.IsValid())
			{
				view.ShowError();
				return false;
			}

			if (presenter == null)
			{
				return true;
			}

			if (presenter.Model == null)
			{
				return true;
			}

			ViewModel model = presenter.Model;
			// At least one of the four field flags must be set; if all are false, an error balloon
			// appears on the checkbox and the page fails validation.
			if (model.TenantChecked || model.LocationChecked ||
				model.SignInStatusChecked || model.LicensesChecked)
			{
				return true;
			}

			var title = Daldalio.Adaxes.Web.UI.Configuration.Controls.O365.Resources.Strings.FormErrorTitle_NoFieldsSelected;
			var text = Daldalio.Adaxes.Web.UI.Configuration.Controls.O365.Resources.Strings.FormErrorText_NoFieldsSelected;
			BalloonHelper.Show(toolTip, displaySpecificCheck, ToolTipIcon.Error, title, text);

			return false;
		}

		public void OnNextPage(CancelEventArgs e)
		{}

		public void OnPrevPage(CancelEventArgs e)
		{}

		public void OnWizardFinish(CancelEventArgs e)
		{}

		public void OnBeforeShow(CancelEventArgs e)
		{}

		public void SetData(IWizard iWizard)
		{
			this.wizard = (HomePageActionWizard)iWizard;
		}

		private void UpdateControls()
		{
			// Only Back and Finish are offered, which makes this the final page.
			wizard.SetWizardButtons((int)(WizardButtons.Back | WizardButtons.Finish));
			if (wizard == null)
			{
				return;
			}

			if (wizard.EditO365Parameters == null)
			{
				return;
			}

			// The view can be edited only while the checkbox is checked.
			view.Enabled = displaySpecificCheck.Checked;
		}

		private void displaySpecificCheck_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}
	}
}
