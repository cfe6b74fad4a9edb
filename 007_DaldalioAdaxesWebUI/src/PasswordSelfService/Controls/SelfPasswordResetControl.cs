/*
 * Builds the self-service password reset form as a script control rendered as a div. The form
 * holds an optional custom message, a password editor, a request-key row with its validators, and
 * two radio buttons that appear only when unlocking is offered. Child controls are created lazily,
 * so every property and ShowInvalidRequestKeyMessage call EnsureChildControls before they touch a
 * field. Mode and FSComponentID live in view state, while CustomMessage, Password, PssCookie,
 * ForceUseGeneratedPasswords and IsOffline read and write child controls directly. At render,
 * BuildCssClass tags the div by mode, and BuildScriptDescriptor hands the submit component ID and
 * the offline flag to the client component.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.PasswordSelfService.Controls;
using Daldalio.Adaxes.Web.UI.Common;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.Utils;
using TableRow = Daldalio.Adaxes.Web.UI.Common.Controls.TableRow;
using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
using RadioButton = Daldalio.Adaxes.Web.UI.Common.Controls.RadioButton;
using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;
using Table = Daldalio.Adaxes.Web.UI.Common.Controls.Table;

namespace Daldalio.Adaxes.Web.UI.PasswordSelfService.Controls
{
    /// <summary>
    /// Ties the control to a client script file and a client component type; BuildScriptDescriptor
    /// below fills in that component's properties.
    /// </summary>
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/PasswordSelfService/SelfPasswordResetControl.js")]
    [ClientScriptComponentType("Daldalio.Adaxes.SelfPasswordResetControl")]
    public class SelfPasswordResetControl : ScriptControlBase, INamingContainer, ISelfPasswordResetControl
    {
        #region Constants

        /// <summary>
        /// Shared by the password editor and all three request-key validators, so a single group
        /// validates the password and the key together.
        /// </summary>
        private const string validationGroup = "ResetPassword";
        private const string defaultCssClass = "selfResetPwdCtrl";
        private const string resetUnlockModeCssClass = "selfResetPwdCtrl-resetUnlock";
        private const string resetOnlyModeCssClass = "selfResetPwdCtrl-resetOnly";
        private const string resetUnlockRadioButtonCssClass = "selfResetPwdCtrl-resetUnlockRBtn";
        private const string resetPasswordPanelCssClass = "selfResetPwdCtrl-resetPwdPnl";
        private const string customMessagePanelCssClass = "selfResetPwdCtrl-customMsgPnl";
        private const string customMessageLabelCssClass = "selfResetPwdCtrl-customMsgLbl";
        private const string newPwdLabelCssClass = "selfResetPwdCtrl-newPwdLbl";
        private const string pwdConfirmLabelCssClass = "selfResetPwdCtrl-confirmLbl";
        private const string unlockAccountRadioButtonCssClass = "selfResetPwdCtrl-unlockAccountRBtn";

        #endregion Constants

        #region Controls

        /// <summary>
        /// These hold children built in CreateChildControls. They stay null until
        /// EnsureChildControls runs, which is why each accessor calls it first.
        /// </summary>
        private RadioButton resetUnlockRadioButton;
        private Label newPasswordLabel;
        private Label passwordConfirmationLabel;
        private Panel resetPasswordPanel;
        private Panel customMessagePanel;
        private Label customMessageLabel;
        private PssPasswordEditor passwordEditor;
        private RadioButton unlockAccountRadioButton;
        private TableRow requestKeyRow;
        private TextBox requestKeyEditor;
        /// <summary>
        /// Validator driven from the server for request keys that are rejected after submit;
        /// ShowInvalidRequestKeyMessage marks it invalid and fills in the text of its callout
        /// extender.
        /// </summary>
        private ErrorInformValidator requestKeyInformValidator;
        private ValidatorCalloutExtender requestKeyInformValidatorExtender;

        #endregion Controls

        #region Public Properties

        public string CustomMessage
        {
            get
            {
                EnsureChildControls();
                return customMessageLabel.Text;
            }
            set
            {
                EnsureChildControls();

                customMessageLabel.Text = value;
                // Null and empty both hide the panel, so clearing the message removes the whole
                // block from the output, not just its text.
                customMessagePanel.Visible = !string.IsNullOrEmpty(customMessageLabel.Text);
            }
        }

        /// <summary>
        /// Stored in view state and defaults to ResetPasswordOnly; the setter also toggles both radio
        /// buttons, so set it after the controls exist and on every request that changes it.
        /// </summary>
        public SelfPasswordResetControlMode Mode
        {
            get { return ViewStateAccessor.GetValue<SelfPasswordResetControlMode>("Mode", SelfPasswordResetControlMode.ResetPasswordOnly); }
            set
            {
                EnsureChildControls();
                // An undefined enum value throws before the view state write, so the stored mode
                // keeps its previous value.
                switch (value)
                {
                    case SelfPasswordResetControlMode.ResetPasswordOnly:
                        resetUnlockRadioButton.Visible = false;
                        unlockAccountRadioButton.Visible = false;
                        break;
                    case SelfPasswordResetControlMode.ResetPasswordAndUnlockAccount:
                        resetUnlockRadioButton.Visible = true;
                        unlockAccountRadioButton.Visible = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }

                ViewStateAccessor.SetValue("Mode", value);
            }
        }

        /// <summary>
        /// In ResetPasswordOnly mode the radio buttons are ignored. In ResetPasswordAndUnlockAccount mode, if neither button
        /// is checked the result falls back to reset plus unlock, the same as the default-checked
        /// button.
        /// </summary>
        public SelfPasswordResetControlOperation SelectedOperation
        {
            get
            {
                EnsureChildControls();
                // The mode comes from view state, so the result depends on Mode having been set on
                // this request or on an earlier one.
                switch (this.Mode)
                {
                    case SelfPasswordResetControlMode.ResetPasswordOnly:
                        return SelfPasswordResetControlOperation.ResetPassword;
                    case SelfPasswordResetControlMode.ResetPasswordAndUnlockAccount:
                        if (resetUnlockRadioButton.Checked)
                        {
                            return SelfPasswordResetControlOperation.ResetPasswordAndUnlockAccount;
                        }

                        if (unlockAccountRadioButton.Checked)
                        {
                            return SelfPasswordResetControlOperation.UnlockAccount;
                        }

                        return SelfPasswordResetControlOperation.ResetPasswordAndUnlockAccount;
                    default:
                        // The Mode setter rejects other values, so only a view state entry outside
                        // the enum can reach this branch.
                        throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// The password editor alone keeps the cookie; this control holds no copy.
        /// </summary>
        public string PssCookie
        {
            get
            {
                EnsureChildControls();
                return passwordEditor.PssCookie;
            }
            set
            {
                EnsureChildControls();
                passwordEditor.PssCookie = value;
            }
        }

        /// <summary>
        /// Passes straight through to the password editor's Value; nothing is cached here.
        /// </summary>
        public string Password
        {
            get
            {
                EnsureChildControls();
                return passwordEditor.Value;
            }
            set
            {
                EnsureChildControls();
                passwordEditor.Value = value;
            }
        }

        /// <summary>
        /// Client ID of a form-submit component. It is empty by default, and in that case
        /// BuildScriptDescriptor sends no reference.
        /// </summary>
        public string FSComponentID
        {
            get { return ViewStateAccessor.GetValue<string>("formSubmitComponent", String.Empty); }
            set { ViewStateAccessor.SetValue("formSubmitComponent", value); }
        }

        /// <summary>
        /// The flag has no storage of its own: the editor's ReadOnly setting is the state, so the
        /// getter returns whatever was last set on the editor.
        /// </summary>
        public bool ForceUseGeneratedPasswords
        {
            get
            {
                EnsureChildControls();
                return passwordEditor.ReadOnly;
            }
            set
            {
                EnsureChildControls();
                passwordEditor.ReadOnly = value;
                // When generated passwords are forced, the policy link and the confirmation label
                // are hidden; setting false shows them again.
                passwordEditor.IsPasswordPolicyLinkVisible = !value;
                passwordConfirmationLabel.Visible = !value;
            }
        }

        /// <summary>
        /// Returns the request-key text box built in CreateChildControls, typed as ITextBox.
        /// </summary>
        public ITextBox RequestKeyEditor
        {
            get
            {
                EnsureChildControls();
                return requestKeyEditor;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Called after a server-side check rejects the key. The callout, which AddInformValidator
        /// created without a description, receives this message, and the inform validator is marked
        /// invalid.
        /// </summary>
        public void ShowInvalidRequestKeyMessage(string message)
        {
            EnsureChildControls();
            this.requestKeyInformValidatorExtender.ErrorDescription = message;
            this.requestKeyInformValidator.IsValid = false;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// The order of Controls.Add sets the render order: message panel, reset-and-unlock button,
        /// password table, then the unlock-only button. The unlock choice therefore renders below
        /// the form fields.
        /// </summary>
        protected override void CreateChildControls()
        {
            customMessagePanel = new Panel();
            this.Controls.Add(this.customMessagePanel);
            customMessagePanel.CssClass = customMessagePanelCssClass + " customHtmlContainer";
            customMessagePanel.Visible = false;

            this.customMessageLabel = new Label();
            customMessagePanel.Controls.Add(this.customMessageLabel);
            customMessageLabel.CssClass = customMessageLabelCssClass;

            this.resetUnlockRadioButton = new RadioButton();
            this.resetUnlockRadioButton.ID = "ResetUnlockRBtn";
            this.Controls.Add(this.resetUnlockRadioButton);
            this.resetUnlockRadioButton.CssClass = resetUnlockRadioButtonCssClass + " radioBtn";
            // Both buttons use this control's ClientID as the group name. That makes the two
            // mutually exclusive while keeping them separate from the radio buttons of another
            // instance on the page.
            this.resetUnlockRadioButton.GroupName = this.ClientID;
            // Checked by default so an untouched form in ResetPasswordAndUnlockAccount mode means reset plus unlock.
            this.resetUnlockRadioButton.Checked = true;
            this.resetUnlockRadioButton.Text = PasswordSelfServiceStrings.PssResetPasswordUnlockAccount;
            // Hidden until the Mode setter switches to ResetPasswordAndUnlockAccount.
            this.resetUnlockRadioButton.Visible = false;

            resetPasswordPanel = new Panel();
            Controls.Add(resetPasswordPanel);
            resetPasswordPanel.CssClass = resetPasswordPanelCssClass;

            Table table = new Table();
            resetPasswordPanel.Controls.Add(table);
            table.CssClass = "form-mainTbl";

            // The name cell holds two labels, new password and confirmation, next to the editor
            // cell; ForceUseGeneratedPasswords hides the second label.
            TableRow passwordRow = new TableRow();
            table.Rows.Add(passwordRow);
            TableCell passwordLabelCell = new TableCell();
            passwordRow.Cells.Add(passwordLabelCell);
            passwordLabelCell.CssClass = "form-cell form-nameCell hide-sm";
            this.newPasswordLabel = new Label();
            passwordLabelCell.Controls.Add(this.newPasswordLabel);
            this.newPasswordLabel.CssClass = "fieldName " + newPwdLabelCssClass;
            this.newPasswordLabel.Text = ManageDirectoryStrings.NewPasswordColon;

            this.passwordConfirmationLabel = new Label();
            passwordLabelCell.Controls.Add(this.passwordConfirmationLabel);
            this.passwordConfirmationLabel.CssClass = "fieldName " + pwdConfirmLabelCssClass;
            this.passwordConfirmationLabel.Text = ManageDirectoryStrings.ConfirmationColon;

            TableCell passwordEditorCell = new TableCell();
            passwordRow.Cells.Add(passwordEditorCell);
            passwordEditorCell.CssClass = "form-cell form-ctrlCell";
            passwordEditor = new PssPasswordEditor();
            passwordEditor.ID = "PwdEditor";
            passwordEditorCell.Controls.Add(passwordEditor);
            // Uses the same group as the request-key validators, so one validation pass covers
            // both the password and the key.
            passwordEditor.ValidationGroup = validationGroup;
            passwordEditor.IsAdaptive = true;

            // Kept in a field because its visibility is the IsOffline state. Hiding it hides the
            // key editor, its small-screen label and all its validators.
            requestKeyRow = new TableRow();
            table.Rows.Add(requestKeyRow);
            TableCell requestKeyLabelCell = new TableCell();
            requestKeyRow.Cells.Add(requestKeyLabelCell);
            Label requestKeyLabel = new Label();
            requestKeyLabel.Text = ManageDirectoryStrings.RequestKey;
            requestKeyLabelCell.Controls.Add(requestKeyLabel);
            requestKeyLabelCell.CssClass = "form-cell form-nameCell hide-sm";

            TableCell requestKeyEditorCell = new TableCell();
            requestKeyEditorCell.CssClass = "form-cell form-ctrlCell";
            requestKeyRow.Cells.Add(requestKeyEditorCell);
            // The key caption appears twice: once in the name cell, marked hide-sm, and once here,
            // marked show-sm. The two labels carry opposite size classes.
            Label requestKeyMobileLabel = new Label();
            requestKeyMobileLabel.CssClass = "fieldName fieldName-sm show-sm";
            requestKeyMobileLabel.Text = ManageDirectoryStrings.RequestKey;
            requestKeyEditorCell.Controls.Add(requestKeyMobileLabel);
            this.requestKeyEditor = new TextBox();
            this.requestKeyEditor.ID = "RequestKeyEditor";
            this.requestKeyEditor.AutoCompleteEnabled = false;
            this.requestKeyEditor.CssClass = "textBox";
            requestKeyEditorCell.Controls.Add(this.requestKeyEditor);

            // The mask extender finds its target by the editor's ID, which is assigned above. IDs
            // resolve inside this naming container.
            KeyInputMaskExtender requestKeyEditorExtender = new KeyInputMaskExtender();
            requestKeyEditorCell.Controls.Add(requestKeyEditorExtender);
            requestKeyEditorExtender.ID = "RequestKeyEditorEx";
            requestKeyEditorExtender.TargetControlID = this.requestKeyEditor.ID;

            // Three validators guard the key: a required check, a fixed pattern, and the inform
            // validator set from the server. Each one reports through a callout extender rather
            // than inline text.
            RequiredValidator requestKeyValidator = new RequiredValidator();
            this.AddRequiredValidator(requestKeyEditorCell, requestKeyEditor, requestKeyValidator);
            RegExpValidator requestKeyRegExpValidator = new RegExpValidator();
            this.AddRegExpValidator(requestKeyEditorCell, requestKeyEditor, requestKeyRegExpValidator);
            this.requestKeyInformValidator = new ErrorInformValidator();
            this.requestKeyInformValidatorExtender = new ValidatorCalloutExtender();
            this.AddInformValidator(requestKeyEditorCell, this.requestKeyEditor, this.requestKeyInformValidator, this.requestKeyInformValidatorExtender);

            // Added last, so it renders after the password panel; checking it makes
            // SelectedOperation return UnlockAccount.
            this.unlockAccountRadioButton = new RadioButton();
            this.unlockAccountRadioButton.ID = "UAccountRBtn";
            this.Controls.Add(unlockAccountRadioButton);
            this.unlockAccountRadioButton.CssClass = unlockAccountRadioButtonCssClass + " radioBtn";
            this.unlockAccountRadioButton.GroupName = this.ClientID;
            this.unlockAccountRadioButton.Text = PasswordSelfServiceStrings.PssUnlockAccount;
            this.unlockAccountRadioButton.Visible = false;
        }

        #endregion Protected Methods

        #region ScriptControlBase implementation

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        /// <summary>
        /// Base classes come first, then the fixed class, then one mode class. For
        /// ResetPasswordOnly the added pair is "selfResetPwdCtrl selfResetPwdCtrl-resetOnly". A
        /// mode outside the enum adds only the fixed class.
        /// </summary>
        protected override void BuildCssClass(StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);

            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
            switch (this.Mode)
            {
                case SelfPasswordResetControlMode.ResetPasswordOnly:
                    HtmlUtils.AddCssClass(cssClassBuilder, resetOnlyModeCssClass);
                    break;
                case SelfPasswordResetControlMode.ResetPasswordAndUnlockAccount:
                    HtmlUtils.AddCssClass(cssClassBuilder, resetUnlockModeCssClass);
                    break;
                default:
                    break;
            }
        }

        protected override void BuildScriptDescriptor(ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            // The submit component is sent as a component reference, looked up on the client by
            // ID, and only when one was set; isOffline is always sent.
            if (!String.IsNullOrEmpty(this.FSComponentID))
            {
                descriptor.AddComponentProperty("formSubmitComponent", this.FSComponentID);
            }
            descriptor.AddProperty("isOffline", this.IsOffline);
        }
        #endregion ScriptControlBase implementation

        /// <summary>
        /// No separate storage: the request-key row's visibility is the flag. Setting false hides
        /// the key field and its validators, and the getter reads the same row back.
        /// </summary>
        public bool IsOffline
        {
            get
            {
                EnsureChildControls();
                return this.requestKeyRow.Visible;
            }
            set
            {
                EnsureChildControls();
                this.requestKeyRow.Visible = value;
            }
        }

        #region Private methods

        /// <summary>
        /// The validator ID is derived from the target's ID, here "RequestKeyEditorVal", and its
        /// callout becomes "RequestKeyEditorVal_Ex". Each helper uses a different suffix because
        /// each extender targets its validator by ID.
        /// </summary>
        private void AddRequiredValidator(TableCell conainerCell, Control controlToValidate, RequiredValidator validator)
        {
            validator.ID = controlToValidate.ID + "Val";
            validator.ControlToValidate = controlToValidate.ID;
            // Display None keeps the message out of the page body; the callout extender added
            // below carries the description text instead.
            validator.Display = ValidatorDisplay.None;
            validator.SetFocusOnError = true;
            validator.ErrorMessage = ManageDirectoryStrings.SpecifyRequestKeyMessage;
            validator.PerformValidationOnlyOnSubmit = true;
            validator.ValidationGroup = validationGroup;
            conainerCell.Controls.Add(validator);

            ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
            extender.ID = validator.ID + "_Ex";
            extender.TargetControlID = validator.ID;
            extender.ErrorDescription = ManageDirectoryStrings.SpecifyRequestKeyDescription;
            extender.Width = new Unit(250, UnitType.Pixel);
            conainerCell.Controls.Add(extender);
        }

        private void AddRegExpValidator(TableCell conainerCell, Control controlToValidate, RegExpValidator validator)
        {
            validator.ID = controlToValidate.ID + "RegExpVal";
            validator.ControlToValidate = controlToValidate.ID;
            validator.Display = ValidatorDisplay.None;
            validator.SetFocusOnError = true;
            validator.ErrorMessage = ManageDirectoryStrings.InvalidRequestKeyMessage;
            // Requires exactly eight groups of four characters joined by hyphens, 39 characters in
            // total. Any character counts, so each group only needs four characters, and a group
            // of three or five fails.
            validator.ValidationExpression = "^.{4}-.{4}-.{4}-.{4}-.{4}-.{4}-.{4}-.{4}$";
            validator.ValidationGroup = validationGroup;
            conainerCell.Controls.Add(validator);

            ValidatorCalloutExtender extender = new ValidatorCalloutExtender();
            extender.ID = validator.ID + "_Ex";
            extender.TargetControlID = validator.ID;
            extender.ErrorDescription = ManageDirectoryStrings.InvalidRequestKeyDescription;
            extender.Width = new Unit(250, UnitType.Pixel);
            conainerCell.Controls.Add(extender);
        }

        /// <summary>
        /// Unlike the other two helpers, this one takes the extender from the caller and sets no
        /// description, because ShowInvalidRequestKeyMessage fills it in later. Focus is not moved
        /// on error.
        /// </summary>
        private void AddInformValidator(TableCell conainerCell, Control controlToValidate, ErrorInformValidator validator, ValidatorCalloutExtender extender)
        {
            validator.ID = controlToValidate.ID + "InformVal";
            validator.ControlToValidate = controlToValidate.ID;
            validator.Display = ValidatorDisplay.None;
            validator.SetFocusOnError = false;
            validator.ErrorMessage = ManageDirectoryStrings.InvalidRequestKeyMessage;
            validator.ValidationGroup = validationGroup;
            conainerCell.Controls.Add(validator);

            extender.ID = validator.ID + "_Ex";
            extender.TargetControlID = validator.ID;
            extender.Width = new Unit(250, UnitType.Pixel);
            conainerCell.Controls.Add(extender);
        }
        #endregion Private methods

        /// <summary>
        /// The explicit IControl events forward to the inherited Control events, so subscribers
        /// through the interface receive the page lifecycle events.
        /// </summary>
        event EventHandler IControl.Init
        {
            add { this.Init += value; }
            remove { this.Init -= value; }
        }

        event EventHandler IControl.Load
        {
            add { this.Load += value; }
            remove { this.Load -= value; }
        }

        event EventHandler IControl.PreRender
        {
            add { this.PreRender += value; }
            remove { this.PreRender -= value; }
        }
    }
}
