/*
 * Wizard pane that moves a home page action's name and description between two text boxes and the
 * wizard. The constructor leaves the wizard unset, so SetData must run before UpdateData.
 * UpdateData(false) fills the boxes and requests wizard buttons, and UpdateData(true) writes the
 * boxes back. ValidateData blocks the page while the name is blank.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomePageAction
{
	internal partial class ViewObjectsActionNamePagePane : WizardPaneControl, IWizardPage
	{
		/// <summary>
		/// Null until SetData casts the wizard in. UpdateData and UpdateControls dereference it.
		/// </summary>
		IHomePageActionWizard _wizard;

		public ViewObjectsActionNamePagePane()
		{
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
				_wizard.ActionName = nameTextBox.Text;
				_wizard.ActionDescription = descriptionTextBox.Text;
				// Returning here means saving neither reloads the boxes nor requests buttons
				// again.
				return;
			}

			nameTextBox.Text = _wizard.ActionName;
			descriptionTextBox.Text = _wizard.ActionDescription;

			UpdateControls();
		}

		public bool ValidateData()
		{
			// Trimming makes a name such as "   " count as missing. The description is not checked
			// at all.
			if (string.IsNullOrEmpty(nameTextBox.Text.Trim()))
			{
				BalloonHelper.ShowBalloon(nameTextBox,
					ToolTipIcon.Error,
					Strings.UnspecifiedParameter,
					Strings.UnspecifiedActionNameMessage);
				return false;
			}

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

		public void SetData(IWizard wizard)
		{
			_wizard = (IHomePageActionWizard) wizard;
		}

		#endregion

		void UpdateControls()
		{
			// Combines the Back and Next flags and passes them to the wizard as an int.
			const WizardButtons buttons = WizardButtons.Back | WizardButtons.Next;
			_wizard.SetWizardButtons((int)buttons);
		}
	}
}
