/*
 * Runs the sign-in page. The constructor hooks the page's Init and Load events. On load the
 * presenter sets up the controls from the configuration section and the lazily built username
 * options. On the first request it fills in the user name and can sign in at once from
 * query-string values. A sign-in attempt hands a nested validator to the brute-force protection
 * control. That validator's Validate turns password-expired and must-change failures into flags,
 * so SignIn can redirect to the change-password page instead of showing an error. Success stores a
 * remembered user-name cookie and then hands off to the base presenter.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Common.Controls.BruteForceProtection;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Resources;
using Daldalio.Adaxes.Web.Utils;


namespace Daldalio.Adaxes.Web.Authentication.Pages
{
	/// <summary>
	/// Implements SignInPage functionality.
	/// </summary>
	public class SignInPagePresenter : AuthenticationPagePresenter<SignInPagePresenter._ISignInPage>
	{
		#region ISignInPage Members

		/// <summary>
		/// Defines the sign in page interface to be implemented by the ASPX page.
		/// </summary>
		public interface _ISignInPage : IPage
		{
			#region Controls

			/// <summary>
			/// The Sign In panel.
			/// </summary>
			IPanel SignInPanel { get; }

			/// <summary>
			/// Text box for entering user name.
			/// </summary>
			ITextBox UsernameTextBox { get; }

			/// <summary>
			/// The label with username example.
			/// </summary>
			ILabel UsernameExampleLabel { get; }

			/// <summary>
			/// Makes UsernameTextBox required.
			/// </summary>
			IRequiredValidator UsernameRequiredValidator { get; }

			/// <summary>
			/// Checks user name pattern.
			/// </summary>
			IRegExpValidator UsernameRegExpValidator { get; }

			/// <summary>
			/// Text box for entering user password.
			/// </summary>
			ITextBox PasswordTextBox { get; }
			
			/// <summary>
			/// The Forgot Password panel.
			/// </summary>
			IPanel ForgotPasswordPanel { get; }

			/// <summary>
			/// Link to the forgotten password self-help Web page.
			/// </summary>
			IHyperLink ForgotPasswordLink { get; }

			/// <summary>
			/// Represents Brute Force Protection control.
			/// </summary>
			IBruteForceProtectionControl BruteForceProtectionControl { get; }

			/// <summary>
			/// Implements user authentication.
			/// </summary>
			IButton SignInButton { get; }

			#endregion
		}

		#endregion

		#region Constants

		/// <summary>
		/// Lifetime in days of the remembered user-name cookie. SucceedAuthentication passes it to
		/// AddDays, so a sign-in now yields a cookie that expires 60 days later.
		/// </summary>
		private const int cookieUserNameTimeout  = 60;

		/// <summary>
		/// Cookie name written in SucceedAuthentication and read in LoadView on a first request
		/// without a userName query parameter.
		/// </summary>
		internal const string UserNameCookieName = ".USERNAME";
		#endregion

		#region Variables

		/// <summary>
		/// Source of the sign-in, brute-force protection and password self-service settings; the
		/// constructor rejects null, so it is never null afterwards.
		/// </summary>
		private WebInterfaceSection configSection;

		/// <summary>
		/// Backing field for the UsernameOptions property; it stays null until first read.
		/// </summary>
		private UsernameOptions usernameOptions;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the SignInPagePresenter class.
		/// </summary>
		/// <param name="view">The SignIn page.</param>
		public SignInPagePresenter(_ISignInPage view)
            : this(view, WebInterfaceSection.ReadOnlyInstance)
        {
        }

	    /// <summary>
	    /// Lets a caller supply the configuration section; the public constructor passes the shared
	    /// read-only instance. A null section throws before any event handler is attached.
	    /// </summary>
	    internal SignInPagePresenter(_ISignInPage view, WebInterfaceSection configSection) : base(view)
	    {
	        if (configSection == null)
	        {
	            throw new ArgumentNullException("configSection");
	        }
            this.configSection = configSection;

            // Init attaches the sign-in button handler and Load configures the controls, so the
            // button is wired before any postback click event is raised.
            View.Init += View_Init;
            View.Load += View_Load;
	    }
		#endregion

		#region Methods

	    /// <summary>
		/// Redirects a user, who successfully signed in, to the main page.
		/// </summary>
		protected override void SucceedAuthentication(NetworkCredential credentials)
		{
            // With username-disclosure prevention on, no cookie is written, so the next visitor
            // sees an empty user-name box.
            if (!UsernameOptions.PreventUsernameDisclosure)
            {
                // Remember user name
                string value = HttpUtility.UrlEncode(View.UsernameTextBox.Text);
                // The value is URL-encoded here and decoded with UrlDecode when LoadView reads it
                // back.
                HttpCookie cok = new HttpCookie(UserNameCookieName, value);
                cok.Expires = DateTime.Now.AddDays(cookieUserNameTimeout);
                // Scopes the cookie to the current application's path, and HttpOnly on the next
                // line hides it from page script.
                cok.Path = HtmlUtils.GetCurrentAppCookiePath(View.Context, true);
                cok.HttpOnly = true;
                View.Context.Response.Cookies.Add(cok);
            }
			// The cookie is added to the response before the base authentication handling runs.
			base.SucceedAuthentication(credentials);
		}

        /// <summary>
        /// Built once per presenter from the HTTP context and the SignInOptions of the
        /// configuration section; later reads return the cached object.
        /// </summary>
        private UsernameOptions UsernameOptions
        {
            get
            {
                if (usernameOptions == null)
                {
                    usernameOptions = UsernameOptions.Create(View.Context, configSection.SignInOptions);
                }
                return usernameOptions;
            }
        }

        private void LoadView()
        {
            if (UsernameOptions.PreventUsernameDisclosure)
            {
                // Turns off browser autocomplete so earlier user names are not offered when
                // disclosure prevention is on.
                View.UsernameTextBox.AutoCompleteEnabled = false;
            }
            View.UsernameExampleLabel.Text = UsernameOptions.UsernameExampleText; 

            // The pattern check runs only when just standard user names are allowed; otherwise any
            // non-empty name passes to sign-in.
            View.UsernameRegExpValidator.Enabled = UsernameOptions.OnlyStandardUsernameIsAllowed;  

            View.ForgotPasswordPanel.Visible = configSection.PasswordSelfServiceComponent.Enabled;

			View.BruteForceProtectionControl.Configure(configSection.BruteForceProtection);
		    // This must follow Configure: it overrides the configured security-question setting
		    // whenever the service cannot support it.
		    if (!CredentialChecker.DoesServiceSupportSignInSecurityQuestion(View.Context))
		    {
		        View.BruteForceProtectionControl.SecurityQuestionEnabled = false;
		    }

		    // Prefilling, query-string sign-in and error display happen only on the first GET, not
		    // on postbacks.
		    if (!View.IsPostBack)
			{
				string userName = QueryStringUtils.GetStringParameter(View.Context, "userName");
				if (!String.IsNullOrEmpty(userName))
				{
					// A null password skips the attempt, while an empty one still tries. The true
					// flag lets the password be forwarded in the URL if a change-password redirect
					// follows.
					string password = QueryStringUtils.GetStringParameter(View.Context, "password");
					if (password != null)
					{
						SignIn(userName, password, true);
					}
					// Set after SignIn, so the name stays in the box when the automatic attempt
					// fails.
					View.UsernameTextBox.Text = userName;
				}
				else
				{
					// User name remember support
					HttpCookie cookie = View.Context.Request.Cookies.Get(UserNameCookieName);
					// A missing cookie leaves the box empty; a present one fills it with the
					// decoded name.
					View.UsernameTextBox.Text = cookie == null ? String.Empty : HttpUtility.UrlDecode(cookie.Value); 
				}

				// check whether user was redirected here because some error
				string error = View.Context.Request.QueryString["error"];
				// A non-empty error parameter is shown as an error result, for example after
				// another page sends the user back here.
				if (!String.IsNullOrEmpty(error))
				{
					OperationResult operationResult = new OperationResult(error, OperationResultType.Error);
					View.DisplayResult(operationResult);
				}
			}

		    // With disclosure prevention the link goes straight to the reset page. Otherwise it is
		    // a javascript URL that reads the box's current value at click time. For example, with
		    // an app root of /app it navigates to /app/SelfPasswordReset.aspx?userName= followed
		    // by the typed text.
		    if (UsernameOptions.PreventUsernameDisclosure)
            {
                View.ForgotPasswordLink.NavigateUrl = "~/SelfPasswordReset.aspx";
            }
            else
            {
                // The doubled braces produce literal braces in String.Format, so the generated
                // script keeps its block delimiters.
                View.ForgotPasswordLink.NavigateUrl = String.Format(CultureInfo.InvariantCulture, 
                    "javascript:{{window.location.href='{0}?{1}='+$get('{2}').value}}",
                    View.Page.ResolveUrl("~/SelfPasswordReset.aspx"), 
                    "userName",
                    View.UsernameTextBox.ClientID
                    );
            }
        }

		/// <summary>
		/// Performs sign in.
		/// </summary>
		private bool SignIn(string username, string password, bool setPwdToUrl)
		{
		    // A new validator per attempt, so flags and credential from earlier attempts never
		    // carry over.
		    SignInBruteForceProtectionValidator validator = new SignInBruteForceProtectionValidator();
		    try
		    {
		        View.BruteForceProtectionControl.Validate(username, password, validator);
		    }
		    catch (ValidationIncompleteException)
		    {
		        // An incomplete validation hides the sign-in panel and puts the entered password
		        // back in the password box, returning false without a message.
		        View.SignInPanel.Visible = false;
                View.PasswordTextBox.Text = password;
                return false;
		    }
		    catch (InvalidCaptchaException)
		    {
		        // CAPTCHA and security-answer failures return false without adding a message here.
		        return false;
		    }
            catch (InvalidSecurityAnswerException)
            {
                return false;
            }
		    catch (LogonFailureException ex)
		    {
		        string message = null;
                // Generic mode applies only when brute-force protection is enabled and its
                // generic-message option is on. Every logon failure reason then gets the same
                // text.
                if (configSection.BruteForceProtection.Enabled && configSection.BruteForceProtection.ShowGenericErrorMessage)
		        {
		            message = Strings.GenericLoginError;
		        }
		        else
		        {
		            // Reasons not listed, including any that the validator rethrows, fall to the
		            // default mismatch message.
		            switch (ex.Reason)
		            {
		                case LogonFailureReason.InvalidCredentials:
		                    message = BuildInvalidCredentialsErrorMessage(ex);
		                    break;
		                case LogonFailureReason.AccountDisabled:
                            message = Strings.AccountDisabledContactAdmin;
		                    break;
		                case LogonFailureReason.AccountLockedOut:
		                    message = BuildLockedAccountErrorMessage(ex, username);
		                    break;
		                case LogonFailureReason.AccountExpired:
                            message = Strings.AccountExpiredContactAdmin;
                            break;
		                case LogonFailureReason.LogonTimeIncorrect:
		                    message = Strings.YouNotAllowedLogonTime;
		                    break;
		            case LogonFailureReason.UsernameIsAmbiguous:
                        message = Strings.UsernameIsAmbiguous;
		                    break;
                    default:
                        message = Strings.ErrorLoginPasswordNotMatch;
		                    break;
		            }
		        }

		        if (message != null)
		        {
		            OperationResult expireResult = new OperationResult(message, OperationResultType.Error);
		            // Marked as safe HTML because the locked-account message can contain an anchor
		            // tag and non-breaking spaces.
		            expireResult.ResultMessageContainsSafeHtml = true;
		            View.DisplayResult(expireResult);
		        }

                return false;
		    }
            catch (Exception ex)
            {
                // Any other exception becomes a generic error result and the attempt counts as
                // failed.
                OperationResult result = OperationResult.CreateErrorOperationResult(ex, null);
                View.DisplayResult(result);
                return false;
            }

            // A null credential without an exception means the validator recorded an expired or
            // must-change password. Expired takes precedence; if neither flag is set, nothing is
            // shown and false is returned.
            if (validator.Credential == null)
		    {
                if (validator.PasswordExpired)
                {
                    RedirectToChangePasswordPage(username, password, setPwdToUrl, Strings.PasswordExpiredMustBeChanged);
                }
                else if (validator.PasswordMustBeChanged)
                {
                    RedirectToChangePasswordPage(username, password, setPwdToUrl, Strings.ChangePasswordMessage);
                }
                return false;
            }

            // Only a non-null credential reaches success handling, and only this path returns
            // true.
            SucceedAuthentication(validator.Credential);
		    return true;
		}

	    /// <summary>
	    /// AdditionalInfo is read as a boxed int of attempts left. For 3, the result is the base
	    /// text, a space and the template formatted with 3. For 1, the singular sentence is used.
	    /// For zero, negative or non-int values, only the base text is returned, because the
	    /// InvalidCastException is swallowed.
	    /// </summary>
	    private static string BuildInvalidCredentialsErrorMessage(LogonFailureException logonFailureException)
	    {
            StringBuilder builder = new StringBuilder(Strings.ErrorLoginPasswordNotMatch);
            if (logonFailureException.AdditionalInfo != null)
            {
                try
                {
                    int attemptsLeft = (int)logonFailureException.AdditionalInfo;
                    if (attemptsLeft > 0)
                    {
                        builder.Append(' ');

                        if (attemptsLeft == 1)
                        {
                            builder.Append(Strings.LockAccountInvalidAttempt);
                        }
                        else
                        {
                            builder.AppendFormat(CultureInfo.CurrentCulture, Strings.LockAccountInvalidAttemptsTemplate, attemptsLeft);
                        }
                    }
                }
                catch (InvalidCastException)
                {
                }
            }

            return builder.ToString();
	    }

        private string BuildLockedAccountErrorMessage(LogonFailureException logonFailureException, string username)
        {
			// When self-unlock is allowed, an unlock link is added and any lockout duration is
			// ignored.
			StringBuilder builder = new StringBuilder(Strings.AccountLockOut);

            bool selfUnlockEnabled = IsSelfUnlockEnabledForUser(username);
            if (selfUnlockEnabled)
			{
				builder.Append("&nbsp;&nbsp;");
			    // The user name is passed to UrlBuilder as a userName parameter of the reset page
			    // URL.
			    string url = UrlBuilder.BuildUrl(
                    "~/SelfPasswordReset.aspx", 
                    "userName", username
                    );
                builder.AppendFormat(
                    CultureInfo.CurrentCulture, 
                    "<a href=\"{0}\" class=\"{1}\">{2}</a>",
                    View.ResolveUrl(url),
                    "normal",
                    Strings.UnlockAccount
                    );
            }
            else if (logonFailureException.AdditionalInfo != null)
            {
                try
                {
                    // AdditionalInfo is read as a TimeSpan; a negative span adds nothing and a
                    // non-TimeSpan value is swallowed below.
                    TimeSpan lockoutDuration = (TimeSpan)logonFailureException.AdditionalInfo;
                    if (lockoutDuration >= TimeSpan.Zero)
                    {
                        builder.Append(' ');

                        // The cast truncates toward zero. For example, 90 seconds gives
                        // TotalMinutes 1.5, which becomes 1 and uses the singular sentence, as 0
                        // does. Ten minutes uses the template with 10.
                        int durationInMinutes = (int)lockoutDuration.TotalMinutes;
                        if (durationInMinutes == 0 || durationInMinutes == 1)
                        {
                            builder.Append(Strings.PleaseTryAfterMinute);
                        }
                        else
                        {
                            builder.AppendFormat(
                                CultureInfo.CurrentCulture,
                                Strings.PleaseTryAfterMinutesTemplate,
                                durationInMinutes
                                );
                        }
                    }
                }
                catch (InvalidCastException)
                {
                }   
            }

            return builder.ToString();
        }

        private bool IsSelfUnlockEnabledForUser(string username)
        {
		    try
		    {
		        // Reads the shared read-only configuration, not the presenter's configSection.
		        if (!WebInterfaceSection.ReadOnlyInstance.PasswordSelfServiceComponent.Enabled)
                {
                    return false;
                }

                IAdmService4 service = (IAdmService4)AdaxesServiceFactory.Instance.GetNearestService(View.Context);
                IAdmSelfPasswordResetManagerFactory3 factory = (IAdmSelfPasswordResetManagerFactory3)service.GetSelfPasswordResetManagerFactory();
                factory.PingIAdmSelfPasswordResetManagerFactory3();

                string managerName;
                // The out name identifies the manager for release. The inner finally releases it
                // even when the unlock query throws.
                IAdmSelfPasswordResetManager3 manager = (IAdmSelfPasswordResetManager3)factory.CreateManagerEx(
			            username, UsernameOptions.DefaultDomainName, UsernameOptions.UsernameProperties.ToArray(),
                        View.Context.Request.UserHostName, out managerName);
			    try
			    {
                    manager.PingIAdmSelfPasswordResetManager3();
                    return manager.CanAccountBeUnlocked;
			    }
			    finally
			    {
			        factory.ReleaseManager(managerName);
			    }
		    }
		    catch (Exception)
		    {
		        // Any failure reaching the service or manager hides the unlock link instead of
		        // failing the sign-in page.
		        return false;
		    }
        }
        
        private void RedirectToChangePasswordPage(string username, string password, bool addPwdToUrl, string message)
        {
            try
            {
                IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(View.Context);
                // Fetches the RootDSE object without authentication before redirecting. A
                // COMException from this, for example when the service is unreachable, is shown as
                // an error instead of redirecting.
                AdmObjectFactory.GetObject<IAdmTop>(
                    service.Backend.GetRootDsePath(), null, ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION, service
                    );

                // A warning result is displayed before the redirect to the change-password page.
                View.DisplayResult(new OperationResult(message, OperationResultType.Warning));
                NameValueCollection args = new NameValueCollection();
                // The user name is forwarded only without disclosure prevention. The password is
                // forwarded only for query-string sign-ins, where addPwdToUrl is true.
                if (!UsernameOptions.PreventUsernameDisclosure)
                {
                    args.Add("userName", username);
                }
                if (addPwdToUrl)
                {
                    args.Add("password", password);
                }

                // A non-empty ReturnUrl is passed on, so the change-password page can continue to
                // the originally requested page.
                string returnUrl = View.Context.Request.QueryString["ReturnUrl"];
				if (!string.IsNullOrEmpty(returnUrl))
					args.Add("ReturnUrl", returnUrl);
				
				// Redirect
                string url = UrlBuilder.BuildUrl("~/ChangePassword.aspx", args);
                View.Context.Response.Redirect(url);
            }
            catch (COMException ex)
            {
                string msg;
                // Win32 error 1326 is converted to its HRESULT form and mapped to the
                // no-connection message; any other code embeds the exception text in a template.
                if (ex.ErrorCode == ComHresult.FromWin32(1326))
                {
                    msg = Strings.ErrorCanNotLogonPasswordExpiresNoConnection;
                }
                else
                {
                    string unformattedMessage = ExceptionHelper.FormatMessage(
                        Strings.ErrorCanNotLogonPasswordExpiresCustomTemplate, 
                        ex.Message);
                    msg = FormattedMessageUtils.EnsureAccuracy(unformattedMessage);
                }
                OperationResult expireResult = new OperationResult(msg, OperationResultType.Error);
                View.DisplayResult(expireResult);
            }
        }
		#endregion

		#region Event Handlers

		/// <summary>
		/// Performs page initialization.
		/// </summary>
		private void View_Init(object sender, EventArgs eventArgs)
		{
			// Attached during Init so the click event is handled in the same request's postback
			// processing.
			View.SignInButton.Click += (SignInButton_Click);
		}
		
		/// <summary>
		/// Performs loading a sign-in page.
		/// </summary>
		private void View_Load(object sender, EventArgs e)
		{
            LoadView();
		}

		/// <summary>
		/// Performs sign in.
		/// </summary>
		private void SignInButton_Click(object sender, EventArgs eventArgs)
		{
			// Stops when the page validators fail, such as the required or pattern checks on the
			// user name. Button sign-ins pass false, so the password never goes into a URL.
			if (!View.Page.IsValid)
			{
				return;
			}

			SignIn(View.UsernameTextBox.Text, View.PasswordTextBox.Text, false);
		}
		#endregion

        /// <summary>
        /// Holds the outcome of one credential check. On success the credential is stored.
        /// Password-expired and must-change failures set flags instead of propagating, and every
        /// other logon failure is rethrown to SignIn.
        /// </summary>
        private class SignInBruteForceProtectionValidator : IBruteForceProtectionValidator
        {
            private bool passwordExpired;

            private bool passwordMustBeChanged;

            private NetworkCredential credential;

            public void Validate(string username, string password, SecurityQuestionOptions securityQuestionOptions, IHttpContext context)
            {
                if (context == null)
                {
                    throw new ArgumentNullException("context");
                }

                try
                {
                    ValidateCredentialOptions options = new ValidateCredentialOptions();
                    // Builds username options from the shared read-only configuration and the
                    // supplied context, independent of the presenter's cached options.
                    UsernameOptions usernameOptions = UsernameOptions.Create(context, WebInterfaceSection.ReadOnlyInstance.SignInOptions);
                    options.UsernameOptions = usernameOptions;
                    options.SecurityQuestionOption = securityQuestionOptions;
                    credential = AuthenticationUtils.SignIn(username, password, options, context);
                }
                catch (LogonFailureException ex)
                {
                    switch (ex.Reason)
                    {
                        case LogonFailureReason.PasswordExpired:
                            passwordExpired = true;
                            break;
                        case LogonFailureReason.PasswordMustBeChanged:
                            passwordMustBeChanged = true;
                            break;
                        default:
                            // A bare throw rethrows the same exception with its stack intact, so
                            // SignIn's LogonFailureException handler sees the original reason.
                            throw;
                    }
                }
            }

            public NetworkCredential Credential
            {
                get
                {
                    return credential;
                }
            }

            public bool PasswordExpired
            {
                get { return passwordExpired; }
            }

            public bool PasswordMustBeChanged
            {
                get { return passwordMustBeChanged; }
            }
        }
	}
}
