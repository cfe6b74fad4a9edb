/*
 * A wizard page for a homepage action's SMS default text and the flag that forces use of only that
 * text. UpdateData(false) copies both values from the wizard into the controls, and
 * UpdateData(true) copies them back. ValidateData checks the value references in the text before
 * the text is accepted.
 */
using System;
using System.Windows.Forms;
using Daldalio.Adaxes.WinForms.Common.Utils;
using Daldalio.Adaxes.Web.UI.Configuration.Resources;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.WinForms.Common.Wizard;
using Daldalio.Adaxes.Web.UI.Configuration.Utils.Extensions;
using Daldalio.Adaxes.Web.UI.Configuration.Utils;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms.Wizards.HomepageAction
{
	internal partial class SmsSettingsPage : WizardPageBase
	{
		private IHomePageActionWizard wizard;

		public SmsSettingsPage(IHomePageActionWizard wizard)
		{
			InitializeComponent();

			this.wizard = wizard;

			IAdmServiceSchema serviceSchema = this.wizard.AdmService.GetSchemaOrDefault();
			this.defaultTextValueRefTextBox.ServiceSchema = serviceSchema;
			// The text box gets the service schema and is set up for multi-line value references
			// to user and contact objects.
			this.defaultTextValueRefTextBox.ConfigureAsMultiLine(serviceSchema, "user", "contact");
		}

		private void UpdateControls()
		{
			// Back and Next are always enabled on this page.
			this.wizard.SetWizardButtons((int)(WizardButtons.Back | WizardButtons.Next));
		}

		#region IWizardPage members
		public override string Title
		{
			get { return this.resources.GetString("title"); }
		}

		public override string Subtitle
		{
			get { return this.resources.GetString("subtitle"); }
		}

		public override void UpdateData(bool save)
		{
			if (save)
			{
				this.wizard.SmsDefaultText = this.defaultTextValueRefTextBox.Text;
				this.wizard.SmsForceUseDefaultText = this.allowOnlyDefaultTextCheckBox.Checked;
			}
			else
			{
				this.defaultTextValueRefTextBox.Text = this.wizard.SmsDefaultText;
				this.allowOnlyDefaultTextCheckBox.Checked = this.wizard.SmsForceUseDefaultText;
				this.UpdateControls();
			}
		}

		public override bool ValidateData()
		{
			string dnString = this.defaultTextValueRefTextBox.Text;
			// Empty or whitespace-only text passes without any value-reference check.
			if (string.IsNullOrEmpty(dnString.Trim()))
			{
				return true;
			}

			// A position of -1 means no value-reference error was found. Any other value gives the
			// position of the first error.
			int errorPos = DNEditorValidator.GetFirstValueRefErrorPos(dnString);
			if (errorPos > -1)
			{
				if (this.defaultTextValueRefTextBox.EditBox.Lines.Length > 1)
				{
					// There is a BalloonHelper bug with multi-line text boxes. So we cannot highlight the particular character
					// in multi-line mode.
					BalloonHelper.ShowBalloon(this.defaultTextValueRefTextBox.EditBox, this.components,
						ToolTipIcon.Error, Strings.InvalidValueRefTitle, Strings.InvalidValueRefText);
				}
				else
				{
					// In a single-line text box, the balloon can point at the error position
					// itself.
					BalloonHelper.ShowBalloon(this.defaultTextValueRefTextBox.EditBox, this.components,
						ToolTipIcon.Error, Strings.InvalidValueRefTitle, Strings.InvalidValueRefText, errorPos);
				}

				return false;
			}

			return true;
		}
		#endregion
	}
}
