/*
 * Builds a web control that renders, inside a div, a password box, a confirmation box, and a menu
 * of three links (generate, spell out, view policy), and passes its settings to a client-side
 * script component. CreateChildControls builds the whole child tree once, and each property that
 * touches a child calls EnsureChildControls first, so the child fields exist before they are read
 * or written. Value writes both boxes, and a compare validator checks on submit that they match.
 * ReadOnly and Enabled push their state into the children. Render marks the first and last visible
 * link panels just before output, and subclasses can change the callback handler key and the
 * small-screen labels.
 */
namespace Daldalio.Adaxes.Web.UI.ManageDirectory.Controls
{
    using System;
    using System.ComponentModel;
    using System.Text;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Web.Common.Controls;

    using global::Resources;

    using Daldalio.Adaxes.Web.UI.Common;
    using Daldalio.Adaxes.Web.UI.Common.Controls;
    using Daldalio.Adaxes.Web.Utils;

    using Panel = Daldalio.Adaxes.Web.UI.Common.Controls.Panel;
    using Label = Daldalio.Adaxes.Web.UI.Common.Controls.Label;
    using CompareValidator = Daldalio.Adaxes.Web.UI.Common.Controls.CompareValidator;
    using HyperLink = Daldalio.Adaxes.Web.UI.Common.Controls.HyperLink;
    using TextBox = Daldalio.Adaxes.Web.UI.Common.Controls.TextBox;

    /// <summary>
    /// Represents a password editor control.
    /// </summary>
    [ClientScriptReference(ScriptFilePath = "~/ClientSide/ManageDirectory/PasswordEditor.js")]
    [RequiredScript(typeof(CallbackRequestToolTip))]
    [ValidationProperty("Value")]
    [ClientScriptComponentType("Daldalio.Adaxes.PasswordEditor")]
    [RequiredScript(typeof(BalloonExtender))]
    public class PasswordEditor : ScriptControlBase, INamingContainer, Adaxes.Web.ManageDirectory.Controls.IPasswordEditor, IWebControl
    {
        /// <summary>
        /// Text box that writes its current Text as the HTML value attribute, after the base class
        /// has added its own attributes. Text set on the server, for example through Value,
        /// therefore appears in the rendered input. A null or empty Text adds no value attribute.
        /// </summary>
        private class PasswordTextBox : SecurePasswordBox
        {
            protected override void AddAttributesToRender(
                HtmlTextWriter writer)
            {
                if (writer == null)
                {
                    throw new ArgumentNullException("writer");
                }

                base.AddAttributesToRender(writer);

                string val = this.Text;

                if (!string.IsNullOrEmpty(val))
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, val);
                }
            }
        }

        /// <summary>
        /// Represents a tool tip for the checked password.
        /// </summary>
        [ClientScriptComponentType("Daldalio.Adaxes.PasswordPolicyToolTip")]
        private class PasswordPolicyToolTip : CallbackRequestToolTip
        {
            protected override string CallbackRequestHandlerKey
            {
                get { return string.Empty; }
            }

            /// <summary>
            /// Returns true, while SpellOutPasswordToolTip below returns false for the same
            /// property.
            /// </summary>
            protected override bool LoadContentOnlyOnce
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Represents a tool tip for the generated password.
        /// </summary>
        [ClientScriptComponentType("Daldalio.Adaxes.SpellOutPasswordToolTip")]
        private class SpellOutPasswordToolTip : CallbackRequestToolTip
        {
            protected override void BuildCssClass(StringBuilder cssClassBuilder)
            {
                if (cssClassBuilder == null)
                {
                    throw new ArgumentNullException("cssClassBuilder");
                }

                base.BuildCssClass(cssClassBuilder);

                // Appends the spell-out class after the classes the base tooltip builds, so both
                // sets appear on the element.
                HtmlUtils.AddCssClass(cssClassBuilder, spellOutPasswordToolTipCssClass);
            }

            protected override string CallbackRequestHandlerKey
            {
                get { return string.Empty; }
            }

            protected override bool LoadContentOnlyOnce
            {
                get { return false; }
            }
        }

        /// <summary>
        /// The root div gets this class in BuildCssClass; the other constants style the child
        /// panels, links and validator built in CreateChildControls.
        /// </summary>
        private const string defaultCssClass = "pwdEditor";
        private const string passwordPanelCssClass = "pwdEditor-pwdPnl";
        private const string confirmationPanelCssClass = "pwdEditor-confirmPnl";
        private const string linksPanelCssClass = "pwdEditor-linksPnl";
        private const string generateLinkPanelCssClass = "pwdEditor-generateLinkPnl";
        private const string generateLinkCssClass = "pwdEditor-generateLink";
        private const string spellOutLinkPanelCssClass = "pwdEditor-spellOutLinkPnl";
        private const string spellOutPasswordToolTipCssClass = "pwdEditor-spellOutPwdToolTip";
        private const string viewPasswordPolicyLinkPanelCssClass = "pwdEditor-viewPwdPolicyLinkPnl";
        private const string viewPasswordPolicyToolTipCssClass = "pwdEditor-viewPwdPolicyToolTip";
        private const string compareValidatorCssClass = "pwdEditor-compareVal";

        private Panel passwordTextBoxPanel;
        private TextBox passwordTextBox;

        private Panel confirmationTextBoxPanel;
        private TextBox confirmationTextBox;

        private CompareValidator compareValidator;
        private ValidatorCalloutExtender compareValidatorEx;

        private Panel linksMenuPanel;

        private HyperLink generateLink;
        private HyperLink spellOutLink;

        private Panel generateLinkPanel;
        private Panel spellOutLinkPanel;
        private Panel passwordPolicyLinkPanel;

        private PasswordPolicyToolTip passwordPolicyToolTip;
        private SpellOutPasswordToolTip spellOutPasswordToolTip;

        private ShowHidePasswordExtender passwordExtender;
        private ShowHidePasswordExtender confirmationExtender;

        /// <summary>
        /// Plain field rather than a view-state value, so it is not carried across postbacks and
        /// must be set again on each request.
        /// </summary>
        private bool isAdaptive;

        #region IPasswordEditor Members

        /// <summary>
        /// These explicit interface members only forward to the public properties, so they share
        /// the same EnsureChildControls and view-state behaviour.
        /// </summary>
        bool Adaxes.Web.ManageDirectory.Controls.IPasswordEditor.IsGenerateLinkVisible
        {
            get
            {
                return this.IsGenerateLinkVisible;
            }
            set
            {
                this.IsGenerateLinkVisible = value;
            }
        }

        bool Adaxes.Web.ManageDirectory.Controls.IPasswordEditor.IsSpellOutLinkVisible
        {
            get
            {
                return this.IsSpellOutLinkVisible;
            }
            set
            {
                this.IsSpellOutLinkVisible = value;
            }
        }

        bool Adaxes.Web.ManageDirectory.Controls.IPasswordEditor.IsPasswordPolicyLinkVisible
        {
            get
            {
                return this.IsPasswordPolicyLinkVisible;
            }
            set
            {
                this.IsPasswordPolicyLinkVisible = value;
            }
        }

        string Adaxes.Web.ManageDirectory.Controls.IPasswordEditor.TargetObjectPath
        {
            get
            {
                return this.TargetObjectPath;
            }
            set
            {
                this.TargetObjectPath = value;
            }
        }

        bool Adaxes.Web.ManageDirectory.Controls.IPasswordEditor.ReadOnly
        {
            get
            {
                return this.ReadOnly;
            }
            set
            {
                this.ReadOnly = value;
            }
        }

        string Adaxes.Web.ManageDirectory.Controls.IPasswordEditor.Value
        {
            get
            {
                return this.Value;
            }
            set
            {
                this.Value = value;
            }
        }

        #endregion

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                // Builds the children first so the fields below are not null. The getter reads
                // only base.Enabled. The setter pushes the value to both boxes, the validator and
                // both tooltips; the links and panels are not changed.
                this.EnsureChildControls();

                base.Enabled = value;

                this.passwordTextBox.Enabled = value;
                this.confirmationTextBox.Enabled = value;
                this.compareValidator.Enabled = value;

                this.passwordPolicyToolTip.Enabled = value;

                this.spellOutPasswordToolTip.Enabled = value;
            }
        }

        /// <summary>
        /// Order of addition sets render order: password panel, its extender, confirmation panel,
        /// its extender, validator, callout, then links panel. The extenders and the validator find
        /// their targets by the IDs "Pwd" and "Confirm", so an ID change must be made in both
        /// places.
        /// </summary>
        protected override void CreateChildControls()
        {
            this.passwordTextBoxPanel = new Panel();
            this.Controls.Add(this.passwordTextBoxPanel);

            // Labels are added only when ShowLabelsOnSmallScreen is true, which is false here and
            // true in PssPasswordEditor.
            if (ShowLabelsOnSmallScreen)
            {
                var passwordLabel = new Label();
                passwordLabel.CssClass = "fieldName fieldName-sm show-sm";
                passwordLabel.Text = ManageDirectoryStrings.NewPasswordColon;
                this.passwordTextBoxPanel.Controls.Add(passwordLabel);
            }

            this.passwordTextBoxPanel.CssClass = passwordPanelCssClass;

            this.passwordTextBox = new PasswordTextBox();
            this.passwordTextBox.ID = "Pwd";
            this.passwordTextBoxPanel.Controls.Add(this.passwordTextBox);

            this.passwordTextBox.CssClass = "textBox";

            // Added to this control, which is the naming container, so the TargetControlID "Pwd"
            // resolves to the sibling text box.
            this.passwordExtender = new ShowHidePasswordExtender();
            this.Controls.Add(this.passwordExtender);
            this.passwordExtender.TargetControlID = this.passwordTextBox.ID;

            this.confirmationTextBoxPanel = new Panel();
            this.Controls.Add(this.confirmationTextBoxPanel);

            if (ShowLabelsOnSmallScreen)
            {
                var confirmationLabel = new Label();
                confirmationLabel.CssClass = "fieldName fieldName-sm show-sm";
                confirmationLabel.Text = ManageDirectoryStrings.ConfirmationColon;
                this.confirmationTextBoxPanel.Controls.Add(confirmationLabel);
            }

            this.confirmationTextBoxPanel.CssClass = confirmationPanelCssClass;

            this.confirmationTextBox = new PasswordTextBox();
            this.confirmationTextBox.ID = "Confirm";
            this.confirmationTextBoxPanel.Controls.Add(this.confirmationTextBox);

            this.confirmationTextBox.CssClass = "textBox";

            this.confirmationExtender = new ShowHidePasswordExtender();
            this.Controls.Add(this.confirmationExtender);
            this.confirmationExtender.TargetControlID = this.confirmationTextBox.ID;

            // Validates the password box against the confirmation box. Display None suppresses
            // inline text; the message is shown through the callout extender created next, which
            // targets this validator by ID.
            this.compareValidator = new CompareValidator();
            this.compareValidator.ID = "PwdCompareVal";
            this.compareValidator.ControlToValidate = this.passwordTextBox.ID;
            this.compareValidator.ControlToCompare = this.confirmationTextBox.ID;
            this.compareValidator.Display = ValidatorDisplay.None;
            this.compareValidator.SetFocusOnError = true;
            this.compareValidator.PerformValidationOnlyOnSubmit = true;
            this.compareValidator.ErrorMessage = Strings.PasswordCompareValidatorText;
            this.compareValidator.CssClass = compareValidatorCssClass;
            this.Controls.Add(this.compareValidator);

            this.compareValidatorEx = new ValidatorCalloutExtender();
            this.compareValidatorEx.ID = "PwdCompareValEx";
            this.compareValidatorEx.TargetControlID = this.compareValidator.ID;
            this.compareValidatorEx.ErrorDescription = Strings.PasswordCompareValidatorDescription;
            this.Controls.Add(this.compareValidatorEx);

            var linksPanel =
                new Panel();
            this.Controls.Add(linksPanel);

            // The outer links panel is a local variable and is not kept in a field; only the inner
            // menu panel is stored, because Render needs it.
            linksPanel.CssClass = linksPanelCssClass + " clear";

            this.linksMenuPanel = new Panel();
            linksPanel.Controls.Add(this.linksMenuPanel);

            this.linksMenuPanel.CssClass = "menu";

            this.generateLinkPanel = new Panel();
            this.linksMenuPanel.Controls.Add(this.generateLinkPanel);

            this.generateLinkPanel.CssClass = generateLinkPanelCssClass + " item";

            this.generateLink = new HyperLink();
            this.generateLink.ID = "GenerateLink";
            this.generateLinkPanel.Controls.Add(this.generateLink);

            // "javascript:{}" runs an empty block, so a click does not navigate away.
            this.generateLink.NavigateUrl = "javascript:{}";
            this.generateLink.Text = Strings.GenerateCapital;

            this.generateLink.CssClass = "link " + generateLinkCssClass;

            this.spellOutLinkPanel = new Panel();
            this.linksMenuPanel.Controls.Add(this.spellOutLinkPanel);

            this.spellOutLinkPanel.CssClass = spellOutLinkPanelCssClass + " item";

            this.spellOutLink = new HyperLink();
            this.spellOutLink.ID = "SpellOutLink";
            this.spellOutLinkPanel.Controls.Add(this.spellOutLink);

            this.spellOutLink.NavigateUrl = "javascript:{}";
            this.spellOutLink.Text = ManageDirectoryStrings.SpellOut;

            this.spellOutLink.CssClass = "link";

            this.spellOutPasswordToolTip =
                new SpellOutPasswordToolTip();
            this.spellOutPasswordToolTip.ID =
                "SpellOutPwdTollTip";
            this.spellOutLinkPanel.Controls.Add(this.spellOutPasswordToolTip);

            this.spellOutPasswordToolTip.TargetControlID = this.spellOutLink.ID;
            this.spellOutPasswordToolTip.Width = new Unit(200, UnitType.Pixel);
            // Evaluates to -160: the negated tooltip width of 200 less 40. The offset comes from
            // the same 200 as the width, so the two numbers go together.
            this.spellOutPasswordToolTip.HorizontalOffset = -(200 - 40);

            this.passwordPolicyLinkPanel = new Panel();
            // This panel has an explicit ID, unlike the generate and spell-out panels.
            this.passwordPolicyLinkPanel.ID = "ViewPwdPolicyLinkPanel";
            this.linksMenuPanel.Controls.Add(this.passwordPolicyLinkPanel);

            this.passwordPolicyLinkPanel.CssClass = viewPasswordPolicyLinkPanelCssClass + " item";

            var passwordPolicyLink = new HyperLink();
            passwordPolicyLink.ID = "ViewPwdPolicyLink";
            this.passwordPolicyLinkPanel.Controls.Add(passwordPolicyLink);

            passwordPolicyLink.CssClass =
                "link";
            passwordPolicyLink.Text =
                global::Resources.ManageDirectoryStrings.ViewPasswordPolicy;
            passwordPolicyLink.NavigateUrl =
                "javascript:{}";

            this.passwordPolicyToolTip =
                new PasswordPolicyToolTip();
            this.passwordPolicyToolTip.ID =
                "ViewPwdPolicyToolTip";
            this.passwordPolicyLinkPanel.Controls.Add(
                this.passwordPolicyToolTip);

            this.passwordPolicyToolTip.CssClass =
                viewPasswordPolicyToolTipCssClass;
            this.passwordPolicyToolTip.TargetControlID =
                passwordPolicyLink.ID;
            this.passwordPolicyToolTip.Width = new Unit(200, UnitType.Pixel);
            // Evaluates to -80: the same 200 width less 120.
            this.passwordPolicyToolTip.HorizontalOffset = -(200 - 120);
        }

        protected override void Render(
            HtmlTextWriter writer)
        {
            // A panel counts only if it is visible on the server and visible on the client. For
            // example, with IsGenerateLinkVisible false, the spell-out panel gets "first" and the
            // policy panel gets "last".
            Predicate<Control> predicate =
                x => x is Panel &&
                     ((Panel)x).Visible &&
                     ((Panel)x).ClientVisible;

            HtmlUtils.AddCssClassToFirstChild(this.linksMenuPanel, predicate, "first");
            HtmlUtils.AddCssClassToLastChild(this.linksMenuPanel, predicate, "last");

            base.Render(writer);
        }

        /// <summary>
        /// Renders the control's root as a div.
        /// </summary>
        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Div; }
        }

        protected override bool IsClientSideInjectionEnabled
        {
            get { return true; }
        }

        protected override void BuildCssClass(
            StringBuilder cssClassBuilder)
        {
            if (cssClassBuilder == null)
            {
                throw new ArgumentNullException("cssClassBuilder");
            }

            base.BuildCssClass(cssClassBuilder);

            HtmlUtils.AddCssClass(cssClassBuilder, defaultCssClass);
        }

        protected override void BuildScriptDescriptor(
            ScriptControlDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException("descriptor");
            }

            base.BuildScriptDescriptor(descriptor);

            // Sends the handler key from the virtual CallbackRequestHandlerKey, so a subclass's
            // key reaches the client. The "enabled" property is sent only as false, when the
            // control is disabled; otherwise it is left out.
            this.EnsureChildControls();

            descriptor.AddProperty(
                "callbackRequestHandlerKey",
                this.CallbackRequestHandlerKey);

            if (!this.Enabled)
            {
                descriptor.AddProperty("enabled", false);
            }
        }

        [DefaultValue("")]
        [ClientProperty]
        [ClientPropertyName("targetObjectPath")]
        public string TargetObjectPath
        {
            // Kept in view state with an empty-string default, and marked for the client component
            // under the name targetObjectPath.
            get { return this.ViewStateAccessor.GetValue("TargetObjectPath", string.Empty); }
            set { this.ViewStateAccessor.SetValue("TargetObjectPath", value); }
        }

        /// <summary>
        /// Reads only the password box. Setting a value writes the same text into both boxes, so
        /// the compare validator sees a match.
        /// </summary>
        public string Value
        {
            get
            {
                this.EnsureChildControls();

                return this.passwordTextBox.Text;
            }
            set
            {
                this.EnsureChildControls();

                this.passwordTextBox.Text = value;
                this.confirmationTextBox.Text = value;
            }
        }

        /// <summary>
        /// The validation group lives only on the compare validator, which is the only validator
        /// this control creates.
        /// </summary>
        public string ValidationGroup
        {
            get
            {
                this.EnsureChildControls();

                return this.compareValidator.ValidationGroup;
            }
            set
            {
                this.EnsureChildControls();

                this.compareValidator.ValidationGroup = value;
            }
        }

        /// <summary>
        /// Maps to the panel's server-side Visible. A hidden panel is not rendered and is skipped
        /// by the first/last predicate in Render. The same holds for the two properties below.
        /// </summary>
        [DefaultValue(true)]
        public bool IsGenerateLinkVisible
        {
            get
            {
                this.EnsureChildControls();

                return this.generateLinkPanel.Visible;
            }
            set
            {
                this.EnsureChildControls();

                this.generateLinkPanel.Visible = value;
            }
        }

        [DefaultValue(true)]
        public bool IsSpellOutLinkVisible
        {
            get
            {
                this.EnsureChildControls();

                return this.spellOutLinkPanel.Visible;
            }
            set
            {
                this.EnsureChildControls();

                this.spellOutLinkPanel.Visible = value;
            }
        }

        [DefaultValue(true)]
        public bool IsPasswordPolicyLinkVisible
        {
            get
            {
                this.EnsureChildControls();

                return this.passwordPolicyLinkPanel.Visible;
            }
            set
            {
                this.EnsureChildControls();

                this.passwordPolicyLinkPanel.Visible = value;
            }
        }

        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return this.ViewStateAccessor.GetValue("ReadOnly", false); }
            set
            {
                // Acts only when the value changes. The confirmation panel is hidden on the client
                // through ClientVisible rather than removed, and the validator is turned off so
                // the unused confirmation box is not compared. The Enabled setter also writes
                // compareValidator.Enabled, so whichever setter runs last decides the validator's
                // state.
                if (value != this.ReadOnly)
                {
                    this.EnsureChildControls();

                    this.ViewStateAccessor.SetValue("ReadOnly", value);

                    this.passwordTextBox.ReadOnly = value;

                    this.confirmationTextBoxPanel.ClientVisible = !value;

                    this.compareValidator.Enabled = !value;
                }
            }
        }

        /// <summary>
        /// Sent to the client in BuildScriptDescriptor; PssPasswordEditor overrides it.
        /// </summary>
        protected virtual string CallbackRequestHandlerKey
        {
            get { return "PasswordEditorHandler"; }
        }

        protected virtual bool ShowLabelsOnSmallScreen
        {
            get { return false; }
        }

        public bool IsAdaptive
        {
            get { return this.isAdaptive; }
            set
            {
                // Builds the children first so that both show/hide extenders exist, then forwards
                // the flag to each of them.
                this.EnsureChildControls();

                this.isAdaptive = value;

                this.passwordExtender.IsAdaptive = value;
                this.confirmationExtender.IsAdaptive = value;
            }
        }
    }
}
