/*
 * Serves the sign-in session endpoints: it reports pre-sign-in options and the RSA public key,
 * creates sessions from a ticket or from credentials, and removes sessions. On the credential path
 * the client's encrypted password is decrypted first. Brute-force checks follow: a delay, a
 * captcha and a security question. Then an authenticator is created, the optional prototype ticket
 * is applied, and credentials are set. Logon failures become API exceptions, and each of these
 * increments a shared attempt counter. The counter can require extra verification on the next try.
 * A successful sign-in resets the counter and registers the authenticator, whose id and expiry are
 * returned with the DTO classes defined at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;
using Daldalio.Adaxes.Web.Common.AccessControl.Errors;
using Daldalio.Adaxes.Web.Common.AccessControl.HandlerFilters;
using Daldalio.Adaxes.Web.Common.Resources;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Common.AccessControl.Controllers
{
    /// <summary>
    /// Each action gets the authentication manager from the request's service, so sessions live in
    /// that manager and not in this controller; only the warning flag is shared between instances.
    /// </summary>
    public class AuthSessionsController : AuthBaseController
    {
        /// <summary>
        /// Upper bound on how many source addresses are listed in the single warning written when
        /// the warning limit is first exceeded.
        /// </summary>
        private const int LogAddressesCount = 10;
        /// <summary>
        /// The hex literal is a uint larger than int.MaxValue, so unchecked is needed to keep its
        /// bit pattern as a negative int that can be compared with DirectoryComException.ErrorCode
        /// in ProcessException.
        /// </summary>
        private const int AccessDeniedErrorCode = unchecked((int)0x80070005);

        /// <summary>
        /// Failed-attempt counter keyed by authentication parameters: it is read before a sign-in
        /// to choose delay, captcha and question, incremented by every failure built through
        /// CreateAuthFailedException, and reset after a successful credential check.
        /// </summary>
        private readonly IBruteForceProtectionAttemptsCounter attemptCounter;
        /// <summary>
        /// Consulted only in CheckBruteForceProtection, when a captcha is required or a captcha id
        /// was sent.
        /// </summary>
        private readonly ICaptchaService captchaService;
        private readonly IDelayer delayer;
        /// <summary>
        /// Copied once from the active configuration in the constructor; GetOptions and the
        /// Is...Required and warning-limit helpers all read this copy.
        /// </summary>
        private readonly BruteForceProtectionSettingsDto bruteForceProtectionSettings;

        /// <summary>
        /// Static, so it is shared by every controller instance: it keeps the limit warning from
        /// being logged again while the limit stays exceeded, and is cleared by the next failure
        /// recorded under the limit.
        /// </summary>
        private static bool limitExcessLogged;

        /// <summary>
        /// attemptCounter and delayer are checked for null and throw at construction; requestState
        /// must already carry an active configuration, whose brute-force settings are read here.
        /// </summary>
        public AuthSessionsController(
            AppHttpRequestState requestState,
            ICryptoManager cryptoManager,
            IResourceProvider resourceProvider,
            IBruteForceProtectionAttemptsCounter attemptCounter,
            IDelayer delayer,
            ILogger logger,
            ICaptchaService captchaService)
            : base(requestState, cryptoManager, resourceProvider, logger)
        {
            ExceptionHelper.ThrowIfNull(attemptCounter, nameof(attemptCounter));
            ExceptionHelper.ThrowIfNull(delayer, nameof(delayer));

            this.attemptCounter = attemptCounter;
            this.delayer = delayer;
            this.captchaService = captchaService;

            bruteForceProtectionSettings = requestState.ActiveConfiguration.BruteForceProtection;
        }

        /// <summary>
        /// Tells the client, before any attempt, which checks to show and whether a username and
        /// password must be asked for.
        /// </summary>
        [HttpGet]
        [ActionName("options")]
        public AuthSessionOptions GetOptions([FromUri] string ticketId = null)
        {
            const string methodName = "AuthSessionsController.GetOptions";
            Logger.Trace("Enter {0}", methodName);

            // Only a threshold of zero makes the captcha shown from the start; with
            // CaptchaAttemptsCount 3 this is false and the captcha is requested later through
            // AuthAdditionalVerificationRequiredException. The security question below follows the
            // same rule.
            var captchaInitialized =
                bruteForceProtectionSettings.Enabled &&
                (bruteForceProtectionSettings.CaptchaEnabled ?? false) &&
                (bruteForceProtectionSettings.CaptchaAttemptsCount == 0);

            var securityQuestionInitialized =
                bruteForceProtectionSettings.Enabled &&
                (bruteForceProtectionSettings.SecurityQuestionEnabled ?? false) &&
                (bruteForceProtectionSettings.SecurityQuestionAttemptsCount == 0);

            var bruteForceProtectionStatus = new BruteForceProtectionStatus(
                captchaInitialized,
                securityQuestionInitialized,
                this.bruteForceProtectionSettings.SecurityQuestionText);

            // Stays true when no ticket is given or when applying the ticket fails.
            var mustVerifyCredentials = true;

            if (ticketId != null)
            {
                var authenticationManager = RequestState.AdaxesService.GetAuthenticationManager();
                var authenticator = CreateAuthenticator(authenticationManager);

                try
                {
                    // Any exception from the ticket is swallowed, so a bad or expired ticket
                    // simply leaves mustVerifyCredentials true and the client asks for
                    // credentials.
                    authenticator.SetPrototypeTicketId(ticketId);

                    // An authenticator that does not take explicit credentials never needs them,
                    // so the flag becomes false.
                    if (authenticator is IExplicitCredAuthenticator explicitCredAuthenticator)
                    {
                        mustVerifyCredentials = explicitCredAuthenticator.AreCredentialsRequired;
                    }
                    else
                    {
                        mustVerifyCredentials = false;
                    }
                }
                // ignored
                catch (Exception)
                {
                }
            }

            var authSessionOptions = new AuthSessionOptions(bruteForceProtectionStatus, mustVerifyCredentials);

            Logger.Trace("Exit {0}", methodName);
            return authSessionOptions;
        }

        /// <summary>
        /// Returns the CryptoManager's public key; the client encrypts the password with it, and
        /// CreateSession(parameters) decrypts it with the same CryptoManager.
        /// </summary>
        [HttpGet]
        [ActionName("publicKey")]
        public RsaPublicKey GetPublicKey()
        {
            const string methodName = "AuthSessionsController.GetPublicKey";
            Logger.Trace("Enter {0}", methodName);

            var cryptoManagerPublicKey = CryptoManager.GetPublicKey();

            Logger.Trace("Exit {0}", methodName);

            return cryptoManagerPublicKey;
        }

        /// <summary>
        /// Creates a session from a prototype ticket alone: no brute-force checks, no credentials
        /// and no counter changes; the change-password reason is always Unspecified.
        /// </summary>
        [HttpPost]
        [ActionName("create")]
        public AuthSessionInfo CreateSession([FromUri] string ticketId)
        {
            ExceptionHelper.ThrowIfNull(ticketId, nameof(ticketId));

            const string methodName = "AuthSessionsController.CreateSession(ticketId)";
            Logger.Trace("Enter {0}", methodName);

            var authenticationManager = RequestState.AdaxesService.GetAuthenticationManager();
            var authenticator = CreateAuthenticator(authenticationManager);

            try
            {
                // Unlike GetOptions, a ticket failure here is logged at trace level and rethrown,
                // so no authenticator is registered.
                authenticator.SetPrototypeTicketId(ticketId);
            }
            catch (Exception exception)
            {
                Logger.Trace("Exit {0}. Exception {1}", methodName, exception);
                throw;
            }

            // Registration yields the id and expiry the client uses for later calls such as
            // DeleteSession.
            var authenticatorRegistration = authenticationManager.RegisterAuthenticator(authenticator);
            // The cast assumes the authenticator implements IExplicitCredAuthenticator; any other
            // type makes it throw InvalidCastException after registration.
            var totpState = CreateTotpState((IExplicitCredAuthenticator)authenticator);

            Logger.Trace("Exit {0}", methodName);

            return new AuthSessionInfo(authenticatorRegistration.Id, totpState, AuthChangePasswordReason.Unspecified,
                authenticatorRegistration.ExpireAtUtc);
        }

        /// <summary>
        /// Credential sign-in. The order matters: access and auto-logon checks, password
        /// decryption, brute-force checks, authenticator creation, optional ticket, credential
        /// check, optional sign-to precheck, counter reset, and only then registration.
        /// </summary>
        [HttpPost]
        [ActionName("create")]
        public async Task<AuthSessionInfo> CreateSession(AuthCreateSessionParameters parameters)
        {
            ExceptionHelper.ThrowIfNull(parameters, nameof(parameters));

            const string methodName = "AuthSessionsController.CreateSession(parameters)";
            Logger.Trace("Enter {0}", methodName);

            EnsureUserAccessIsAllowed();

            // When auto logon is set to Always, explicit credential sign-in is refused with an
            // operation-not-allowed failure, which does not touch the counter.
            if (RequestState.ActiveConfiguration.AutoLogon.LogonType == AutoLogonType.Always)
            {
                throw CreateOperationNotAllowedException();
            }

            // A missing password becomes an empty string, so neither AuthenticationParameters nor
            // the credentials receive null.
            string password = string.Empty;

            if (parameters.Password != null)
            {
                parameters.Password.Decrypt(CryptoManager);
                password = parameters.Password.Value;
            }

            var authenticationParameters = new AuthenticationParameters(parameters.Username, password);
            var authenticationManager = RequestState.AdaxesService.GetAuthenticationManager();

            // Runs before the directory is asked about the credentials, so delay, captcha and
            // question rejections happen without a logon attempt; each rejection still counts as a
            // failure.
            await CheckBruteForceProtection(
                authenticationParameters,
                parameters.BruteForceProtectionParameters);

            var authenticator = CreateAuthenticator(authenticationManager);

            // Ticket errors are ignored here, and sign-in continues with the credentials alone.
            if (parameters.TicketId != null)
            {
                try
                {
                    authenticator.SetPrototypeTicketId(parameters.TicketId);
                }
                // ignored
                catch (Exception)
                {
                }
            }

            var securityQuestionAnswer = parameters.BruteForceProtectionParameters?.SecurityQuestionAnswer;
            var authSetCredentialsParams = new AuthSetCredentialsParams(
                parameters.Username, password, securityQuestionAnswer);

            var changePasswordReason = AuthChangePasswordReason.Unspecified;
            var explicitCredAuthenticator = (IExplicitCredAuthenticator)authenticator;

            try
            {
                explicitCredAuthenticator.SetCredentials(authSetCredentialsParams);
            }
            catch (LogonFailureException exception)
            {
                // An expired password or one that must be changed is not a failure: the session is
                // still created and carries the reason, so the client can ask for a new password,
                // and the counter is reset.
                if (exception.Reason != LogonFailureReason.PasswordMustBeChanged && exception.Reason != LogonFailureReason.PasswordExpired)
                {
                    throw CreateAuthException(exception, authenticationParameters);
                }

                changePasswordReason = GetChangePasswordReason(exception.Reason);
            }
            catch (InvalidSecurityAnswerException exception)
            {
                // A wrong security answer counts as a failure and is tagged
                // SecurityQuestionAnswer, so the client knows which field to ask again.
                throw CreateAuthFailedException(exception.Message,
                    new AuthAdditionalVerificationFailedException("", BruteForceProtectionErrorType.SecurityQuestionAnswer), authenticationParameters);
            }
            catch (Exception exception)
            {
                // ProcessException always throws, so execution continues past this try only when
                // the credentials were accepted or one of the two password reasons was caught.
                ProcessException(exception);
            }

            if (!string.IsNullOrEmpty(parameters.PostAuthTargetConfiguration))
            {
                // An exception from the sign-to precheck ends the request before ResetCounter, but
                // it is not passed through CreateAuthFailedException, so it does not increment the
                // counter.
                PreCheckSignTo(explicitCredAuthenticator, parameters.PostAuthTargetConfiguration);
            }

            // The reset comes only after every check has passed, so any earlier rejection keeps
            // its count.
            this.attemptCounter.ResetCounter(authenticationParameters);

            var authenticatorRegistration = authenticationManager.RegisterAuthenticator(authenticator);
            var totpState = CreateTotpState(explicitCredAuthenticator);

            Logger.Trace("Exit {0}", methodName);
            return new AuthSessionInfo(authenticatorRegistration.Id, totpState, changePasswordReason, authenticatorRegistration.ExpireAtUtc);
        }

        /// <summary>
        /// Unregisters the authenticator with the given id from the service's authentication
        /// manager; this method does no checks of its own.
        /// </summary>
        [HttpDelete]
        public void DeleteSession([FromUri] string id)
        {
            var authenticationManager = RequestState.AdaxesService.GetAuthenticationManager();
            authenticationManager.UnregisterAuthenticator(id);
        }

        /// <summary>
        /// Returns null when the authenticator is null or has no Totp; otherwise it copies the
        /// enrollment application and enrolled flag for the client.
        /// </summary>
        private static AuthTotpState CreateTotpState(IExplicitCredAuthenticator explicitCredAuthenticator)
        {
            return (explicitCredAuthenticator?.Totp == null)
                ? null
                : new AuthTotpState(explicitCredAuthenticator.Totp.Application, explicitCredAuthenticator.Totp.IsEnrolled);
        }

        /// <summary>
        /// Any reason other than the two handled maps to Unspecified; CreateSession calls this only
        /// after filtering for those two.
        /// </summary>
        private static AuthChangePasswordReason GetChangePasswordReason(LogonFailureReason logonFailureReason)
        {
            if (logonFailureReason == LogonFailureReason.PasswordMustBeChanged)
            {
                return AuthChangePasswordReason.PasswordMustBeChanged;
            }

            if (logonFailureReason == LogonFailureReason.PasswordExpired)
            {
                return AuthChangePasswordReason.PasswordExpired;
            }

            return AuthChangePasswordReason.Unspecified;
        }

        /// <summary>
        /// The count is read before this attempt is made. A captcha id or security answer sent by
        /// the client forces its check even below the threshold: with CaptchaAttemptsCount 3 and a
        /// count of 1, a request carrying a CaptchaId still has it validated.
        /// </summary>
        private async Task CheckBruteForceProtection(
            AuthenticationParameters authenticationParameters,
            BruteForceProtectionParameters bruteForceProtectionParameters)
        {
            var attemptCount = attemptCounter.GetAttemptCount(authenticationParameters);

            if (IsDelayRequired(attemptCount))
            {
                // Awaited before any validation, so a rejected captcha or question still pays the
                // delay.
                await delayer.RandomDelay(1000);
            }

            var bruteForceProtectionParametersPassed = bruteForceProtectionParameters != null;

            var captchaParametersPassed = false;
            var securityAnswerPassed = false;

            if (bruteForceProtectionParametersPassed)
            {
                captchaParametersPassed = !string.IsNullOrEmpty(bruteForceProtectionParameters.CaptchaId);
                securityAnswerPassed = !string.IsNullOrEmpty(bruteForceProtectionParameters.SecurityQuestionAnswer);
            }

            var captchaRequired = IsCaptchaRequired(attemptCount) || captchaParametersPassed;
            var securityQuestionRequired = IsSecurityQuestionRequired(attemptCount) || securityAnswerPassed;

            // Three failures are possible here: no parameters object, no captcha id, or text that
            // the captcha service rejects. Each throws through CreateAuthFailedException and so
            // increments the counter.
            if (captchaRequired)
            {
                if (!bruteForceProtectionParametersPassed)
                {
                    var error = string.Format(
                        CultureInfo.CurrentCulture,
                        ResourceProvider.GetString("Common.ValueCanNotBeNullTemplate_Srv"),
                        nameof(AuthCreateSessionParameters.BruteForceProtectionParameters));

                    throw CreateAuthFailedException(
                        "",
                        new AuthAdditionalVerificationFailedException(error, BruteForceProtectionErrorType.Captcha),
                        authenticationParameters);
                }

                if (!captchaParametersPassed)
                {
                    var error = string.Format(
                        CultureInfo.CurrentCulture,
                        ResourceProvider.GetString("Common.ValueCanNotBeNullTemplate_Srv"),
                        nameof(BruteForceProtectionParameters.CaptchaId));

                    throw CreateAuthFailedException(
                        "",
                        new AuthAdditionalVerificationFailedException(error, BruteForceProtectionErrorType.Captcha),
                        authenticationParameters);
                }

                if (!captchaService.IsValid(bruteForceProtectionParameters.CaptchaText, bruteForceProtectionParameters.CaptchaId))
                {
                    var error = ResourceProvider.GetString("SignIn.InvalidCaptchaMessage_Srv");
                    throw CreateAuthFailedException(
                        "",
                        new AuthAdditionalVerificationFailedException(error, BruteForceProtectionErrorType.Captcha),
                        authenticationParameters);
                }
            }

            // Only the presence of an answer is checked here; the answer itself goes to
            // SetCredentials in CreateSession, where an InvalidSecurityAnswerException becomes a
            // failure.
            if (securityQuestionRequired)
            {
                if (!bruteForceProtectionParametersPassed ||
                    string.IsNullOrEmpty(bruteForceProtectionParameters.SecurityQuestionAnswer))
                {
                    var error = ResourceProvider.GetString("SignIn.SecurityQuestionWrongAnswerMessage");
                    throw CreateAuthFailedException(
                        "",
                        new AuthAdditionalVerificationFailedException(error, BruteForceProtectionErrorType.SecurityQuestionAnswer),
                        authenticationParameters);
                }
            }
        }

        /// <summary>
        /// Returns false whenever password self-service is off. Otherwise the service resolves the
        /// username with the configured username properties, plus the default domain only when that
        /// option is enabled.
        /// </summary>
        private bool IsSelfUnlockEnabled(string username)
        {
            var activeConfiguration = RequestState.ActiveConfiguration;

            if (!IsPssEnabled(activeConfiguration))
            {
                return false;
            }

            var signInUsernameSettingsDto = activeConfiguration.SignInUsernameSettings;

            var usernameParameters = new UsernameParameters(
                signInUsernameSettingsDto.DefaultDomainEnabled ? signInUsernameSettingsDto.DefaultDomain : null,
                signInUsernameSettingsDto.UsernameProperties.ToArray());

            return RequestState.AdaxesService.IsSelfUnlockEnabledForUser(username, usernameParameters);
        }

        /// <summary>
        /// Common configurations use ForgotPasswordEnabled, full configurations use
        /// Components.PasswordSelfServiceEnabled, and any other type counts as disabled.
        /// </summary>
        private static bool IsPssEnabled(WebInterfaceConfigurationBase activeConfiguration)
        {
            if (activeConfiguration.Type == Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.Common)
            {
                return ((CommonSignInConfiguration)activeConfiguration).SignInPasswordSelfService.ForgotPasswordEnabled;
            }

            return activeConfiguration.Type == Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.Full &&
                   ((WebInterfaceConfiguration)activeConfiguration).Components.PasswordSelfServiceEnabled;
        }

        /// <summary>
        /// Maps a logon failure to an API exception inside an AuthFailedException; reasons not
        /// listed in the switch leave the inner exception null, so only the message reaches the
        /// client.
        /// </summary>
        private ApiAuthBaseException CreateAuthException(LogonFailureException logonFailureException,
            AuthenticationParameters authenticationParameters)
        {
            ApiAuthBaseException apiAuthException = null;

            var bruteForceProtection = RequestState.ActiveConfiguration.BruteForceProtection;
            // An unset generic-message flag counts as false. When it is set, the message is
            // replaced by the Denied message so the real reason is hidden, and only a lockout
            // keeps a specific inner exception.
            if (bruteForceProtection.Enabled && bruteForceProtection.ShowGenericErrorMessageEnabled.GetValueOrDefault())
            {
                if (logonFailureException.Reason == LogonFailureReason.AccountLockedOut)
                {
                    apiAuthException = new AuthAccountLockedOutException(logonFailureException.Message, IsSelfUnlockEnabled(authenticationParameters.Username), GetAccountLockedOutDuration(logonFailureException));
                }

                return CreateAuthFailedException(
                    new LogonFailureException(LogonFailureReason.Denied).Message, apiAuthException, authenticationParameters);
            }

            switch (logonFailureException.Reason)
            {
                case LogonFailureReason.AccountIsDisabled:
                    apiAuthException = new AuthAccountIsDisabledException(logonFailureException.Message);
                    break;

                case LogonFailureReason.AccountExpired:
                    apiAuthException = new AuthAccountExpiredException(logonFailureException.Message);
                    break;

                case LogonFailureReason.LogonTimeIncorrect:
                    apiAuthException = new AuthLogonTimeIncorrectException(logonFailureException.Message);
                    break;
                case LogonFailureReason.UsernameIsAmbiguous:
                    apiAuthException = new AuthUsernameIsAmbiguousException(logonFailureException.Message);
                    break;

                case LogonFailureReason.Denied:
                    apiAuthException = CreateAuthInvalidCredentialsException(logonFailureException);
                    break;

                case LogonFailureReason.AccountLockedOut:
                    {
                        apiAuthException = new AuthAccountLockedOutException(logonFailureException.Message, IsSelfUnlockEnabled(authenticationParameters.Username), GetAccountLockedOutDuration(logonFailureException));
                        break;
                    }
            }

            return CreateAuthFailedException(logonFailureException.Message, apiAuthException, authenticationParameters);
        }

        /// <summary>
        /// The counter is incremented first and then read again, so the response reflects this
        /// failure: with CaptchaAttemptsCount 3 and a prior count of 2, the new count is 3 and the
        /// inner exception is wrapped to require a captcha.
        /// </summary>
        private AuthFailedException CreateAuthFailedException(
            string message,
            ApiAuthBaseException innerException,
            AuthenticationParameters authenticationParameters)
        {
            IncrementCounter(authenticationParameters, RequestState.UserHost.Address);

            // Lockout errors are never wrapped, so the client sees the lockout and not a
            // verification prompt.
            if (!(innerException is AuthAccountLockedOutException))
            {
                var count = attemptCounter.GetAttemptCount(authenticationParameters);

                var captchaRequired = IsCaptchaRequired(count);
                var securityQuestionRequired = IsSecurityQuestionRequired(count);

                if (captchaRequired || securityQuestionRequired)
                {
                    innerException = new AuthAdditionalVerificationRequiredException("", captchaRequired, securityQuestionRequired, innerException);
                }
            }

            return new AuthFailedException(message, innerException);
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so exceeding the warning limit delays every attempt
        /// even when DelayResponseEnabled is off. For example, with DelayResponseAttemptsCount 5,
        /// the fifth counted failure makes the next attempt wait.
        /// </summary>
        private bool IsDelayRequired(int attemptCount)
        {
            return (bruteForceProtectionSettings.DelayResponseEnabled ?? false) &&
                    (attemptCount >= bruteForceProtectionSettings.DelayResponseAttemptsCount)
                || WarningLimitExceeded();
        }

        /// <summary>
        /// A limit of 0 turns the check off; otherwise the number of keys the counter tracks, not
        /// one key's count, is compared with the limit.
        /// </summary>
        private bool WarningLimitExceeded()
        {
            if (bruteForceProtectionSettings.InvalidLoginWarningLimit == 0)
            {
                return false;
            }

            return attemptCounter.AttemptKeysCount >= bruteForceProtectionSettings.InvalidLoginWarningLimit;
        }

        /// <summary>
        /// A null CaptchaEnabled counts as off; a threshold of 0 makes the captcha required from
        /// the first attempt, which is consistent with GetOptions.
        /// </summary>
        private bool IsCaptchaRequired(int attemptCount)
        {
            return bruteForceProtectionSettings.Enabled &&
                    (bruteForceProtectionSettings.CaptchaEnabled ?? false) &&
                    (attemptCount >= bruteForceProtectionSettings.CaptchaAttemptsCount);
        }

        /// <summary>
        /// Same rule as IsCaptchaRequired, applied to the security-question settings.
        /// </summary>
        private bool IsSecurityQuestionRequired(int attemptCount)
        {
            return bruteForceProtectionSettings.Enabled &&
                    (bruteForceProtectionSettings.SecurityQuestionEnabled ?? false) &&
                    (attemptCount >= bruteForceProtectionSettings.SecurityQuestionAttemptsCount);
        }

        /// <summary>
        /// Records the failure with the caller's address, then writes the warning once per run of
        /// failures above the limit, listing the addresses with the most attempts.
        /// </summary>
        private void IncrementCounter(AuthenticationParameters authenticationParameters, string hostAddress)
        {
            attemptCounter.IncrementCounter(authenticationParameters, hostAddress);

            if (WarningLimitExceeded())
            {
                if (!limitExcessLogged)
                {
                    var text = new StringBuilder();
                    text.AppendLine("Too many failed login attempts to Web Interface. To protect you from a possible brute force attack, " +
                        "all subsequent login attempts will be processed with a delay.\n" +
                        "The most of failed login attempts originated from the following IPs:");

                    foreach (var address in attemptCounter.GetTopAttemptAddresses(LogAddressesCount))
                    {
                        text.AppendLine(address);
                    }

                    Logger.Warning(text.ToString());

                    limitExcessLogged = true;
                }
            }
            else
            {
                limitExcessLogged = false;
            }
        }

        /// <summary>
        /// Each authenticator is tied to the active configuration's name and the caller's host
        /// string.
        /// </summary>
        private Adaxes.AccessControl.Auth.IAuthenticator CreateAuthenticator(IAuthenticationManager authenticationManager)
        {
            var createAuthenticatorParams =
                new CreateAuthenticatorParams(RequestState.ActiveConfiguration.Name, RequestState.UserHost.ToString());

            return authenticationManager.CreateAuthenticator(createAuthenticatorParams);
        }

        /// <summary>
        /// Runs only for authenticators that implement IExplicitCredAuthenticator2. If the ping
        /// throws, the check is skipped silently, and a failure from ImitateSignTo is rethrown
        /// through ProcessException.
        /// </summary>
        private static void PreCheckSignTo(IExplicitCredAuthenticator authenticator, string applicationName)
        {
            if (!(authenticator is IExplicitCredAuthenticator2 authenticator2))
            {
                return;
            }

            try
            {
                authenticator2.PingIExplicitCredAuthenticator2();
            }
            // ignored
            catch (Exception)
            {
                return;
            }

            try
            {
                authenticator2.ImitateSignTo(applicationName);
            }
            catch (Exception exception)
            {
                ProcessException(exception);
            }
        }

        /// <summary>
        /// Always throws: a directory COM error with the access-denied code becomes the exception
        /// from CreateAccessDeniedException, and anything else is rethrown as is.
        /// </summary>
        private static void ProcessException(Exception e)
        {
            if (e is DirectoryComException exception && exception.ErrorCode == AccessDeniedErrorCode)
            {
                throw CreateAccessDeniedException(e.Message);
            }

            throw e;
        }

        /// <summary>
        /// Used when auto logon is set to Always; the empty inner message means the client relies
        /// on the exception type.
        /// </summary>
        private static AuthFailedException CreateOperationNotAllowedException()
        {
            return new AuthFailedException(Strings.ErrorOperationIsNotAvailable,
                new AuthOperationNotAllowedForWebUIException(""));
        }

        /// <summary>
        /// AdditionalInfo is expected to hold a boxed int count; unboxing any other type, a boxed
        /// long included, throws InvalidCastException and the count falls back to 0.
        /// </summary>
        private static ApiAuthBaseException CreateAuthInvalidCredentialsException(LogonFailureException exception)
        {
            if (exception.AdditionalInfo != null)
            {
                try
                {
                    var badPasswordIntemptCount = (int)exception.AdditionalInfo;
                    return new AuthInvalidCredentialsException(exception.Message, badPasswordIntemptCount);
                }
                catch (InvalidCastException)
                {
                    // ignored
                }
            }

            return new AuthInvalidCredentialsException(exception.Message, 0);
        }

        /// <summary>
        /// A TimeSpan in AdditionalInfo becomes whole minutes, since the cast truncates, so 90
        /// seconds gives 1; a negative span, another type or null gives null.
        /// </summary>
        private static int? GetAccountLockedOutDuration(LogonFailureException exception)
        {
            if (exception.AdditionalInfo != null)
            {
                try
                {
                    var timespan = (TimeSpan)exception.AdditionalInfo;

                    return timespan < TimeSpan.Zero ? null : (int?)timespan.TotalMinutes;
                }
                catch (InvalidCastException)
                {
                    // ignored
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Immutable result of both CreateSession overloads: the registration id, the TOTP state (which
    /// may be null), the change-password reason and the UTC expiry from the registration.
    /// </summary>
    public class AuthSessionInfo
    {
        private readonly string sessionId;
        private readonly AuthTotpState totpState;
        private readonly AuthChangePasswordReason changePasswordReason;
        private readonly DateTime expiresAtUtc;

        public AuthSessionInfo(string sessionId, AuthTotpState totpState, AuthChangePasswordReason changePasswordReason, DateTime expiresAtUtc)
        {
            this.sessionId = sessionId;
            this.totpState = totpState;
            this.changePasswordReason = changePasswordReason;
            this.expiresAtUtc = expiresAtUtc;
        }

        public string SessionId => sessionId;
        public AuthTotpState TotpState => totpState;
        public AuthChangePasswordReason ChangePasswordReason => changePasswordReason;

        public DateTime ExpiresAtUtc => expiresAtUtc;
    }

    /// <summary>
    /// Result of GetOptions: which brute-force checks to show from the start, and whether
    /// credentials must be entered.
    /// </summary>
    public class AuthSessionOptions
    {
        private readonly BruteForceProtectionStatus bruteForceProtectionInitStatus;
        private readonly bool mustVerifyCredentials;

        public AuthSessionOptions(
            BruteForceProtectionStatus bruteForceProtectionInitStatus,
            bool mustVerifyCredentials)
        {
            this.bruteForceProtectionInitStatus = bruteForceProtectionInitStatus;
            this.mustVerifyCredentials = mustVerifyCredentials;
        }

        public BruteForceProtectionStatus BruteForceProtectionInitStatus => bruteForceProtectionInitStatus;

        public bool MustVerifyCredentials => mustVerifyCredentials;
    }
    /// <summary>
    /// Ticket-based authentication parameters; Type reports Ticket, and the Required attribute
    /// marks Token as mandatory for validation.
    /// </summary>
    public class AuthTicketParameters : AuthBaseParameters
    {
        private readonly string token;

        public AuthTicketParameters(string token, RsaPublicKey signatureKey)
            : base(signatureKey)
        {
            this.token = token;
        }

        public override AuthParametersType Type => AuthParametersType.Ticket;

        [System.ComponentModel.DataAnnotations.Required]
        public string Token => token;
    }

    /// <summary>
    /// Snapshot of the authenticator's TOTP enrollment that CreateTotpState builds for the client.
    /// </summary>
    public class AuthTotpState
    {
        private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM appId;
        private readonly bool isEnrolled;

        public AuthTotpState(ADM_TOTPENROLLMENTAPPLICATION_ENUM appId, bool isEnrolled)
        {
            this.appId = appId;
            this.isEnrolled = isEnrolled;
        }

        public ADM_TOTPENROLLMENTAPPLICATION_ENUM AppId => appId;
        public bool IsEnrolled => isEnrolled;
    }

    /// <summary>
    /// Error payload that tells the client which extra checks to display; IsSelfUnlockEnabled is
    /// its only mutable member and starts false.
    /// </summary>
    public class CreateAuthSessionErrorData
    {
        private readonly bool displayCaptcha;
        private readonly bool displaySecurityQuestion;
        private readonly BruteForceProtectionErrorType? bruteForceErrorType;
        private bool isSelfUnlockEnabled;

        /// <summary>
        /// Leaves bruteForceErrorType null; only the public constructor sets it.
        /// </summary>
        protected CreateAuthSessionErrorData(bool displayCaptcha, bool displaySecurityQuestion)
        {
            this.displayCaptcha = displayCaptcha;
            this.displaySecurityQuestion = displaySecurityQuestion;
            this.isSelfUnlockEnabled = false;
        }

        public CreateAuthSessionErrorData(bool displayCaptcha, bool displaySecurityQuestion, BruteForceProtectionErrorType? bruteForceErrorType)
            : this(displayCaptcha, displaySecurityQuestion)
        {
            this.bruteForceErrorType = bruteForceErrorType;
        }

        public bool DisplayCaptcha => this.displayCaptcha;

        public bool DisplaySecurityQuestion => this.displaySecurityQuestion;

        public BruteForceProtectionErrorType? BruteForceErrorType => this.bruteForceErrorType;
        public bool IsSelfUnlockEnabled { get => isSelfUnlockEnabled; set => isSelfUnlockEnabled = value; }
    }
}
