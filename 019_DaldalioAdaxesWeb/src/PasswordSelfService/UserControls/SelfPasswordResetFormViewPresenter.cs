/*
 * Runs a self-service password reset wizard that moves through these steps: username, optional
 * captcha, SMS code, email code, security questions, new password form, and finish. The current
 * step, session cookie, code-sent flags, question index and request/response keys are saved in
 * control state, so they survive postbacks. On Load, LoadView renders the step named by
 * currentState. A Next click then runs that step's submit handler, which moves currentState
 * forward, and calls LoadView again to render the new step. The reset manager is fetched lazily by
 * cookie from the nearest service, and newer features are probed with casts and ping calls that
 * fall back when unsupported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;

using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Web.Authentication;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Utils;

using AdsiInterop = Daldalio.Adaxes.Interop.Adsi;
using PssCommon = Daldalio.Adaxes.Web.Common.Controls.BruteForceProtection;
using PssControls = Daldalio.Adaxes.Web.PasswordSelfService.Controls;
using PssInterop = Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using PssResources = Daldalio.Adaxes.Web.Resources.Strings;


namespace Daldalio.Adaxes.Web.PasswordSelfService.UserControls
{
	/// <summary>
	/// Presenter bound to a view that exposes one panel per wizard step; it holds all wizard logic
	/// and the view only supplies controls.
	/// </summary>
	public class SelfPasswordResetFormViewPresenter : Presenter<SelfPasswordResetFormViewPresenter._ISelfPasswordResetFormView>
	{
		#region Member variables

		//Url parameters
		private const string usernameUrlParam = "username";
		/// <summary>
		/// Query-string name of a request key that is captured into requestKeyFromUrl and then
		/// prefilled and locked in the reset form.
		/// </summary>
		private const string requestKeyUrlParam = "requestkey";
		/// <summary>
		/// A value of exactly "1" for this parameter makes Cancel and Finish run client-side script
		/// that navigates to closeBrowserWindowUrl, instead of posting back.
		/// </summary>
		private const string winlogonUrlParamName = "winlogon";

		//Adaxes client Url
		//Url to close browser window when user clicks on finish button for winlogon self-password reset
		private const string closeBrowserWindowUrl = "adaxes:6DA003023B634B31B000AECA870E42ED";

		//Control State
		private SelfPasswordResetWizardState currentState;
		/// <summary>
		/// Set by OnResetPasswordSubmit and read by DisplayFinishStep in the same request; it is
		/// not saved in control state, so a later postback falls back to the default success text.
		/// </summary>
		private string customFinishMessage;

		/// <summary>
		/// Session identifier returned when the manager is created; later postbacks use it to get
		/// the same manager again, and an empty value makes LoadControlState restart at the
		/// username step.
		/// </summary>
		private string cookie;
		/// <summary>
		/// Set when the step is first shown so the code is sent only once; the resend link buttons
		/// send again without touching these flags, and DisplayUserNameStep clears them.
		/// </summary>
		private bool isSmsCodeSent;
		private bool isEmailCodeSent;
		/// <summary>
		/// Zero-based index of the security question being asked; OnQuestionAndAnswerSubmit
		/// advances it and DisplayQuestionsAndAnswersVerificationStep clamps it to the manager's
		/// question count.
		/// </summary>
		private int currentQuestionIndex;
		/// <summary>
		/// Cached for the current request only; it is not in control state and is rebuilt from
		/// cookie by the PasswordResetManager property.
		/// </summary>
		private PssInterop.IAdmSelfPasswordResetManager passwordResetManager;

		private WebInterfaceSection configSection;
		private UsernameOptions usernameOptions;
		/// <summary>
		/// Key taken from the URL on the first load and kept in control state, so later postbacks
		/// still use it even if the query string changes.
		/// </summary>
		private string requestKeyFromUrl;
		/// <summary>
		/// Text of the reset form's request-key editor at submit time.
		/// </summary>
		private string requestKey;
		/// <summary>
		/// Obtained from the manager after a successful reset that used a request key, and handed
		/// to the finish step.
		/// </summary>
		private string responseKey;

		#endregion // Member variables

		#region .ctor

		/// <summary>
		/// Uses the shared read-only configuration; the internal overload takes any section
		/// instead.
		/// </summary>
		public SelfPasswordResetFormViewPresenter(_ISelfPasswordResetFormView view)
			: this(view, WebInterfaceSection.ReadOnlyInstance)
		{
		}

		internal SelfPasswordResetFormViewPresenter(
			_ISelfPasswordResetFormView view, WebInterfaceSection configSection)
			: base(view)
		{
			// Init wires the Next and resend buttons; Load renders the current step.
			this.View.Init += new EventHandler(View_Init);
			this.View.Load += new EventHandler(View_Load);

			this.configSection = configSection;
		}

		#endregion // .ctor

		#region View state

		#region ControlState serialization

		/// <summary>
		/// Gets a value indicating whether the presenter requires control state.
		/// </summary>
		protected override bool RequiredControlState
		{
			get
			{
				// Returning true makes the base presenter call SaveControlState and
				// LoadControlState, which carry the wizard fields below across postbacks.
				return true; //save control state
			}
		}

		protected override void LoadControlState(object state)
		{
			// Anything other than the exact eight-element array written by SaveControlState, such
			// as no saved state at all, starts the wizard over with no session.
			object[] arrayState = state as object[];
			if (arrayState == null || arrayState.Length != 8)
			{
				this.cookie = String.Empty;
				this.currentState = SelfPasswordResetWizardState.UserNameRequired;
				return;
			}

			// Indices 0 to 7 must match the element order in SaveControlState.
			this.currentState = (SelfPasswordResetWizardState)arrayState[0];
			this.cookie = (string)arrayState[1];
			// Without a cookie no server session exists, so the saved step is discarded; the
			// remaining fields are still restored.
			if (String.IsNullOrEmpty(cookie))
			{
				this.currentState = SelfPasswordResetWizardState.UserNameRequired;
			}
			this.isSmsCodeSent = (bool)arrayState[2];
			this.isEmailCodeSent = (bool)arrayState[3];
			this.currentQuestionIndex = (int)arrayState[4];
			this.requestKeyFromUrl = (string)arrayState[5];
			this.requestKey = (string)arrayState[6];
			this.responseKey = (string)arrayState[7];
		}

		protected override object SaveControlState()
		{
			// Element order here defines the indices LoadControlState reads; changing one requires
			// changing the other.
			object[] arrayState = new object[] {
				this.currentState,
				this.cookie,
				this.isSmsCodeSent,
				this.isEmailCodeSent,
				this.currentQuestionIndex,
				this.requestKeyFromUrl,
				this.requestKey,
				this.responseKey
			};
			return arrayState;
		}

		#endregion // ControlState serialization

		#endregion // View state

		#region Properties

		private PssInterop.IAdmSelfPasswordResetManager PasswordResetManager
		{
			get
			{
				// Fetches the manager only once per request and only when a session cookie exists;
				// otherwise it returns the cached field, which is null on a fresh request, and
				// callers treat null as "go back to the username step".
				if (passwordResetManager == null && !String.IsNullOrEmpty(cookie))
				{
					IAdmSelfPasswordResetManagerFactory managerFactory = GetSelfPasswordResetManagerFactory();
					return passwordResetManager = managerFactory.GetManager(cookie);
				}
				return passwordResetManager;
			}
		}

		private PssInterop.IAdmSelfPasswordResetManager4 PasswordResetManager4
		{
			get
			{
				// The 'as' cast fails on managers without the interface, and the ping call throws
				// when the remote side lacks it; either way null is returned, which disables email
				// verification.
				PssInterop.IAdmSelfPasswordResetManager4 manager = PasswordResetManager as PssInterop.IAdmSelfPasswordResetManager4;
				if (manager == null)
				{
					return null;
				}

				try
				{
					((PssInterop.IAdmSelfPasswordResetManager4)manager).PingIAdmSelfPasswordResetManager4();
					return manager;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		private PssInterop.IAdmSelfPasswordResetManager5 PasswordResetManager5
		{
			get
			{
				// Same probe for the interface that provides request-key validation and response
				// keys; null turns off request-key handling.
				PssInterop.IAdmSelfPasswordResetManager5 manager = PasswordResetManager as PssInterop.IAdmSelfPasswordResetManager5;
				if (manager == null)
				{
					return null;
				}

				try
				{
					((PssInterop.IAdmSelfPasswordResetManager5)manager).PingIAdmSelfPasswordResetManager5();
					return manager;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		private UsernameOptions UsernameOptions
		{
			get
			{
				if (this.usernameOptions == null)
				{
					// Built from the request context and sign-in options on first use, then cached
					// for the request.
					this.usernameOptions = UsernameOptions.Create(View.Context, configSection.SignInOptions);
				}
				return this.usernameOptions;
			}
		}

		#endregion // Properties

		#region Helper methods

		#region Bind presenter to view

		private void LoadView()
		{
			// In winlogon mode Cancel only runs client script and gets no server handler;
			// otherwise its server Click redirects to the sign-in page.
			if (IsWinLogonResetPassword())
			{
				View.CancelButton.OnClientClick = GetWinLogonCloseWindowJavascript();
			}
			else
			{
				View.CancelButton.Click += new EventHandler(CancelButton_Click);
			}

			//if start with key
			if (string.IsNullOrEmpty(requestKeyFromUrl))
			{
				// Read only when control state holds no key, so the first key seen stays in
				// effect.
				requestKeyFromUrl = GetRequesKeyFromUrl();
			}

			try
			{
				// Offline use beyond the username step requires request-key support; its absence,
				// or a URL key that fails validation, throws into the catch below and sends the
				// user back to the username step.
				if (this.View.IsOffline && this.currentState != SelfPasswordResetWizardState.UserNameRequired)
				{
					if (this.PasswordResetManager5 == null)
					{
						throw FeatureNotSupportedException.Create(View.Context);
					}

					if (!string.IsNullOrEmpty(requestKeyFromUrl))
					{
						this.PasswordResetManager5.ValidateRequestKey(requestKeyFromUrl);
					}
				}

				// Each Display method shows only its own panel; some change currentState and call
				// LoadView again to jump to another step.
				switch (this.currentState)
				{
					case SelfPasswordResetWizardState.UserNameRequired:
						DisplayUserNameStep();
						break;
					case SelfPasswordResetWizardState.CaptchaRequired:
						DisplayCaptchaStep();
						break;
					case SelfPasswordResetWizardState.SmsVerificationRequired:
						DisplaySmsVerificationStep();
						break;
					case SelfPasswordResetWizardState.EmailVerificationRequired:
						DisplayEmailVerificationStep();
						break;
					case SelfPasswordResetWizardState.QuestionsAndAnswersVerificationRequired:
						DisplayQuestionsAndAnswersVerificationStep();
						break;
					case SelfPasswordResetWizardState.ResetPasswordFormRequired:
						DisplayResetPasswordStep();
						break;
					case SelfPasswordResetWizardState.FinishSuccessfully:
						DisplayFinishStep();
						break;
					default:
						DisplayUserNameStep();
						break;
				}
			}
			catch (Exception error)
			{
				// The error is shown first, then the username panel is rendered, which also clears
				// the session fields.
				DisplayErrorOperationResult(error);
				DisplayUserNameStep();
			}
		}

		/// <summary>
		/// Clearing the cookie and the flags means the next Next click creates a fresh manager and
		/// that codes are sent anew.
		/// </summary>
		private void DisplayUserNameStep()
		{
			this.isSmsCodeSent = false;
			this.isEmailCodeSent = false;
			this.cookie = string.Empty;
			this.currentQuestionIndex = 0;

			// The username is prefilled from the query string only on the initial GET, so a value
			// typed before a postback is kept.
			if (!View.Page.IsPostBack)
			{
				View.UserNameTextBox.Text = View.Context.Request.QueryString[usernameUrlParam];
			}

			View.Title = PssResources.PwdResetWelcomeTitle;

			View.UserNamePanel.Visible = true;
			View.UserNameTextBox.Focus();
			// Autocomplete is off when username disclosure is prevented, and the format validator
			// runs only when only standard usernames are allowed.
			View.UserNameTextBox.AutoCompleteEnabled = !UsernameOptions.PreventUsernameDisclosure;
			View.UserNameExampleLabel.Text = this.UsernameOptions.UsernameExampleText;
			View.UserNameRegExpValidator.Enabled = UsernameOptions.OnlyStandardUsernameIsAllowed;

			View.CaptchaPanel.Visible = false;
			View.SmsVerificationPanel.Visible = false;
			View.EmailVerificationPanel.Visible = false;
			View.QuestionsAndAnswersPanel.Visible = false;
			View.ResetPasswordPanel.Visible = false;
			View.FinishPanel.Visible = false;
		}

		private void DisplayCaptchaStep()
		{
			// Without a manager the session is gone, so the method switches to the username step
			// and renders again through LoadView.
			if (this.PasswordResetManager == null)
			{
				this.currentState = SelfPasswordResetWizardState.UserNameRequired;
				this.LoadView();
				return;
			}

			// With captcha off it falls through to the SMS step, whose own check sends the user to
			// the username step if SMS is also off.
			if (!this.PasswordResetManager.CaptchaEnabled)
			{
				this.currentState = SelfPasswordResetWizardState.SmsVerificationRequired;
				this.LoadView();
				return;
			}

			View.Title = PssResources.CaptchaTitle;

			View.UserNamePanel.Visible = false;
			View.CaptchaPanel.Visible = true;
			View.CaptchaControl.CaptchaTextBox.Focus();
			View.SmsVerificationPanel.Visible = false;
			View.EmailVerificationPanel.Visible = false;
			View.QuestionsAndAnswersPanel.Visible = false;
			View.ResetPasswordPanel.Visible = false;
			View.FinishPanel.Visible = false;
		}

		private void DisplaySmsVerificationStep()
		{
			if (this.PasswordResetManager == null)
			{
				this.currentState = SelfPasswordResetWizardState.UserNameRequired;
				this.LoadView();
				return;
			}

			if (!this.PasswordResetManager.SmsVerificationEnabled)
			{
				this.currentState = SelfPasswordResetWizardState.UserNameRequired;
				this.LoadView();
				return;
			}

			// The first display sends the code; redisplays after a wrong code do not resend it.
			if (!this.isSmsCodeSent)
			{
				this.PasswordResetManager.SendVerificationCode();
				isSmsCodeSent = true;
			}

			View.Title = PssResources.VerificationCodeTitle;

			View.UserNamePanel.Visible = false;
			View.CaptchaPanel.Visible = false;
			View.SmsVerificationPanel.Visible = true;
			View.EmailVerificationPanel.Visible = false;
			View.SmsVerificationDescriptionLabel.Text = string.Format(CultureInfo.CurrentCulture,
																	  PssResources.SmsVerificationDescriptionTemplate,
																	  PasswordResetManager.SmsVerificationMobileNumber);
			// The second description label receives the same text as the first.
			View.SmsVerificationDescriptionLabelSm.Text = View.SmsVerificationDescriptionLabel.Text;
			View.SmsVerificationTextBox.Focus();
			View.QuestionsAndAnswersPanel.Visible = false;
			View.ResetPasswordPanel.Visible = false;
			View.FinishPanel.Visible = false;
		}

		private void DisplayEmailVerificationStep()
		{
			// Null when the service lacks email verification support; the wizard then restarts.
			var manager = this.PasswordResetManager4;
			if (manager == null)
			{
				this.currentState = SelfPasswordResetWizardState.UserNameRequired;
				this.LoadView();
				return;
			}

			if (!manager.EmailVerificationEnabled)
			{
				this.currentState = SelfPasswordResetWizardState.UserNameRequired;
				this.LoadView();
				return;
			}

			if (!this.isEmailCodeSent)
			{
				manager.SendEmailVerificationCode();
				isEmailCodeSent = true;
			}

			View.Title = PssResources.EmailVerificationCodeTitle;

			View.UserNamePanel.Visible = false;
			View.CaptchaPanel.Visible = false;
			View.SmsVerificationPanel.Visible = false;
			View.EmailVerificationPanel.Visible = true;
			// For several addresses the list is joined by BuildEmailsForDescription, for example
			// "a, b" and "c" filled into the And template.
			View.EmailVerificationDescriptionLabel.Text = string.Format(CultureInfo.CurrentCulture,
																	  PssResources.EmailVerificationDescriptionTemplate,
																	  BuildEmailsForDescription(manager.EmailVerificationAddresses));
			View.EmailVerificationDescriptionLabelSm.Text = View.EmailVerificationDescriptionLabel.Text;
			View.EmailVerificationTextBox.Focus();
			View.QuestionsAndAnswersPanel.Visible = false;
			View.ResetPasswordPanel.Visible = false;
			View.FinishPanel.Visible = false;
		}

		private void DisplayQuestionsAndAnswersVerificationStep()
		{
			if (this.PasswordResetManager == null)
			{
				this.currentState = SelfPasswordResetWizardState.UserNameRequired;
				this.LoadView();
				return;
			}

			if (!this.PasswordResetManager.QuestionsAndAnswersEnabled)
			{
				this.currentState = SelfPasswordResetWizardState.UserNameRequired;
				this.LoadView();
				return;
			}

			// With no questions to answer this step cannot be completed, so the wizard restarts.
			if (this.PasswordResetManager.NumberQuestionsToAnswer == 0)
			{
				this.currentState = SelfPasswordResetWizardState.UserNameRequired;
				this.LoadView();
				return;
			}

			// Keeps the saved index in range; for example with 3 questions and a saved index of 5
			// the index becomes 2.
			if (this.currentQuestionIndex > this.PasswordResetManager.NumberQuestionsToAnswer - 1)
			{
				this.currentQuestionIndex = this.PasswordResetManager.NumberQuestionsToAnswer - 1;
			}

			View.Title = PssResources.SecurityQuestionsTitle;

			View.UserNamePanel.Visible = false;
			View.CaptchaPanel.Visible = false;
			View.SmsVerificationPanel.Visible = false;
			View.EmailVerificationPanel.Visible = false;
			View.QuestionsAndAnswersPanel.Visible = true;
			View.AnswerTextBox.Focus();
			View.ResetPasswordPanel.Visible = false;
			View.FinishPanel.Visible = false;
			// Shows a one-based position; index 1 of 3 questions fills the template with 2 and 3.
			View.QuestionAndAnswersDescriptionLabel.Text = string.Format(CultureInfo.CurrentCulture,
																		 PssResources.QuestionOutOfTemplate,
																		 currentQuestionIndex + 1,
																		 PasswordResetManager.NumberQuestionsToAnswer);
			View.QuestionAndAnswersDescriptionLabelSm.Text = View.QuestionAndAnswersDescriptionLabel.Text;
			View.QuestionLabel.Text = PasswordResetManager.GetQuestion(currentQuestionIndex);
			// The hint is shown only for case-sensitive answers; otherwise the label is hidden.
			if (PasswordResetManager.AnswersAreCaseSensitive)
			{
				View.AnswerDescriptionLabel.Text = PssResources.AnswerIsCaseSensitive;
			}
			else
			{
				View.AnswerDescriptionLabel.Visible = false;
			}
		}

		private void DisplayResetPasswordStep()
		{
			if (this.PasswordResetManager == null)
			{
				this.currentState = SelfPasswordResetWizardState.UserNameRequired;
				this.LoadView();
				return;
			}

			// Unlock mode requires the manager to report the account as unlockable, and it is
			// never offered offline.
			if (this.CanAccountBeUnlocked() && !this.View.IsOffline)
			{
				View.Title = PssResources.ResetPasswordUnlockAccountTitle;
				View.ResetPasswordDescriptionLabel.Text = PssResources.PssResetPwdUnlockAccountDescription;
				View.ResetPasswordControl.Mode = PssControls.SelfPasswordResetControlMode.ResetPasswordAndUnlockAccount;
			}
			else
			{
				View.Title = PssResources.ResetPasswordTitle;
				View.ResetPasswordDescriptionLabel.Text = PssResources.PssResetPwdDescription;
				View.ResetPasswordControl.Mode = PssControls.SelfPasswordResetControlMode.ResetPasswordOnly;
			}

			View.UserNamePanel.Visible = false;
			View.CaptchaPanel.Visible = false;
			View.SmsVerificationPanel.Visible = false;
			View.EmailVerificationPanel.Visible = false;
			View.QuestionsAndAnswersPanel.Visible = false;
			View.ResetPasswordPanel.Visible = true;
			
			PasswordManagementElement passwordManagementSettings = this.configSection.PasswordManagementSettings;
			View.ResetPasswordControl.CustomMessage = passwordManagementSettings.ResetPasswordCustomMessage.Text;

			// When generation is on, the control is forced to use generated passwords, and a
			// password is generated only while the field is empty, so a redisplay keeps the one
			// already generated.
			if (IsPasswordAutoGenerationEnabled())
			{
				View.ResetPasswordControl.ForceUseGeneratedPasswords = IsPasswordAutoGenerationEnabled();
				if (String.IsNullOrEmpty(View.ResetPasswordControl.Password))
				{
					View.ResetPasswordControl.Password = PasswordResetManager.GeneratePassword();
				}
			}
			else
			{
				View.ResetPasswordControl.Focus();
			}

			// Passes the session cookie to the reset control.
			View.ResetPasswordControl.PssCookie = cookie;

			//request key support
			if (!string.IsNullOrEmpty(requestKeyFromUrl))
			{
				View.ResetPasswordControl.RequestKeyEditor.Enabled = false;
				View.ResetPasswordControl.RequestKeyEditor.Text = requestKeyFromUrl;
			}

			View.FinishPanel.Visible = false;
		}

		private bool CanAccountBeUnlocked()
		{
			try
			{
				// A null manager or one without the interface makes the cast or the ping throw,
				// and any such failure reports the account as not unlockable.
				PssInterop.IAdmSelfPasswordResetManager2 manager_ = (PssInterop.IAdmSelfPasswordResetManager2)PasswordResetManager;

				manager_.PingIAdmSelfPasswordResetManager2();

				return manager_.CanAccountBeUnlocked;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private bool IsPasswordAutoGenerationEnabled()
		{
			try
			{
				// Any failure here, including a null manager, reports auto-generation as off.
				PssInterop.IAdmSelfPasswordResetManager3 manager_ = (PssInterop.IAdmSelfPasswordResetManager3)PasswordResetManager;

				manager_.PingIAdmSelfPasswordResetManager3();

				return manager_.PasswordAutoGenerationEnabled;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private void DisplayFinishStep()
		{
			// Unlike the other steps, finish also hides the title panel.
			View.TitlePanel.Visible = false;
			View.UserNamePanel.Visible = false;
			View.CaptchaPanel.Visible = false;
			View.SmsVerificationPanel.Visible = false;
			View.EmailVerificationPanel.Visible = false;
			View.QuestionsAndAnswersPanel.Visible = false;
			View.ResetPasswordPanel.Visible = false;
			View.FinishPanel.Visible = true;

			// Pending or unlock results set customFinishMessage during the reset submit; a plain
			// successful reset leaves it empty and shows the default text.
			if (!String.IsNullOrEmpty(customFinishMessage))
			{
				View.FinishTextLabel.Text = customFinishMessage;
			}
			else
			{
				View.FinishTextLabel.Text = PssResources.SuccessResetMessage;
			}
			View.FinishStep.ResponseKey = responseKey;
			View.NextButton.Text = PssResources.Finish;
			View.NextButton.Focus();
			// In winlogon mode Finish runs client script; otherwise its click reaches
			// OnFinishPanelSubmit, which redirects.
			if (IsWinLogonResetPassword())
			{
				View.NextButton.OnClientClick = GetWinLogonCloseWindowJavascript();
			}

			View.CancelButton.Visible = false;
		}

		#endregion // Bind presenter to view
		#region Manage DirectoryStuff

		private void OnUserNameSubmit()
		{
			// Turns on the brute-force control's delayed response with an attempt count of 0
			// before the username is checked.
			View.BruteForceProtectionControl.DelayResponseEnabled = true;
			View.BruteForceProtectionControl.AttemptCountForDelayResponse = 0;

			IAdmSelfPasswordResetManagerFactory factory = GetSelfPasswordResetManagerFactory();
			IAdmSelfPasswordResetManagerFactory2 factory2;
			// The extended factory is used only if the cast and the ping both succeed; otherwise
			// the older CreateManager is used, which takes no default domain or username
			// properties.
			try
			{
				factory2 = (IAdmSelfPasswordResetManagerFactory2)factory;
				factory2.PingIAdmSelfPasswordResetManagerFactory2();
			}
			catch (Exception)
			{
				factory2 = null;
			}

			string hint = View.UserNameTextBox.Text;
			string cookie_;
			if (factory2 != null)
			{
				// Creates a new session for the typed username hint and the client host name; the
				// out cookie identifies that session on later postbacks.
				passwordResetManager = factory2.CreateManagerEx(hint, this.UsernameOptions.DefaultDomainName, this.UsernameOptions.UsernameProperties.ToArray(), View.Context.Request.UserHostName, out cookie_);
			}
			else
			{
				passwordResetManager = factory.CreateManager(hint, View.Context.Request.UserHostName, out cookie_);
			}
			// Stored so that control state can bring back the same manager on the next postback.
			cookie = cookie_;
			// Picks the first enabled check in the fixed order captcha, SMS, email, questions; for
			// example with captcha off and SMS on, the next step is SMS, and with none enabled it
			// goes straight to the reset form.
			if (PasswordResetManager.CaptchaEnabled)
			{
				currentState = SelfPasswordResetWizardState.CaptchaRequired;
				return;
			}
			if (PasswordResetManager.SmsVerificationEnabled)
			{
				currentState = SelfPasswordResetWizardState.SmsVerificationRequired;
				return;
			}
			if (IsEmailVerificationEnabled())
			{
				currentState = SelfPasswordResetWizardState.EmailVerificationRequired;
				return;
			}
			if (PasswordResetManager.QuestionsAndAnswersEnabled)
			{
				currentState = SelfPasswordResetWizardState.QuestionsAndAnswersVerificationRequired;
				return;
			}
			currentState = SelfPasswordResetWizardState.ResetPasswordFormRequired;
		}

		/// <summary>
		/// A wrong captcha shows an error and leaves the state unchanged, so the captcha step is
		/// shown again.
		/// </summary>
		private void OnCaptchaSubmit()
		{
			//Valid - push to next state
			if (!View.CaptchaControl.IsValid())
			{
				DisplayErrorOperationResult(PssResources.CaptchaError);
				return;
			}
			if (PasswordResetManager == null)
			{
				currentState = SelfPasswordResetWizardState.UserNameRequired;
				return;
			}
			if (PasswordResetManager.SmsVerificationEnabled)
			{
				currentState = SelfPasswordResetWizardState.SmsVerificationRequired;
				return;
			}
			if (IsEmailVerificationEnabled())
			{
				currentState = SelfPasswordResetWizardState.EmailVerificationRequired;
				return;
			}
			if (PasswordResetManager.QuestionsAndAnswersEnabled)
			{
				currentState = SelfPasswordResetWizardState.QuestionsAndAnswersVerificationRequired;
				return;
			}
			currentState = SelfPasswordResetWizardState.ResetPasswordFormRequired;
		}

		private void OnSmsVerificationSubmit()
		{
			if (PasswordResetManager == null)
			{
				currentState = SelfPasswordResetWizardState.UserNameRequired;
				return;
			}
			string code = View.SmsVerificationTextBox.Text;

			try
			{
				// A wrong code is caught here, not passed to NextButton_Click, so the session is
				// kept and the SMS step is redisplayed with the error.
				PasswordResetManager.CheckVerificationCode(code);
			}
			catch (Exception error)
			{
				DisplayErrorOperationResult(error);
				return;
			}

			if (IsEmailVerificationEnabled())
			{
				currentState = SelfPasswordResetWizardState.EmailVerificationRequired;
				return;
			}

			if (PasswordResetManager.QuestionsAndAnswersEnabled)
			{
				currentState = SelfPasswordResetWizardState.QuestionsAndAnswersVerificationRequired;
				return;
			}
			currentState = SelfPasswordResetWizardState.ResetPasswordFormRequired;
		}

		private void OnEmailVerificationSubmit()
		{
			var manager = this.PasswordResetManager4;
			if (manager == null)
			{
				currentState = SelfPasswordResetWizardState.UserNameRequired;
				return;
			}

			string code = View.EmailVerificationTextBox.Text;
			try
			{
				// A failed email code is handled as the SMS code is: error shown, step repeated.
				manager.CheckEmailVerificationCode(code);
			}
			catch (Exception error)
			{
				DisplayErrorOperationResult(error);
				return;
			}

			if (PasswordResetManager.QuestionsAndAnswersEnabled)
			{
				currentState = SelfPasswordResetWizardState.QuestionsAndAnswersVerificationRequired;
				return;
			}
			currentState = SelfPasswordResetWizardState.ResetPasswordFormRequired;
		}

		private void OnQuestionAndAnswerSubmit()
		{
			if (PasswordResetManager == null)
			{
				currentState = SelfPasswordResetWizardState.UserNameRequired;
				return;
			}
			string answer = View.AnswerTextBox.Text;

			try
			{
				// A wrong answer is caught, so the same question index is asked again.
				PasswordResetManager.AnswerQuestion(currentQuestionIndex, answer);
			}
			catch (Exception error)
			{
				DisplayErrorOperationResult(error);
				return;
			}

			// With 3 questions, correct answers at indices 0 and 1 move to the next question, and
			// the answer at index 2 moves to the reset form.
			if (currentQuestionIndex < PasswordResetManager.NumberQuestionsToAnswer - 1)
			{
				currentQuestionIndex++;
				return;
			}
			currentState = SelfPasswordResetWizardState.ResetPasswordFormRequired;
		}

		private void OnResetPasswordSubmit()
		{
			if (PasswordResetManager == null)
			{
				currentState = SelfPasswordResetWizardState.UserNameRequired;
				return;
			}
			string password;
			// Unlock alone passes a null password to ResetPassword.
			if (View.ResetPasswordControl.SelectedOperation == PssControls.SelfPasswordResetControlOperation.UnlockAccount)
			{
				password = null;
			}
			else
			{
				password = View.ResetPasswordControl.Password;
			}

			//check error info from last operation
			AdsiInterop.IAdmLastOperationOps operationOps = (AdsiInterop.IAdmLastOperationOps)PasswordResetManager;

			//request-key support
			this.requestKey = View.ResetPasswordControl.RequestKeyEditor.Text;
			// Set only when the key was both validated and applied; the response key is requested
			// only in that case.
			bool requestKeyWasUsed = false;
			PssInterop.IAdmSelfPasswordResetManager5 manager5 = this.PasswordResetManager5;
			// The key is used only when the manager supports it and the editor is not empty; a bad
			// or unsupported key stops the submit offline but is only logged online, and the reset
			// continues without it.
			if (manager5 != null && !String.IsNullOrEmpty(requestKey))
			{
				try
				{
					manager5.ValidateRequestKey(requestKey);
					manager5.SetRequestKey(requestKey);
					requestKeyWasUsed = true;
				}
				catch (System.FormatException error)
				{
					if (this.View.IsOffline)
					{
						this.View.ResetPasswordControl.ShowInvalidRequestKeyMessage(PssResources.IncorrectRequestKeyFormatMessage);
						this.currentState = SelfPasswordResetWizardState.ResetPasswordFormRequired;
						return;
					}

					Logger.Log(MessageType.Error, error);
				}
				catch (NotSupportedException error)
				{
					if (this.View.IsOffline)
					{
						this.View.ResetPasswordControl.ShowInvalidRequestKeyMessage(error.Message);
						return;
					}

					Logger.Log(MessageType.Error, error);
				}
			}

			OperationResult operationResult;
			try
			{
				// Last-operation details are read in both branches so the displayed result carries
				// them; on failure the password field is cleared.
				PasswordResetManager.ResetPassword(password);
				IAdmOperationInfo operationInfo = AdsiHelper.GetLastOperationInfo(operationOps);
				operationResult = OperationResult.CreateSuccessOperationResult(operationInfo);
				if (requestKeyWasUsed)
				{
					this.responseKey = manager5.GetResponseKey();
				}
			}
			catch (Exception error)
			{
				IAdmOperationInfo operationInfo = AdsiHelper.GetLastOperationInfo(operationOps);
				operationResult = OperationResult.CreateErrorOperationResult(error, operationInfo);
				View.ResetPasswordControl.Password = String.Empty;
			}

			View.Page.DisplayResult(operationResult);

			// Success and Pending both go to the finish step with messages picked per operation;
			// on Error the state stays at the reset form.
			if (operationResult.ResultType != OperationResultType.Error)
			{
				currentState = SelfPasswordResetWizardState.FinishSuccessfully;
				if (View.ResetPasswordControl.SelectedOperation == PssControls.SelfPasswordResetControlOperation.UnlockAccount)
				{
					if (operationResult.ResultType == OperationResultType.Pending)
					{
						customFinishMessage = PssResources.PssSuspendedUnlockAccount;
					}
					else
					{
						customFinishMessage = PssResources.PssSuccessUnlockAccount;
					}
				}
				else
				{
					if (operationResult.ResultType == OperationResultType.Pending)
					{
						customFinishMessage = PssResources.SuspendedResetMessage;
					}
				}
			}
		}

		private void OnFinishPanelSubmit()
		{
			string url = GetOriginalPageUrl("~/SignIn.aspx", null);
			// Passing false to Redirect lets the request finish normally instead of being ended at
			// once.
			View.Context.Response.Redirect(url, false);
		}

		#endregion // ManageDirectory stuff
		#region Exception handling

		/// <summary>
		/// The nearest service is cast to its fourth interface; if getting the factory fails, the
		/// error is rethrown as FeatureNotSupportedException naming the service host.
		/// </summary>
		private IAdmSelfPasswordResetManagerFactory GetSelfPasswordResetManagerFactory()
		{
			AdsiInterop.PersistentObjects.IAdmService4 nearestService = (AdsiInterop.PersistentObjects.IAdmService4)GetNearestService();
			try
			{
				return nearestService.GetSelfPasswordResetManagerFactory();
			}
			catch (Exception error)
			{
				string serviceHostName = ((AdsiInterop.PersistentObjects.IAdmService)nearestService).DnsHostName;
				string message = string.Format(CultureInfo.CurrentCulture, PssResources.ErrorPssNotSupportedTemplate, serviceHostName);
				throw new FeatureNotSupportedException(message, error);
			}
		}

		private string GetRequesKeyFromUrl()
		{
			return View.Context.Request.QueryString[requestKeyUrlParam];
		}

		private AdsiInterop.PersistentObjects.IAdmService GetNearestService()
		{
			// COM failures while finding a service are logged and rethrown as
			// FeatureNotSupportedException carrying a connection message.
			try
			{
				return AdaxesServiceFactory.Instance.GetNearestService(this.View.Context);
			}
			catch (COMException error)
			{
				FeatureNotSupportedException err = new FeatureNotSupportedException(PssResources.ErrorConnectNearestService, error);
				Logger.Log(MessageType.Error, err);
				throw err;
			}
		}

		/// <summary>
		/// Falls back to the NA text so that building an error message cannot fail just because the
		/// host is unreachable.
		/// </summary>
		private string GetNearestServiceHostName()
		{
			try
			{
				return this.GetNearestService().DnsHostName;
			}
			catch (Exception)
			{
				return PssResources.NA;
			}
		}

		/// <summary>
		/// Known reset-failure reasons map to fixed messages; other reasons and other exceptions
		/// show the exception's own message, and CookieExpired also resets the wizard to the
		/// username step.
		/// </summary>
		private string GetExceptionDisplayErrorMessage(Exception e)
		{
			SelfPasswordResetException pssException = e as SelfPasswordResetException;
			if (pssException != null)
			{
				string userName;
				switch (pssException.Reason)
				{
					case SelfPasswordResetExceptionReason.AccountIsBlocked:
						return PssResources.ErrorAccountBlocked;
					case SelfPasswordResetExceptionReason.UserIsNotEnrolled:
						return PssResources.ErrorAccountNotEnrolled;
					case SelfPasswordResetExceptionReason.SmsSettingsNotConfigured:
						return string.Format(CultureInfo.CurrentCulture, PssResources.ErrorSmsSettingsNotConfiguredTemplate, GetNearestServiceHostName());
					case SelfPasswordResetExceptionReason.MobileNumberIsNotSpecified:
						return PssResources.ErrorNoMobileNumber;
					case SelfPasswordResetExceptionReason.CookieExpired:
						currentState = SelfPasswordResetWizardState.UserNameRequired;
						return PssResources.ErrorSelfPwdSessionExpired;
					case SelfPasswordResetExceptionReason.UserDoesNotExist:
						userName = View.UserNameTextBox.Text;
						// With an empty username field the exception's message is shown instead of
						// the template.
						if (!string.IsNullOrEmpty(userName))
						{
							return string.Format(CultureInfo.CurrentCulture, PssResources.ErrorUserDoesNotExist, userName);
						}
						else
						{
							return e.Message;
						}
					case SelfPasswordResetExceptionReason.AccountIsDisabled:
						return PssResources.ErrorYourAccountDisabled;
					case SelfPasswordResetExceptionReason.AccountIsExpired:
						return PssResources.ErrorYourAccountExpired;
				}
			}

			return e.Message;
		}

		private void DisplayErrorOperationResult(Exception e)
		{
			// convert exception into string for displaying
			string errorMessage = GetExceptionDisplayErrorMessage(e);
			DisplayErrorOperationResult(errorMessage);
		}

		/// <summary>
		/// Every error, whether from an exception or from text, is shown through the page as an
		/// Error result.
		/// </summary>
		private void DisplayErrorOperationResult(string errorMessage)
		{
			OperationResult operationResult = new OperationResult(errorMessage, OperationResultType.Error);

			View.Page.DisplayResult(operationResult);
		}

		#endregion // Exception handling

		#region Winlogon support

		private bool IsWinLogonResetPassword()
		{
			return View.Context.Request.QueryString[winlogonUrlParamName] == "1";
		}

		private static string GetWinLogonCloseWindowJavascript()
		{
			// Navigates to the close URL and returns false, which cancels the postback.
			return "window.document.location.href='" + closeBrowserWindowUrl + "'; return false;";
		}

		#endregion // Winlogon support

		/// <summary>
		/// False whenever the manager lacks the email interface, so the step chains skip email.
		/// </summary>
		private bool IsEmailVerificationEnabled()
		{
			PssInterop.IAdmSelfPasswordResetManager4 manager = PasswordResetManager4;
			if (manager == null)
			{
				return false;
			}

			return manager.EmailVerificationEnabled;
		}

		/// <summary>
		/// An empty array gives NA and one address is returned as is; for ["a","b","c"] the loop
		/// builds "a, b" and the template joins it with "c".
		/// </summary>
		private static string BuildEmailsForDescription(string[] emailAddresses)
		{
			if (emailAddresses.Length == 0)
			{
				return PssResources.NA;
			}

			if (emailAddresses.Length == 1)
			{
				return emailAddresses[0];
			}

			StringBuilder emailsString = new StringBuilder();
			for (int i = 0; i < emailAddresses.Length - 1; ++i)
			{
				if (i != 0)
				{ //add separator
					emailsString.Append(", ");
				}

				emailsString.Append(emailAddresses[i]);
			}

			return string.Format(CultureInfo.CurrentCulture, PssResources.AndTemplate, emailsString, emailAddresses[emailAddresses.Length - 1]);
		}

		#endregion // Helper methods

		#region Event handlers

		#region Page related event handlers

		/// <summary>
		/// Cancel is not wired here because its behavior depends on winlogon mode, which LoadView
		/// decides.
		/// </summary>
		private void View_Init(object sender, EventArgs args)
		{
			View.NextButton.Text = PssResources.NextBtnText;
			View.NextButton.Click += new EventHandler(NextButton_Click);
			View.ResendSmsVerificationCodeLinkButton.Click += new EventHandler(ResendSmsVerificationCodeLinkButton_Click);
			View.ResendEmailVerificationCodeLinkButton.Click += new EventHandler(ResendEmailVerificationCodeLinkButton_Click);
		}

		private void View_Load(object sender, EventArgs args)
		{
			// Renders the step restored from control state; click handlers run after this and may
			// render again.
			this.LoadView();
		}

		#endregion // Page related event handlers
		#region Control event handlers

		private void NextButton_Click(object sender, EventArgs args)
		{
			// With failed validators the step already rendered in Load stays as it is.
			if (!View.Page.IsValid)
			{
				return;
			}

			try
			{
				switch (currentState)
				{
					case SelfPasswordResetWizardState.UserNameRequired:
						OnUserNameSubmit();
						break;
					case SelfPasswordResetWizardState.CaptchaRequired:
						OnCaptchaSubmit();
						break;
					case SelfPasswordResetWizardState.SmsVerificationRequired:
						OnSmsVerificationSubmit();
						break;
					case SelfPasswordResetWizardState.EmailVerificationRequired:
						OnEmailVerificationSubmit();
						break;
					case SelfPasswordResetWizardState.QuestionsAndAnswersVerificationRequired:
						OnQuestionAndAnswerSubmit();
						break;
					case SelfPasswordResetWizardState.ResetPasswordFormRequired:
						OnResetPasswordSubmit();
						break;
					case SelfPasswordResetWizardState.FinishSuccessfully:
						OnFinishPanelSubmit();
						break;
					default:
						currentState = SelfPasswordResetWizardState.UserNameRequired;
						break;
				}
			}
			catch (Exception error)
			{
				// When brute-force protection asks for a generic message, every failure at the
				// username step shows the same text, whatever the cause.
				if (this.currentState == SelfPasswordResetWizardState.UserNameRequired &&
					this.configSection.BruteForceProtection.Enabled &&
					this.configSection.BruteForceProtection.ShowGenericErrorMessage)
				{
					DisplayErrorOperationResult(PssResources.GenericPasswordResetError);
				}
				else
				{
					DisplayErrorOperationResult(error);
				}
				// Any unhandled error restarts the wizard.
				currentState = SelfPasswordResetWizardState.UserNameRequired;
			}

			// Re-renders because the submit handler may have changed currentState after Load had
			// already rendered the old step.
			LoadView();
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			RedirectToOriginalPage("~/SignIn.aspx");
		}

		/// <summary>
		/// Sends another code without changing the sent flag and reports the number the code went
		/// to; errors are shown and the view is reloaded.
		/// </summary>
		private void ResendSmsVerificationCodeLinkButton_Click(object sender, EventArgs e)
		{
			try
			{
				if (PasswordResetManager != null)
				{
					PasswordResetManager.SendVerificationCode();
					string message = string.Format(CultureInfo.CurrentCulture,
												   PssResources.VerificationCodeIsSentTemplate,
												   PasswordResetManager.SmsVerificationMobileNumber);
					OperationResult operatonResult = new OperationResult(message, OperationResultType.Success);
					View.Page.DisplayResult(operatonResult);
				}
			}
			catch (Exception error)
			{
				DisplayErrorOperationResult(error);
				LoadView();
			}
		}

		private void ResendEmailVerificationCodeLinkButton_Click(object sender, EventArgs eventArgs)
		{
			try
			{
				var manager = this.PasswordResetManager4;
				if (manager != null)
				{
					// Resends to all configured addresses, listed in the confirmation with the
					// same joining as the step description.
					manager.SendEmailVerificationCode();
					string message = string.Format(CultureInfo.CurrentCulture,
												   PssResources.VerificationCodeIsSentTemplate,
												   BuildEmailsForDescription(manager.EmailVerificationAddresses));
					OperationResult operatonResult = new OperationResult(message, OperationResultType.Success);
					View.Page.DisplayResult(operatonResult);
				}
			}
			catch (Exception error)
			{
				DisplayErrorOperationResult(error);
				LoadView();
			}
		}
		#endregion // Control event handlers

		#endregion // Event handlers

		/// <summary>
		/// View contract for the wizard; each region groups the controls that belong to one step.
		/// </summary>
		public interface _ISelfPasswordResetFormView : IView2
		{
			#region SelfPasswordResetWizardState: UserNameRequired

			IPanel TitlePanel
			{
				get;
			}

			string Title
			{
				get; set;
			}
			IPanel UserNamePanel
			{
				get;
			}
			ITextBox UserNameTextBox
			{
				get;
			}
			ILabel UserNameExampleLabel
			{
				get;
			}
			IRequiredValidator UserNameRequiredValidator
			{
				get;
			}
			IRegExpValidator UserNameRegExpValidator
			{
				get;
			}

			PssCommon.IBruteForceProtectionControl BruteForceProtectionControl
			{
				get;
			}

			#endregion // SelfPasswordResetWizardState: UserNameRequired

			#region SelfPasswordResetWizardState: CaptchaRequired

			IPanel CaptchaPanel
			{
				get;
			}
			ICaptchaControl CaptchaControl
			{
				get;
			}

			#endregion // SelfPasswordResetWizardState: CaptchaRequired

			#region SelfPasswordResetWizardState: SmsVerificationRequired

			IPanel SmsVerificationPanel
			{
				get;
			}
			ILabel SmsVerificationDescriptionLabel
			{
				get;
			}
			ILabel SmsVerificationDescriptionLabelSm
			{
				get;
			}
			ITextBox SmsVerificationTextBox
			{
				get;
			}
			ILinkButton ResendSmsVerificationCodeLinkButton
			{
				get;
			}

			#endregion // SelfPasswordResetWizardState: SmsVerificationRequired

			#region SelfPasswordResetWizardState: EmailVerificationRequired

			IPanel EmailVerificationPanel
			{
				get;
			}
			ILabel EmailVerificationDescriptionLabel
			{
				get;
			}
			ILabel EmailVerificationDescriptionLabelSm
			{
				get;
			}
			ITextBox EmailVerificationTextBox
			{
				get;
			}
			ILinkButton ResendEmailVerificationCodeLinkButton
			{
				get;
			}

			#endregion // SelfPasswordResetWizardState: EmailVerificationRequired

			#region SelfPasswordResetWizardState: QuestionsAndAnswersVerificationRequired

			IPanel QuestionsAndAnswersPanel
			{
				get;
			}
			ILabel QuestionAndAnswersDescriptionLabel
			{
				get;
			}
			ILabel QuestionAndAnswersDescriptionLabelSm
			{
				get;
			}
			ILabel QuestionLabel
			{
				get;
			}
			ITextBox AnswerTextBox
			{
				get;
			}
			ILabel AnswerDescriptionLabel
			{
				get;
			}

			#endregion // SelfPasswordResetWizardState: QuestionsAndAnswersVerificationRequired

			#region SelfPasswordResetWizardState: ResetPasswordFormRequired

			IPanel ResetPasswordPanel
			{
				get;
			}
			ILabel ResetPasswordDescriptionLabel
			{
				get;
			}
			PssControls.ISelfPasswordResetControl ResetPasswordControl
			{
				get;
			}

			#endregion // SelfPasswordResetWizardState: ResetPasswordFormRequired

			#region SelfPasswordResetWizardState: FinishSuccessfully

			IPanel FinishPanel
			{
				get;
			}
			ILabel FinishTextLabel
			{
				get;
			}

			#endregion // SelfPasswordResetWizardState: FinishSuccessfully

			IButton CancelButton
			{
				get;
			}
			IButton NextButton
			{
				get;
			}

			PssControls.ISelfPasswordResetFinishControl FinishStep
			{
				get;
			}

			/// <summary>
			/// When true, steps after the username require request-key support, and unlock mode is
			/// never offered.
			/// </summary>
			bool IsOffline
			{
				get;
				set;
			}

		}
	}
}
