/*
 * Wizard pane for choosing between the default details view and a customized one, and for editing
 * the customized one in a dialog. UpdateData(false) checks one of the two radio buttons from the
 * wizard's flag and refreshes which controls are enabled. UpdateData(true) stores the flag back.
 * Any check change on the custom option reruns UpdateControls. The customize button edits a copy
 * of the wizard's settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs;
using Daldalio.Adaxes.Web.UI.Configuration.Settings;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	internal partial class ViewObjectsViewCustomizationPagePane : WizardPaneControl, IWizardPage
	{
		IHomePageActionWizard _wizard;

		/// <summary>
		/// Passes null, so the wizard must then come from SetData before any UpdateData call.
		/// </summary>
		public ViewObjectsViewCustomizationPagePane()
			: this(null)
		{
		}

		public ViewObjectsViewCustomizationPagePane(IHomePageActionWizard wizard)
		{
			_wizard = wizard;
			InitializeComponent();
		}

		#region IWizardPage Members

		public string Title
		{
			get { return PageTitle; }
		}

		public string Subtitle
		{
			get { return PageSubtitle; }
		}

		public void UpdateData(bool fromControls)
		{
			if (fromControls)
			{
				_wizard.UseCustomDetailsView = useCustomizedViewRadioButton.Checked;
				return;
			}

			// Both buttons share a parent panel, so checking one unchecks the other. Either way
			// the custom button's CheckedChanged handler calls UpdateControls.
			if (_wizard.UseCustomDetailsView)
			{
				useCustomizedViewRadioButton.Checked = true;
			}
			else
			{
				useDefaultViewRadioButton.Checked = true;
			}

			UpdateControls();
		}

		public bool ValidateData()
		{
			return true;
		}

		public void OnNextPage(CancelEventArgs e)
		{
		}

		public void OnPrevPage(CancelEventArgs e)
		{
		}

		public void OnWizardFinish(CancelEventArgs e)
		{
		}

		public void OnBeforeShow(CancelEventArgs e)
		{
		}

		public void SetData(IWizard wizard)
		{
			_wizard = (IHomePageActionWizard) wizard;
		}

		#endregion

		void UpdateControls()
		{
			// The default option stays enabled whenever it is already checked. Otherwise it is
			// enabled only if IsDefaultDetailsViewAvailable returns true.
			useDefaultViewRadioButton.Enabled = useDefaultViewRadioButton.Checked || _wizard.IsDefaultDetailsViewAvailable();

			// The customize button and its label sit in panel1, so they can be used only while the
			// custom view is chosen.
			panel1.Enabled = useCustomizedViewRadioButton.Checked;

			// Requests Back and Finish rather than Next.
			const int buttons = (int)(WizardButtons.Back | WizardButtons.Finish);
			_wizard.SetWizardButtons(buttons);
		}

		void CustomizeViewButtonClick(object sender, EventArgs e)
		{
			CustomizeView();
		}

		void CustomizeView()
		{
			// The dialog edits a new settings object of the wizard's configuration type. The
			// wizard's settings are overwritten only when the dialog returns OK.
			var settingsObj = new WebInterfaceObjectDetailsViewSettings(_wizard.ConfigurationType);
			_wizard.CustomDetailsViewSettings.CopyTo(settingsObj);
			settingsObj.Save();
			settingsObj.DefaultConfigurationObject = _wizard.CustomDetailsViewSettings.DefaultConfigurationObject;

			using (var dialog = new CustomizeFormDialog(settingsObj, WebInterfaceObjectControlType.Viewer, _wizard.ActionObjectType, _wizard.AdmService))
			{
				if (DialogResult.OK == dialog.ShowDialog())
				{
					settingsObj.CopyTo(_wizard.CustomDetailsViewSettings);
				}
			}
		}

		private void useCustomizedViewRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}
	}
}
