using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.AccessControl.Captcha;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.PasswordSelfService;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    /// <summary>
    /// Represents a mechanism of authentication by user's explicitly provided credentials.
    /// </summary>
    internal partial class ExplicitCredAuthenticator : Authenticator, IExplicitCredAuthenticator2, IAdmLastOperationOps
    {
        /// <summary>
        /// Creates the per-application configuration used by ImitateSignTo; the current
        /// application's own provider comes from the base class.
        /// </summary>
        private readonly IAuthConfigurationProviderFactory authConfigurationProviderFactory;
        /// <summary>
        /// Fixed at construction, so settings changes reach only authenticators created afterwards.
        /// Never null: a disabled or missing configuration is replaced by a default instance.
        /// </summary>
        private readonly BruteForceProtectionSettings bruteForceProtectionSettings;
        /// <summary>
        /// The current sign-in mode. It is null until a username, credentials or a prototype ticket
        /// is applied, and it is replaced, not mutated, each time one of these is set.
        /// </summary>
        private AuthenticatorBehavior currentBehavior;
        /// <summary>
        /// Counts failures on this instance only. It drives the CAPTCHA reset, the response delay
        /// and the security question threshold, and it is never decremented.
        /// </summary>
        private int invalidAttemptCount;
        /// <summary>
        /// Highest CAPTCHA difficulty solved so far. Zero means none, so any nonzero required
        /// difficulty demands a new puzzle.
        /// </summary>
        private byte verifiedCaptchaLevel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExplicitCredAuthenticator"/> class.
        /// </summary>
        /// <param name="configProvider">The configuration provider representing the current application.</param>
        /// <param name="clientHost">The IP-address or host name of the client.</param>
        /// <param name="appHost">The information about the AWI application to which user is signed in.</param>
        /// <param name="clientLogonService">The <see cref="IClientLogonService" /> implementation.</param>
        /// <param name="authConfigurationProviderFactory">The factory of <see cref="AuthConfigurationProvider"/> implementing <see cref="IAuthConfigurationProviderFactory"/> and creating certain AWI applications configuration objects.</param>
        public ExplicitCredAuthenticator(
            AuthConfigurationProvider configProvider,
            string clientHost,
            AppHostInfo appHost,
            IClientLogonService clientLogonService,
            IAuthenticationManagerInternal authManager,
            IAuthConfigurationProviderFactory authConfigurationProviderFactory)
            : base(configProvider, clientHost, appHost, clientLogonService, authManager)
        {
            this.authConfigurationProviderFactory = authConfigurationProviderFactory;
            // Read once here, which relies on ConfigProvider being set by the base constructor
            // before this line runs.
            bruteForceProtectionSettings = GetBruteForceProtectionSettings();
        }

        /// <summary>
        /// Gets a value indicating whether the authenticator requires username and password.
        /// </summary>
        public bool AreCredentialsRequired
        {
            get
            {
                lock (SyncRoot)
                {
                    // With no behavior chosen yet, credentials are reported as required, so the UI
                    // asks for a username by default.
                    return GetBehavior(false)?.CredentialRequired ?? true;
                }
            }
        }

        /// <summary>
        /// Gets a username entered by user.
        /// </summary>
        /// <value>A string containing a username entered by a user.</value>
        public string Username
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetBehavior(false)?.Username;
                }
            }
        }

        /// <summary>
        /// Returns GUID of the user signing in.
        /// Returns null if the user account has no GUID value, for example,
        /// if at the moment of sign in it existed as a placeholder account, and the actual account had not been yet created.
        /// </summary>
        public Guid? UserGuid
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetBehavior(false)?.UserGuid;
                }
            }
        }

        /// <summary>
        /// Gets a security question that must be answered before the user is able to sign in. If the security question is not enabled, <c>null</c> is returned.
        /// </summary>
        /// <value>
        /// A <see cref="string"/> instance that contains the question, or <c>null</c>.
        /// </value>
        public string QuestionToAnswer
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetBehavior(false)?.GetQuestionToAnswer();
                }
            }
        }

        /// <summary>
        /// The value indicating that the user is allowed to reset his own password
        /// </summary>
        public bool SelfPasswordResetAllowed
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetBehavior(false)?.SelfPasswordResetAllowed ?? false;
                }
            }
        }

        /// <summary>
        /// Gets the reason explaining why the user must change his password before being able to proceed with the sign-in.
        /// If the user is not required to change his password before finishing the sign-in,<c>null</c> is returned.
        /// </summary>
        public AuthenticationChangePasswordReason? ChangePasswordReason
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetBehavior(false)?.GetChangePasswordReason();
                }
            }
        }

        /// <summary>
        /// Returns an object used to handle the 2FA authentication.
        /// </summary>
        /// <returns>An object implementing the IAuthenticationTotpOps interface.</returns>
        public IAuthenticationTotpOps Totp
        {
            get
            {
                lock (SyncRoot)
                {
                    AuthenticatorBehavior currentBehavior = GetBehavior(false);
                    if (currentBehavior == null)
                    {
                        // With no username set, a TOTP object is still returned when sign-in TOTP
                        // is enabled, so the UI can show the code step up front. It carries no
                        // enrollment object because the user is not known yet.
                        if (ConfigProvider.SignInTotpSettings?.Enabled != true)
                        {
                            return null;
                        }
                        return new AuthenticationTotpOps(this,
                            ConfigProvider.SignInTotpSettings.TotpApplication, null);
                    }
                    return currentBehavior.Totp;
                }
            }
        }

        /// <summary>
        /// Verifies the solutions of a CAPTCHA puzzle that must be solved before setting credentials.
        /// </summary>
        public async Task VerifyCaptchaAsync(CaptchaPuzzle puzzle, byte[][] solutions)
        {
            ExceptionHelper.ThrowIfNull(puzzle, nameof(puzzle));
            ExceptionHelper.ThrowIfNull(solutions, nameof(solutions));

            // Verification runs outside the lock. Only recording the solved level needs SyncRoot.
            bool verified = CaptchaManager.Instance.Verify(puzzle, solutions);
            if (verified)
            {
                lock (SyncRoot)
                {
                    // Stores the difficulty of the puzzle just solved, not the current required
                    // level. If the protector raises the difficulty later,
                    // EnsureCaptchaIsVerifiedUnsafe will ask again.
                    verifiedCaptchaLevel = puzzle.Difficulty;
                }
            }

            if (!verified)
            {
                // A wrong CAPTCHA counts as a global invalid attempt and is delayed before the new
                // puzzle is issued. That new puzzle uses the difficulty as raised by this failure.
                BruteForceProtector.Instance.NotifyInvalidAttempt();
                await BruteForceProtector.Instance.Delay().ConfigureAwait(false);
                throw new CaptchaInvalidOrMissingException(
                    CaptchaManager.Instance.Create(
                        BruteForceProtector.Instance.GetCaptchaDifficulty()));
            }
        }

        /// <summary>
        /// Sets the username that will be used for authentication.
        /// </summary>
        /// <param name="username">The username of the user to authenticate</param>
        /// <exception cref="LogonFailureException">Thrown if the context of a user represented by <paramref name="username"/> is not a user context (e.g. container).</exception>
        /// <exception cref="DirectoryComException">Unknown or other error.</exception>
        public Task SetUsernameAsync(string username)
        {
            return SetUsernameAsync(username, SetUsernameOptions.None);
        }

        /// <summary>
        /// Sets the username that will be used for authentication.
        /// </summary>
        /// <param name="username">The username of the user to authenticate</param>
        /// <param name="options">Usernema processing options.</param>
        /// <exception cref="LogonFailureException">Thrown if the context of a user represented by <paramref name="username"/> is not a user context (e.g. container).</exception>
        /// <exception cref="DirectoryComException">Unknown or other error.</exception>
        public async Task SetUsernameAsync(string username, SetUsernameOptions options)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(username, nameof(username));

            try
            {
                lock (SyncRoot)
                {
                    // Checked before the username is resolved, so an unsolved CAPTCHA stops
                    // directory lookups from being used to probe usernames.
                    EnsureCaptchaIsVerifiedUnsafe();

                    ResolveUsernameOptions resolveOptions = CreateResolveUsernameOptions(
                        true, (options & SetUsernameOptions.PreferAzureAD) != 0);
                    ResolvedUsername resolvedUsername = ResolvedUsername.Resolve(username, resolveOptions);

                    // The directory type of the resolved domain chooses the behavior.
                    // Cloud-directory accounts go through id-token sign-in instead of password
                    // verification.
                    if (resolvedUsername.Domain != null && resolvedUsername.Domain.DirectoryType == DirectoryType.AzureAD)
                    {
                        // AzureAD users cannot log in locally by a password
                        currentBehavior = new AzureADAuthenticatorBehavior(this, resolvedUsername);
                    }
                    else
                    {
                        // This constructor can itself throw LogonFailureException (disabled,
                        // expired, locked, access denied). The catch below then counts it as a
                        // failed attempt, and currentBehavior keeps its previous value.
                        currentBehavior = new CredentialsAuthenticatorBehavior(this, resolvedUsername);
                    }
                }
            }
            catch (LogonFailureException)
            {
                // The failure handler is awaited outside the lock, because it may delay, and await
                // is not allowed inside a lock block.
                await OnLogonFailureException();
                throw;
            }
            catch (InvalidUsernameException)
            {
                await OnLogonFailureException();
                throw;
            }
        }

        /// <summary>
        /// Sets the answer to a security question that will be used for authentication. Only applicable if a security question is required (at least once).
        /// </summary>
        /// <param name="answer">The answer to a security question set by the user</param>
        public async Task SetAnswerAsync(string answer)
        {
            ExceptionHelper.ThrowIfNull(answer, nameof(answer));
            try
            {
                lock (SyncRoot)
                {
                    EnsureCaptchaIsVerifiedUnsafe();
                    // Throws InvalidOperationException if no username has been set yet. That
                    // exception is not counted as a failed attempt.
                    GetBehavior(true).SetAnswer(answer);
                }
            }
            catch (InvalidSecurityAnswerException)
            {
                // A wrong security answer counts toward the same throttling as a wrong password.
                await OnLogonFailureException();
                throw;
            }
            catch (LogonFailureException)
            {
                await OnLogonFailureException();
                throw;
            }
        }

        /// <summary>
        /// Sets the password that will be used for authentication.
        /// </summary>
        /// <param name="password">The password of the user to authenticate.</param>
        public async Task SetPasswordAsync(string password)
        {
            ExceptionHelper.ThrowIfNull(password, nameof(password));
            try
            {
                lock (SyncRoot)
                {
                    EnsureCaptchaIsVerifiedUnsafe();
                    // For CredentialsAuthenticatorBehavior, an expired or must-change password
                    // returns normally here and sets up a pending password change. Only other
                    // logon failures reach the catch.
                    GetBehavior(true).SetPassword(password);
                }
            }
            catch (LogonFailureException)
            {
                await OnLogonFailureException();
                throw;
            }
        }

        /// <summary>
        /// Changes the user's password to the new one.
        /// <br/>
        /// This method does not return any information about the value of <see cref="ChangePasswordReason"/> prior to changing the password.
        /// Instead, it only returns information about whether an error occurred while changing the password.
        /// To process such errors, use <see cref="GetChangeOperationInfo"/>.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        public void ChangePassword(string newPassword)
        {
            if (newPassword == null)
            {
                throw new ArgumentNullException(nameof(newPassword));
            }

            lock (SyncRoot)
            {
                // Requires a pending change from an expired or must-change password. Otherwise the
                // behavior throws InvalidOperationException.
                GetBehavior(true).ChangePassword(newPassword);
            }
        }

        /// <summary>
        /// Returns information about the operation of changing the expired or must-change password.
        /// </summary>
        public IAdmOperationInfo GetChangeOperationInfo()
        {
            lock (SyncRoot)
            {
                return GetBehavior(true).GetChangeOperationInfo();
            }
        }

        /// <summary>
        /// Generates password compatible with the target domain.
        /// </summary>
        public string GenerateNewPassword()
        {
            lock (SyncRoot)
            {
                return GetBehavior(true).GenerateNewPassword();
            }
        }

        /// <summary>
        /// Returns the password policy rules that the password must adhere to.
        /// </summary>
        public PasswordRequirementDto[] GetNewPasswordRequirements()
        {
            lock (SyncRoot)
            {
                return GetBehavior(true).GetNewPasswordRequirements();
            }
        }

        /// <summary>
        /// Sets the user's credentials.
        /// </summary>
        /// <param name="setParams">The object containing credentials.</param>
        public void SetCredentials(AuthSetCredentialsParams setParams)
        {
            // This path skips the CAPTCHA check and the per-instance failure counting that the
            // async setters use. Failures are only recorded through
            // ProcessFailedSignInAttemptAction.
            if (setParams is null)
            {
                throw new ArgumentNullException(nameof(setParams));
            }

            lock (SyncRoot)
            {
                // throwIfNotFound is false here; lookup failures show up as the exceptions caught
                // around CredentialVerifier.Create.
                ResolveUsernameOptions resolveOptions = CreateResolveUsernameOptions(false, false);

                string securityQuestion = null;
                string securityAnswer = null;
                // The answer is checked only when the caller supplied one. A null answer skips the
                // question even when the question is enabled.
                if (bruteForceProtectionSettings is
                    { SecurityQuestionEnabled: true } &&
                    setParams.SecurityQuestionAnswer != null)
                {
                    // The configured expected answer is passed in the question slot, and
                    // VerifySecurityAnswer compares against it.
                    securityQuestion = bruteForceProtectionSettings.SecurityQuestionAnswer;
                    securityAnswer = setParams.SecurityQuestionAnswer;
                }

                CredentialVerifier verifier;
                try
                {
                    verifier = CredentialVerifier.Create(
                        setParams.Username,
                        resolveOptions);
                }
                catch (UsernameIsAmbiguousException)
                {
                    // Username resolution errors are mapped to LogonFailureException so callers
                    // see one exception type for sign-in failures.
                    throw new LogonFailureException(LogonFailureReason.UsernameIsAmbiguous);
                }
                catch (InvalidUsernameException)
                {
                    throw new LogonFailureException(LogonFailureReason.InvalidCredentials);
                }

                try
                {
                    if (!string.IsNullOrEmpty(securityQuestion))
                    {
                        verifier.VerifySecurityAnswer(securityQuestion, securityAnswer);
                    }

                    // Runs after the security answer check, so a wrong answer fails before the
                    // password is tried.
                    verifier.VerifyPassword(setParams.Password);

                    currentBehavior = new CredentialsAuthenticatorBehavior(
                        this,
                        verifier,
                        password: setParams.Password,
                        changePasswordReason: null);
                }
                catch (LogonFailureException e) when (e.Reason is
                    LogonFailureReason.PasswordExpired or
                    LogonFailureReason.PasswordMustBeChanged)
                {
                    try
                    {
                        // Accounts without a resolved domain cannot take the change-password path
                        // and are reported as ordinary invalid credentials.
                        if (verifier.Username.Domain == null)
                        {
                            // Only domain-based accounts are supported for the password expiration scenario
                            throw new LogonFailureException(LogonFailureReason.InvalidCredentials, e.Message);
                        }
                        AuthenticationChangePasswordReason changePasswordReason = e.Reason == LogonFailureReason.PasswordExpired
                            ? AuthenticationChangePasswordReason.Expired
                            : AuthenticationChangePasswordReason.MustBeChanged;
                        currentBehavior = new CredentialsAuthenticatorBehavior(
                            this,
                            verifier,
                            password: setParams.Password, // for these reasons, the password has been successfully verified
                            changePasswordReason: changePasswordReason);
                    }
                    catch (Exception ex)
                    {
                        // Any exception documents logon failure.
                        ProcessFailedSignInAttemptAction(ex, null, setParams.Username);
                        throw;
                    }

                    // The portal access check still applies to accounts that must change their
                    // password. On denial the new behavior is cleared again.
                    EnsureCanSignViaCurrentBehavior();
                    // Returning here skips the access check after the try block, so that check
                    // runs exactly once.
                    return;
                }
                catch (Exception e)
                {
                    ProcessFailedSignInAttemptAction(e, null, setParams.Username);
                    throw;
                }

                // Runs only after a fully successful verification. A denial clears
                // currentBehavior, so no half-authorized state remains.
                EnsureCanSignViaCurrentBehavior();
            }
        }

        /// <summary>
        /// Sets the identity of the user being signed in to the application specified by the name. The method throws an exception
        /// when a user does not have sufficient permissions, specifically to imitate signing in to the specified application.
        /// </summary>
        /// <param name="applicationName">The name of the application, user is trying to imitate to sign in.</param>
        public void ImitateSignTo(string applicationName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(applicationName, nameof(applicationName));

            lock (SyncRoot)
            {
                // Checks the signed-in user's right to another application without creating a
                // behavior for it. The current behavior is left as it is.
                AuthConfigurationProvider configProvider = authConfigurationProviderFactory.CreateByApplicationName(applicationName);
                // Uses the unsafe session, which skips the TOTP and pending-password-change checks
                // that only apply to finishing the sign-in.
                IClientLogonSession actingLogonSession = GetBehavior(true).GetResultLogonSessionUnsafe();
                EnsureCanSignTo(actingLogonSession, configProvider.AdmObject);
            }
        }

        /// <summary>
        /// Gets the DirectoryType of the authenticated user
        /// </summary>
        public DirectoryType DirectoryType
        {
            get
            {
                lock (SyncRoot)
                {
                    // With no behavior the type is reported as DirectoryType.GAL, the same value
                    // CredentialsAuthenticatorBehavior reports for a user without a GUID.
                    return GetBehavior(false)?.DirectoryType ?? DirectoryType.None;
                }
            }
        }

        /// <summary>
        /// The parameters of OAuth authentication with Azure AD
        /// </summary>
        public OAuthParams OAuthParams
        {
            get
            {
                lock (SyncRoot)
                {
                    return GetBehavior(false)?.OAuthParams;
                }
            }
        }

        /// <summary>
        /// Sets the token retrieved by an Azure AD OAuth authentication procedure performed in the client user interface. Should be a token of type "id_token".
        /// </summary>
        /// <param name="token">Details in the following documentation: <a href="https://docs.microsoft.com/en-us/azure/active-directory/develop/active-directory-protocols-oauth-code#successful-response-1">Microsoft identity platform endpoint protocol reference</a>.</param>
        public Task SetOAuthIdTokenAsync(string token)
        {
            lock (SyncRoot)
            {
                // The task is returned while the lock is held but finishes after the lock is
                // released, so the lock does not cover the token validation.
                return GetBehavior(true).SetOAuthIdTokenAsync(token);
            }
        }

        /// <summary>
        /// Retrieves the information about the operation of authenticator, if any at the moment.
        /// </summary>
        public IAdmOperationInfo GetLastOperationInfo()
        {
            lock(SyncRoot)
            {
                // Throws InvalidOperationException when no credentials are set or no password
                // change is pending.
                return GetChangeOperationInfo();
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            lock (SyncRoot)
            {
                // Only the current behavior is disposed. Behaviors replaced earlier by a later
                // username or credentials are not disposed here.
                AuthenticatorBehavior currentBehavior = GetBehavior(false);
                if (currentBehavior == null)
                {
                    return;
                }
                currentBehavior.Dispose();
            }
        }

        /// <summary>
        /// Base-class overrides below read the behavior without taking SyncRoot.
        /// </summary>
        protected override bool CanAuthenticateCore
        {
            get
            {
                AuthenticatorBehavior behavior = GetBehavior(false);
                return behavior != null && behavior.CanAuthenticate;
            }
        }
        protected override void ApplyPrototypeTicketHolder(AuthenticationTicketInfo ticketInfo)
        {
            IClientLogonSession logonSession = ticketInfo.LogonSession;

            IAdmObject user = null;
            try
            {
                // Binding errors are swallowed on purpose. A null user just means the ticket is
                // treated as a non-cloud-directory account with DirectoryType.GAL.
                user = logonSession.BindToObject();
            }
            catch (Exception)
            {
            }

            // Cloud-directory tickets carry no TOTP step and are accepted as they are.
            if (user != null && user.DirectoryType == DirectoryType.AzureAD)
            {
                currentBehavior = new PrototypeTicketBasedBehavior(this, logonSession, null, user);
                return;
            }

            AuthenticationTotpOps totpOps = null;
            SignInTotpSettings totpSettings = ConfigProvider.SignInTotpSettings;
            if (totpSettings?.Enabled == true)
            {
                // This second bind is not guarded, so a binding failure here propagates.
                IAdmTotpEnrollmentOps totpOpsObject = (IAdmTotpEnrollmentOps)logonSession.BindToObject();
                totpOps = new AuthenticationTotpOps(this, totpSettings.TotpApplication, totpOpsObject);
            }

            bool ticketSignsInDirectly = false;
            // A ticket earned by credentials or by another ticket signs the user in directly. Any
            // other kind only provides the username for a fresh credential sign-in.
            foreach (KeyValuePair<string, AuthTicketApplicationInfo> appInfo in ticketInfo.Applications)
            {
                if (appInfo.Value.AuthType == AuthenticationType.Credentials)
                {
                    ticketSignsInDirectly = true;
                    CredentialsAuthTicketApplicationInfo credAppInfo = (CredentialsAuthTicketApplicationInfo)appInfo.Value;
                    if (totpOps is not null)
                    {
                        if (credAppInfo.TotpApp.HasValue)
                        {
                            // TOTP that was already verified for the same TOTP application in the
                            // ticket is not asked for again. A different application still
                            // requires a code.
                            if (totpOps.Application == credAppInfo.TotpApp.Value)
                            {
                                totpOps = null;
                            }
                        }
                    }
                }
                else if (appInfo.Value.AuthType == AuthenticationType.Windows)
                {
                    ticketSignsInDirectly = true;
                }
            }
            if (ticketSignsInDirectly)
            {
                currentBehavior = new PrototypeTicketBasedBehavior(this, logonSession, totpOps, user);
                return;
            }

            // If we are here, then the ticket is not a direct login ticket, but one that requires explicit authentication.

            ResolveUsernameOptions resolveOptions = CreateResolveUsernameOptions(true, false);
            ResolvedUsername resolvedUsername = ResolvedUsername.Resolve(
                ticketInfo.UserInfo.ExplicitUserPrincipalName, resolveOptions);
            // throwIfNotFound was true for this lookup, so an unknown principal name throws
            // instead of creating a behavior.
            currentBehavior = new CredentialsAuthenticatorBehavior(this, resolvedUsername);
        }

        protected override AuthenticationTicket AuthenticateCore()
        {
            AuthenticatorBehavior behavior = GetBehavior(true);
            // The safe variant enforces a verified password, a finished password change and TOTP,
            // so a ticket is never issued before every required step is done.
            IClientLogonSession logonSession = behavior.GetResultLogonSession();
            return AuthenticateCore(
                logonSession,
                new CredentialsAuthTicketApplicationInfo(
                    ConfigProvider.ConfigurationName, behavior.Totp?.Application));
        }

        protected override IPostAuthRedirectInfo GetPostAuthRedirectionInfoCore(
            WebInterfaceSelectionSettings configSettings, string[] configurations)
        {
            AuthenticatorBehavior behavior = GetBehavior(false);
            return behavior == null
                ? new PostAuthRedirectInfo(configSettings, configurations, null)
                : behavior.GetPostAuthRedirectionInfo(configSettings, configurations);
        }

        protected override IPostAuthRedirectInfo GetPostAuthRedirectionInfoCore(
            WebInterfaceSelectionSettings configSettings, AppHostInfo appHost)
        {
            AuthenticatorBehavior behavior = GetBehavior(false);
            return behavior == null
                ? new PostAuthRedirectInfo(configSettings, appHost, null)
                : behavior.GetPostAuthRedirectionInfo(configSettings, appHost);
        }

        protected override DateTime? GetPasswordVerifiedAtUtc()
        {
            return GetBehavior(false)?.GetPasswordVerifiedAtUtc();
        }

        protected bool HasCredentials => GetBehavior(false) != null;

        internal void ProcessFailedSignInAttemptAction(Exception exception)
        {
            // Throws InvalidOperationException when no behavior is set. This overload is for
            // failures that happen after a username is known.
            GetBehavior(true).ProcessFailedSignInAttemptAction(exception);
        }

        private AuthenticatorBehavior GetBehavior(bool throwIfNotSet)
        {
            // The field is read once into a local, so the null check and the returned value always
            // agree.
            AuthenticatorBehavior currentBehavior = this.currentBehavior;
            if (currentBehavior == null && throwIfNotSet)
            {
                throw new InvalidOperationException(AccessControlStrings.ErrorNoCredentialSet);
            }
            return currentBehavior;
        }

        private void EnsureCaptchaIsVerifiedUnsafe()
        {
            // This check is skipped when CAPTCHA is disabled, including when brute-force
            // protection is off and the default settings are in use.
            if (bruteForceProtectionSettings.CaptchaEnabled)
            {
                // The required difficulty is global and can rise between calls. A CAPTCHA solved
                // at a lower level is then refused, and a harder puzzle is sent with the
                // exception.
                byte captchaDifficulty = BruteForceProtector.Instance.GetCaptchaDifficulty();
                if (verifiedCaptchaLevel < captchaDifficulty)
                {
                    throw new CaptchaInvalidOrMissingException(
                        CaptchaManager.Instance.Create(captchaDifficulty));
                }
            }
        }

        private async Task OnLogonFailureException()
        {
            // Global and per-instance counters are both increased; the global one drives CAPTCHA
            // difficulty.
            BruteForceProtector.Instance.NotifyInvalidAttempt();

            int resetCaptchaInvalidAttemptsLimit =
                BruteForceProtector.Instance.GetResetCaptchaInvalidAttemptsLimit();

            bool requiresDelay = false;
            lock (SyncRoot)
            {
                invalidAttemptCount++;
                // Example: with a limit of 3, the solved CAPTCHA is cleared after failures 3, 6, 9
                // and so on. A failure before any username is set always clears it. A limit of
                // zero would throw DivideByZeroException.
                if (currentBehavior == null || invalidAttemptCount % resetCaptchaInvalidAttemptsLimit == 0)
                {
                    verifiedCaptchaLevel = 0;
                }
                // Failures before a username is set are always delayed, whatever the settings,
                // which slows down blind username guessing.
                if (currentBehavior == null ||
                    (bruteForceProtectionSettings.DelayResponseEnabled &&
                    invalidAttemptCount >= bruteForceProtectionSettings.DelayResponseAttemptsCount))
                {
                    requiresDelay = true;
                }
            }
            if (requiresDelay)
            {
                // The delay runs outside the lock, so other calls on this instance are not blocked
                // while it waits.
                await BruteForceProtector.Instance.Delay().ConfigureAwait(false);
            }
        }

        private ResolveUsernameOptions CreateResolveUsernameOptions(bool throwIfNotFound, bool preferAzureAD)
        {
            ResolveUsernameOptions resolveOptions = ResolveUsernameOptions.Create(ConfigProvider.UsernameSettings);
            resolveOptions.ThrowIfNotFound = throwIfNotFound;
            resolveOptions.PreferAzureAD = preferAzureAD;
            return resolveOptions;
        }

        private static IAdmObject GetAdmObjectByUsername(ResolvedUsername username)
        {
            // Only the attributes needed to bind are read; see the note on GUID reads in
            // CredentialsAuthenticatorBehavior.
            AdmSearchResult searchResult = username.GetProperties("objectClass", "objectGuid");
            if (searchResult == null)
            {
                throw new ComExceptionBuilder(ComHresult.FromWin32(Win32ErrorCode.ERROR_DS_NO_SUCH_OBJECT)).CreateException();
            }
            return AdmObjectBinder.BindToObject(searchResult);
        }

        private void EnsureCanSignViaCurrentBehavior()
        {
            try
            {
                // Any failure here, including errors from building the session, clears the
                // behavior so that credentials must be entered again.
                EnsureCanSignTo(currentBehavior.GetResultLogonSessionUnsafe(), ConfigProvider.AdmObject);
            }
            catch (Exception)
            {
                currentBehavior = null;
                throw;
            }
        }

        private bool CanSignIn(IClientLogonSession logonSession, IAdmObject application)
        {
            // Unlike EnsureCanSignTo, a denial here is not recorded as a failed attempt. The
            // caller raises its own exception.
            AccessToken accessToken = logonSession.GetAccessToken();
            return SignInActionChecker.CanSignInTo(application, accessToken, out _);
        }

        private void EnsureCanSignTo(IClientLogonSession logonSession, IAdmObject application)
        {
            AccessToken accessToken = logonSession.GetAccessToken();
            if (!SignInActionChecker.CanSignInTo(application, accessToken, out string signInDeniedReason))
            {
                // 0x80070005 is the HRESULT form of the Win32 access-denied error.
                DirectoryComException signInAccessDeniedException = new DirectoryComException(signInDeniedReason ?? Strings.AccessDenied, unchecked((int)0x80070005));
                // The denial is recorded against the logon session and the application before the
                // exception is thrown.
                ProcessFailedSignInAttemptAction(signInAccessDeniedException, logonSession, application, null);
                throw signInAccessDeniedException;
            }
        }

        private BruteForceProtectionSettings GetBruteForceProtectionSettings()
        {
            BruteForceProtectionSettings settings = ConfigProvider.BruteForceProtectionSettings;
            if (settings == null || !settings.Enabled)
            {
                // A disabled configuration behaves like a default settings object, so later code
                // does not need to check Enabled.
                settings = new BruteForceProtectionSettings();
            }
            return settings;
        }
    }
}
