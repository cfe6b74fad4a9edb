/*
 * Wizard pane that edits a home page action's name and description. SetData must be called first,
 * because UpdateData and UpdateControls both work through the stored wizard reference.
 * UpdateData(false) copies the wizard's values into the text boxes and enables Back and Next;
 * UpdateData(true) writes the text back to the wizard.
 */
using System.ComponentModel;
using System.Windows.Forms;

using Daldalio.Adaxes.Web.UI.Configuration.Properties;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;

using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.WinForms.Common;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	internal sealed partial class ViewObjectsActionNamePagePane : WizardPaneControl, IWizardPage
	{
		#region [Fields] 
		private IHomePageActionWizard wizard;
		#endregion

		#region [Constructors] 
		/// <summary>
		/// Initializes a new instance of ViewObjectsActionNamePagePane class.
		/// </summary>
		public ViewObjectsActionNamePagePane()
		{
			InitializeComponent();
		}
		#endregion

		#region [Properties] 
		public string Title
		{
			get { return PageTitle; }
		}
		public string Subtitle
		{
			get { return PageSubtitle; }
		}
		#endregion

		#region [Public Methods] 

		public void UpdateData(bool fromControls)
		{
			if (fromControls)
			{
				wizard.ActionName = nameTextBox.Text;
				wizard.ActionDescription = descriptionTextBox.Text;
			}
			else
			{
				nameTextBox.Text = wizard.ActionName;
				descriptionTextBox.Text = wizard.ActionDescription;
				UpdateControls();
			}
		}

		public bool ValidateData()
		{
			// The name is trimmed before the check, so a name made only of whitespace also fails,
			// and the error balloon is attached to the name box.
			if (string.IsNullOrEmpty(nameTextBox.Text.Trim()))
			{
				BalloonHelper.ShowBalloon(nameTextBox, components, ToolTipIcon.Error, Strings.UnspecifiedParameter, Strings.UnspecifiedActionNameMessage);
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

		public void OnBeforeShow(CancelEventArgs e)
		{
		}

		public void SetData(IWizard iWizard)
		{
			wizard = (IHomePageActionWizard)iWizard;
		}

		#endregion

		#region [Private Methods] 
		private void UpdateControls()
		{
			// The button set starts empty and only Back and Next are added, so Finish is not among
			// the buttons requested from the wizard.
			WizardButtons buttons = 0;
			buttons |= WizardButtons.Back | WizardButtons.Next;
			wizard.SetWizardButtons((int)buttons);
		}
		#endregion
	}
}
