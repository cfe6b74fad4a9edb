/*
 * Code-behind for a self-service password reset form built from panels for username, CAPTCHA, SMS
 * code, email code, security question, new password and finish, with Next and Cancel buttons. It
 * holds no reset logic itself. CreatePresenter hands this view to
 * SelfPasswordResetFormViewPresenter, which reaches the panels, labels, text boxes and validators
 * through explicit implementations of its nested view interface. OnInit ties the submit component
 * to the form panel and its buttons, and gives the reset-password control that component's client
 * ID. IsOffline passes one flag to the reset and finish child controls.
 */
#region Using directives

using System;

using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.BruteForceProtection;
using Daldalio.Adaxes.Web.PasswordSelfService.Controls;
using Daldalio.Adaxes.Web.PasswordSelfService.UserControls;
using Daldalio.Adaxes.Web.UI.Common.Controls;
using Daldalio.Adaxes.Web.UI.Common.UserControls;
using Daldalio.Adaxes.Web.UI.ManageDirectory.Controls;
using Daldalio.Adaxes.Web.UI.PasswordSelfService.Controls;

#endregion Using directives


namespace Daldalio.Adaxes.Web.UI.PasswordSelfService.UserControls {
    public class SelfPasswordResetFormView : ViewUserControlBase, SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView {
        #region Controls

        /// <summary>
        /// These fields are bound by ID to the controls declared in the user control's markup; the
        /// interface members below only return them, so renaming a field means matching the markup.
        /// </summary>
        protected Common.Controls.Panel TitlePnl;
        protected System.Web.UI.WebControls.Localize TitleLocalize;
        protected Common.Controls.Panel FormPnl;
        protected Common.Controls.Panel UsernameStepPnl;
        protected Common.Controls.TextBox UserNameTBox;
        protected Common.Controls.Label UserNameExampleLbl;
        protected Common.Controls.RequiredValidator UserNameTBoxRVal;
        protected Common.Controls.ValidatorCalloutExtender UserNameTBoxRValEx;
        protected Common.Controls.RegExpValidator UsernameRegexpValidator;
        protected Common.Controls.ValidatorCalloutExtender UsernameRegexpValidatorEx;
        protected Common.Controls.BruteForceProtection.BruteForceProtectionControl BruteForceProtectionCtrl;
        protected Common.Controls.Panel CaptchaPnl;
        protected Common.Controls.CaptchaControl CaptchaCtrl;
        protected Common.Controls.Panel SmsVerificationPnl;
        protected Common.Controls.Label SmsVerificationDescrLbl;
        protected Common.Controls.Label SmsVerificationDescrLblSm;
        protected Common.Controls.TextBox SmsCodeTBox;
        /// <summary>
        /// Only the username validators are handed to the presenter; the required validators for
        /// the SMS code, email code and answer boxes, and every callout extender, are not exposed
        /// through the view interface.
        /// </summary>
        protected Common.Controls.RequiredValidator SmsCodeTBoxRVal;
        protected Common.Controls.ValidatorCalloutExtender SmsCodeTBoxRValEx;
        protected Common.Controls.LinkButton ResendSmsCodeLBtn;
        protected Common.Controls.Panel EmailVerificationPnl;
        protected Common.Controls.Label EmailVerificationDescrLbl;
        protected Common.Controls.Label EmailVerificationDescrLblSm;
        protected Common.Controls.TextBox EmailCodeTBox;
        protected Common.Controls.RequiredValidator EmailCodeTBoxRVal;
        protected Common.Controls.ValidatorCalloutExtender EmailCodeTBoxRValEx;
        protected Common.Controls.LinkButton ResendEmailCodeBtn;
        protected Common.Controls.Panel QAndAPnl;
        protected Common.Controls.Label QDescrLbl;
        protected Common.Controls.Label QDescrLblSm;
        protected Common.Controls.Label QLbl;
        protected Common.Controls.DisablePasswordAutocompleteTextBox AnswerTBoxDisableAutocomplete;
        protected Common.Controls.SecurePasswordBox AnswerTBox;
        protected ShowHidePasswordExtender AnswerTBoxEx;
        protected Common.Controls.RequiredValidator AnswerTBoxRVal;
        protected Common.Controls.ValidatorCalloutExtender AnswerTBoxRValEx;
        protected Common.Controls.Label AnswerDescrLbl;
        protected Common.Controls.Panel ResetPwdPnl;
        protected Common.Controls.Label RPwdDescrLbl;
        protected SelfPasswordResetControl ResetPwdCtrl;
        protected Common.Controls.Panel FinishPnl;
        protected Common.Controls.Label FinishTextLbl;
        protected SelfPasswordResetFinishControl FinishStepCtrl;
        protected Common.Controls.Button NextBtn;
        protected Common.Controls.Button CancelBtn;
        protected Common.Controls.FormSubmitComponent FSubmitComponent;

        #region SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView Members

        /// <summary>
        /// Explicit implementation keeps these members off the class's public surface: they are
        /// reachable only through a reference typed as the presenter's view interface, so the
        /// presenter works with abstractions such as IPanel and ITextBox rather than concrete
        /// controls.
        /// </summary>
        Web.Common.Controls.IPanel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.TitlePanel {
            get { return TitlePnl; }
        }

        string SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.Title {
            // Title is not cached; it reads and writes the Localize control's text directly, so
            // its value is whatever the control holds at that moment.
            get { return TitleLocalize.Text; }
            set { TitleLocalize.Text = value; }
        }

        Web.Common.Controls.IPanel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.UserNamePanel {
            get { return UsernameStepPnl; }
        }

        Web.Common.Controls.ITextBox SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.UserNameTextBox {
            get { return UserNameTBox; }
        }

        Web.Common.Controls.ILabel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.UserNameExampleLabel {
            get { return UserNameExampleLbl; }
        }

        Web.Common.Controls.IRequiredValidator SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            UserNameRequiredValidator {
            get { return UserNameTBoxRVal; }
        }

        Web.Common.Controls.IRegExpValidator SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            UserNameRegExpValidator {
            get { return UsernameRegexpValidator; }
        }

        IBruteForceProtectionControl SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            BruteForceProtectionControl {
            get { return BruteForceProtectionCtrl; }
        }


        Web.Common.Controls.IPanel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.CaptchaPanel {
            get { return CaptchaPnl; }
        }

        ICaptchaControl SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.CaptchaControl {
            get { return CaptchaCtrl; }
        }

        /// <summary>
        /// The SMS channel, and the email channel below it, each expose the same five members:
        /// panel, two description labels, code text box and resend link button. A change to one
        /// channel usually has a counterpart in the other.
        /// </summary>
        Web.Common.Controls.IPanel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            SmsVerificationPanel {
            get { return SmsVerificationPnl; }
        }

        Web.Common.Controls.ILabel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            SmsVerificationDescriptionLabel {
            get { return SmsVerificationDescrLbl; }
        }

        Web.Common.Controls.ILabel
            SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.SmsVerificationDescriptionLabelSm {
            get { return SmsVerificationDescrLblSm; }
        }

        Web.Common.Controls.ITextBox SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            SmsVerificationTextBox {
            get { return SmsCodeTBox; }
        }

        Web.Common.Controls.ILinkButton SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            ResendSmsVerificationCodeLinkButton {
            get { return ResendSmsCodeLBtn; }
        }

        Web.Common.Controls.IPanel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            EmailVerificationPanel {
            get { return EmailVerificationPnl; }
        }

        Web.Common.Controls.ILabel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            EmailVerificationDescriptionLabel {
            get { return EmailVerificationDescrLbl; }
        }

        Web.Common.Controls.ILabel
            SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.EmailVerificationDescriptionLabelSm {
            get { return EmailVerificationDescrLblSm; }
        }

        Web.Common.Controls.ITextBox SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            EmailVerificationTextBox {
            get { return EmailCodeTBox; }
        }

        Web.Common.Controls.ILinkButton SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            ResendEmailVerificationCodeLinkButton {
            get { return ResendEmailCodeBtn; }
        }

        Web.Common.Controls.IPanel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            QuestionsAndAnswersPanel {
            get { return QAndAPnl; }
        }

        Web.Common.Controls.ILabel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            QuestionAndAnswersDescriptionLabel {
            get { return QDescrLbl; }
        }

        Web.Common.Controls.ILabel
            SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.QuestionAndAnswersDescriptionLabelSm {
            get { return QDescrLblSm; }
        }

        Web.Common.Controls.ILabel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.QuestionLabel {
            get { return QLbl; }
        }

        /// <summary>
        /// The answer box is a SecurePasswordBox handed out as ITextBox; its autocomplete-disabling
        /// box and its show/hide extender stay private to this view.
        /// </summary>
        Web.Common.Controls.ITextBox SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.AnswerTextBox {
            get { return AnswerTBox; }
        }

        Web.Common.Controls.ILabel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            AnswerDescriptionLabel {
            get { return AnswerDescrLbl; }
        }

        Web.Common.Controls.IPanel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            ResetPasswordPanel {
            get { return ResetPwdPnl; }
        }

        Web.Common.Controls.ILabel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            ResetPasswordDescriptionLabel {
            get { return RPwdDescrLbl; }
        }

        /// <summary>
        /// Unlike the explicit members above, this is public, so it can be called on the class
        /// itself as well as through any interface it satisfies.
        /// </summary>
        public ISelfPasswordResetControl ResetPasswordControl {
            get { return ResetPwdCtrl; }
        }

        Web.Common.Controls.IPanel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.FinishPanel {
            get { return FinishPnl; }
        }

        Web.Common.Controls.ILabel SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.
            FinishTextLabel {
            get { return FinishTextLbl; }
        }

        Web.Common.Controls.IButton SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.CancelButton {
            get { return CancelBtn; }
        }

        Web.Common.Controls.IButton SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView.NextButton {
            get { return NextBtn; }
        }

        #endregion SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView Members

        /// <summary>
        /// Also public; it returns the finish control that IsOffline updates as well.
        /// </summary>
        public ISelfPasswordResetFinishControl FinishStep {
            get { return FinishStepCtrl; }
        }

        #endregion Controls


        #region Properties

        private bool isOffline;
        public bool IsOffline {
            // Setting the flag pushes the same value into the reset and finish controls and hides
            // the finish text label when offline; for example, IsOffline = true leaves
            // FinishTextLbl.Visible false, and false shows the label again.
            set {
                isOffline = value;
                ResetPwdCtrl.IsOffline = value;
                FinishStepCtrl.IsOffline = value;
                FinishTextLbl.Visible = !value;
            }
            // Returns the cached flag, not the children's values, so it matches them only if their
            // IsOffline is changed solely through this setter; it is false until first set.
            get {
                return isOffline;
            }
        }

        #endregion Properties


        #region Life cycle

        protected override void OnInit(EventArgs e) {
            // Base initialisation runs first; the submit component then gets the panel enclosing
            // the form, along with the Cancel and Next buttons.
            base.OnInit(e);

            FSubmitComponent.FormParentElement = FormPnl;
            FSubmitComponent.CancelButton = CancelBtn;
            FSubmitComponent.SubmitButton = NextBtn;

            // ClientID is the identifier rendered to the browser, so the reset control receives
            // the submit component's client-side ID rather than its server ID.
            ResetPwdCtrl.FSComponentID = FSubmitComponent.ClientID;
        }

        #endregion Life cycle


        #region Presenter creation

        protected override Web.Common.IPresenter CreatePresenter() {
            // The presenter receives this view and works with it through the interface members
            // implemented above.
            return new SelfPasswordResetFormViewPresenter(this);
        }

        #endregion Presenter creation
    }
}
