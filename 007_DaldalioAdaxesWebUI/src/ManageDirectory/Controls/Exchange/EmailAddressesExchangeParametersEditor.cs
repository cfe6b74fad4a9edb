/*
 * Provides an ASP.NET editor for an Exchange recipient's proxy email addresses. The outer control
 * places an inner EmailAddressesEditor in its content panel, and the presenter reaches that editor
 * through the explicit EmailAddressEditor property. The inner editor builds a grouped list box,
 * action buttons, two dialogs and validators, and leaves the interactive editing to client script
 * components named in its attributes and script descriptors. LoadFrom fills the list from a proxy
 * address modification collection, and SaveTo writes it back as a clear followed by appends. A
 * recipient must be assigned before prerender, because the add menu and button visibility depend
 * on the recipient type.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.Utils;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange;

using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
using CustomValidator = Daldalio.Adaxes.Web.UI.Common.Controls.CustomValidator;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Represents a control used for changing email addresses of recipient.
	/// </summary>
	public class EmailAddressesExchangeParametersEditor :
		ExchangeParametersEditor,
		EmailAddressesExchangeParametersEditorPresenter._IEmailAddressesExchangeParametersEditor
	{
		/// <summary>
		/// Appended after the base classes by BuildCssClass so that the outer editor can be
		/// targeted in CSS.
		/// </summary>
		private const string DefaultCssClass = "emailAddrExParamsEditor";

		#region EmailAddressesExchangeParametersEditor members.

		#region EmailAddressesExchangeParametersEditor protected members.

		#region EmailAddressesExchangeParametersEditor overrides.

		/// <summary>
		/// Base children are built first so that ContentPanel exists before the inner editor is
		/// added to it; the fixed ID keeps the inner editor's naming stable across postbacks.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			emailAddressesEditor = new EmailAddressesEditor();
			emailAddressesEditor.ID = "EAdit";
			ContentPanel.Controls.Add(emailAddressesEditor);
		}

		/// <summary>
		/// Rejects a null builder, lets the base add its classes, then appends this control's class
		/// so it follows them.
		/// </summary>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);

			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}

		/// <summary>
		/// The presenter receives this control through its _IEmailAddressesExchangeParametersEditor
		/// interface and reaches the inner editor through EmailAddressEditor.
		/// </summary>
		protected override Daldalio.Adaxes.Web.Common.IPresenter CreatePresenter()
		{
			return new EmailAddressesExchangeParametersEditorPresenter(this);
		}

		/// <summary>
		/// EnsureChildControls is needed because the recipient can change before
		/// CreateChildControls runs; the inner editor's Recipient setter throws
		/// ArgumentNullException if Recipient is null here.
		/// </summary>
		protected override void NotifyRecipientChanged()
		{
			base.NotifyRecipientChanged();

			EnsureChildControls();

			emailAddressesEditor.Recipient = Recipient;
		}

		#endregion

		#endregion

		#region EmailAddressesExchangeParametersEditor private members.

		#region EmailAddressesExchangeParametersEditor implementations.

		/// <summary>
		/// Explicit interface implementation, visible only through the presenter's interface; it
		/// ensures the children exist so the presenter never receives a null editor.
		/// </summary>
		Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange.EmailAddressesExchangeParametersEditorPresenter.IEmailAddressesEditor
			Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange.EmailAddressesExchangeParametersEditorPresenter._IEmailAddressesExchangeParametersEditor.EmailAddressEditor
		{
			get
			{
				EnsureChildControls();
				return emailAddressesEditor;
			}
		}

		#endregion

		#region EmailAddressesExchangeParametersEditor private variables

		/// <summary>
		/// Created in CreateChildControls and null until then, so members read it only after
		/// EnsureChildControls.
		/// </summary>
		private EmailAddressesEditor emailAddressesEditor;

		#endregion

		#endregion

		#endregion


		/// <summary>
		/// Email addresses editor.
		/// </summary>
		[ClientScriptComponentType("Daldalio.Adaxes.EmailAddressesEditor")]
		[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/EmailAddressesEditor.js")]
		[RequiredScript(typeof(EmailAddressDialog))]
		[RequiredScript(typeof(Dialog))]
		public class EmailAddressesEditor :
			ScriptControlBase,
			EmailAddressesExchangeParametersEditorPresenter.IEmailAddressesEditor
		{
			/// <summary>
			/// These names go to the client in BuildScriptDescriptor and also become the data-value
			/// attributes of the add menu items, so each pair must match for the client to tell
			/// which item was picked.
			/// </summary>
			private const string smtpItemName = "smtpItem";
			private const string eumItemName = "eumItem";
			private const string customItemName = "customItem";

			/// <summary>
			/// Each action button carries this attribute with one of the five names below, which
			/// identifies it in the rendered markup.
			/// </summary>
			private const string buttonNameAttribute = "buttonName";

			private const string addButtonName = "add";
			private const string editButtonName = "edit";
			private const string removeButtonName = "remove";
			private const string setAsPrimaryButtonName = "setAsPrimary";
			private const string setAsExternalButtonName = "setAsExternal";

			private const string DefaultCssClass = "exEmailAddrEditor";

			/// <summary>
			/// CSS class names applied to the child controls and dialogs built below.
			/// </summary>
			private const string AddresssEditorPanelCssClass = "exEmailAddrEditor-addressEditorPanel";
			private const string AddressListBoxCssClass = "exEmailAddrEditor-addrLBox";

			private const string ButtonsPanelCssClass = "exEmailAddrEditor-btnsPnl";
			private const string LeftButtonsPanelCssClass = "exEmailAddrEditor-leftBtnsPnl";
			private const string RightButtonsPanelCssClass = "exEmailAddrEditor-rightBtnsPnl";
			private const string AddButtonCssClass = "exEmailAddrEditor-addButton";

			private const string AddressDialogCssClass = "exEmailAddrEditor-addrDlg";
			private const string EumAddressDialogCssClass = "exEmailAddrEditor-eumAddrDlg";
			private const string SelectDialPlanControlCssClass = "exEmailAddrEditor-selectDPlanCtrl";
			private const string AutoUpdateAddressPolicyCheckBoxCssClass = "exEmailAddrEditor-autoUpdPolicyCBox";

			private const string AddressTextBoxCssClass = "exEmailAddrEditor-addrTBox";
			private const string AddressTypeTextBoxCssClass = "exEmailAddrEditor-addrTypeTBox";
			private const string EumAddressTextBoxCssClass = "exEmailAddrEditor-eumAddrTBox";
			private const string TextBoxTitleCssClass = "exEmailAddrEditor-tBoxTitle";

			#region EmailAddressesEditor public properties

			/// <summary>
			/// Gets or sets a value specifying whether the recipient's email addresses can be modified.
			/// </summary>
			[ClientProperty]
			[ClientPropertyName("emailAddressesModificationAllowed")]
			[DefaultValue(true)]
			public bool EmailAddressesModificationAllowed
			{
				// Kept in view state with a default of true when never set, and sent to the client
				// script as emailAddressesModificationAllowed through the ClientProperty
				// attributes.
				get { return ViewStateAccessor.GetValue<bool>("EmailAddressesModificationAllowed", true); }
				set { ViewStateAccessor.SetValue("EmailAddressesModificationAllowed", value); }
			}

			/// <summary>
			/// Gets or sets a value specifying whether the email address list is visible.
			/// </summary>
			public bool EmailAddressesVisible
			{
				// Toggles the panel that holds the dialogs, the list and the buttons; the list
				// validator and the policy checkbox sit outside that panel, so hiding it does not
				// hide them.
				get
				{
					EnsureChildControls();
					return emailAddressesPanel.Visible;
				}
				set
				{
					EnsureChildControls();
					emailAddressesPanel.Visible = value;
				}
			}

			/// <summary>
			/// Gets or sets external email address.
			/// </summary>
			public IAdmExchangeProxyAddress ExternalAddress
			{
				// Returns null when the list box has no external address; otherwise converts the
				// list item back to a proxy address.
				get
				{
					EnsureChildControls();
					if (addressListBox.ExternalAddress == null)
						return null;

					return addressListBox.ExternalAddress.ToAdmProxyAddress();
				}
				// A null value clears the external address; any other value is wrapped in a new
				// list item before assignment.
				set
				{
					EnsureChildControls();

					if (value == null)
					{
						addressListBox.ExternalAddress = null;
						return;
					}

					ExchangeEmailAddressesListBoxItem externalAddressItem = new ExchangeEmailAddressesListBoxItem(value);

					addressListBox.ExternalAddress = externalAddressItem;
				}
			}

			/// <summary>
			/// Gets or sets a value specifying whether the external email address can be modified.
			/// </summary>
			[ClientPropertyName("externalEmailAddressModificationAllowed")]
			[DefaultValue(true)]
			[ClientProperty]
			public bool ExternalEmailAddressModificationAllowed
			{
				// Same view state pattern as EmailAddressesModificationAllowed: defaults to true
				// and is exposed to the client as externalEmailAddressModificationAllowed.
				get { return ViewStateAccessor.GetValue<bool>("ExternalEmailAddressModificationAllowed", true); }
				set { ViewStateAccessor.SetValue("ExternalEmailAddressModificationAllowed", value); }
			}

			/// <summary>
			/// Gets or sets a value specifying whether the automatic policy-based address update option can be modified.
			/// </summary>
			public bool AutoUpdateAddressBasedOnPolicyModificationAllowed
			{
				// Goes through the private property, which calls EnsureChildControls, so it works
				// before the checkbox would normally be created.
				get
				{
					return AutoUpdateAddressPolicyCheckBox.Enabled;
				}
				set { AutoUpdateAddressPolicyCheckBox.Enabled = value; }
			}

			/// <summary>
			/// Visibility of the policy checkbox also changes BuildScriptDescriptor: when it is
			/// hidden, its checked state is sent to the client as a property.
			/// </summary>
			public bool AutoUpdateAddressBasedOnPolicyVisible
			{
				get { return AutoUpdateAddressPolicyCheckBox.Visible; }
				set { AutoUpdateAddressPolicyCheckBox.Visible = value; }
			}

			public bool AutoUpdateAddressBasedOnPolicy
			{
				get { return AutoUpdateAddressPolicyCheckBox.Checked; }
				set { AutoUpdateAddressPolicyCheckBox.Checked = value; }
			}

			/// <summary>
			/// Must be set before prerender; OnPreRender and BuildScriptDescriptor both read the
			/// recipient.
			/// </summary>
			public ExchangeRecipient Recipient
			{
				get { return recipient; }
				set
				{
					// Null is rejected; the recipient's directory object path is then handed to
					// the unified messaging dialog for dial plan selection.
					if (value == null)
						throw new ArgumentNullException("value");

					recipient = value;

					// The dialog is created in CreateChildControls, so the children must exist
					// before its RecipientPath is set.
					EnsureChildControls();

					eumAddressDialog.RecipientPath = value.DirectoryObject.Path;
				}
			}

			#endregion

			#region EmailAddressesEditor public members

			/// <summary>
			/// Clears the list, then adds one item per address, prefix by prefix. For example, a
			/// collection with two SMTP addresses and one X500 address yields three items, with
			/// each prefix's addresses together in the order GetAllPrefixes returns the prefixes.
			/// An empty collection leaves the list empty.
			/// </summary>
			public void LoadFrom(IAdmExchangeProxyAddressModificationCollection proxyAddresses)
			{
				if (proxyAddresses == null)
					throw new ArgumentNullException("proxyAddresses");

				EnsureChildControls();

				addressListBox.Items.Clear();

				// Holds the address prefixes; each prefix is then used to fetch its addresses.
				string[] key = proxyAddresses.GetAllPrefixes();

				foreach (String prefix in key)
				{
					IAdmExchangeProxyAddress[] proxyAddressses = proxyAddresses.GetAddressesByPrefix(prefix);

					foreach (IAdmExchangeProxyAddress address in proxyAddressses)
					{
						ExchangeEmailAddressesListBoxItem item = new ExchangeEmailAddressesListBoxItem(address);

						addressListBox.Items.Add(item);
					}
				}
			}

			/// <summary>
			/// Replaces the collection's contents with the list's items, each added as an
			/// ADS_PROPERTY_APPEND operation. An empty list leaves the collection cleared with
			/// nothing added.
			/// </summary>
			public void SaveTo(IAdmExchangeProxyAddressModificationCollection proxyAddresses)
			{
				if (proxyAddresses == null)
					throw new ArgumentNullException("proxyAddresses");

				EnsureChildControls();

				// OverrideOldValues is false while the clear and the appends run; the finally
				// block sets it to true even if an add throws, so it ends true whatever it was on
				// entry.
				proxyAddresses.OverrideOldValues = false;
				try
				{
					proxyAddresses.Clear();

					foreach (ExchangeEmailAddressesListBoxItem item in addressListBox.Items)
					{
						proxyAddresses.Add(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND, item.ToAdmProxyAddress());
					}
				}
				finally
				{
					proxyAddresses.OverrideOldValues = true;
				}
			}

			#endregion

			#region EmailAddressesEditor protected members

			#region EmailAddressesEditor overrides

			/// <summary>
			/// The editor renders as a div element.
			/// </summary>
			protected override HtmlTextWriterTag TagKey
			{
				get { return HtmlTextWriterTag.Div; }
			}

			/// <summary>
			/// Order matters here: the panel must exist before the dialogs, list and buttons go
			/// into it, and the list validator needs addressListBox.ID, so AddListBox must run
			/// before AddEmailAddressValidator.
			/// </summary>
			protected override void CreateChildControls()
			{
				emailAddressesPanel = new Panel();
				Controls.Add(emailAddressesPanel);
				emailAddressesPanel.CssClass = AddresssEditorPanelCssClass;

				AddDialogs();

				AddListBox();
				AddButtons();
				// The validator and its callout are added to this control's Controls, outside the
				// address panel.
				AddEmailAddressValidator(addressListBox);

        // The policy checkbox is also added outside the address panel, so EmailAddressesVisible
        // does not affect it.
        AddAutoUpdateAddressPolicyCheckBox();
			}

			/// <summary>
			/// Initializes the control before the PreRender event.
			/// </summary>
			protected override void OnPreRender(EventArgs e)
			{
				// A missing recipient is an error at this point, since the menu, the button
				// visibility and the dialog title all depend on it.
				base.OnPreRender(e);

				if (recipient == null)
					throw new InvalidOperationException();

				// The unified messaging item is offered only for mailbox recipients. The
				// menu is filled at prerender because the recipient type is not known when the
				// child controls are built.
				PopulateMenuButton(recipient.RecipientType == ADM_EXCHANGERECIPIENTTYPE_ENUM.ADM_EXCHANGERECIPIENTTYPE_MAILBOXENABLED);
				// Set as External is shown only for mail-enabled persons; AddSetAsExternalButton
				// creates it hidden.
				SetAsExternalButton.Visible = recipient.IsMailEnabledPerson();

				// The unified messaging dialog title is the resource text, a dash and the
				// recipient's directory object name, and replaces the title set in the dialog
				// constructor.
				eumAddressDialog.Title = global::Resources.ManageDirectoryStrings.UmAddressExtension + " - " + Recipient.DirectoryObject.Name;
			}

			/// <summary>
			/// Same pattern as the outer editor: null check, base classes, then this editor's
			/// class.
			/// </summary>
			protected override void BuildCssClass(StringBuilder cssClassBuilder)
			{
				if (cssClassBuilder == null)
					throw new ArgumentNullException("cssClassBuilder");

				base.BuildCssClass(cssClassBuilder);

				HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
			}

			/// <summary>
			/// Creates a <see cref="ScriptControlDescriptor"/> instance
			/// filled with the data from properties of the control,
			/// which have <see cref="ClientProperty"/> attribute assigned.
			/// </summary>
			/// <param name="descriptor">An object to fill.</param>
			/// <exception cref="System.ArgumentNullException">
			/// <paramref name="descriptor"/> is <see langword="null"/>.
			/// </exception>
			/// <seealso cref="ClientProperty"/>
			/// <seealso cref="IScriptControl.GetDescriptors"/>
			/// <seealso cref="ScriptControlDescriptor"/>
			protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
			{
				// Dereferences recipient and the list validator, so a recipient must have been
				// assigned and the child controls must already exist.
				if (descriptor == null)
					throw new ArgumentNullException("descriptor");

				base.BuildScriptDescriptor(descriptor);

				// The three menu item names let the client script recognise the data-value of the
				// chosen add menu item.
				descriptor.AddProperty("smtpItemName", smtpItemName);
				descriptor.AddProperty("eumItemName", eumItemName);
				descriptor.AddProperty("customItemName", customItemName);
				// The list validator is passed by client ID as an element reference, and the
				// recipient name is passed for use in the client script.
				descriptor.AddElementProperty("eMailAddressesValidator", eMailAddressesValidator.ClientID);
				descriptor.AddProperty("objectName", recipient.DirectoryObject.Name);

        // The checked state is sent as a plain property only while the checkbox is hidden; when
        // the checkbox is visible, nothing is added here.
        if (!AutoUpdateAddressBasedOnPolicyVisible)
          descriptor.AddProperty("autoUpdateAddressBasedOnPolicy", AutoUpdateAddressBasedOnPolicy);
			}

			#endregion

			#endregion

			#region EmailAddressesEditor private members

			#region EmailAddressesEditor private variables

			/// <summary>
			/// All child control fields below are created in CreateChildControls and are null
			/// before it runs.
			/// </summary>
			private Panel emailAddressesPanel;
			private ExchangeEmailAddressesListBox addressListBox;

			/// <summary>
			/// Created empty in AddMenuButton; its items are added only in OnPreRender through
			/// PopulateMenuButton.
			/// </summary>
			private Daldalio.Adaxes.Web.UI.Common.Controls.MenuButton menuButton;

			private ClientButton addButton;
			private ClientButton editButton;
			private ClientButton removeButton;
			private ClientButton setAsPrimaryButton;
			private ClientButton setAsExternalButton;

			private CheckBox autoUpdateAddressPolicyCheckBox;

			private EmailAddressDialog emailAddressDialog;
			private EumAddressDialog eumAddressDialog;

			private CustomValidator eMailAddressesValidator;

			/// <summary>
			/// Set only through the Recipient property, which rejects null.
			/// </summary>
			private ExchangeRecipient recipient;

			#endregion

			#region EmailAddressesEditor private properties

			/// <summary>
			/// These private accessors call EnsureChildControls so that callers outside the normal
			/// lifecycle never see a null child.
			/// </summary>
			private ClientButton SetAsExternalButton
			{
				get
				{
					EnsureChildControls();

					return this.setAsExternalButton;
				}
			}

			/// <summary>
			/// Exposed as ICheckBox, which is all the Enabled, Visible and Checked pass-through
			/// properties need.
			/// </summary>
			private ICheckBox AutoUpdateAddressPolicyCheckBox
			{
				get
				{
					EnsureChildControls();

					return this.autoUpdateAddressPolicyCheckBox;
				}
			}

			private MenuButton MenuButton
			{
				get
				{
					EnsureChildControls();

					return this.menuButton;
				}
			}
			
			#endregion

			#region EmailAddressesEditor private methods

			/// <summary>
			/// The list box has a fixed size of 470 by 200 pixels, groups its items by the
			/// groupName field and allows several items to be selected; " pane" adds a second CSS
			/// class.
			/// </summary>
			private void AddListBox()
			{
				this.addressListBox = new ExchangeEmailAddressesListBox();
				this.addressListBox.ID = "AddrLBox";
				this.emailAddressesPanel.Controls.Add(addressListBox);

				this.addressListBox.CssClass = AddressListBoxCssClass + " pane";
				this.addressListBox.Width = Unit.Pixel(470);
				this.addressListBox.Height = Unit.Pixel(200);
				this.addressListBox.GroupBy = "groupName";
				this.addressListBox.AllowMultipleSelection = true;
			}

			/// <summary>
			/// Each dialog gets its own validation group, so its validators run apart from each
			/// other and from the ExchangeFormView group used by the list validator.
			/// </summary>
			private void AddDialogs()
			{
				this.emailAddressDialog = new EmailAddressDialog();
				this.emailAddressesPanel.Controls.Add(emailAddressDialog);
				this.emailAddressDialog.ValidationGroup = "AddressValidationGroup";

				this.eumAddressDialog = new EumAddressDialog();
				emailAddressesPanel.Controls.Add(eumAddressDialog);
				eumAddressDialog.ValidationGroup = "EumAddressValidationGroup";
			}

			/// <summary>
			/// The ID is derived from the validated control: for the list box "AddrLBox" it becomes
			/// "AddrLBoxEmailAddrVal", and its callout becomes "AddrLBoxEmailAddrVal_Ex".
			/// Validation runs only in the client function, ValidateEmptyText makes it run even
			/// when the list is empty, and Display None leaves the message to the callout extender.
			/// </summary>
			private void AddEmailAddressValidator(Control controlToValidate)
			{
				eMailAddressesValidator = new CustomValidator();
				eMailAddressesValidator.ID = controlToValidate.ID + "EmailAddrVal";
				eMailAddressesValidator.ControlToValidate = controlToValidate.ID;
				eMailAddressesValidator.Display = ValidatorDisplay.None;
				eMailAddressesValidator.SetFocusOnError = true;
				eMailAddressesValidator.ValidationGroup = "ExchangeFormView";
				eMailAddressesValidator.ValidateEmptyText = true;
				eMailAddressesValidator.ClientValidationFunction = "Daldalio.Adaxes.EmailAddressesEditor._validateEmailAddresses";
				eMailAddressesValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.InvalidEmailAddresses;
				Controls.Add(eMailAddressesValidator);

				ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
				extender.ID = eMailAddressesValidator.ID + "_Ex";
				extender.TargetControlID = eMailAddressesValidator.ID;
				extender.Width = new Unit(250, UnitType.Pixel);
				Controls.Add(extender);
			}

			/// <summary>
			/// Builds a container with the "clear" class: the left panel holds Add with its menu,
			/// Edit and Remove, and the right panel holds Set as Primary and Set as External.
			/// </summary>
			private void AddButtons()
			{
				Panel panel = new Panel();
				emailAddressesPanel.Controls.Add(panel);
				panel.CssClass = ButtonsPanelCssClass + " clear";

				Panel leftPanel = new Panel();
				panel.Controls.Add(leftPanel);
				leftPanel.CssClass = LeftButtonsPanelCssClass;
				AddMenuButton(leftPanel);
				AddEditButton(leftPanel);
				AddRemoveButton(leftPanel);

				Panel rightPanel = new Panel();
				panel.Controls.Add(rightPanel);
				rightPanel.CssClass = RightButtonsPanelCssClass;
				AddSetAsPrimaryButton(rightPanel);
				AddSetAsExternalButton(rightPanel);
			}

			/// <summary>
			/// Creates the Add button and, beside it, the menu button whose items are added later
			/// at prerender.
			/// </summary>
			private void AddMenuButton(Panel panel)
			{
				this.addButton = new ClientButton();
				panel.Controls.Add(addButton);
				this.addButton.Text = global::Resources.Strings.Add;
				this.addButton.CssClass = "button" + " " + AddButtonCssClass;
				this.addButton.Attributes.Add(buttonNameAttribute, addButtonName);

				this.menuButton = new MenuButton();
				panel.Controls.Add(menuButton);
				this.menuButton.HorizontalPosition = HorizontalPosition.Left;
			}

			private void AddEditButton(Panel panel)
			{
				this.editButton = new ClientButton();
				panel.Controls.Add(editButton);
				this.editButton.Text = global::Resources.Strings.Edit;
				this.editButton.CssClass = "button";
				this.editButton.Attributes.Add(buttonNameAttribute, editButtonName);
			}

			private void AddRemoveButton(Panel panel)
			{
				this.removeButton = new ClientButton();
				panel.Controls.Add(removeButton);
				this.removeButton.Text = global::Resources.Strings.Remove;
				this.removeButton.CssClass = "button";
				this.removeButton.Attributes.Add(buttonNameAttribute, removeButtonName);
			}

			private void AddSetAsPrimaryButton(Panel panel)
			{
				this.setAsPrimaryButton = new ClientButton();
				panel.Controls.Add(setAsPrimaryButton);
				this.setAsPrimaryButton.Text = global::Resources.ManageDirectoryStrings.SetAsPrimary;
				this.setAsPrimaryButton.CssClass = "button";
				this.setAsPrimaryButton.Attributes.Add(buttonNameAttribute, setAsPrimaryButtonName);
				// The width comes from a resource string parsed by the Unit constructor and is
				// shared with the Set as External button, so both buttons get the same width.
				this.setAsPrimaryButton.Width = new Unit(global::Resources.ManageDirectoryStrings.SetPrimaryExternalButtonWidth);
			}

			private void AddSetAsExternalButton(Panel panel)
			{
				this.setAsExternalButton = new ClientButton();
				panel.Controls.Add(setAsExternalButton);
				this.setAsExternalButton.Text = global::Resources.ManageDirectoryStrings.SetAsExternal;
				this.setAsExternalButton.CssClass = "button";
				this.setAsExternalButton.Attributes.Add(buttonNameAttribute, setAsExternalButtonName);
				// Hidden here; OnPreRender shows it when the recipient is a mail-enabled person.
				this.setAsExternalButton.Visible = false;
				this.setAsExternalButton.Width = new Unit(global::Resources.ManageDirectoryStrings.SetPrimaryExternalButtonWidth);
			}

			private void AddAutoUpdateAddressPolicyCheckBox()
			{
				// The fixed ID "AUPolicyCBox" names the checkbox among the editor's direct
				// children.
				this.autoUpdateAddressPolicyCheckBox = new Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox();
				this.autoUpdateAddressPolicyCheckBox.ID = "AUPolicyCBox";
				Controls.Add(autoUpdateAddressPolicyCheckBox);
				this.autoUpdateAddressPolicyCheckBox.Text = global::Resources.ManageDirectoryStrings.AutoUpdateAddresses;
				this.autoUpdateAddressPolicyCheckBox.CssClass = "checkbox" + " " + AutoUpdateAddressPolicyCheckBoxCssClass;
			}

			/// <summary>
			/// Adds items in the order SMTP, optional unified messaging, custom, each tagged with a
			/// data-value matching the names sent to the client. A mailbox-enabled recipient gets
			/// three items; any other recipient gets two.
			/// </summary>
			private void PopulateMenuButton(bool addEumAddressItem)
			{
				ListItem smtpItem = new ListItem(global::Resources.ManageDirectoryStrings.SmtpAddress + "...");
				smtpItem.Attributes.Add("data-value", smtpItemName);
				this.menuButton.Items.Add(smtpItem);

				if (addEumAddressItem)
				{
					ListItem eumItem = new ListItem(global::Resources.ManageDirectoryStrings.EumAddress + "...");
					eumItem.Attributes.Add("data-value", eumItemName);
					this.menuButton.Items.Add(eumItem);
				}

				ListItem customItem = new ListItem(global::Resources.ManageDirectoryStrings.CustomAddress + "...");
				customItem.Attributes.Add("data-value", customItemName);
				// Uses the MenuButton property rather than the field, but both refer to the same
				// menu created in AddMenuButton.
				this.MenuButton.Items.Add(customItem);
			}

			#endregion

			#endregion

			#region EmailAddressDialog

			/// <summary>
			/// Dialog for entering an SMTP or custom address and its type, with client-side
			/// behaviour from the Daldalio.Adaxes.EmailAddressDialog component.
			/// </summary>
			[ClientScriptComponentType("Daldalio.Adaxes.EmailAddressDialog")]
			private class EmailAddressDialog : Dialog
			{
				private TextBox addressTextBox;
				private TextBox addressTypeTextBox;
				private RequiredValidator addressRequiredValidator;
				private RequiredValidator addressTypeRequiredValidator;
				private ValueLengthValidator addressTypeLengthValidator;
				private EmailAddressValidator eMailAddressValidator;
				private CustomValidator uniqueEmailAddressValidator;

				/// <summary>
				/// Sets a fixed width of 400 and the SMTP title; the validation group is assigned
				/// by the outer editor in AddDialogs.
				/// </summary>
				public EmailAddressDialog()
				{
					this.Title = global::Resources.ManageDirectoryStrings.SmtpAddress;
					this.DialogWidth = 400;
					this.OkButtonText = global::Resources.Strings.Ok;
					this.CancelButtonText = global::Resources.Strings.Cancel;
					this.CssClass = "exchangeDlg" + " " + AddressDialogCssClass;
				}

				/// <summary>
				/// The type text box is created before the address validators because
				/// AddEmailAddressValidator reads its ClientID.
				/// </summary>
				protected override void CreateChildControls()
				{
					base.CreateChildControls();

					Label addressTextBoxTitle = new Label();
					ContentPanel.Controls.Add(addressTextBoxTitle);
					addressTextBoxTitle.Text = global::Resources.ManageDirectoryStrings.EmailAddress;
					addressTextBoxTitle.CssClass = TextBoxTitleCssClass;

					this.addressTextBox = new TextBox();
					this.addressTextBox.ID = "addressTextBox";
					ContentPanel.Controls.Add(addressTextBox);
					this.addressTextBox.CssClass = "textBox" + " " + AddressTextBoxCssClass;

					Label addressTypeTextBoxTitle = new Label();
					ContentPanel.Controls.Add(addressTypeTextBoxTitle);
					addressTypeTextBoxTitle.Text = global::Resources.ManageDirectoryStrings.EmailType;
					addressTypeTextBoxTitle.CssClass = TextBoxTitleCssClass;

					this.addressTypeTextBox = new TextBox();
					this.addressTypeTextBox.ID = "addressTbox";
					ContentPanel.Controls.Add(addressTypeTextBox);
					this.addressTypeTextBox.CssClass = "textBox" + " " + AddressTypeTextBoxCssClass;

					// Shows example text in the empty type box; its ID becomes "addressTbox_ex".
					CueTextExtender cueExtender = new CueTextExtender();
					cueExtender.ID = this.addressTypeTextBox.ID + "_ex";
					ContentPanel.Controls.Add(cueExtender);
					cueExtender.CueText = global::Resources.ManageDirectoryStrings.CustomEmailAddrTypeExample;
					cueExtender.TargetControlID = this.addressTypeTextBox.ID;

					AddAddressRequireValidator(addressTextBox);
					// The format validator is tied to the type box so the address can be checked
					// together with its type.
					AddEmailAddressValidator(addressTextBox);

					AddAddressTypeRequireValidator(addressTypeTextBox);
					AddAddressTypeLengthValidator(addressTypeTextBox);

					// The uniqueness validator is added last and also watches the address box.
					AddUniqueEmailAddressValidator(addressTextBox);
				}

				/// <summary>
				/// Creates a <see cref="ScriptControlDescriptor"/> instance
				/// filled with the data from properties of the control,
				/// which have <see cref="ClientProperty"/> attribute assigned.
				/// </summary>
				/// <param name="descriptor">An object to fill.</param>
				/// <exception cref="System.ArgumentNullException">
				/// <paramref name="descriptor"/> is <see langword="null"/>.
				/// </exception>
				/// <seealso cref="ClientProperty"/>
				/// <seealso cref="IScriptControl.GetDescriptors"/>
				/// <seealso cref="ScriptControlDescriptor"/>
				protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
				{
					// Hands each validator to the client by client ID; all five fields must exist,
					// so the child controls must already be created.
					if (descriptor == null)
						throw new ArgumentNullException("descriptor");

					base.BuildScriptDescriptor(descriptor);

					descriptor.AddElementProperty("addressReqVal", this.addressRequiredValidator.ClientID);
					descriptor.AddElementProperty("addressTypeReqVal", this.addressTypeRequiredValidator.ClientID);
					descriptor.AddElementProperty("addressTypeLengthVal", this.addressTypeLengthValidator.ClientID);
					descriptor.AddElementProperty("eMailAddressVal", this.eMailAddressValidator.ClientID);
					descriptor.AddElementProperty("uniqueEmailAddressVal", this.uniqueEmailAddressValidator.ClientID);
				}

				/// <summary>
				/// Copies the dialog's current group to both text boxes and every validator, so
				/// they validate together when the dialog's OK action runs; the fields must already
				/// exist.
				/// </summary>
				protected override void UpdateValidationGroup()
				{
					base.UpdateValidationGroup();
					addressTextBox.ValidationGroup = ValidationGroup;
					addressTypeTextBox.ValidationGroup = ValidationGroup;
					addressRequiredValidator.ValidationGroup = ValidationGroup;
					addressTypeRequiredValidator.ValidationGroup = ValidationGroup;
					addressTypeLengthValidator.ValidationGroup = ValidationGroup;
					eMailAddressValidator.ValidationGroup = ValidationGroup;
					uniqueEmailAddressValidator.ValidationGroup = ValidationGroup;
				}

				/// <summary>
				/// With the address box ID the validator becomes "addressTextBoxReqVal" and its
				/// callout "addressTextBoxReqVal_Ex"; the callout description asks the user to
				/// specify an address.
				/// </summary>
				private void AddAddressRequireValidator(Control controlToValidate)
				{
					this.addressRequiredValidator = new RequiredValidator();
					addressRequiredValidator.ID = controlToValidate.ID + "ReqVal";
					addressRequiredValidator.ControlToValidate = controlToValidate.ID;
					addressRequiredValidator.Display = ValidatorDisplay.None;
					addressRequiredValidator.SetFocusOnError = true;
					addressRequiredValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.ExternalEmailAddress;
					ContentPanel.Controls.Add(addressRequiredValidator);

					ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
					extender.ID = addressRequiredValidator.ID + "_Ex";
					extender.TargetControlID = addressRequiredValidator.ID;
					extender.Width = new Unit(250, UnitType.Pixel);
					extender.ErrorDescription = global::Resources.ManageDirectoryStrings.SpecifyEmailAddress;
					ContentPanel.Controls.Add(extender);
				}

				/// <summary>
				/// AddressTypeControl receives the type box's client ID, which is why the type box
				/// must be created first.
				/// </summary>
				private void AddEmailAddressValidator(Control controlToValidate)
				{
					this.eMailAddressValidator = new EmailAddressValidator();
					eMailAddressValidator.ID = controlToValidate.ID + "AddrVal";
					eMailAddressValidator.ControlToValidate = controlToValidate.ID;
					eMailAddressValidator.Display = ValidatorDisplay.None;
					eMailAddressValidator.SetFocusOnError = true;
					eMailAddressValidator.AddressTypeControl = addressTypeTextBox.ClientID;
					eMailAddressValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.InvalidEmailAddress;
					ContentPanel.Controls.Add(eMailAddressValidator);

					ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
					extender.ID = eMailAddressValidator.ID + "_Ex";
					extender.TargetControlID = eMailAddressValidator.ID;
					extender.Width = new Unit(250, UnitType.Pixel);
					ContentPanel.Controls.Add(extender);
				}

				/// <summary>
				/// With the type box ID "addressTbox" this yields "addressTboxReqVal" and
				/// "addressTboxReqVal_Ex".
				/// </summary>
				private void AddAddressTypeRequireValidator(Control controlToValidate)
				{
					this.addressTypeRequiredValidator = new RequiredValidator();
					addressTypeRequiredValidator.ID = controlToValidate.ID + "ReqVal";
					addressTypeRequiredValidator.ControlToValidate = controlToValidate.ID;
					addressTypeRequiredValidator.Display = ValidatorDisplay.None;
					addressTypeRequiredValidator.SetFocusOnError = true;
					addressTypeRequiredValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.UnspecifiedParameter;
					ContentPanel.Controls.Add(addressTypeRequiredValidator);

					ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
					extender.ID = addressTypeRequiredValidator.ID + "_Ex";
					extender.TargetControlID = addressTypeRequiredValidator.ID;
					extender.Width = new Unit(250, UnitType.Pixel);
					extender.ErrorDescription = global::Resources.ManageDirectoryStrings.SpecifyEmailAddressType;
					ContentPanel.Controls.Add(extender);
				}

				/// <summary>
				/// The type must be 1 to 9 characters long: "X400" (4 characters) passes, and a
				/// 10-character type fails with the invalid-length callout.
				/// </summary>
				private void AddAddressTypeLengthValidator(Control controlToValidate)
				{
					this.addressTypeLengthValidator = new ValueLengthValidator();
					addressTypeLengthValidator.ID = controlToValidate.ID + "LengthVal";
					addressTypeLengthValidator.ControlToValidate = controlToValidate.ID;
					addressTypeLengthValidator.MinLength = 1;
					addressTypeLengthValidator.MaxLength = 9;
					addressTypeLengthValidator.Display = ValidatorDisplay.None;
					addressTypeLengthValidator.SetFocusOnError = true;
					addressTypeLengthValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.InvalidEmailType;
					ContentPanel.Controls.Add(addressTypeLengthValidator);

					ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
					extender.ID = addressTypeLengthValidator.ID + "_Ex";
					extender.TargetControlID = addressTypeLengthValidator.ID;
					extender.Width = new Unit(250, UnitType.Pixel);
					extender.ErrorDescription = global::Resources.ManageDirectoryStrings.EmailAddressTypeInvalidLength;
					ContentPanel.Controls.Add(extender);
				}

				/// <summary>
				/// Uniqueness is checked only by the client function _validateUniqueAddress; this
				/// control runs no server-side check for it.
				/// </summary>
				private void AddUniqueEmailAddressValidator(Control controlToValidate)
				{
					this.uniqueEmailAddressValidator = new CustomValidator();
					uniqueEmailAddressValidator.ID = controlToValidate.ID + "UniqAddrVal";
					uniqueEmailAddressValidator.ControlToValidate = controlToValidate.ID;
					uniqueEmailAddressValidator.Display = ValidatorDisplay.None;
					uniqueEmailAddressValidator.SetFocusOnError = true;
					uniqueEmailAddressValidator.ClientValidationFunction = "Daldalio.Adaxes.EmailAddressesEditor._validateUniqueAddress";
					uniqueEmailAddressValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.AlreadyExists;
					ContentPanel.Controls.Add(uniqueEmailAddressValidator);

					ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
					extender.ID = uniqueEmailAddressValidator.ID + "_Ex";
					extender.TargetControlID = uniqueEmailAddressValidator.ID;
					extender.Width = new Unit(250, UnitType.Pixel);
					extender.ErrorDescription = global::Resources.ManageDirectoryStrings.EmailAddressAlreadyExists;
					ContentPanel.Controls.Add(extender);
				}
			}

			#endregion

			#region EumAddressDialog

			/// <summary>
			/// Dialog for a unified messaging address extension and its dial plan, driven by the
			/// Daldalio.Adaxes.EumAddressDialog client component.
			/// </summary>
			[ClientScriptComponentType("Daldalio.Adaxes.EumAddressDialog")]
			private class EumAddressDialog : Dialog
			{
				private SelectObjectTextBox selectDialPlanTextBox;
				private TextBox eumAddressTextBox;
				private RequiredValidator eumAddressRequiredValidator;
				private RequiredValidator dialPlanRequiredValidator;
				private CustomValidator uniqueEumAddressValidator;

				/// <summary>
				/// The generic title set here is replaced in the outer editor's OnPreRender with
				/// one that includes the recipient name.
				/// </summary>
				public EumAddressDialog()
				{
					this.DialogWidth = 400;
					this.OkButtonText = global::Resources.Strings.Ok;
					this.CancelButtonText = global::Resources.Strings.Cancel;
					this.Title = global::Resources.ManageDirectoryStrings.UmAddressExtension;
					this.CssClass = "exchangeDlg" + " " + EumAddressDialogCssClass;
				}

				/// <summary>
				/// The dial plan is chosen through a SelectObjectTextBox backed by DialPlanListBox;
				/// AllowEmpty is false and the picker dialog is 650 wide.
				/// </summary>
				protected override void CreateChildControls()
				{
					base.CreateChildControls();

					Label eumAddressTextBoxTitle = new Label();
					this.ContentPanel.Controls.Add(eumAddressTextBoxTitle);
					eumAddressTextBoxTitle.Text = global::Resources.ManageDirectoryStrings.AddressExtension;
					eumAddressTextBoxTitle.CssClass = TextBoxTitleCssClass;

					this.eumAddressTextBox = new TextBox();
					this.eumAddressTextBox.ID = "eumAddressTextBox";
					this.ContentPanel.Controls.Add(eumAddressTextBox);
					this.eumAddressTextBox.CssClass = "textBox" + " " + EumAddressTextBoxCssClass;

					Label dialPlanTextBoxTitle = new Label();
					this.ContentPanel.Controls.Add(dialPlanTextBoxTitle);
					dialPlanTextBoxTitle.Text = global::Resources.ManageDirectoryStrings.DialPlanPhoneContext;
					dialPlanTextBoxTitle.CssClass = TextBoxTitleCssClass;
					
					this.selectDialPlanTextBox = new SelectObjectTextBox(typeof(DialPlanListBox));
					this.selectDialPlanTextBox.ID = "selectDialPlanControl";
					this.ContentPanel.Controls.Add(selectDialPlanTextBox);
					this.selectDialPlanTextBox.EmptyListMessage = global::Resources.ManageDirectoryStrings.NoDialPlansToSelect;
					this.selectDialPlanTextBox.DialogTitle = global::Resources.ManageDirectoryStrings.SelectDialPlan;
					this.selectDialPlanTextBox.AllowEmpty = false;
					this.selectDialPlanTextBox.DialogWidth = 650;
					this.selectDialPlanTextBox.CssClass = SelectDialPlanControlCssClass;

					// Unlike EmailAddressDialog, these validators and callouts are added to the
					// dialog's own Controls rather than ContentPanel.
					AddEumAddressRequiredValidator(eumAddressTextBox);
					AddDialPlanRequiredValidator(selectDialPlanTextBox);
					AddUniqueEumAddressValidator(eumAddressTextBox);
				}

				/// <summary>
				/// Applies the dialog's group to the extension box and all three validators; the
				/// dial plan selector itself is not assigned a group here.
				/// </summary>
				protected override void UpdateValidationGroup()
				{
					base.UpdateValidationGroup();
					eumAddressTextBox.ValidationGroup = ValidationGroup;
					eumAddressRequiredValidator.ValidationGroup = ValidationGroup;
					dialPlanRequiredValidator.ValidationGroup = ValidationGroup;
					uniqueEumAddressValidator.ValidationGroup = ValidationGroup;
				}

				/// <summary>
				/// Passes the client IDs of the three validators, which requires the child controls
				/// to exist.
				/// </summary>
				protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
				{
					if (descriptor == null)
						throw new ArgumentNullException("descriptor");

					base.BuildScriptDescriptor(descriptor);

					descriptor.AddElementProperty("eumAddressReqVal", eumAddressRequiredValidator.ClientID);
					descriptor.AddElementProperty("dialPlanReqVal", dialPlanRequiredValidator.ClientID);
					descriptor.AddElementProperty("uniqueEumAddrVal", this.uniqueEumAddressValidator.ClientID);
				}

				/// <summary>
				/// Forwards to the dial plan selector, creating the children first so it can be set
				/// as soon as the recipient is known.
				/// </summary>
				public AdsPath RecipientPath
				{
					get
					{
						EnsureChildControls();

						return selectDialPlanTextBox.RecipientPath;
					}
					set
					{
						EnsureChildControls();

						selectDialPlanTextBox.RecipientPath = value;
					}
				}

				/// <summary>
				/// The validator becomes "eumAddressTextBoxReqVal" and its callout
				/// "eumAddressTextBoxReqVal_Ex"; the message is shown only through the callout.
				/// </summary>
				private void AddEumAddressRequiredValidator(Control controlToValidate)
				{
					this.eumAddressRequiredValidator = new RequiredValidator();
					this.eumAddressRequiredValidator.ID = controlToValidate.ID + "ReqVal";
					this.eumAddressRequiredValidator.ControlToValidate = controlToValidate.ID;
					this.eumAddressRequiredValidator.Display = ValidatorDisplay.None;
					this.eumAddressRequiredValidator.SetFocusOnError = true;
					this.eumAddressRequiredValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.EmptyEmailAddress;
					this.Controls.Add(eumAddressRequiredValidator);

					ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
					extender.ID = eumAddressRequiredValidator.ID + "_Ex";
					extender.TargetControlID = eumAddressRequiredValidator.ID;
					extender.Width = new Unit(250, UnitType.Pixel);
					extender.ErrorDescription = global::Resources.ManageDirectoryStrings.SpecifyEmailAddress;
					this.Controls.Add(extender);
				}

				/// <summary>
				/// With the selector ID the validator becomes "selectDialPlanControlReqVal"; its
				/// callout reports that no dial plan is specified.
				/// </summary>
				private void AddDialPlanRequiredValidator(Control controlToValidate)
				{
					this.dialPlanRequiredValidator = new RequiredValidator();
					this.dialPlanRequiredValidator.ID = controlToValidate.ID + "ReqVal";
					this.dialPlanRequiredValidator.ControlToValidate = controlToValidate.ID;
					this.dialPlanRequiredValidator.Display = ValidatorDisplay.None;
					this.dialPlanRequiredValidator.SetFocusOnError = true;
					this.dialPlanRequiredValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.UnspecifiedParameter;
					this.Controls.Add(dialPlanRequiredValidator);

					ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
					extender.ID = dialPlanRequiredValidator.ID + "_Ex";
					extender.TargetControlID = dialPlanRequiredValidator.ID;
					extender.Width = new Unit(250, UnitType.Pixel);
					extender.ErrorDescription = global::Resources.ManageDirectoryStrings.UmDialPlanNotSpecified;
					this.Controls.Add(extender);
				}

				/// <summary>
				/// Like the SMTP dialog, uniqueness is checked only by the client function
				/// _validateUniqueEumAddress, with the same already-exists messages.
				/// </summary>
				private void AddUniqueEumAddressValidator(Control controlToValidate)
				{
					this.uniqueEumAddressValidator = new CustomValidator();
					this.uniqueEumAddressValidator.ID = controlToValidate.ID + "UniqEumAddrVal";
					this.uniqueEumAddressValidator.ControlToValidate = controlToValidate.ID;
					this.uniqueEumAddressValidator.Display = ValidatorDisplay.None;
					this.uniqueEumAddressValidator.SetFocusOnError = true;
					this.uniqueEumAddressValidator.ClientValidationFunction = "Daldalio.Adaxes.EmailAddressesEditor._validateUniqueEumAddress";
					this.uniqueEumAddressValidator.ErrorMessage = global::Resources.ManageDirectoryStrings.AlreadyExists;
					this.Controls.Add(uniqueEumAddressValidator);

					ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
					extender.ID = this.uniqueEumAddressValidator.ID + "_Ex";
					extender.TargetControlID = this.uniqueEumAddressValidator.ID;
					extender.Width = new Unit(250, UnitType.Pixel);
					extender.ErrorDescription = global::Resources.ManageDirectoryStrings.EmailAddressAlreadyExists;
					this.Controls.Add(extender);
				}
			}

			#endregion
		}
	}
}
