/*
 * Dialog for entering or editing one object's distinguished name, titled by the edit flag. OK
 * first rejects malformed value references, then runs DN validation. It closes with
 * DialogResult.OK only when both pass, after which the caller reads ObjectDistinguishedName.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Daldalio.Adaxes.Web.UI.Configuration.Forms
{
	using Daldalio.Adaxes.Web.UI.Configuration.Controls;
	using Daldalio.Adaxes.Web.UI.Configuration.Forms.Dialogs;
	using Daldalio.Adaxes.Web.UI.Configuration.Utils;
	using Daldalio.Adaxes.WinForms.Common.Utils;

	public partial class AddActiveDirectoryObjectDialog : Form
	{
		public AddActiveDirectoryObjectDialog(String configurationType, Boolean edit)
		{
			InitializeComponent();

			this.Text = edit ? Resources.Strings.EditAdObjectText : Resources.Strings.AddAdObjectText;
			// The text box is set up with the AD-pane search configuration for this configuration
			// type, an empty string array and the example link.
			this.dnTb.Configure(Dialogs.SearchDn.Config.ADPane(configurationType), new String[0], this.dnExampleLink);
		}

		private void okButton_Click(Object sender, EventArgs e)
		{
			var dn = this.dnTb.EditBox.Text.Trim();
			int invalidValueRefPos = TextBoxWithValueRef.GetFirstValueRefErrorPos(dn);
			// A position of -1 means no value-reference error. Otherwise the balloon points at
			// that character index in the edit box.
			if (invalidValueRefPos > -1)
			{
				BalloonHelper.ShowBalloon(this.dnTb.EditBox, this.components, ToolTipIcon.Error,
					Resources.Strings.InvalidValueRefTitle, Resources.Strings.InvalidValueRefText, invalidValueRefPos);
				return;
			}

			var isDNValid = DNEditorValidator.Validate(this.dnTb.EditBox, this.components,
				Resources.Strings.UnspecifiedObjectDNMessage);

			if (!isDNValid)
				return;

			this.DialogResult = DialogResult.OK;
			Close();
		}

		public String ObjectDistinguishedName
		{
			// This returns the control's Text as is, not the trimmed edit-box text that
			// okButton_Click validated.
			get { return this.dnTb.Text; }
			set { this.dnTb.Text = value; }
		}
	}
}
