using System;
using System.Web.UI;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Web.UI.Common.Controls;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// The wizard the Unified Messaging row of the mailbox features editor opens to collect the
	/// parameters required to enable UM: the UM mailbox policy, the extension number, SIP address
	/// and E.164 number of the recipient, and the PIN options.
	/// </summary>
	public class EnableUMFeatureWizard : WizardDialog
	{
		private const string DefaultCssClass = "enableUMFeatureWzd";
		private const string EditorPanelCssClass = "enableUMFeatureWzd-editorPanel";

		private SelectObjectTextBox umMailboxPolicyEditor;
		private TextBox extensionNumberTextBox;
		private TextBox sipAddressTextBox;
		private TextBox e164NumberTextBox;
		private RadioButton autoGeneratePinRadioButton;
		private RadioButton typePinRadioButton;
		private TextBox pinTextBox;
		private CheckBox requireResetPinCheckBox;

		/// <summary>
		/// Gets or sets the SIP address offered for the recipient.
		/// </summary>
		public string SipAddress
		{
			get
			{
				EnsureChildControls();
				return sipAddressTextBox.Text;
			}
			set
			{
				EnsureChildControls();
				sipAddressTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the telephone number of the recipient, offered as its extension and E.164
		/// number.
		/// </summary>
		public string TelephoneNumber
		{
			get
			{
				EnsureChildControls();
				return e164NumberTextBox.Text;
			}
			set
			{
				EnsureChildControls();
				extensionNumberTextBox.Text = value;
				e164NumberTextBox.Text = value;
			}
		}

		/// <summary>
		/// Gets or sets the path of the recipient, for which the UM mailbox policies are listed.
		/// </summary>
		public AdsPath RecipientPath
		{
			get
			{
				EnsureChildControls();
				return umMailboxPolicyEditor.RecipientPath;
			}
			set
			{
				EnsureChildControls();
				umMailboxPolicyEditor.RecipientPath = value;
			}
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			Title = global::Resources.ManageDirectoryStrings.UnifiedMessaging;
			FinishButtonText = global::Resources.Strings.Ok;
			CancelButtonText = global::Resources.Strings.Cancel;

			// Step 1: the UM mailbox policy and the recipient's addresses.
			TabPage addressesPage = new TabPage();
			StepPages.Add(addressesPage);
			addressesPage.Title = global::Resources.ManageDirectoryStrings.UMMailboxConfiguration;

			UMMailboxPolicyListBox listBox = new UMMailboxPolicyListBox();
			umMailboxPolicyEditor = new SelectObjectTextBox(listBox);
			umMailboxPolicyEditor.ID = "PolEdit";
			umMailboxPolicyEditor.DialogTitle = global::Resources.ManageDirectoryStrings.UnifiedMessagingPolicyCaption;
			umMailboxPolicyEditor.AllowEmpty = false;
			AddEditorPanel(addressesPage, global::Resources.ManageDirectoryStrings.UMMailboxPolicy, umMailboxPolicyEditor);

			extensionNumberTextBox = new TextBox();
			extensionNumberTextBox.ID = "ExtTB";
			AddEditorPanel(addressesPage, global::Resources.ManageDirectoryStrings.ExtensionNumberTitle, extensionNumberTextBox);

			sipAddressTextBox = new TextBox();
			sipAddressTextBox.ID = "SipTB";
			AddEditorPanel(addressesPage, global::Resources.ManageDirectoryStrings.SipAddressTitle, sipAddressTextBox);

			e164NumberTextBox = new TextBox();
			e164NumberTextBox.ID = "E164TB";
			AddEditorPanel(addressesPage, global::Resources.ManageDirectoryStrings.E164NumberTitle, e164NumberTextBox);

			// Step 2: the PIN options. By default the PIN is generated and must be reset at the
			// first sign-in.
			TabPage pinPage = new TabPage();
			StepPages.Add(pinPage);
			pinPage.Title = global::Resources.ManageDirectoryStrings.ResetPIN;

			autoGeneratePinRadioButton = new RadioButton();
			autoGeneratePinRadioButton.ID = "AutoPinRB";
			autoGeneratePinRadioButton.GroupName = "Pin";
			autoGeneratePinRadioButton.Text = global::Resources.ManageDirectoryStrings.AutoGeneratePIN;
			autoGeneratePinRadioButton.Checked = true;
			AddEditorPanel(pinPage, null, autoGeneratePinRadioButton);

			typePinRadioButton = new RadioButton();
			typePinRadioButton.ID = "TypePinRB";
			typePinRadioButton.GroupName = "Pin";
			typePinRadioButton.Text = global::Resources.ManageDirectoryStrings.TypePIN;
			AddEditorPanel(pinPage, null, typePinRadioButton);

			pinTextBox = new TextBox();
			pinTextBox.ID = "PinTB";
			pinTextBox.TextMode = System.Web.UI.WebControls.TextBoxMode.Password;
			AddEditorPanel(pinPage, null, pinTextBox);

			requireResetPinCheckBox = new CheckBox();
			requireResetPinCheckBox.ID = "ResetPinCB";
			requireResetPinCheckBox.Text = global::Resources.ManageDirectoryStrings.RequireUserResetPinFirstSignIn;
			requireResetPinCheckBox.Checked = true;
			AddEditorPanel(pinPage, null, requireResetPinCheckBox);
		}

		protected override void BuildCssClass(System.Text.StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			Web.Utils.HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}

		/// <summary>
		/// Adds an editor with its title (if any) to a step page.
		/// </summary>
		private static void AddEditorPanel(TabPage page, string title, Control editor)
		{
			Panel editorPanel = new Panel();
			page.Controls.Add(editorPanel);
			editorPanel.CssClass = EditorPanelCssClass;

			if (!string.IsNullOrEmpty(title))
			{
				Label titleLabel = new Label();
				editorPanel.Controls.Add(titleLabel);
				titleLabel.Text = title;
			}

			editorPanel.Controls.Add(editor);
		}
	}
}
