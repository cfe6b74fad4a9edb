/*
 * Builds a dialog for viewing and editing a mailbox's unified messaging settings: the dial plan,
 * PIN status and reset, the mailbox policy, the personal operator extension, additional extensions
 * and call-handling options. LoadData copies read-only values from the feature into a serializable
 * snapshot. Registering for control state in OnInit makes SaveControlState and LoadControlState
 * carry that snapshot across postbacks. CreateChildControls builds the editors once, and the
 * public methods call EnsureChildControls before touching them. OnPreRender writes the snapshot
 * into the labels, and BuildScriptDescriptor sends the policy's minimum PIN length to the client
 * script component.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.Utils;

using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using CheckBox = Daldalio.Adaxes.Web.UI.Common.Controls.CheckBox;
using RadioButton = Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
using Image = Daldalio.Adaxes.Web.UI.Common.Controls.Image;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;

namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// A control that implements a UI for viewing and editing properties 
	/// of Exchange configure UM feature.
	/// </summary>
	[ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/ConfigureUMFeatureDialog.js")]
	[ClientScriptComponentType("Daldalio.Adaxes.ConfigureUMFeatureDialog")]
	public class ConfigureUMFeatureDialog : MailboxFeaturePropertiesDialog
	{
		/// <summary>
		/// Upper bound on operator extension digits; it feeds both the validator pattern and the
		/// formatted error description, so the two stay in step.
		/// </summary>
		private const int OperatorExtensionMaxLength = 20;
		
		/// <summary>
		/// Root class for the dialog, appended in BuildCssClass after the base classes and
		/// "exchangeDlg".
		/// </summary>
		private const string defaultCssClass = "configureUMFeatureDlg";
		private const string editorPanelCssClass = "configureUMFeatureDlg-editorPanel";
		private const string titleCellCssClass = "configureUMFeatureDlg-titleCell";
		private const string valueCellCssClass = "configureUMFeatureDlg-valueCell";
		private const string extensionCellCssClass = "configureUMFeatureDlg-extensionCell";
		private const string resetPinTableCssClass = "configureUMFeatureDlg-resetPinTable";
		private const string resetPinPanelCssClass = "configureUMFeatureDlg-resetPinPanel";
		private const string warningCssClass = "configureUMFeatureDlg-warning";
		private const string emptyCellCssClass = "configureUMFeatureDlg-emptyCell";
		private const string helpTipCssClass = "configureUMFeatureDlg-helpTip";
		private const string resetPinCheckBoxCssClass = "configureUMFeatureDlg-resetPinCB";
		private const string autoGeneratePinRadioButtonCssClass = "configureUMFeatureDlg-autoGeneratePinRB";
		private const string typePinRadioButtonCssClass = "configureUMFeatureDlg-typePinRB";
		private const string pinTextBoxCssClass = "configureUMFeatureDlg-pinTB";
		private const string pinFormatLabelCssClass = "configureUMFeatureDlg-pinFormatLabel";
		private const string pinRegExpValidatorCssClass = "configureUMFeatureDlg-pinRegExpVal";
		private const string requireResetPinCssClass = "configureUMFeatureDlg-requireResetPinCB";
		private const string umMailboxPolicyCssClass = "configureUMFeatureDlg-umMailboxPolicy";
		private const string operatorExtensionCssClass = "configureUMFeatureDlg-operatorExtension";
		private const string additionalExtensionsListBoxCssClass = "configureUMFeatureDlg-additionalExtensions";
		private const string autoSpeechRecognitionCheckBoxCssClass = "configureUMFeatureDlg-autoSpeechRecognitionCB";
		private const string allowUMCallsFromNonUsersCheckBoxCssClass = "configureUMFeatureDlg-allowUMCallsFromNonUsersCB";
		private const string faxEnabledCheckBoxCssClass = "configureUMFeatureDlg-faxEnabledCB";
		private const string anonymousCallersCanLeaveMessagesCheckBoxCssClass = "configureUMFeatureDlg-anonymousCallersCanLeaveMessagesCB";
		private const string callAnsweringRulesCheckBoxCssClass = "configureUMFeatureDlg-callAnsweringRulesCB";

		#region Private Controls
		/// <summary>
		/// Value labels filled from controlStateData in OnPreRender; they are created empty in
		/// CreatePropertyTable.
		/// </summary>
		private Label umDialPlanLabel;
		private Label pinStatusLabel;

		/// <summary>
		/// Title and value labels for three mutually exclusive addresses; all six start hidden, and
		/// OnPreRender reveals at most one title/value pair.
		/// </summary>
		private Label extensionNumberTitleLabel;
		private Label sipAddressTitleLabel;
		private Label e164NumberTitleLabel;

		private Label extensionNumberLabel;
		private Label sipAddressLabel;
		private Label e164NumberLabel;

		/// <summary>
		/// Reset-PIN group built in CreatePropertyTable: the check box, two radio buttons sharing
		/// one group name, the PIN text box and its format hint.
		/// </summary>
		private CheckBox resetPinCheckBox;
		private RadioButton autoGeneratePinRadioButton;
		private RadioButton typePinRadioButton;
		private TextBox pinTextBox;
		private Label pinFormatLabel;
		private CheckBox requireResetPin;

		/// <summary>
		/// Policy picker; it is the only editor guarded by a required validator, whose Enabled flag
		/// follows the picker's in ApplyAccessControlRestrictions.
		/// </summary>
		private SelectObjectTextBox umMailboxPolicyEditor;
		private RequiredValidator policyRequiredValidator;

		private TextBox operatorExtensionTextBox;

		private AdditionalUMExtensionsListBox additionalUMExtensionsListBox;

		private CheckBox autoSpeechRecognitionCheckBox;
		private CheckBox allowUMCallsFromNonUsersCheckBox;
		private CheckBox faxEnabledCheckBox;
		private CheckBox anonymousCallersCanLeaveMessagesCheckBox;
		private CheckBox callAnsweringRulesCheckBox;

		/// <summary>
		/// Validators created here get this dialog's validation group in UpdateValidationGroup; the
		/// two PIN validators start disabled.
		/// </summary>
		private RequiredValidator pinRequireValidator;
		private RegExpValidator pinRegExpValidator;
		private RegExpValidator operatorExtensionRegExpValidator;
		#endregion //Private Controls

		/// <summary>
		/// Contains operation data of the dialog.
		/// </summary>
		[Serializable]
		private class ControlStateData
		{
			/// <summary>
			/// Initializes a new instance of the ControlStateData class using 
			/// the specified Exchange UM feature.
			/// </summary>
			/// <param name="umFeature">Exchange UM feature.</param>
			public ControlStateData(IAdmExchangeMailboxUnifiedMessagingFeature umFeature)
			{
				// Snapshot of read-only values taken once when data is loaded; because the class
				// is serializable, it can be stored in control state and restored on postback
				// without querying the feature again.
				dialPlan = umFeature.DialPlan;
				lockoutStatus = umFeature.LockedOut;
				extensionNumber = umFeature.ExtensionNumber;
				sipResourceIdentifier = umFeature.SipResourceIdentifier;
				e164Address = umFeature.E164Address;

				// When the feature has no policy, the block is skipped and pinLength keeps its
				// default of 0, which BuildScriptDescriptor then sends to the client.
				IAdmObjectReference policyRef = (IAdmObjectReference)umFeature.Policy;
				if (policyRef != null)
				{
					DirectoryObjectReference policy = new DirectoryObjectReference(policyRef);
					// Reads the minimum PIN length straight from the policy object's directory
					// attribute.
					pinLength = policy.GetPropertyValue<int>("msExchUMPinPolicyMinPasswordLength");
				}
			}

			/// <summary>
			/// Gets the UM dial plan that is associated with the UM mailbox policy assigned to this UM-enabled user.
			/// </summary>
			public string DialPlan
			{
				get { return dialPlan; }
			}
			private string dialPlan;

			/// <summary>
			/// Gets a value that indicates whether the user's associated PIN has been locked out.
			/// </summary>
			public ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM LockoutStatus
			{
				get { return lockoutStatus; }
			}
			private ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM lockoutStatus;

			/// <summary>
			/// Gets the minimum number of digits for the Outlook Voice Access PIN.
			/// </summary>
			public int PinLength
			{
				get { return pinLength; }
			}
			private int pinLength;

			/// <summary>
			/// Gets telephone extension assigned to the user.
			/// </summary>
			public string ExtensionNumber
			{
				get { return extensionNumber; }
			}
			private string extensionNumber;

			/// <summary>
			/// Gets the full SIP address of this UM-enabled user.
			/// </summary>
			public string SipResourceIdentifier
			{
				get { return sipResourceIdentifier; }
			}
			private string sipResourceIdentifier;

			/// <summary>
			/// Gets the E.164 phone number of this UM-enabled user.
			/// </summary>
			public string E164Address
			{
				get { return e164Address; }
			}
			private string e164Address;
		}//class ControlStateData

		/// <summary>
		/// Null until LoadData runs or LoadControlState restores it; OnPreRender and
		/// BuildScriptDescriptor skip their work while it is null.
		/// </summary>
		private ControlStateData controlStateData;

		/// <summary>
		/// Initializes a new instance of the ConfigureUMFeatureDialog class.
		/// </summary>
		public ConfigureUMFeatureDialog()
		{
			// Fixed width in pixels; the additional extensions table below is sized at 422 pixels
			// to fit inside it.
			DialogWidth = 560;

			CancelButtonText = global::Resources.Strings.Cancel;
			OkButtonText = global::Resources.Strings.Ok;
		}

		/// <summary>
		/// Called by the ASP.NET page framework to create child controls.
		/// </summary>
		protected override void CreateChildControls()
		{
			// Must run first, because ContentPanel, which every section below is added to, is
			// expected to exist once the base has built its children.
			base.CreateChildControls();

			//UM Dial Plan and PIN status information
			Table feauturePropertyTable = CreatePropertyTable();
			ContentPanel.Controls.Add(feauturePropertyTable);

			//UM policy editor
			UMMailboxPolicyListBox listBox = new UMMailboxPolicyListBox();
			listBox.FilterPoliciesByDialPlan = true;
			this.umMailboxPolicyEditor = new SelectObjectTextBox(listBox);
			// The ID must be set before AddRequiredValidator, which derives the validator's ID and
			// ControlToValidate from it ("PolEdit" gives "PolEditVal" and the callout
			// "PolEditVal_Ex").
			this.umMailboxPolicyEditor.ID = "PolEdit";

			Panel umMailboxPolicyEditorPanel = CreateEditorPanel(global::Resources.ManageDirectoryStrings.UMMailboxPolicy,
				this.umMailboxPolicyEditor);

			ContentPanel.Controls.Add(umMailboxPolicyEditorPanel);

			this.umMailboxPolicyEditor.CssClass = umMailboxPolicyCssClass;
			this.umMailboxPolicyEditor.DialogTitle = global::Resources.ManageDirectoryStrings.UnifiedMessagingPolicyCaption;
			// Disallows an empty policy in the picker itself, in addition to the required
			// validator added below.
			this.umMailboxPolicyEditor.AllowEmpty = false;
			this.umMailboxPolicyEditor.DialogWidth = 500;

			this.policyRequiredValidator = new RequiredValidator();
			// Validator and callout go into the editor's own panel, next to the picker.
			AddRequiredValidator(umMailboxPolicyEditorPanel, this.policyRequiredValidator, this.umMailboxPolicyEditor);

			//Operator extension editor
			this.operatorExtensionTextBox = new TextBox();
			// Needed before AddRegExpValidator, which names the validator
			// "operatorExtensionTBRegExpVal" from this ID.
			this.operatorExtensionTextBox.ID = "operatorExtensionTB";
			Panel operatorExtensionPanel = CreateEditorPanel(global::Resources.ManageDirectoryStrings.PersonalOperatorExtension,
				this.operatorExtensionTextBox);
			this.operatorExtensionRegExpValidator = new RegExpValidator();
			// Pattern text is built from the constant: with 20 it becomes "^\d{0,20}".
			operatorExtensionRegExpValidator.ValidationExpression = "^\\d{0," + OperatorExtensionMaxLength + "}";
			// The description is formatted with the same constant, so the message quotes the limit
			// the pattern uses.
			AddRegExpValidator(operatorExtensionPanel, this.operatorExtensionRegExpValidator, this.operatorExtensionTextBox,
				global::Resources.ManageDirectoryStrings.InvalidPersonalOperatorExtension, 
				string.Format(global::Resources.ManageDirectoryStrings.InvalidPersonalOperatorExtensionDescription, OperatorExtensionMaxLength));

			ContentPanel.Controls.Add(operatorExtensionPanel);

			operatorExtensionPanel.CssClass = editorPanelCssClass;
			// The space-separated " textBox" adds a shared class next to the editor-specific one.
			this.operatorExtensionTextBox.CssClass = operatorExtensionCssClass + " textBox";

			HyperLink helpHyperLink = new HyperLink();
			helpHyperLink.ID = "Lnk";
			operatorExtensionPanel.Controls.Add(helpHyperLink);
			// A script URL whose body does nothing, so clicking the icon does not navigate; the
			// link only serves as the tooltip's anchor.
			helpHyperLink.NavigateUrl = "javascript:{}";
			helpHyperLink.ToolTip = global::Resources.Strings.ViewDetails;
			helpHyperLink.CssClass = helpTipCssClass + " inline-block";

			Image helpImage = new Image();
			helpHyperLink.Controls.Add(helpImage);
			helpImage.ImageUrl = Web.Utils.CommonImages.BuildImageUrl("helptip.icon.png");

			ToolTip helpToolTip = new ToolTip();
			helpToolTip.ID = "TTip";
			operatorExtensionPanel.Controls.Add(helpToolTip);

			// The tooltip finds its anchor by ID, which is why the link got an explicit ID above.
			helpToolTip.TargetControlID = helpHyperLink.ID;

			helpToolTip.Width = new Unit(250, UnitType.Pixel);
			helpToolTip.Text = global::Resources.ManageDirectoryStrings.PersonalOperatorExtensionHelpMessage;

			//Additional UM extensions
			this.additionalUMExtensionsListBox = new AdditionalUMExtensionsListBox();
			Panel additionalExtensionsPanel = CreateEditorPanel(global::Resources.ManageDirectoryStrings.AdditionalUMExtensions,
				this.additionalUMExtensionsListBox);

			ContentPanel.Controls.Add(additionalExtensionsPanel);

			additionalExtensionsPanel.CssClass = editorPanelCssClass;

			// Pixel sizes for the list box's inner table; the 422 width sits within the 560-pixel
			// dialog.
			this.additionalUMExtensionsListBox.TableWidth = 422;
			this.additionalUMExtensionsListBox.TableHeight = 94;
			this.additionalUMExtensionsListBox.ShowIcons = false;
			this.additionalUMExtensionsListBox.CssClass = additionalExtensionsListBoxCssClass;

			//Other settings
			Panel optionsPanel = new Panel();
			ContentPanel.Controls.Add(optionsPanel);

			optionsPanel.CssClass = editorPanelCssClass;

			this.autoSpeechRecognitionCheckBox = new CheckBox();
			this.autoSpeechRecognitionCheckBox.ID = "autoRecognCB";
			this.autoSpeechRecognitionCheckBox.Text = global::Resources.ManageDirectoryStrings.EnableAutoSpeechRecognition;
			AddCheckBox(optionsPanel, this.autoSpeechRecognitionCheckBox);
			// Appended with += after AddCheckBox, because AddCheckBox overwrites CssClass with the
			// shared base classes; setting it earlier would be lost.
			this.autoSpeechRecognitionCheckBox.CssClass += " " + autoSpeechRecognitionCheckBoxCssClass;

			this.allowUMCallsFromNonUsersCheckBox = new CheckBox();
			this.allowUMCallsFromNonUsersCheckBox.ID = "allowCallNonUserCB";
			this.allowUMCallsFromNonUsersCheckBox.Text = global::Resources.ManageDirectoryStrings.AllowUMCallsFromNonUsers;
			AddCheckBox(optionsPanel, this.allowUMCallsFromNonUsersCheckBox);
			this.allowUMCallsFromNonUsersCheckBox.CssClass += " " + allowUMCallsFromNonUsersCheckBoxCssClass;

			this.faxEnabledCheckBox = new CheckBox();
			this.faxEnabledCheckBox.ID = "faxEnabledCB";
			this.faxEnabledCheckBox.Text = global::Resources.ManageDirectoryStrings.AllowUsersReceiveFaxes;
			AddCheckBox(optionsPanel, this.faxEnabledCheckBox);
			this.faxEnabledCheckBox.CssClass += " " + faxEnabledCheckBoxCssClass;

			this.anonymousCallersCanLeaveMessagesCheckBox = new CheckBox();
			this.anonymousCallersCanLeaveMessagesCheckBox.ID = "allowDivertCallsCB";
			this.anonymousCallersCanLeaveMessagesCheckBox.Text = global::Resources.ManageDirectoryStrings.AllowDivertCalls;
			AddCheckBox(optionsPanel, this.anonymousCallersCanLeaveMessagesCheckBox);
			this.anonymousCallersCanLeaveMessagesCheckBox.CssClass += " " + anonymousCallersCanLeaveMessagesCheckBoxCssClass;

			this.callAnsweringRulesCheckBox = new CheckBox();
			this.callAnsweringRulesCheckBox.ID = "allowConfigAnsRulesCB";
			this.callAnsweringRulesCheckBox.Text = global::Resources.ManageDirectoryStrings.AllowUsersConfigureAnsweringRules;
			AddCheckBox(optionsPanel, this.callAnsweringRulesCheckBox);
			this.callAnsweringRulesCheckBox.CssClass += " " + callAnsweringRulesCheckBoxCssClass;
		}

		/// <summary>
		/// Deserializes control state from the specified object.
		/// </summary>
		/// <param name="savedState">An object that represents the control state to be restored.</param>
		protected override void LoadControlState(object savedState)
		{
			// Restores the snapshot that SaveControlState returned on the previous request.
			this.controlStateData = (ControlStateData)savedState;
		}

		/// <summary>
		/// Serializes server control state changes that have occurred since the time the page was posted back to the server.
		/// </summary>
		/// <returns>An object that contains the current state of the control.</returns>
		protected override object SaveControlState()
		{
			// Persists the whole snapshot object; this is possible only because ControlStateData
			// is marked serializable.
			return this.controlStateData;
		}

		/// <summary>
		/// Raises the Init event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			// Without this registration the page would not call SaveControlState or
			// LoadControlState, and controlStateData would be null after a postback, leaving the
			// labels blank.
			this.Page.RegisterRequiresControlState(this);
		}

		/// <summary>
		/// Raises the PreRender event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			if (this.controlStateData != null)
			{
				// The labels are created in CreateChildControls, so they must exist before they
				// are written to.
				this.EnsureChildControls();

				// A null or empty dial plan shows the "not available" text rather than an empty
				// cell.
				if (!string.IsNullOrEmpty(this.controlStateData.DialPlan))
				{
					umDialPlanLabel.Text = this.controlStateData.DialPlan;
				}
				else
				{
					umDialPlanLabel.Text = global::Resources.Strings.NA;
				}

				// Unknown status shows "not available" and locked-out status also gets the warning
				// class; a value not listed here leaves the label text unchanged.
				switch (this.controlStateData.LockoutStatus)
				{
					case ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM.ADM_EXCHANGE_UMLOCKOUTSTATUS_UNKNOWN:
						pinStatusLabel.Text = global::Resources.Strings.NA;
						break;

					case ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM.ADM_EXCHANGE_UMLOCKOUTSTATUS_NOTLOCKEDOUT:
						pinStatusLabel.Text = global::Resources.ManageDirectoryStrings.NotLockedOut;
						break;

					case ADM_EXCHANGE_UMLOCKOUTSTATUS_ENUM.ADM_EXCHANGE_UMLOCKOUTSTATUS_LOCKEDOUT:
						pinStatusLabel.Text = global::Resources.ManageDirectoryStrings.LockedOut;
						pinStatusLabel.CssClass = warningCssClass;
						break;
				}

				// Precedence is extension number, then SIP address, then E.164 number: only the
				// first non-empty value is shown, with its title. For example, with an empty
				// extension and a SIP address set, only the SIP pair becomes visible. When all
				// three are empty, every pair stays hidden.
				if (!string.IsNullOrEmpty(controlStateData.ExtensionNumber))
				{
					extensionNumberTitleLabel.Visible = true;
					extensionNumberLabel.Visible = true;

					extensionNumberLabel.Text = 
						controlStateData.ExtensionNumber;
				}
				else if (!string.IsNullOrEmpty(controlStateData.SipResourceIdentifier))
				{
					sipAddressTitleLabel.Visible = true;
					sipAddressLabel.Visible = true;
					
					sipAddressLabel.Text =
						controlStateData.SipResourceIdentifier;
				}
				else if (!string.IsNullOrEmpty(controlStateData.E164Address))
				{
					e164NumberTitleLabel.Visible = true;
					e164NumberLabel.Visible = true;

					e164NumberLabel.Text = controlStateData.E164Address;
				}
			}
		}

		/// <summary>
		/// Adds the client properties of the control to the specified script descriptor.
		/// </summary>
		/// <param name="descriptor">A script descriptor.</param>
		protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
		{
			if (descriptor == null)
			{
				throw new ArgumentNullException("descriptor");
			}

			base.BuildScriptDescriptor(descriptor);

			// Without a snapshot no pinLength property is added, so the client sees whatever
			// default its component has.
			if (this.controlStateData != null)
			{
				descriptor.AddProperty("pinLength", this.controlStateData.PinLength);
			}
		}

		/// <summary>
		/// Builds the CSS class of the control.
		/// </summary>
		/// <param name="cssClassBuilder">A control CSS class string builder.</param>
		protected override void BuildCssClass(StringBuilder cssClassBuilder)
		{
			if (cssClassBuilder == null)
			{
				throw new ArgumentNullException("cssClassBuilder");
			}

			base.BuildCssClass(cssClassBuilder);
			// Appended after the base classes, so the dialog carries the shared Exchange dialog
			// class followed by its own root class.
			HtmlUtils.AddCssClass(cssClassBuilder, "exchangeDlg");
			HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
		}

		/// <summary>
		/// Updates a validation group name of all child validators.
		/// </summary>
		protected override void UpdateValidationGroup()
		{
			// Ensures the validator fields exist; they are null until CreateChildControls has run.
			this.EnsureChildControls();

			base.UpdateValidationGroup();

			// Gives the four validators created in this class the dialog's group, so they are
			// checked together with the dialog's other validators in that group.
			this.pinRequireValidator.ValidationGroup = this.ValidationGroup;
			this.pinRegExpValidator.ValidationGroup = this.ValidationGroup;

			this.policyRequiredValidator.ValidationGroup = this.ValidationGroup;
			
			this.operatorExtensionRegExpValidator.ValidationGroup = this.ValidationGroup;
		}

		/// <summary>
		/// Changes the visibility of editor controls depending on
		/// the specified allowed operations.
		/// </summary>
		/// <param name="allowedOperations">A hash set of allowed operation codes.</param>
		/// <returns>True if any of the editor controls is enabled, otherwise false.</returns>
		public override bool ApplyAccessControlRestrictions(
			HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
		{
			// The editors are created in CreateChildControls; without this the field accesses
			// below could hit null.
			this.EnsureChildControls();

			// Each editor is enabled only when its matching operation code is in the set; a code
			// that is absent leaves that editor disabled.
			this.resetPinCheckBox.Enabled = 
				allowedOperations.Contains(
				ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_MAILBOX_FEATURE_UM_RESETPIN);

			this.umMailboxPolicyEditor.Enabled = 
				allowedOperations.Contains(
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_POLICY);
			// Keeps the required check tied to the editor, so a user who may not change the policy
			// is not asked to supply one.
			this.policyRequiredValidator.Enabled = this.umMailboxPolicyEditor.Enabled;

			this.operatorExtensionTextBox.Enabled = 
				allowedOperations.Contains(
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_OPERATORNUMBER);

			this.additionalUMExtensionsListBox.Enabled = 
				allowedOperations.Contains(
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_EXTENTIONS);

			this.autoSpeechRecognitionCheckBox.Enabled = 
				allowedOperations.Contains(
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_AUTOSPEECH);

			this.allowUMCallsFromNonUsersCheckBox.Enabled =
				allowedOperations.Contains(
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_ALLOWUMCALLSFROMNONUSERS);

			this.faxEnabledCheckBox.Enabled = 
				allowedOperations.Contains(
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_FAXENABLE);

			this.anonymousCallersCanLeaveMessagesCheckBox.Enabled = 
				allowedOperations.Contains(
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_ANONYMOUSCANLEAVEMESSAGES);

			this.callAnsweringRulesCheckBox.Enabled = 
				allowedOperations.Contains(
					ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILBOX_FEATURE_UM_CALLANSWERRULESENABLE);

			// True when at least one editor is enabled; an empty set disables every editor and
			// yields false.
			return this.resetPinCheckBox.Enabled ||

				this.umMailboxPolicyEditor.Enabled ||
				this.operatorExtensionTextBox.Enabled ||
				this.additionalUMExtensionsListBox.Enabled ||
				this.autoSpeechRecognitionCheckBox.Enabled ||
				this.allowUMCallsFromNonUsersCheckBox.Enabled ||
				this.faxEnabledCheckBox.Enabled ||
				this.anonymousCallersCanLeaveMessagesCheckBox.Enabled ||
				this.callAnsweringRulesCheckBox.Enabled;
		}

		/// <summary>
		/// Sets the recipient information.
		/// </summary>
		/// <param name="recipientInfo">Object information are used as a dialog content source.</param>
		public override void SetRecipientInfo(DirectoryObjectInfo recipientInfo)
		{
			if (recipientInfo == null)
			{
				throw new ArgumentNullException("recipientInfo");
			}

			// Runs the base handling before the editors are touched; the null check above
			// guarantees recipientInfo.Path and Name are safe to read.
			base.SetRecipientInfo(recipientInfo);

			this.EnsureChildControls();

			//contextual picker settings for editor buttons
			this.umMailboxPolicyEditor.RecipientPath = recipientInfo.Path;
			this.additionalUMExtensionsListBox.RecipientPath = recipientInfo.Path;

			// Stored in view state and exposed to the client script as "objectName" for the
			// caption.
			this.ObjectName = recipientInfo.Name;
		}

		/// <summary>
		/// Loads the specified feature data in the editor controls.
		/// </summary>
		/// <param name="feature">Exchange feature.</param>
		public override void LoadData(IAdmExchangeMailboxFeature feature)
		{
			if (feature == null)
			{
				throw new ArgumentNullException("feature");
			}

			// The cast throws InvalidCastException if a feature of another kind is passed in.
			IAdmExchangeMailboxUnifiedMessagingFeature umFeature = 
				(IAdmExchangeMailboxUnifiedMessagingFeature)feature;

			// Only a snapshot is kept; the editable controls are not filled in this method.
			this.controlStateData = new ControlStateData(umFeature);
		}

		/// <summary>
		/// Gets or sets the name of the user account that is shown in dialog caption.
		/// </summary>
		[ClientPropertyName("objectName")]
		[ClientProperty]
		public string ObjectName
		{
			// Returns an empty string until a value has been stored.
			get { return this.ViewStateAccessor.GetValue<string>("objectName", string.Empty); }
			set { this.ViewStateAccessor.SetValue<string>("objectName", value); }
		}

		/// <summary>
		/// Gets or sets the value that indicates whether call answering rules check box is visible.
		/// </summary>
		public bool CallAnsweringRulesVisible
		{
			get
			{
				// Ensures the check box exists, so the property can be read or set before the
				// child controls are built.
				this.EnsureChildControls();

				return this.callAnsweringRulesCheckBox.Visible;
			}
			set
			{
				this.EnsureChildControls();

				this.callAnsweringRulesCheckBox.Visible = value;
			}
		}

		/// <summary>
		/// Adds a specified check box in the primary cell of the specified panel.
		/// </summary>
		/// <param name="panel">A panel instance.</param>
		/// <param name="checkBox">A check box instance for adding.</param>
		private void AddCheckBox(Panel panel, CheckBox checkBox)
		{
			// Each check box sits in its own panel, which places the options one per line.
			Panel checkBoxPanel = new Panel();
			panel.Controls.Add(checkBoxPanel);

			checkBoxPanel.Controls.Add(checkBox);
			// Overwrites any class set earlier, so callers append their specific class after this
			// call.
			checkBox.CssClass = "checkbox inline-block";
		}

		/// <summary>
		/// Creates UM Dial Plan and PIN status information table.
		/// </summary>
		/// <returns>An instance of information table.</returns>
		private Table CreatePropertyTable()
		{
			// Layout is five columns: dial plan title and value, address title and value, and an
			// empty cell. The separator row and the later rows span the same five columns.
			Table table = new Table();

			TableRow row1 = new TableRow();
			table.Rows.Add(row1);

			TableCell cell1 = new TableCell();
			row1.Cells.Add(cell1);
			cell1.CssClass = titleCellCssClass;

			Label dialPlanTitleLabel = new Label();
			cell1.Controls.Add(dialPlanTitleLabel);
			dialPlanTitleLabel.Text = global::Resources.ManageDirectoryStrings.UMDialPlan;

			TableCell cell2 = new TableCell();
			row1.Cells.Add(cell2);
			cell2.CssClass = valueCellCssClass;

			umDialPlanLabel = new Label();
			cell2.Controls.Add(umDialPlanLabel);

			TableCell cell3 = new TableCell();
			row1.Cells.Add(cell3);
			// Holds three title labels, of which OnPreRender shows at most one.
			cell3.CssClass = titleCellCssClass + " " + extensionCellCssClass;

			extensionNumberTitleLabel = new Label();
			cell3.Controls.Add(extensionNumberTitleLabel);
			extensionNumberTitleLabel.Text = global::Resources.ManageDirectoryStrings.ExtNumberTitle;

			sipAddressTitleLabel = new Label();
			cell3.Controls.Add(sipAddressTitleLabel);
			sipAddressTitleLabel.Text = global::Resources.ManageDirectoryStrings.SipAddressTitle;

			e164NumberTitleLabel = new Label();
			cell3.Controls.Add(e164NumberTitleLabel);
			e164NumberTitleLabel.Text = global::Resources.ManageDirectoryStrings.E164NumberTitle;

			TableCell cell4 = new TableCell();
			row1.Cells.Add(cell4);
			cell4.CssClass = valueCellCssClass + " " + extensionCellCssClass;

			extensionNumberLabel = new Label();
			cell4.Controls.Add(extensionNumberLabel);

			sipAddressLabel = new Label();
			cell4.Controls.Add(sipAddressLabel);

			e164NumberLabel = new Label();
			cell4.Controls.Add(e164NumberLabel);

			TableCell cell5 = new TableCell();
			row1.Cells.Add(cell5);
			cell5.CssClass = emptyCellCssClass;

			// All address labels start hidden; OnPreRender reveals only the pair matching the
			// first non-empty address value.
			this.extensionNumberTitleLabel.Visible = false;
			this.sipAddressTitleLabel.Visible = false;
			this.e164NumberTitleLabel.Visible = false;

			this.extensionNumberLabel.Visible = false;
			this.sipAddressLabel.Visible = false;
			this.e164NumberLabel.Visible = false;

			TableRow row2 = new TableRow();
			table.Rows.Add(row2);

			TableCell cell6 = new TableCell();
			row2.Cells.Add(cell6);
			// Spans all five columns so the separator runs across the table's full width.
			cell6.ColumnSpan = 5;

			Panel horSeparator = new Panel();
			cell6.Controls.Add(horSeparator);
			horSeparator.CssClass = "separatorPanel";

			TableRow row3 = new TableRow();
			table.Rows.Add(row3);

			TableCell cell7 = new TableCell();
			row3.Cells.Add(cell7);
			cell7.CssClass = titleCellCssClass;

			Label pinStatusTitleLabel = new Label();
			cell7.Controls.Add(pinStatusTitleLabel);
			pinStatusTitleLabel.Text = global::Resources.ManageDirectoryStrings.PinStatusTitle;

			TableCell cell8 = new TableCell();
			row3.Cells.Add(cell8);

			pinStatusLabel = new Label();
			cell8.Controls.Add(pinStatusLabel);
			cell8.CssClass = valueCellCssClass;

			TableCell cell9 = new TableCell();
			row3.Cells.Add(cell9);
			// Spans the remaining three columns so this row also totals five.
			cell9.ColumnSpan = 3;

			//PIN reset settings
			TableRow row4 = new TableRow();
			table.Rows.Add(row4);

			TableCell cell10 = new TableCell();
			row4.Cells.Add(cell10);

			TableCell cell11 = new TableCell();
			row4.Cells.Add(cell11);
			// An empty first cell and a span of four indent the reset controls under the value
			// column while keeping five columns.
			cell11.ColumnSpan = 4;

			Table table1 = new Table();
			cell11.Controls.Add(table1);
			table1.CssClass = resetPinTableCssClass;

			TableRow row5 = new TableRow();
			table1.Rows.Add(row5);

			TableCell cell12 = new TableCell();
			row5.Cells.Add(cell12);

			this.resetPinCheckBox = new CheckBox();
			cell12.Controls.Add(this.resetPinCheckBox);
			this.resetPinCheckBox.CssClass = "checkbox inline-block " + resetPinCheckBoxCssClass;
			this.resetPinCheckBox.Text = global::Resources.ManageDirectoryStrings.ResetPIN;

			TableCell cell13 = new TableCell();
			row5.Cells.Add(cell13);

			Panel parameterPanel = new Panel();
			cell13.Controls.Add(parameterPanel);
			parameterPanel.CssClass = "inline-block " + resetPinPanelCssClass;
			// The parameter panel starts hidden through an inline style, so only the reset check
			// box is shown on first render.
			parameterPanel.Style.Add(HtmlTextWriterStyle.Display, "none");

			Panel radioButtonPanel = new Panel();
			parameterPanel.Controls.Add(radioButtonPanel);

			this.autoGeneratePinRadioButton = new RadioButton();
			radioButtonPanel.Controls.Add(this.autoGeneratePinRadioButton);
			this.autoGeneratePinRadioButton.ID = "AutoPinRB";
			// Both radio buttons use this control's UniqueID as their group name, so they exclude
			// each other while staying independent of other dialog instances on the page.
			this.autoGeneratePinRadioButton.GroupName = this.UniqueID;
			// Auto-generation is the default choice, so the typed PIN box starts hidden below.
			this.autoGeneratePinRadioButton.Checked = true;
			this.autoGeneratePinRadioButton.Text = global::Resources.ManageDirectoryStrings.AutoGeneratePIN;
			this.autoGeneratePinRadioButton.CssClass = 
				"radioBtn " + autoGeneratePinRadioButtonCssClass + " inline-block";

			Panel checkBoxPanel = new Panel();
			parameterPanel.Controls.Add(checkBoxPanel);

			this.typePinRadioButton = new RadioButton();
			this.typePinRadioButton.ID = "TypePinRB";
			checkBoxPanel.Controls.Add(this.typePinRadioButton);
			this.typePinRadioButton.GroupName = this.UniqueID;
			this.typePinRadioButton.Text = global::Resources.ManageDirectoryStrings.TypePIN;
			this.typePinRadioButton.CssClass = 
				"radioBtn " + typePinRadioButtonCssClass + " inline-block";

			this.pinTextBox = new TextBox();
			this.pinTextBox.ID = "pinTB";
			checkBoxPanel.Controls.Add(this.pinTextBox);
			this.pinTextBox.CssClass = pinTextBoxCssClass;
			this.pinTextBox.Style.Add(HtmlTextWriterStyle.Display, "none");

			this.pinRequireValidator = new RequiredValidator();
			// Disabled at creation, so an empty PIN box does not block submission; this class does
			// not turn it on.
			this.pinRequireValidator.Enabled = false;
			AddRequiredValidator(checkBoxPanel, this.pinRequireValidator, this.pinTextBox);

			this.pinRegExpValidator = new RegExpValidator();
			this.pinRegExpValidator.Enabled = false;
			this.pinRegExpValidator.CssClass = pinRegExpValidatorCssClass;
			// The error description is empty, so this validator's callout shows only the "invalid
			// PIN" message; its ID becomes "pinTBRegExpVal".
			AddRegExpValidator(checkBoxPanel, this.pinRegExpValidator, this.pinTextBox,
				global::Resources.ManageDirectoryStrings.InvalidPinMessage, string.Empty);

			this.pinFormatLabel = new Label();
			checkBoxPanel.Controls.Add(this.pinFormatLabel);
			// Hidden like the PIN text box; it has no text set in this class.
			this.pinFormatLabel.Style.Add(HtmlTextWriterStyle.Display, "none");
			this.pinFormatLabel.CssClass = pinFormatLabelCssClass + " helpTipLabel inline-block";

			this.requireResetPin = new CheckBox();
			parameterPanel.Controls.Add(this.requireResetPin);
			this.requireResetPin.Text = global::Resources.ManageDirectoryStrings.RequireUserResetPinFirstSignIn;
			this.requireResetPin.CssClass = requireResetPinCssClass + " checkbox inline-block";

			return table;
		}

		/// <summary>
		/// Adds required field validator to the specified container.
		/// </summary>
		/// <param name="container">A container instance.</param>
		/// <param name="validator">A validator instance.</param>
		/// <param name="controlToValidate">A control instance validated by validator.</param>
		private void AddRequiredValidator(Panel container, 
			RequiredValidator validator, Control controlToValidate)
		{
			// Relies on controlToValidate already having an ID; the validator and callout names
			// are built by suffixing it.
			validator.ID = controlToValidate.ID + "Val";
			validator.ControlToValidate = controlToValidate.ID;
			// The validator renders no inline text; its message appears only through the callout
			// extender added next.
			validator.Display = ValidatorDisplay.None;
			validator.SetFocusOnError = true;
			validator.ErrorMessage = global::Resources.ManageDirectoryStrings.EmptyValue;
			container.Controls.Add(validator);

			ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
			extender.ID = validator.ID + "_Ex";
			// The callout targets the validator by ID, so the validator's ID has to be assigned
			// first, as done above.
			extender.TargetControlID = validator.ID;
			extender.ErrorDescription = global::Resources.ManageDirectoryStrings.RequiredFieldMessage;
			extender.Width = new Unit(250, UnitType.Pixel);
			container.Controls.Add(extender);
		}

		/// <summary>
		/// Adds regular expression validator to the specified container.
		/// </summary>
		/// <param name="container">A container instance.</param>
		/// <param name="validator">A validator instance.</param>
		/// <param name="controlToValidate">A control instance validated by validator.</param>
		/// <param name="errorMessage">An error message.</param>
		/// <param name="errorDescription">An error description.</param>
		private void AddRegExpValidator(Panel container, RegExpValidator validator, 
			Control controlToValidate, string errorMessage, 
			string errorDescription)
		{
			// Uses a different suffix from AddRequiredValidator, so one control can carry both
			// validators without an ID clash, as the PIN text box does.
			validator.ID = controlToValidate.ID + "RegExpVal";
			validator.ControlToValidate = controlToValidate.ID;
			validator.Display = ValidatorDisplay.None;
			validator.SetFocusOnError = true;
			validator.ErrorMessage = errorMessage;
			container.Controls.Add(validator);

			ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
			extender.ID = validator.ID + "_Ex";
			extender.TargetControlID = validator.ID;
			// May be empty, as for the PIN validator; the callout then shows only the error
			// message.
			extender.ErrorDescription = errorDescription;
			extender.Width = new Unit(250, UnitType.Pixel);
			container.Controls.Add(extender);
		}

		/// <summary>
		/// Creates an editor panel.
		/// </summary>
		/// <param name="title">An editor title.</param>
		/// <param name="control">An editor control.</param>
		private Panel CreateEditorPanel(string title, Control control)
		{
			Panel editorPanel = new Panel();

			// A null or empty title produces no title panel, and the editor is then the panel's
			// only child.
			if (!string.IsNullOrEmpty(title))
			{
				Panel titlePanel = new Panel();
				editorPanel.Controls.Add(titlePanel);

				Label titleLabel = new Label();
				titlePanel.Controls.Add(titleLabel);
				titleLabel.Text = title;
			}

			// Added after the title so the label renders above the editor; the caller attaches the
			// returned panel to the page.
			editorPanel.Controls.Add(control);

			return editorPanel;
		}
	}
}
