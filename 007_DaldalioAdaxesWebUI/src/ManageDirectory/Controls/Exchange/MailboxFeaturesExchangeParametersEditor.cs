/*
 * Builds an ASP.NET web control for editing a mailbox's policies, features and mail-flow settings,
 * arranged as three titled sections inside the base editor's ContentPanel. Explicit interface
 * properties hand the nested editors to the presenter made in CreatePresenter, and each property
 * calls EnsureChildControls first so the child tree exists whenever it is reached. The nested
 * PoliciesEditor and DeliveryOptionsEditor follow one sequence: configure visibility and
 * permissions, display values from a parameters object, then write back only fields that are both
 * visible and enabled. NotifyRecipientChanged pushes the current recipient into the sub-editors.
 * OnPreRender derives each section's visibility from its editors and sets whether the mail-flow
 * containers can collapse.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;
using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
using Table = System.Web.UI.WebControls.Table;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	public class MailboxFeaturesExchangeParametersEditor : ExchangeParametersEditor, MailboxFeaturesExchangeParametersEditorPresenter._IMailboxFeaturesExchangeParametersEditor
	{
		/// <summary>
		/// A table of up to five policy rows, each pairing a caption with a SelectObjectTextBox.
		/// Every row starts hidden, and ConfigVisibility reveals rows by Exchange version and
		/// configuration flags; DisplayParameters and SetParameters then act only on the rows left
		/// visible.
		/// </summary>
		private class PoliciesEditor : Panel, MailboxFeaturesExchangeParametersEditorPresenter._IPolicyEditor
		{
			/// <summary>
			/// The row fields are kept beside the editors because each row's Visible flag decides
			/// whether its policy is read and written.
			/// </summary>
			private TableRow managedFolderPolicyRow;
			private TableRow sharingPolicyRow;
			private TableRow roleAssignmentPolicyRow;
			private TableRow retentionPolicyRow;
			private TableRow addressBookPolicyRow;
			private SelectObjectTextBox managedFolderPolicyEditor;
			private SelectObjectTextBox sharingPolicyEditor;
			private SelectObjectTextBox roleAssignmentPolicyEditor;
			private SelectObjectTextBox retentionPolicyEditor;
			private SelectObjectTextBox addressBookPolicyEditor;

			/// <inheritdoc />
			public AdsPath RecipientPath
			{
				// Write-only. EnsureChildControls runs first so all five editors exist even before
				// the control tree is built, and each editor then gets the same path.
				set
				{
					EnsureChildControls();

					managedFolderPolicyEditor.RecipientPath = value;
					sharingPolicyEditor.RecipientPath = value;
					roleAssignmentPolicyEditor.RecipientPath = value;
					retentionPolicyEditor.RecipientPath = value;
					addressBookPolicyEditor.RecipientPath = value;
				}
			}

			/// <summary>
			/// Only ever switches rows on, so it depends on CreateChildControls having hidden all
			/// five. Example: for ADM_EXCHANGE_2010 with only RetentionPolicyEnabled set, the
			/// retention row alone is shown and the panel becomes visible; for ADM_EXCHANGE_2007
			/// with ManagedFolderPolicyEnabled false, no row is shown and the panel is hidden.
			/// </summary>
			void MailboxFeaturesExchangeParametersEditorPresenter._IPolicyEditor.ConfigVisibility(ADM_EXCHANGE_VERSION exchangeVersion, ExchangePropertyPoliciesSettingsElement policyConfigElement)
			{
				EnsureChildControls();

				// Becomes true once any row is revealed, and ends up as this panel's own
				// visibility, which the outer OnPreRender copies to policiesPanel.
				bool visible = false;

				switch (exchangeVersion)
				{
					// The managed folder policy row can only be revealed for ADM_EXCHANGE_2007;
					// the other three listed versions can reveal the remaining four rows.
					case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2007:
						if (policyConfigElement.ManagedFolderPolicyEnabled)
						{
							managedFolderPolicyRow.Visible = true;
							visible = true;
						}
						break;
					case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2010:
					case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2013:
					case ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE:
						if (policyConfigElement.SharingPolicyEnabled)
						{
							sharingPolicyRow.Visible = true;
							visible = true;
						}

						if (policyConfigElement.RoleAssignmentPolicyEnabled)
						{
							roleAssignmentPolicyRow.Visible = true;
							visible = true;
						}

						if (policyConfigElement.RetentionPolicyEnabled)
						{
							retentionPolicyRow.Visible = true;
							visible = true;
						}

						if (policyConfigElement.AddressBookPolicyEnabled)
						{
							addressBookPolicyRow.Visible = true;
							visible = true;
						}

						break;
					default:
						Visible = false;
						break;
				}

				// The panel ends up shown only if at least one row was revealed above, so an
				// unlisted version leaves it hidden.
				Visible = visible;
			}

			/// <summary>
			/// Each editor is enabled only if its operation is in the set, so an empty set disables
			/// all five. SetParameters checks Enabled, so a disabled editor's selection is not
			/// written back.
			/// </summary>
			void MailboxFeaturesExchangeParametersEditorPresenter._IPolicyEditor.ConfigEditPermission(HashSet<ADM_EXCHANGEOPS_ENUM> allowToEditParameters)
			{
				managedFolderPolicyEditor.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_MANAGED_FOLDER_POLICY);
				sharingPolicyEditor.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_SHARING_POLICY);
				roleAssignmentPolicyEditor.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ROLE_ASSIGNMENT_POLICY);
				retentionPolicyEditor.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_RETENTION_POLICY);
				addressBookPolicyEditor.Enabled = allowToEditParameters.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_ADDRESS_BOOK_POLICY);
			}

			/// <summary>
			/// Reads only policies whose rows are visible, so ConfigVisibility must run first or
			/// nothing is displayed. Editors in hidden rows are left as they were.
			/// </summary>
			void MailboxFeaturesExchangeParametersEditorPresenter._IPolicyEditor.DisplayParameters(IAdmExchangeMailboxParameters parameters)
			{
				if (managedFolderPolicyRow.Visible)
				{
					IAdmObjectReference objectRef = parameters.ManagedFolderMailboxPolicy;
					managedFolderPolicyEditor.DisplayObject(objectRef);
				}

				if (sharingPolicyRow.Visible)
				{
					IAdmObjectReference objectRef = parameters.SharingPolicy;
					sharingPolicyEditor.DisplayObject(objectRef);
				}

				if (roleAssignmentPolicyRow.Visible)
				{
					IAdmObjectReference objectRef = parameters.RoleAssignmentPolicy;
					roleAssignmentPolicyEditor.DisplayObject(objectRef);
				}

				if (retentionPolicyRow.Visible)
				{
					IAdmObjectReference objectRef = parameters.RetentionPolicy;
					retentionPolicyEditor.DisplayObject(objectRef);
				}

				if (addressBookPolicyRow.Visible)
				{
					IAdmObjectReference objectRef = parameters.AddressBookPolicy;
					addressBookPolicyEditor.DisplayObject(objectRef);
				}
			}

			/// <summary>
			/// A policy is assigned only when its row is visible and its editor enabled; properties
			/// for the other policies are not assigned on parameters. Each GetObject result is cast
			/// to IAdmObjectReference before assignment.
			/// </summary>
			void MailboxFeaturesExchangeParametersEditorPresenter._IPolicyEditor.SetParameters(IAdmExchangeMailboxParameters parameters)
			{
				if (managedFolderPolicyRow.Visible && managedFolderPolicyEditor.Enabled)
				{
					parameters.ManagedFolderMailboxPolicy = (IAdmObjectReference) managedFolderPolicyEditor.GetObject();
				}

				if (sharingPolicyRow.Visible && sharingPolicyEditor.Enabled)
				{
					parameters.SharingPolicy = (IAdmObjectReference) sharingPolicyEditor.GetObject();
				}

				if (roleAssignmentPolicyRow.Visible && roleAssignmentPolicyEditor.Enabled)
				{
					parameters.RoleAssignmentPolicy = (IAdmObjectReference) roleAssignmentPolicyEditor.GetObject();
				}

				if (retentionPolicyRow.Visible && retentionPolicyEditor.Enabled)
				{
					parameters.RetentionPolicy = (IAdmObjectReference) retentionPolicyEditor.GetObject();
				}

				if (addressBookPolicyRow.Visible && addressBookPolicyEditor.Enabled)
				{
					parameters.AddressBookPolicy = (IAdmObjectReference) addressBookPolicyEditor.GetObject();
				}
			}

			/// <summary>
			/// Creates the table and one row per policy in a fixed order: managed folder, sharing,
			/// role assignment, retention, address book. Four editors take a PolicyListBox built
			/// with a policy name, while the sharing editor is given the SharingPolicyListBox type.
			/// AllowEmpty is false for sharing and role assignment and true for the other three.
			/// Every dialog is 600 wide and shares the same empty-list message.
			/// </summary>
			protected override void CreateChildControls()
			{
				base.CreateChildControls();

				Table table = new Table();
				Controls.Add(table);


				managedFolderPolicyEditor = new SelectObjectTextBox(new PolicyListBox("ManagedFolderPolicy"));
				managedFolderPolicyRow = CreatePropertyEditorRow(
					ManageDirectoryStrings.ManagedFolderPolicy, managedFolderPolicyEditor
				);
				table.Rows.Add(managedFolderPolicyRow);

				managedFolderPolicyEditor.EmptyListMessage = ManageDirectoryStrings.NoPoliciesToSelect;
				managedFolderPolicyEditor.AllowEmpty = true;
				managedFolderPolicyEditor.DialogTitle = ManageDirectoryStrings.ManagedFolderMailboxPolicyCaption;
				managedFolderPolicyEditor.DialogWidth = 600;


				sharingPolicyEditor = new SelectObjectTextBox(typeof (SharingPolicyListBox));
				sharingPolicyRow = CreatePropertyEditorRow(
					ManageDirectoryStrings.SharingPolicy, sharingPolicyEditor
				);
				table.Rows.Add(sharingPolicyRow);

				sharingPolicyEditor.EmptyListMessage = ManageDirectoryStrings.NoPoliciesToSelect;
				sharingPolicyEditor.AllowEmpty = false;
				sharingPolicyEditor.DialogTitle = ManageDirectoryStrings.SharingPolicyCaption;
				sharingPolicyEditor.DialogWidth = 600;


				roleAssignmentPolicyEditor = new SelectObjectTextBox(new PolicyListBox("RoleAssignmentPolicy"));
				roleAssignmentPolicyRow = CreatePropertyEditorRow(
					ManageDirectoryStrings.RoleAssignmentPolicy, roleAssignmentPolicyEditor
				);
				table.Rows.Add(roleAssignmentPolicyRow);

				roleAssignmentPolicyEditor.EmptyListMessage = ManageDirectoryStrings.NoPoliciesToSelect;
				roleAssignmentPolicyEditor.AllowEmpty = false;
				roleAssignmentPolicyEditor.DialogTitle = ManageDirectoryStrings.RoleAssignmentPolicyCaption;
				roleAssignmentPolicyEditor.DialogWidth = 600;


				retentionPolicyEditor = new SelectObjectTextBox(new PolicyListBox("RetentionPolicy"));
				retentionPolicyRow = CreatePropertyEditorRow(
					ManageDirectoryStrings.RetentionPolicy, retentionPolicyEditor
				);
				table.Rows.Add(retentionPolicyRow);

				retentionPolicyEditor.EmptyListMessage = ManageDirectoryStrings.NoPoliciesToSelect;
				retentionPolicyEditor.AllowEmpty = true;
				retentionPolicyEditor.DialogTitle = ManageDirectoryStrings.RetentionPolicyCaption;
				retentionPolicyEditor.DialogWidth = 600;

				addressBookPolicyEditor = new SelectObjectTextBox(new PolicyListBox("AddressBookPolicy"));
				addressBookPolicyRow = CreatePropertyEditorRow(
					ManageDirectoryStrings.AddressBookPolicy, addressBookPolicyEditor
				);
				table.Rows.Add(addressBookPolicyRow);

				addressBookPolicyEditor.EmptyListMessage = ManageDirectoryStrings.NoPoliciesToSelect;
				addressBookPolicyEditor.AllowEmpty = true;
				addressBookPolicyEditor.DialogTitle = ManageDirectoryStrings.AddressBookPolicyCaption;
				addressBookPolicyEditor.DialogWidth = 600;


				// All rows start hidden. ConfigVisibility never hides a row, so this reset is what
				// keeps policies that are not configured out of view.
				managedFolderPolicyRow.Visible = false;
				sharingPolicyRow.Visible = false;
				roleAssignmentPolicyRow.Visible = false;
				retentionPolicyRow.Visible = false;
				addressBookPolicyRow.Visible = false;
			}

			/// <summary>
			/// A null builder throws before the base class adds its classes; the policies-editor
			/// class from the outer constants is appended last.
			/// </summary>
			protected override void BuildCssClass(StringBuilder cssClassBuilder)
			{
				if (cssClassBuilder == null)
					throw new ArgumentNullException("cssClassBuilder");

				base.BuildCssClass(cssClassBuilder);
				HtmlUtils.AddCssClass(cssClassBuilder, PoliciesEditorCssClass);
			}
		}

		/// <summary>
		/// A script control whose client component is bound through these attributes. It has a
		/// forwarding section (enable checkbox, object picker with required validator,
		/// deliver-to-both checkbox) and a recipient-limit section with an integer editor. Two
		/// ViewState flags are exposed to the client as properties.
		/// </summary>
		[
			ClientScriptComponentType("Daldalio.Adaxes.DeliveryOptionsEditor"),
			ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/MailboxFeaturesExchangeParametersEditor.js")
		]
		private class DeliveryOptionsEditor : ScriptControlBase, IDeliveryOptionsEditor
		{
			/// <summary>
			/// Class names derived from the "delOpsEditor" prefix; some are also written out as
			/// literal strings in CreateChildControls.
			/// </summary>
			private const string DefaultCssClass = "delOpsEditor";


			private const string ForwardToPanelCssClass = DefaultCssClass + "-forwardToPnl";
			private const string ForwardToContentPanelCssClass = DefaultCssClass + "-forwardToCPnl";
			private const string ForwardToEnableCheckboxCssClass = DefaultCssClass + "-forwardToCBox";
			private const string DeliverToMailboxAndForwardCheckBoxCssClass = DefaultCssClass + "-deliverToBothCBox";
			private const string RecipientLimitPanelCssClass = DefaultCssClass + "-rLimitPnl";

			/// <summary>
			/// The editor accepts 0 through int.MaxValue. A negative stored limit means no value:
			/// any negative value read shows an empty box, and an empty box is written as -1.
			/// </summary>
			private const int recipientsLimitMin = 0;
			private const int recipientsLimitMax = int.MaxValue;

			private Panel forwardToPanel;
			private CheckBox forwardToEnableCheckbox;
			private SelectDirectoryObjectTextBox forwardToEditor;
			private RequiredValidator forwardToEditorRequiredValidator;
			private CheckBox deliverToMailboxAndForwardCheckBox;
			private Panel recipientsLimitPanel;
			private IntegerValueEditor recipientsLimitTextBox;

			/// <inheritdoc />
			public bool ForwardToVisible
			{
				get
				{
					EnsureChildControls();
					return forwardToPanel.Visible;
				}
				set
				{
					EnsureChildControls();
					forwardToPanel.Visible = value;
				}
			}

			/// <inheritdoc />
			[DefaultValue(true)]
			[ClientProperty, ClientPropertyName("forwardingAddressModificationEnabled")]
			public bool ForwardingAddressModificationEnabled
			{
				get { return ViewStateAccessor.GetValue<bool>("ForwardingAddressModificationEnabled", true); }
				set { ViewStateAccessor.SetValue<bool>("ForwardingAddressModificationEnabled", value); }
			}

			/// <inheritdoc />
			[ClientProperty, ClientPropertyName("forwardToAddressAndMailboxModificationEnabled")]
			[DefaultValue(true)]
			public bool ForwardToAddressAndMailboxModificationEnabled
			{
				get { return ViewStateAccessor.GetValue<bool>("ForwardToAddressAndMailboxModificationEnabled", true); }
				set { ViewStateAccessor.SetValue<bool>("ForwardToAddressAndMailboxModificationEnabled", value); }
			}

			/// <inheritdoc />
			public bool RecipientLimitPanelVisible
			{
				get
				{
					EnsureChildControls();
					return recipientsLimitPanel.Visible;
				}
				set
				{
					EnsureChildControls();
					recipientsLimitPanel.Visible = value;
				}
			}

			/// <inheritdoc />
			public bool RecipientLimitModificationEnabled
			{
				get
				{
					EnsureChildControls();
					return recipientsLimitTextBox.Enabled;
				}
				set
				{
					EnsureChildControls();
					recipientsLimitTextBox.Enabled = value;
					RecipientLimitEnabled = value;
				}
			}


			/// <inheritdoc />
			public void DisplayParameters(IAdmExchangeDeliveryOptions deliveryOptions)
			{
				if (deliveryOptions == null)
					throw new ArgumentNullException("deliveryOptions");

				EnsureChildControls();


				if (forwardToPanel.Visible)
				{
					IAdmObjectReference forwardingAddress = deliveryOptions.ForwardingAddress;
					if (forwardingAddress == null)
					{
						forwardToEnableCheckbox.Checked = false;
						forwardToEditor.DisplayObject(null);
					}
					else
					{
						forwardToEnableCheckbox.Checked = true;
						forwardToEditor.DisplayObject(forwardingAddress);
					}

					deliverToMailboxAndForwardCheckBox.Checked = deliveryOptions.DeliverToMailboxAndForward;

					// Keeps the required validator in step with the checkbox just set, so an empty
					// picker fails validation only while forwarding is checked.
					AdjustForwardingAddressValidators();
				}

				if (recipientsLimitPanel.Visible)
				{
					int recipientsLimits = deliveryOptions.RecipientLimits;
					if (recipientsLimits >= 0)
					{
						recipientsLimitTextBox.Value = recipientsLimits;
					}
					else
					{
						recipientsLimitTextBox.Value = null;
					}
				}
			}

			/// <inheritdoc />
			public void SetParameters(IAdmExchangeDeliveryOptions deliveryOptions)
			{
				if (deliveryOptions == null)
					throw new ArgumentNullException("deliveryOptions");

				EnsureChildControls();

				if (forwardToPanel.Visible)
				{
					if (ForwardingAddressModificationEnabled)
					{
						if (forwardToEnableCheckbox.Checked)
						{
							deliveryOptions.ForwardingAddress = (IAdmObjectReference) forwardToEditor.GetObject();
						}
						else
						{
							deliveryOptions.ForwardingAddress = null;
						}
					}

					if (ForwardToAddressAndMailboxModificationEnabled)
					{
						deliveryOptions.DeliverToMailboxAndForward = deliverToMailboxAndForwardCheckBox.Checked;
					}
				}

				if (recipientsLimitPanel.Visible && RecipientLimitModificationEnabled)
				{
					int? recipientsLimit = recipientsLimitTextBox.Value;
					if (recipientsLimit != null)
					{
						deliveryOptions.RecipientLimits = recipientsLimit.Value;
					}
					else
					{
						deliveryOptions.RecipientLimits = -1;
					}
				}
			}

			/// <inheritdoc />
			public void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion)
			{
				EnsureChildControls();

				if (exchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE)
				{
					forwardToEditor.LdapFilter = "o365mailrecipientsinexchange";
					forwardToEditor.SearchOnlyInDomainForest = false;

					recipientsLimitTextBox.Enabled = false;
				}
				else
				{
					forwardToEditor.LdapFilter = "mailrecipientsinexchange";
					forwardToEditor.SearchOnlyInDomainForest = true;

					recipientsLimitTextBox.Enabled = RecipientLimitEnabled;
				}
			}

			/// <summary>
			/// Gets a HtmlTextWriterTag value that corresponds to this Web server control.
			/// This property is used primarily by control developers.
			/// </summary>
			/// <value>One of the <see cref="T:System.Web.UI.HtmlTextWriterTag"/> enumeration values.</value>
			protected override HtmlTextWriterTag TagKey
			{
				get { return HtmlTextWriterTag.Div; }
			}

			/// <summary>
			/// Builds two panels. The forwarding panel holds a title, a content panel with the
			/// enable checkbox, and a nested float-left panel holding the picker, its validator,
			/// the callout extender and the deliver-to-both checkbox. The recipient-limit panel
			/// follows. Fixed IDs let the validator and extender find their targets:
			/// "ForwardToEditorVal" and "ForwardToEditorValEx".
			/// </summary>
			protected override void CreateChildControls()
			{
				forwardToPanel = new Panel();
				Controls.Add(forwardToPanel);
				forwardToPanel.CssClass = ForwardToPanelCssClass;


				TitlePanel titlePanel = new TitlePanel();
				forwardToPanel.Controls.Add(titlePanel);
				titlePanel.Title = ManageDirectoryStrings.ForwardingAddress;

				Panel contentPanel = new Panel();
				forwardToPanel.Controls.Add(contentPanel);
				// The literal matches ForwardToContentPanelCssClass, with "clear" added.
				contentPanel.CssClass = "delOpsEditor-forwardToCPnl clear";


				forwardToEnableCheckbox = new CheckBox();
				forwardToEnableCheckbox.ID = "FToEnabled";
				contentPanel.Controls.Add(forwardToEnableCheckbox);
				forwardToEnableCheckbox.CssClass = "delOpsEditor-forwardToCBox checkbox";
				forwardToEnableCheckbox.Text = ManageDirectoryStrings.ForwardTo;
				// When the checked state changes, the handler re-syncs the required validator with
				// the new state.
				forwardToEnableCheckbox.CheckedChanged += ForwardToEnableCheckbox_CheckedChanged;

				Panel contentPanel2 = new Panel();
				contentPanel.Controls.Add(contentPanel2);
				contentPanel2.CssClass = "float-left";


				forwardToEditor = new SelectDirectoryObjectTextBox();
				forwardToEditor.ID = "ForwardToEditor";
				contentPanel2.Controls.Add(forwardToEditor);
				forwardToEditor.DialogPage = "~/SelectObject.aspx";
				forwardToEditor.SearchOnlyInDomainForest = true;
				forwardToEditor.LdapFilter = "mailrecipientsinexchange";
				forwardToEditor.AllowEmpty = false;
				forwardToEditor.DisplayNameProperty = "mail";

				// The validator shows no inline text (Display None); the callout extender added
				// below shows the message. It starts disabled and is switched only by
				// AdjustForwardingAddressValidators.
				forwardToEditorRequiredValidator = new RequiredValidator();
				forwardToEditorRequiredValidator.ID = forwardToEditor.ID + "Val";
				contentPanel2.Controls.Add(forwardToEditorRequiredValidator);
				forwardToEditorRequiredValidator.ControlToValidate = forwardToEditor.ID;
				forwardToEditorRequiredValidator.Display = ValidatorDisplay.None;
				forwardToEditorRequiredValidator.SetFocusOnError = true;
				forwardToEditorRequiredValidator.ErrorMessage = ManageDirectoryStrings.EmptyValue;

				forwardToEditorRequiredValidator.Enabled = false;

				ValidatorCalloutExtender forwardToEditorRequiredVaildatorExtender = new ValidatorCalloutExtender();
				forwardToEditorRequiredVaildatorExtender.ID = forwardToEditorRequiredValidator.ID + "Ex";
				contentPanel2.Controls.Add(forwardToEditorRequiredVaildatorExtender);
				forwardToEditorRequiredVaildatorExtender.TargetControlID = forwardToEditorRequiredValidator.ID;
				forwardToEditorRequiredVaildatorExtender.ErrorDescription = ManageDirectoryStrings.RequiredFieldMessage;
				forwardToEditorRequiredVaildatorExtender.Width = Unit.Pixel(250);

				deliverToMailboxAndForwardCheckBox = new CheckBox();
				deliverToMailboxAndForwardCheckBox.ID = "DeliverToMailboxCB";
				contentPanel2.Controls.Add(deliverToMailboxAndForwardCheckBox);
				deliverToMailboxAndForwardCheckBox.CssClass = "checkbox " + DeliverToMailboxAndForwardCheckBoxCssClass;
				deliverToMailboxAndForwardCheckBox.Text = ManageDirectoryStrings.DeliverMessageToBothForvardingAddressAndMailbox;


				recipientsLimitPanel = new Panel();
				Controls.Add(recipientsLimitPanel);
				recipientsLimitPanel.CssClass = RecipientLimitPanelCssClass;

				TitlePanel titlePanel2 = new TitlePanel();
				recipientsLimitPanel.Controls.Add(titlePanel2);
				titlePanel2.Title = ManageDirectoryStrings.RecipientsLimits;


				recipientsLimitTextBox = new IntegerValueEditor();
				recipientsLimitTextBox.ID = "RLimitsTB";
				recipientsLimitPanel.Controls.Add(recipientsLimitTextBox);
				recipientsLimitTextBox.Text = ManageDirectoryStrings.MaximumRecipients;
				recipientsLimitTextBox.MinValue = recipientsLimitMin;
				recipientsLimitTextBox.MaxValue = recipientsLimitMax;
				// The message is formatted with the range bounds, 0 and 2147483647.
				recipientsLimitTextBox.OutOfRangeValueMessage = String.Format(ManageDirectoryStrings.OutOfRangeMessage, recipientsLimitMin, recipientsLimitMax);
			}

			protected override void BuildCssClass(StringBuilder cssClassBuilder)
			{
				if (cssClassBuilder == null)
					throw new ArgumentNullException("cssClassBuilder");

				base.BuildCssClass(cssClassBuilder);
				HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
			}


			#region View state

			/// <summary>
			/// Remembers in ViewState, default true, whether editing the limit is permitted. It is
			/// kept apart from the text box's Enabled flag because online restrictions force that
			/// flag off.
			/// </summary>
			private bool RecipientLimitEnabled
			{
				get { return ViewStateAccessor.GetValue<bool>("RecipientLimitEnabled", true); }
				set { ViewStateAccessor.SetValue<bool>("RecipientLimitEnabled", value); }
			}

			#endregion View state


			#region External interface

			/// <summary>
			/// A null recipient throws. The domain name is taken from the recipient's DN, using the
			/// path of its directory object, and the forwarding picker is limited to that domain.
			/// </summary>
			public void SetRecipient(ExchangeRecipient recipient)
			{
				if (recipient == null)
					throw new ArgumentNullException("recipient");

				EnsureChildControls();

				AdsPath recipientPath = recipient.DirectoryObject.Path;
				DN recipientDN = new DN(recipientPath.DN);
				string domain = Transform.ExtractDomainNameFromDN(recipientDN);
				forwardToEditor.Domain = domain;
			}

			/// <summary>
			/// The forwarding validator and the limit editor join the given group, so both are
			/// validated with the rest of the Exchange form.
			/// </summary>
			public void SetValidationGroup(string validationGroup)
			{
				EnsureChildControls();

				forwardToEditorRequiredValidator.ValidationGroup = validationGroup;

				recipientsLimitTextBox.ValidationGroup = validationGroup;
			}

			#endregion External interface


			#region External event handlers

			private void ForwardToEnableCheckbox_CheckedChanged(object sender, EventArgs e)
			{
				AdjustForwardingAddressValidators();
			}

			#endregion External event handlers


			#region Inner logic

			/// <summary>
			/// Enables the required validator only while forwarding is checked. It is called after
			/// DisplayParameters and on checkbox changes.
			/// </summary>
			private void AdjustForwardingAddressValidators()
			{
				EnsureChildControls();

				forwardToEditorRequiredValidator.Enabled = forwardToEnableCheckbox.Checked;
			}

			#endregion Inner logic
		}

		/// <summary>
		/// Outer CSS classes, each built from the "mboxFeaturesExParamsEditor" prefix.
		/// </summary>
		private const string DefaultCssClass = "mboxFeaturesExParamsEditor";
		private const string PoliciesPanelCssClass = DefaultCssClass + "-policiesPnl";
		private const string PoliciesEditorCssClass = DefaultCssClass + "-policiesEditor";
		private const string FeaturesEditorPanelCssClass = DefaultCssClass + "-featuresPnl";
		private const string MailFlowPanelCssClass = DefaultCssClass + "-mFlowPnl";
		private const string MailFlowContentPanelCssClass = DefaultCssClass + "-mFlowCPnl";
		private const string ForwardToPanelCssClass = DefaultCssClass + "-forwardToPnl";

		/// <summary>
		/// Each section keeps its panel and its editor. Mail flow has three collapsible containers,
		/// each wrapping one editor.
		/// </summary>
		private Panel policiesPanel;
		private PoliciesEditor policiesEditor;

		private Panel mailboxFeaturesPanel;
		private MailboxFeaturesEditor mailboxFeaturesEditor;

		private Panel mailFlowPanel;
		private CollapsablePanel deliveryOptionsContainer;
		private DeliveryOptionsEditor deliveryOptionsEditor;

		private CollapsablePanel msgSizeRestrictionsContainer;
		private MessageSizeRestrictionsEditor messageSizeRestrictionsEditor;

		private CollapsablePanel deliveryRestrictionsContainer;
		private DeliveryRestrictionsEditor deliveryRestrictionsEditor;


		#region Internal properties
		/// <summary>
		/// Every explicit interface property calls EnsureChildControls before returning its field,
		/// so the presenter gets a non-null instance even before CreateChildControls would
		/// otherwise run.
		/// </summary>
		IPanel MailboxFeaturesExchangeParametersEditorPresenter._IMailboxFeaturesExchangeParametersEditor.PoliciesPanel
		{
			get
			{
				EnsureChildControls();

				return policiesPanel;
			}
		}

		MailboxFeaturesExchangeParametersEditorPresenter._IPolicyEditor MailboxFeaturesExchangeParametersEditorPresenter._IMailboxFeaturesExchangeParametersEditor.PoliciesEditor
		{
			get
			{
				EnsureChildControls();

				return policiesEditor;
			}
		}

		IPanel MailboxFeaturesExchangeParametersEditorPresenter._IMailboxFeaturesExchangeParametersEditor.MailboxFeaturesPanel
		{
			get
			{
				EnsureChildControls();

				return mailboxFeaturesPanel;
			}
		}

		IMailboxFeaturesEditor MailboxFeaturesExchangeParametersEditorPresenter._IMailboxFeaturesExchangeParametersEditor.MailboxFeaturesEditor
		{
			get
			{
				EnsureChildControls();

				return mailboxFeaturesEditor;
			}
		}

		IDeliveryOptionsEditor MailboxFeaturesExchangeParametersEditorPresenter._IMailboxFeaturesExchangeParametersEditor.DeliveryOptionsEditor
		{
			get
			{
				EnsureChildControls();

				return deliveryOptionsEditor;
			}
		}

		IMessageSizeRestrictionsEditor MailboxFeaturesExchangeParametersEditorPresenter._IMailboxFeaturesExchangeParametersEditor.MessageSizeRestrictionsEditor
		{
			get
			{
				EnsureChildControls();

				return messageSizeRestrictionsEditor;
			}
		}

		IDeliveryRestrictionsEditor MailboxFeaturesExchangeParametersEditorPresenter._IMailboxFeaturesExchangeParametersEditor.DeliveryRestrictionsEditor
		{
			get
			{
				EnsureChildControls();

				return deliveryRestrictionsEditor;
			}
		}
		#endregion Internal properties


		#region Internal event handlers
		/// <summary>
		/// Gives the presenter this control, which it reaches through the explicit interface
		/// properties.
		/// </summary>
		protected override IPresenter CreatePresenter()
		{
			return new MailboxFeaturesExchangeParametersEditorPresenter(this);
		}

		/// <summary>
		/// After the base class runs, the current recipient is forwarded: the policies editor gets
		/// its path, the features and delivery-options editors get the recipient, and the
		/// delivery-restrictions editor gets its directory object.
		/// </summary>
		protected override void NotifyRecipientChanged()
		{
			base.NotifyRecipientChanged();

			EnsureChildControls();

			policiesEditor.RecipientPath = Recipient.DirectoryObject.Path;
			mailboxFeaturesEditor.SetRecipient(Recipient);
			deliveryOptionsEditor.SetRecipient(Recipient);
			deliveryRestrictionsEditor.TargetObject = Recipient.DirectoryObject;
		}

		/// <summary>
		/// Adds the three sections to ContentPanel in order: policies, features and mail flow. Each
		/// has a title panel with " coloredTitle" appended; mail flow's content is built by
		/// PopulateMailFlowPanel.
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();


			policiesPanel = new Panel();
			ContentPanel.Controls.Add(policiesPanel);
			policiesPanel.CssClass = PoliciesPanelCssClass;


			Panel policiesTitlePanel = CreateTitlePanel(ManageDirectoryStrings.Policies, true);
			policiesPanel.Controls.Add(policiesTitlePanel);
			policiesTitlePanel.CssClass += " coloredTitle";


			policiesEditor = new PoliciesEditor();
			policiesPanel.Controls.Add(policiesEditor);


			mailboxFeaturesPanel = new Panel();
			ContentPanel.Controls.Add(mailboxFeaturesPanel);
			mailboxFeaturesPanel.CssClass = FeaturesEditorPanelCssClass;


			Panel featuresTitlePanel = CreateTitlePanel(ManageDirectoryStrings.Features, true);
			mailboxFeaturesPanel.Controls.Add(featuresTitlePanel);
			featuresTitlePanel.CssClass += " coloredTitle";


			Panel featuresEditorPanel = new Panel();
			mailboxFeaturesPanel.Controls.Add(featuresEditorPanel);

			mailboxFeaturesEditor = new MailboxFeaturesEditor();
			featuresEditorPanel.Controls.Add(mailboxFeaturesEditor);


			mailFlowPanel = new Panel();
			ContentPanel.Controls.Add(mailFlowPanel);
			mailFlowPanel.CssClass = MailFlowPanelCssClass;


			Panel mailFlowTitlePanel = CreateTitlePanel(ManageDirectoryStrings.MailFlow, true);
			mailFlowPanel.Controls.Add(mailFlowTitlePanel);
			mailFlowTitlePanel.CssClass += " coloredTitle";


			Panel mailFlowContentPanel = new Panel();
			mailFlowPanel.Controls.Add(mailFlowContentPanel);
			mailFlowContentPanel.CssClass = MailFlowContentPanelCssClass;

			PopulateMailFlowPanel(mailFlowContentPanel);

		}

		/// <summary>
		/// Derives visibility from the inside out: section panels follow their editors, and the
		/// delivery-options container shows if either its forwarding or limit part is visible. The
		/// mail-flow panel shows if any of its three containers shows. Collapsibility is set only
		/// when mail flow is visible, and base.OnPreRender runs last.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			EnsureChildControls();

			policiesPanel.Visible = policiesEditor.Visible;

			mailboxFeaturesPanel.Visible = mailboxFeaturesEditor.Visible;

			deliveryOptionsContainer.Visible = deliveryOptionsEditor.ForwardToVisible || deliveryOptionsEditor.RecipientLimitPanelVisible;
			msgSizeRestrictionsContainer.Visible = messageSizeRestrictionsEditor.Visible;
			deliveryRestrictionsContainer.Visible = deliveryRestrictionsEditor.Visible;

			mailFlowPanel.Visible = (deliveryOptionsContainer.Visible || msgSizeRestrictionsContainer.Visible || deliveryRestrictionsContainer.Visible);

			if (mailFlowPanel.Visible)
			{
				// All three containers get the same collapsibility from CollapsePanels.
				if (CollapsePanels())
				{
					deliveryOptionsContainer.IsCollapsable = true;
					msgSizeRestrictionsContainer.IsCollapsable = true;
					deliveryRestrictionsContainer.IsCollapsable = true;
				}
				else
				{
					deliveryOptionsContainer.IsCollapsable = false;
					msgSizeRestrictionsContainer.IsCollapsable = false;
					deliveryRestrictionsContainer.IsCollapsable = false;
				}
			}

			base.OnPreRender(e);
		}

		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
				throw new ArgumentNullException("cssClassBuilder");

			base.BuildCssClass(cssClassBuilder);
			HtmlUtils.AddCssClass(cssClassBuilder, DefaultCssClass);
		}
		#endregion Internal event handlers

		#region Internal logic

		/// <summary>
		/// Creates the three containers with fixed IDs. Each container's content is populated
		/// before its ContentPanel class is appended; delivery options also receive the outer
		/// forward-to class.
		/// </summary>
		private void PopulateMailFlowPanel(Panel panel)
		{
			deliveryOptionsContainer = new CollapsablePanel();
			deliveryOptionsContainer.ID = "DOpsPnl";
			panel.Controls.Add(deliveryOptionsContainer);
			deliveryOptionsContainer.TitleIconIndex = 4;
			deliveryOptionsContainer.Title = ManageDirectoryStrings.DeliveryOptions;
			PopulateDeliveryOptionPanel(deliveryOptionsContainer.ContentPanel);
			deliveryOptionsContainer.ContentPanel.CssClass += " " + ForwardToPanelCssClass + " defaultPane pane";


			msgSizeRestrictionsContainer = new CollapsablePanel();
			msgSizeRestrictionsContainer.ID = "SizeRPnl";
			panel.Controls.Add(msgSizeRestrictionsContainer);
			msgSizeRestrictionsContainer.TitleIconIndex = 5;
			msgSizeRestrictionsContainer.Title = ManageDirectoryStrings.MessageSizeRestrictions;
			PopulateSizeRestrictionPanel(msgSizeRestrictionsContainer.ContentPanel);
			msgSizeRestrictionsContainer.ContentPanel.CssClass += " defaultPane pane";


			deliveryRestrictionsContainer = new CollapsablePanel();
			deliveryRestrictionsContainer.ID = "DelRPnl";
			panel.Controls.Add(deliveryRestrictionsContainer);
			deliveryRestrictionsContainer.TitleIconIndex = 6;
			deliveryRestrictionsContainer.Title = ManageDirectoryStrings.MessageDeliveryRestrictions;
			PopulateDeliveryRestrictionsPanel(deliveryRestrictionsContainer.ContentPanel);
			deliveryRestrictionsContainer.ContentPanel.CssClass += " defaultPane pane";
		}

		/// <summary>
		/// Validation goes through SetValidationGroup, which passes the group on to the editor's
		/// validator and limit box.
		/// </summary>
		private void PopulateDeliveryOptionPanel(Panel panel)
		{
			deliveryOptionsEditor = new DeliveryOptionsEditor();
			deliveryOptionsEditor.ID = "DevOpsEdit";
			panel.Controls.Add(deliveryOptionsEditor);
			deliveryOptionsEditor.SetValidationGroup(ExchangeValidationGroup);
		}

		private void PopulateSizeRestrictionPanel(Panel panel)
		{
			messageSizeRestrictionsEditor = new MessageSizeRestrictionsEditor();
			messageSizeRestrictionsEditor.ID = "MsgSizeRestrEditor";
			panel.Controls.Add(messageSizeRestrictionsEditor);
			messageSizeRestrictionsEditor.ValidationGroup = ExchangeValidationGroup;
		}

		private void PopulateDeliveryRestrictionsPanel(Panel panel)
		{
			deliveryRestrictionsEditor = new DeliveryRestrictionsEditor();
			deliveryRestrictionsEditor.ID = "DeliveryManageEditor";
			panel.Controls.Add(deliveryRestrictionsEditor);
			deliveryRestrictionsEditor.ValidationGroup = ExchangeValidationGroup;
		}

		/// <summary>
		/// Recomputes the same visibility as OnPreRender, then decides. It returns false when mail
		/// flow is the only visible section, or when exactly one of the three containers is
		/// visible, and true otherwise. Example: policies visible with delivery options and size
		/// restrictions gives true; policies visible with only delivery restrictions gives false;
		/// features hidden and policies hidden gives false.
		/// </summary>
		private bool CollapsePanels()
		{
			policiesPanel.Visible = policiesEditor.Visible;

			mailboxFeaturesPanel.Visible = mailboxFeaturesEditor.Visible;

			deliveryOptionsContainer.Visible = deliveryOptionsEditor.ForwardToVisible || deliveryOptionsEditor.RecipientLimitPanelVisible;
			msgSizeRestrictionsContainer.Visible = messageSizeRestrictionsEditor.Visible;
			deliveryRestrictionsContainer.Visible = deliveryRestrictionsEditor.Visible;

			mailFlowPanel.Visible = (
				deliveryOptionsContainer.Visible || msgSizeRestrictionsContainer.Visible || deliveryRestrictionsContainer.Visible
			);

			if (mailFlowPanel.Visible && (!policiesPanel.Visible && !mailboxFeaturesPanel.Visible))
			{
				return false;
			}

			// Each clause covers one container being the only visible one; && binds tighter than
			// ||, so the clauses are alternatives.
			if (
				deliveryOptionsContainer.Visible && (!msgSizeRestrictionsContainer.Visible && !deliveryRestrictionsContainer.Visible) ||
				!deliveryOptionsContainer.Visible && (msgSizeRestrictionsContainer.Visible && !deliveryRestrictionsContainer.Visible) ||
				!deliveryOptionsContainer.Visible && (!msgSizeRestrictionsContainer.Visible && deliveryRestrictionsContainer.Visible)
				)
			{
				return false;
			}

			return true;
		}
		#endregion Internal logic
	}
}
