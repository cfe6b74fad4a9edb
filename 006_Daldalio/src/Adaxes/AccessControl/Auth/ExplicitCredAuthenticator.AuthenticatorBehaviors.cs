/*
 * These classes are the interchangeable sign-in modes that the authenticator keeps in
 * currentBehavior and forwards its public calls to. One mode signs in with a password against a
 * directory account, one reuses the logon session of a prototype ticket, and one verifies an Azure
 * AD account through an OAuth id_token. Each mode either carries out a step or throws
 * NotSupportedException. The credentials mode steps through a security question, password
 * verification, an optional forced password change run through the command pipeline, and TOTP.
 * CanAuthenticate and GetResultLogonSession succeed only once the required steps are done, and
 * failed steps are reported back to the parent, whose attempt counter and brute-force settings
 * drive the question.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Microsoft365;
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
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Microsoft365.Configuration;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    internal partial class ExplicitCredAuthenticator
    {
        /// <summary>
        /// Represents a distinct mode of behavior of the <see cref="ExplicitCredAuthenticator"/> class instance.
        /// </summary>
        private abstract class AuthenticatorBehavior : IDisposable
        {
            /// <summary>
            /// Because the behaviors are nested types, this reference lets them read the parent's
            /// private state, such as bruteForceProtectionSettings, invalidAttemptCount and
            /// ClientLogonService, and call its private helpers.
            /// </summary>
            readonly ExplicitCredAuthenticator parent;

            /// <summary>
            /// The parent's AreCredentialsRequired returns this value; only the ticket-based mode
            /// returns false.
            /// </summary>
            public abstract bool CredentialRequired { get; }
            public abstract string Username { get; }
            public abstract Guid? UserGuid { get; }
            public abstract bool SelfPasswordResetAllowed { get; }
            /// <summary>
            /// A null value means no second factor applies, so the TOTP gates in CanAuthenticate
            /// and EnsureTotpVerificationPassed pass.
            /// </summary>
            public abstract AuthenticationTotpOps Totp { get; }
            public abstract DirectoryType DirectoryType { get; }
            /// <summary>
            /// Only the Azure AD mode returns parameters here; the other modes return null.
            /// </summary>
            public abstract OAuthParams OAuthParams { get; }

            public abstract string GetQuestionToAnswer();
            public abstract void SetAnswer(string answer);
            public abstract void SetPassword(string password);
            public abstract AuthenticationChangePasswordReason? GetChangePasswordReason();
            public abstract void ChangePassword(string newPassword);
            public abstract AdmOperationInfo GetChangeOperationInfo();
            public abstract string GenerateNewPassword();
            public abstract PasswordRequirementDto[] GetNewPasswordRequirements();
            public abstract Task SetOAuthIdTokenAsync(string token);
            /// <summary>
            /// Each mode decides whether the parent records the failure against a logon session or
            /// only against a normalized username.
            /// </summary>
            public abstract void ProcessFailedSignInAttemptAction(Exception exception);

            /// <summary>
            /// Implementations check that every required step is complete before returning a
            /// session; the parent's AuthenticateCore builds the ticket from this result.
            /// </summary>
            public abstract IClientLogonSession GetResultLogonSession();

            /// <summary>
            /// Returns the session without the completion checks; the redirect helpers below and
            /// the parent's ImitateSignTo and EnsureCanSignViaCurrentBehavior use it.
            /// </summary>
            public abstract IClientLogonSession GetResultLogonSessionUnsafe();

            /// <summary>
            /// Returns when the password (or token) was last accepted or changed, or null if that
            /// never happened or the mode has no password.
            /// </summary>
            public abstract DateTime? GetPasswordVerifiedAtUtc();

            protected AuthenticatorBehavior(ExplicitCredAuthenticator parent)
            {
                this.parent = parent;
            }

            /// <summary>
            /// The base has nothing to release; the credentials mode overrides this to dispose its
            /// pending password-change operation.
            /// </summary>
            public virtual void Dispose()
            {
            }

            /// <summary>
            /// The base gate covers TOTP only; overrides add their own conditions first and fall
            /// through to this one last.
            /// </summary>
            public virtual bool CanAuthenticate
            {
                get
                {
                    if (Totp != null && !Totp.IsVerified)
                    {
                        return false;
                    }
                    return true;
                }
            }

            protected ExplicitCredAuthenticator Parent => parent;

            /// <summary>
            /// The redirect info is built from the access token of the unchecked session, so it can
            /// be produced without the TOTP or password-change checks.
            /// </summary>
            public IPostAuthRedirectInfo GetPostAuthRedirectionInfo(
                WebInterfaceSelectionSettings configSettings, string[] configurations)
            {
                return new PostAuthRedirectInfo(configSettings, configurations, GetResultLogonSessionUnsafe().GetAccessToken());
            }

            public IPostAuthRedirectInfo GetPostAuthRedirectionInfo(
                WebInterfaceSelectionSettings configSettings, AppHostInfo appHost)
            {
                return new PostAuthRedirectInfo(configSettings, appHost, GetResultLogonSessionUnsafe().GetAccessToken());
            }

            /// <summary>
            /// Applies the same TOTP condition as CanAuthenticate, but throws instead, with the
            /// TOTP application's name in the message.
            /// </summary>
            protected void EnsureTotpVerificationPassed()
            {
                if (Totp != null && !Totp.IsVerified)
                {
                    string applicationName = TotpApplicationNameHelper.GetApplicationName(Totp.Application);
                    throw new InvalidOperationException(
                        string.Format(CultureInfo.CurrentCulture,
                            Strings.ErrorTotpCodeNotCheckedTemplate, applicationName));
                }
            }
        }

        /// <summary>
        /// Represents a distinct behavior of the <see cref="ExplicitCredAuthenticator"/> class instance: the one managing
        /// the process of authentication operation in standard scenarios, where the user provides explicit valid credentials.
        /// </summary>
        private class CredentialsAuthenticatorBehavior : AuthenticatorBehavior
        {
            /// <summary>
            /// The flags combine bitwise: an account allowed both operations has PasswordReset |
            /// UnlockAccount, which is 3.
            /// </summary>
            [Flags]
            private enum SelfServiceOperations
            {
                None = 0,
                PasswordReset = 1,
                UnlockAccount = 1 << 1
            }

            /// <summary>
            /// Holds the resolved username and performs the password and security-answer checks.
            /// </summary>
            private readonly CredentialVerifier verifier;
            private readonly AuthenticationTotpOps totpOps;
            /// <summary>
            /// Non-null while a forced password change is pending or has been attempted;
            /// SetPassword clears it on a plain successful verification and recreates it when the
            /// password is expired or must be changed.
            /// </summary>
            private ChangePasswordOperation changePassword;
            private readonly SelfServiceOperations selfServiceOperations;
            private readonly Guid? userGuid;

            /// <summary>
            /// Once true, it stays true for the life of this behavior, so the security question is
            /// asked at most once per behavior.
            /// </summary>
            private bool questionAnswered;
            /// <summary>
            /// Null until a password is accepted; it keeps the password for the old-password field
            /// of a change and for sessions of accounts without a domain.
            /// </summary>
            private PasswordVerificationInfo pwdVerification;

            /// <summary>
            /// Used when only a username is known (SetUsernameAsync and tickets that still need
            /// explicit sign-in). It rejects non-user objects and disabled, expired or locked
            /// accounts before any password is entered, then checks sign-in permission.
            /// </summary>
            public CredentialsAuthenticatorBehavior(ExplicitCredAuthenticator parent, ResolvedUsername username)
                : base(parent)
            {
                // The verifier must be created first because the TOTP and self-service lookups
                // both use its resolved username.
                verifier = CredentialVerifier.Create(username);
                totpOps = GetAuthenticationTotpOps(verifier.Username, Parent);
                selfServiceOperations = DetermineSelfServiceOperations(parent.ConfigProvider, verifier.Username);

                // BindToUser cannot be used to retrieve the account GUID because in the presence of certain password notification software,
                // accounts in violation of certain restrictions can be successfully bound initially but then fail with "permission denied"
                // Here is why:
                // 1. The IADsPathname::Retrieve method calls DsGetDCName to retrieve the name of a domain controller (DC) in the specified domain.
                // 2. Next, it calls DsCrackNames to translate the path (e.g. LDAP path of a user account) to the DN & GUID format.
                // 3. DsCrackNames connects to the DC specified by DsGetDCName and tries to bind the user account.
                // 4. If the account cannot log on to itself (e.g. account is configured not to be able to log on to certain computers), binding attempt will fail with "permission denied".
                // Because the IADsPathname::Retrieve method is called implicitly inside IADs::get_GUID, the error above is also returned by the IADs::get_GUID.
                // To resolve this issue, we only read the GUID attribute.
                AdmSearchResult searchResult = verifier.Username.GetProperties("objectClass", "objectGuid", "userAccountControl", "accountExpires", "pwdLastSet", "msDS-User-Account-Control-Computed");
                // When the property read finds nothing, the GUID is fetched separately and the
                // account-state checks below are skipped.
                if (searchResult != null)
                {
                    // We have to bind the object first so that we know what operations it supports (e.g. does not have to be an IADsUser). 
                    IAdmObject admObject = AdmObjectBinder.BindToObject(searchResult);
                    IAdmUser user = admObject as IAdmUser;
                    if (user == null)
                    {
                        // A non-user object yields the same InvalidCredentials reason as a bad
                        // password.
                        throw new LogonFailureException(LogonFailureReason.InvalidCredentials);
                    }

                    // The GUID comes from the bound object's info rather than from IADs::get_GUID,
                    // as the comment above explains.
                    userGuid = admObject.ObjectInfo.ObjectGuid;

                    try
                    {
                        if (user.AccountDisabled)
                        {
                            throw new LogonFailureException(LogonFailureReason.AccountDisabled);
                        }
                    }
                    catch (COMException ex) when (ex.HResult == unchecked((int)0x8000500D))
                    {
                        // msExchRecipientDisplayType renders AccountDisabled unaccessible
                    }

                    // The expiry check comes after the disabled check, so a disabled and expired
                    // account reports AccountDisabled.
                    if (AdsiHelper.IsAccountExpired(user))
                    {
                        throw new LogonFailureException(LogonFailureReason.AccountExpired);
                    }

                    // The error data tells the client how long the lock lasts and whether
                    // self-service unlock is offered.
                    if (user.IsAccountLocked)
                    {
                        throw new LogonFailureException(LogonFailureReason.AccountLockedOut,
                            new LockedAccountErrorData()
                            {
                                TimeLeft = CredentialVerifier.CalculateLockAccountTimeSpan(user),
                                UnlockAllowed = (selfServiceOperations & SelfServiceOperations.UnlockAccount) != 0
                            });
                    }

                    // A pending change is detected from attributes before any password is given; a
                    // later successful SetPassword replaces it.
                    AuthenticationChangePasswordReason? changePasswordReason = DetermineMustChangePasswordReason(admObject);
                    if (changePasswordReason.HasValue)
                    {
                        changePassword = new ChangePasswordOperation(changePasswordReason.Value, this);
                    }
                }
                else
                {
                    userGuid = verifier.Username.GetObjectGuid();
                }

                // A domain account's session is created without a password; an account without a
                // domain gets a null password here because this session serves only the permission
                // check below.
                IClientLogonSession logonSession = verifier.Username.Domain != null
                    ? Parent.ClientLogonService.CreateFor(verifier.Username,
                        ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION)
                    : Parent.ClientLogonService.CreateForUnmanagedDomainAccount(
                        verifier.Username, null, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);

                // CanSignIn checks the account's access token against the application's object;
                // failing it gives AccessDenied, not InvalidCredentials.
                if (!Parent.CanSignIn(logonSession, Parent.ConfigProvider.AdmObject))
                {
                    throw new LogonFailureException(LogonFailureReason.AccessDenied);
                }
            }

            /// <summary>
            /// Used by the parent's SetCredentials after the verifier has already checked the
            /// password, or after the check failed only as expired or must-change. It skips the
            /// account-state checks of the other constructor.
            /// </summary>
            public CredentialsAuthenticatorBehavior(
                ExplicitCredAuthenticator parent,
                CredentialVerifier verifier,
                string password,
                AuthenticationChangePasswordReason? changePasswordReason)
                : base(parent)
            {
                this.verifier = verifier;
                // The password counts as verified right away, so CanAuthenticate then depends only
                // on the pending change and TOTP.
                this.pwdVerification = new PasswordVerificationInfo(password);
                if (changePasswordReason.HasValue)
                {
                    changePassword = new ChangePasswordOperation(changePasswordReason.Value, this);
                }
                this.totpOps = GetAuthenticationTotpOps(this.verifier.Username, Parent);
                // Marks the question as answered so this behavior never asks it; SetCredentials
                // checks an answer itself only when one is supplied.
                questionAnswered = true;
                selfServiceOperations = DetermineSelfServiceOperations(parent.ConfigProvider, verifier.Username);
                userGuid = verifier.Username.GetObjectGuid();
            }

            /// <summary>
            /// The checks run as password first, then pending change, then TOTP. For example, an
            /// expired password accepted by SetPassword sets pwdVerification but leaves a pending
            /// change, so this stays false until the change command reports success.
            /// </summary>
            public override bool CanAuthenticate
            {
                get
                {
                    if (pwdVerification == null)
                    {
                        return false;
                    }
                    if (changePassword != null && !changePassword.IsOperationSucceeded())
                    {
                        return false;
                    }
                    return base.CanAuthenticate;
                }
            }

            public override bool CredentialRequired => true;

            public override bool SelfPasswordResetAllowed => (selfServiceOperations & SelfServiceOperations.PasswordReset) != 0;

            public override AuthenticationTotpOps Totp => totpOps;

            public override string Username => verifier.Username.OriginalName;

            public override Guid? UserGuid => userGuid;

            /// <summary>
            /// A known GUID means the account was found in the on-premises directory; otherwise the
            /// type is None.
            /// </summary>
            public override DirectoryType DirectoryType => userGuid.HasValue ? DirectoryType.OnPremise : DirectoryType.None;

            /// <summary>
            /// The question appears only when it is enabled, the parent's invalidAttemptCount
            /// (raised in OnLogonFailureException) has reached the threshold, and it has not been
            /// answered. With a threshold of 3, it is returned once three failed attempts have been
            /// counted.
            /// </summary>
            public override string GetQuestionToAnswer()
            {
                if (Parent.bruteForceProtectionSettings.SecurityQuestionEnabled &&
                    Parent.invalidAttemptCount >= Parent.bruteForceProtectionSettings.SecurityQuestionAttemptsCount &&
                    !questionAnswered)
                {
                    return Parent.bruteForceProtectionSettings.SecurityQuestionText;
                }
                return null;
            }

            /// <summary>
            /// Throws InvalidOperationException when the question is disabled, even before it is
            /// asked. Wrong answers and logon failures are reported as failed attempts and
            /// rethrown, leaving questionAnswered false.
            /// </summary>
            public override void SetAnswer(string answer)
            {
                ExceptionHelper.ThrowIfNull(answer, nameof(answer));
                if (!Parent.bruteForceProtectionSettings.SecurityQuestionEnabled)
                {
                    throw new InvalidOperationException();
                }
                try
                {
                    verifier.VerifySecurityAnswer(
                        Parent.bruteForceProtectionSettings.SecurityQuestionAnswer, answer);
                    questionAnswered = true;
                }
                catch (LogonFailureException e)
                {
                    ProcessFailedSignInAttemptAction(e);
                    throw;
                }
                catch (InvalidSecurityAnswerException e)
                {
                    ProcessFailedSignInAttemptAction(e);
                    throw;
                }
            }

            public override void SetPassword(string password)
            {
                // This blocks password entry while the security question is outstanding.
                EnsureSecurityQuestionAnswer();
                try
                {
                    // The inner try turns expired or must-change failures into an accepted
                    // password with a pending change. The outer catch reports every other
                    // LogonFailureException, including the rebuilt lockout one.
                    try
                    {
                        verifier.VerifyPassword(password);
                        pwdVerification = new PasswordVerificationInfo(password);
                        // Any pending change found at construction is dropped once the password
                        // verifies normally.
                        changePassword = null;
                    }
                    catch (LogonFailureException e)
                    {
                        // Accounts without a domain skip the lockout data and the change-password
                        // path and go straight to the outer catch.
                        if (verifier.Username.Domain == null)
                        {
                            throw;
                        }
                        // Add data to LockAccount exception
                        if (e.Reason == LogonFailureReason.AccountLockedOut)
                        {
                            // TimeLeft is null when AdditionalInfo is not a TimeSpan.
                            throw new LogonFailureException(LogonFailureReason.AccountLockedOut,
                                new LockedAccountErrorData()
                                {
                                    TimeLeft = e.AdditionalInfo as TimeSpan?,
                                    UnlockAllowed = (selfServiceOperations & SelfServiceOperations.UnlockAccount) != 0
                                });
                        }
                        // If password is expired or must be changed then create the ChangePasswordOperation object
                        if (e.Reason == LogonFailureReason.PasswordExpired)
                        {
                            // The password was correct but is expired, so it is kept for the
                            // change, and the method returns without counting a failed attempt.
                            pwdVerification = new PasswordVerificationInfo(password);
                            changePassword = new ChangePasswordOperation(
                                AuthenticationChangePasswordReason.Expired, this);
                            return;
                        }
                        if (e.Reason == LogonFailureReason.PasswordMustBeChanged)
                        {
                            pwdVerification = new PasswordVerificationInfo(password);
                            changePassword = new ChangePasswordOperation(
                                AuthenticationChangePasswordReason.MustBeChanged, this);
                            return;
                        }

                        throw;
                    }
                }
                catch (LogonFailureException e)
                {
                    ProcessFailedSignInAttemptAction(e);
                    throw;
                }
            }

            /// <summary>
            /// Returns null both when no change is needed and once the change command has
            /// succeeded, so the client stops asking for a new password.
            /// </summary>
            public override AuthenticationChangePasswordReason? GetChangePasswordReason()
            {
                if (changePassword == null || changePassword.IsOperationSucceeded())
                {
                    return null;
                }
                return changePassword?.Reason;
            }

            /// <summary>
            /// Throws unless a change is pending or was attempted. The result arrives through the
            /// operation's waiter, read by GetChangeOperationInfo.
            /// </summary>
            public override void ChangePassword(string newPassword)
            {
                if (changePassword == null)
                {
                    throw new InvalidOperationException();
                }
                changePassword.ChangePassword(newPassword);
            }

            /// <summary>
            /// Returns null while the change was never started or its waiter has no result yet.
            /// </summary>
            public override AdmOperationInfo GetChangeOperationInfo()
            {
                if (changePassword == null)
                {
                    throw new InvalidOperationException();
                }
                return changePassword.GetOperationInfo();
            }

            /// <summary>
            /// The password generator is the backend server's RootDSE bound as IAdmPasswordOps;
            /// GetAdmObjectByUsername throws a no-such-object error if the user cannot be read.
            /// </summary>
            public override string GenerateNewPassword()
            {
                IAdmPasswordOps passwordGen = GetPasswordOps();
                var obj = ExplicitCredAuthenticator.GetAdmObjectByUsername(verifier.Username);
                return passwordGen.GeneratePassword(obj);
            }

            /// <summary>
            /// The requirements come from the password policy that applies to this user, shaped for
            /// a password change.
            /// </summary>
            public override PasswordRequirementDto[] GetNewPasswordRequirements()
            {
                IAdmPasswordOps passwordGen = GetPasswordOps();
                var obj = ExplicitCredAuthenticator.GetAdmObjectByUsername(verifier.Username);
                return PasswordRequirementsFactory.CreateForChangePassword(
                    passwordGen.GetPasswordPolicyInfoForUser(obj), obj);
            }

            public override OAuthParams OAuthParams => null;

            public override Task SetOAuthIdTokenAsync(string token)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Once a password has been accepted, the failure is recorded with a logon session for
            /// the account; before that, only the normalized name is passed.
            /// </summary>
            public override void ProcessFailedSignInAttemptAction(Exception exception)
            {
                if (pwdVerification != null)
                {
                    IClientLogonSession logonSession = CreateLogonSession();
                    Parent.ProcessFailedSignInAttemptAction(exception, logonSession, null);
                }
                else
                {
                    Parent.ProcessFailedSignInAttemptAction(exception, null, verifier.Username.NormalizedName);
                }
            }

            /// <summary>
            /// It checks in this order: a password is set, no change is pending, and TOTP is
            /// verified. A pending change yields the system message for an expired password or a
            /// must-change password, according to the reason.
            /// </summary>
            public override IClientLogonSession GetResultLogonSession()
            {
                if (pwdVerification == null)
                {
                    throw new InvalidOperationException(
                        AccessControlStrings.ErrorNoCredentialSet);
                }

                if (changePassword != null && !changePassword.IsOperationSucceeded())
                {
                    throw new InvalidOperationException(ComExceptionBuilder.GetErrorMessage(
                        ComHresult.FromWin32(changePassword.Reason == AuthenticationChangePasswordReason.Expired ? COMConstants.ERROR_PASSWORD_EXPIRED : COMConstants.ERROR_PASSWORD_MUST_CHANGE)));
                }

                EnsureTotpVerificationPassed();
                return GetResultLogonSessionUnsafe();
            }

            /// <summary>
            /// A fresh session is created on every call, and nothing is checked.
            /// </summary>
            public override IClientLogonSession GetResultLogonSessionUnsafe()
            {
                return CreateLogonSession();
            }

            public override DateTime? GetPasswordVerifiedAtUtc()
            {
                return pwdVerification?.VerifiedAtUtc;
            }

            /// <summary>
            /// Disposing releases the waiter of any pending change command.
            /// </summary>
            public override void Dispose()
            {
                base.Dispose();
                changePassword?.Dispose();
            }

            /// <summary>
            /// VerifiedAtUtc has a setter so that a successful password change can move the
            /// timestamp forward.
            /// </summary>
            private class PasswordVerificationInfo
            {
                public DateTime VerifiedAtUtc { get; set; }
                public string Password { get; }

                public PasswordVerificationInfo(string password)
                {
                    Password = password;
                    VerifiedAtUtc = DateTime.UtcNow;
                }
            }

            /// <summary>
            /// Owns the waiter of a change-password command. Dispose and the finalizer both release
            /// the waiter, and the disposed flag stops further changes after Dispose.
            /// </summary>
            private class ChangePasswordOperation : IDisposable
            {
                readonly AuthenticationChangePasswordReason reason;
                readonly CredentialsAuthenticatorBehavior owner;

                bool disposed;
                SuspendedCommandWaiter resultWaiter;

                public ChangePasswordOperation(
                    AuthenticationChangePasswordReason reason, CredentialsAuthenticatorBehavior owner)
                {
                    this.reason = reason;
                    this.owner = owner;
                }

                /// <summary>
                /// The finalizer releases the waiter only when Dispose was never called, since
                /// Dispose suppresses it.
                /// </summary>
                ~ChangePasswordOperation()
                {
                    DisposeCore();
                }

                public void Dispose()
                {
                    if (!disposed)
                    {
                        disposed = true;
                        DisposeCore();
                        GC.SuppressFinalize(this);
                    }
                }

                public AuthenticationChangePasswordReason Reason => reason;

                public AdmOperationInfo GetOperationInfo()
                {
                    return resultWaiter?.GetCommandResult();
                }

                /// <summary>
                /// Builds a client context from the user's own session and binds the user in it. It
                /// then runs a ChangePasswordAction with the stored old password as the client,
                /// which is why pwdVerification must already be set.
                /// </summary>
                public void ChangePassword(string newPassword)
                {
                    ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(ChangePasswordOperation));
                    if (owner.pwdVerification == null)
                    {
                        throw new InvalidOperationException();
                    }

                    ClientContext context = owner.CreateLogonSession().GetClientContext();

                    // A missing user gives DirectoryObjectNotFoundException before any command is
                    // built.
                    AdmSearchResult searchResult = owner.verifier.Username.GetProperties("objectClass", "objectGuid");
                    if (searchResult == null)
                    {
                        throw new DirectoryObjectNotFoundException();
                    }
                    IAdmObject obj = AdmObjectBinder.BindToObject(searchResult, context);

                    ICommand command = new ChangePasswordAction(context, false)
                    {
                        OldPassword = owner.pwdVerification.Password,
                        Password = newPassword
                    }.ToCommand(obj, CommandSender.Client, context);

                    // The waiter is attached before ProcessCommand so that OnComplete sees the
                    // result; a successful change refreshes the verification time that
                    // GetPasswordVerifiedAtUtc reports.
                    resultWaiter = new SuspendedCommandWaiter(command)
                    {
                        OnComplete = result =>
                        {
                            if (result.OperationSucceeded)
                            {
                                owner.pwdVerification.VerifiedAtUtc = DateTime.UtcNow;
                            }
                        }
                    };

                    PipelineProcessor.ProcessCommand(command);
                }

                /// <summary>
                /// No result yet counts as not succeeded, so CanAuthenticate stays false while the
                /// command is running.
                /// </summary>
                public bool IsOperationSucceeded()
                {
                    AdmOperationInfo result = GetOperationInfo();
                    if (result == null)
                    {
                        return false;
                    }
                    return result.OperationSucceeded;
                }

                private void DisposeCore()
                {
                    resultWaiter?.Dispose();
                }
            }

            /// <summary>
            /// Returns null when sign-in TOTP is off or unconfigured. Otherwise the user's object
            /// is bound and cast to the enrollment interface for the configured TOTP application.
            /// </summary>
            private static AuthenticationTotpOps GetAuthenticationTotpOps(ResolvedUsername username, ExplicitCredAuthenticator parent)
            {
                SignInTotpSettings signInTotpSettings = parent.ConfigProvider.SignInTotpSettings;
                if (signInTotpSettings == null || !signInTotpSettings.Enabled)
                {
                    return null;
                }
                IAdmTotpEnrollmentOps totpOps =
                    (IAdmTotpEnrollmentOps)ExplicitCredAuthenticator.GetAdmObjectByUsername(username);
                return new AuthenticationTotpOps(parent, signInTotpSettings.TotpApplication, totpOps);
            }

            /// <summary>
            /// GetQuestionToAnswer already returns null once the question is answered, so this
            /// throws only while the question is still outstanding.
            /// </summary>
            private void EnsureSecurityQuestionAnswer()
            {
                if (GetQuestionToAnswer() != null && !questionAnswered)
                {
                    throw new InvalidOperationException();
                }
            }

            private static IAdmPasswordOps GetPasswordOps()
            {
                BackendInfoConfigurationSection backendSection = BackendInfoConfigurationSection.Instance;
                return (IAdmPasswordOps)AdmObjectBinder.BindToObject(new AdsPath(backendSection.Server, "RootDSE"));
            }

            /// <summary>
            /// Domain accounts get a session without a password; accounts without a domain need the
            /// stored password, so pwdVerification must be set first.
            /// </summary>
            private IClientLogonSession CreateLogonSession()
            {
                if (verifier.Username.Domain != null)
                {
                    return Parent.ClientLogonService.CreateFor(verifier.Username,
                        ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
                }
                return Parent.ClientLogonService.CreateForUnmanagedDomainAccount(
                    verifier.Username,
                    pwdVerification.Password,
                    ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
            }

            /// <summary>
            /// Returns None when self-service reset is off or the account has no domain. Otherwise,
            /// password reset is allowed whenever the self-service manager can be created, and
            /// unlock is added when its policy enables it.
            /// </summary>
            private static SelfServiceOperations DetermineSelfServiceOperations(AuthConfigurationProvider configProvider, ResolvedUsername username)
            {
                if (!configProvider.SelfPasswordResetEnabled ||
                    username.Domain == null)
                {
                    return SelfServiceOperations.None;
                }

                try
                {
                    using (AdmSelfPasswordResetManager ssprManager =
                        new AdmSelfPasswordResetManager(username, PipelineProcessor.ServiceClientContext.Hostname, null))
                    {
                        var operations = SelfServiceOperations.PasswordReset;
                        if (ssprManager.Policy.UnlockAccountEnabled)
                        {
                            operations |= SelfServiceOperations.UnlockAccount;
                        }
                        return operations;
                    }
                }
                catch (Exception)
                {
                    return SelfServiceOperations.None;
                }
            }

            /// <summary>
            /// The checks run in a fixed order. A password set never to expire returns null at
            /// once. A user barred from changing an expired password is refused. An unspecified
            /// pwdLastSet means MustBeChanged, and the computed expired flag means Expired. For
            /// example, an account with both the never-expire flag and an unspecified pwdLastSet
            /// needs no change.
            /// </summary>
            private static AuthenticationChangePasswordReason? DetermineMustChangePasswordReason(IAdmObject obj)
            {
                bool pwdNoExpire = (obj.GetAttributeValue("userAccountControl", 0, false) & (int)ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) != 0;
                if (pwdNoExpire)
                {
                    return null;
                }
                bool canNotChangePassword = obj.GetAttributeValue("adm-CanNotChangePassword", false, false);
                var msUserAccountControlComputed = (ADS_USER_FLAG_ENUM)obj.GetAttributeValue("msDS-User-Account-Control-Computed", 0);
                if (canNotChangePassword &&
                    ((msUserAccountControlComputed & ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED) != 0))
                {
                    // The user could never complete the forced change, so sign-in fails with a
                    // message instead of offering a change form.
                    throw new LogonFailureException(LogonFailureReason.InvalidCredentials, Strings.ErrorNotAllowedToChangePwd, null);
                }

                IADsLargeInteger pwdLastSet = obj.GetAttributeValue<IADsLargeInteger>("pwdLastSet", null, false);
                // An absent pwdLastSet attribute (null) skips the MustBeChanged check.
                if (pwdLastSet != null && AdsLargeInteger.IsUnspecified(pwdLastSet))
                {
                    return AuthenticationChangePasswordReason.MustBeChanged;
                }

                if ((msUserAccountControlComputed & ADS_USER_FLAG_ENUM.ADS_UF_PASSWORD_EXPIRED) != 0)
                {
                    // In "expired" state
                    return AuthenticationChangePasswordReason.Expired;
                }
                return null;
            }
        }

        /// <summary>
        /// Reuses the logon session from a prototype ticket, so nothing is verified again except
        /// TOTP. The parent passes null TOTP when the ticket already covers the same TOTP
        /// application or the user is an Azure AD user.
        /// </summary>
        private class PrototypeTicketBasedBehavior : AuthenticatorBehavior
        {
            private readonly IClientLogonSession logonSession;
            private readonly AuthenticationTotpOps totpOps;
            private readonly Guid? userGuid;
            private readonly DirectoryType directoryType;

            public PrototypeTicketBasedBehavior(
                ExplicitCredAuthenticator parent,
                IClientLogonSession logonSession, AuthenticationTotpOps totpOps, IAdmObject user)
                : base(parent)
            {
                this.logonSession = logonSession;
                this.totpOps = totpOps;
                // When binding the user failed, the parent passes null, which leaves the GUID null
                // and the directory type None.
                this.userGuid = user?.ObjectInfo.ObjectGuid;
                this.directoryType = user != null ? user.DirectoryType : DirectoryType.None;
            }
            public override bool CredentialRequired => false;

            public override string Username => logonSession.ClientUsername;
            public override Guid? UserGuid => userGuid;
            public override bool SelfPasswordResetAllowed => false;

            public override AuthenticationTotpOps Totp => totpOps;

            public override DirectoryType DirectoryType => directoryType;
            public override OAuthParams OAuthParams => null;

            public override string GetQuestionToAnswer()
            {
                return null;
            }
            public override void SetAnswer(string answer)
            {
                throw new NotSupportedException();
            }
            public override void SetPassword(string password)
            {
                throw new NotSupportedException();
            }
            public override AuthenticationChangePasswordReason? GetChangePasswordReason()
            {
                return null;
            }
            public override void ChangePassword(string newPassword)
            {
                throw new NotSupportedException();
            }
            public override AdmOperationInfo GetChangeOperationInfo()
            {
                throw new NotSupportedException();
            }
            public override string GenerateNewPassword()
            {
                throw new NotSupportedException();
            }
            public override PasswordRequirementDto[] GetNewPasswordRequirements()
            {
                throw new NotSupportedException();
            }
            public override Task SetOAuthIdTokenAsync(string token)
            {
                throw new NotSupportedException();
            }
            /// <summary>
            /// Failures are recorded against the ticket's session.
            /// </summary>
            public override void ProcessFailedSignInAttemptAction(Exception exception)
            {
                Parent.ProcessFailedSignInAttemptAction(exception, logonSession, null);
            }

            /// <summary>
            /// TOTP is the only check, because the ticket already established the user's identity.
            /// </summary>
            public override IClientLogonSession GetResultLogonSession()
            {
                EnsureTotpVerificationPassed();
                return GetResultLogonSessionUnsafe();
            }

            public override IClientLogonSession GetResultLogonSessionUnsafe()
            {
                return logonSession;
            }

            public override DateTime? GetPasswordVerifiedAtUtc()
            {
                return null;
            }
        }

        /// <summary>
        /// Signs in Azure AD users without a local password. The client reads OAuthParams, runs
        /// OAuth, and posts the id_token. Once the token's user ID matches the account's
        /// adm-AzureId, a session is created.
        /// </summary>
        private class AzureADAuthenticatorBehavior : AuthenticatorBehavior
        {
            private UserInfo userInfo;
            private DateTime? tokenIssuedAtUtc;

            /// <summary>
            /// UserInfo throws when the account cannot be found or is disabled; the sign-in
            /// permission check then runs with a session for the user.
            /// </summary>
            public AzureADAuthenticatorBehavior(ExplicitCredAuthenticator parent, ResolvedUsername username)
                : base(parent)
            {
                userInfo = new UserInfo(username);

                IClientLogonSession logonSession = Parent.ClientLogonService.CreateFor(
                    username, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);

                if (!Parent.CanSignIn(logonSession, Parent.ConfigProvider.AdmObject))
                {
                    throw new LogonFailureException(LogonFailureReason.AccessDenied);
                }
            }

            public override bool CredentialRequired => true;
            /// <summary>
            /// This mode reports the normalized name, while the credentials mode reports the
            /// original name typed by the user.
            /// </summary>
            public override string Username => userInfo.Username.NormalizedName;
            public override Guid? UserGuid => userInfo.UserGuid;
            public override bool SelfPasswordResetAllowed => false;

            public override AuthenticationTotpOps Totp => null;

            public override DirectoryType DirectoryType => DirectoryType.AzureAD;

            /// <summary>
            /// The authority is the national cloud's auth URL joined to the tenant ID with a slash:
            /// an auth URL A and tenant T give "A/T". The application ID comes from the domain's
            /// stored credential.
            /// </summary>
            public override OAuthParams OAuthParams
            {
                get
                {
                    AzureADDomainConnectionInfo connectionInfo =
                        (AzureADDomainConnectionInfo)((AzureADManagedDomain)userInfo.Username.Domain).GetConnectionInfo(true);
                    var cloudInfo = new M365NationalCloudInfo(connectionInfo.NationalCloud);

                    string authUrl = cloudInfo.AuthUrl + "/" + connectionInfo.AzureDomainCredential.TenantId;
                    return new OAuthParams(connectionInfo.AzureDomainCredential.ApplicationId, authUrl);
                }
            }

            public override string GetQuestionToAnswer()
            {
                return null;
            }
            public override void SetAnswer(string answer)
            {
                throw new NotSupportedException();
            }
            public override void SetPassword(string password)
            {
                throw new NotSupportedException();
            }
            public override AuthenticationChangePasswordReason? GetChangePasswordReason()
            {
                return null;
            }
            public override void ChangePassword(string newPassword)
            {
                throw new NotSupportedException();
            }
            /// <summary>
            /// Returns null instead of throwing, so the parent's GetLastOperationInfo yields null
            /// for Azure AD users.
            /// </summary>
            public override AdmOperationInfo GetChangeOperationInfo()
            {
                return null;
            }
            public override string GenerateNewPassword()
            {
                throw new NotSupportedException();
            }
            /// <summary>
            /// No requirements apply because this mode never changes a password.
            /// </summary>
            public override PasswordRequirementDto[] GetNewPasswordRequirements()
            {
                return Array.Empty<PasswordRequirementDto>();
            }
            /// <summary>
            /// Validator exceptions are logged with the original username and rethrown. Any
            /// LogonFailureException, from the validator or from the user check below, is also
            /// recorded as a failed attempt by the outer catch.
            /// </summary>
            public override async Task SetOAuthIdTokenAsync(string token)
            {
                try
                {
                    AzureADManagedDomain azureDomain = (AzureADManagedDomain)userInfo.Username.Domain;

                    AzureADIdTokenValidationResult validationResult;
                    try
                    {
                        validationResult = await AzureADIdTokenValidator.Instance.ValidateTokenAsync(
                            token, azureDomain).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        Logger.Log(1501,
                            userInfo.Username.OriginalName, new LogMessageOptions
                            {
                                Exception = e
                            });
                        throw;
                    }

                    // An empty user ID, or one that differs from the account's Azure object ID
                    // ignoring case, means the token belongs to someone else.
                    if (string.IsNullOrEmpty(validationResult.UserId) ||
                        !StringComparer.OrdinalIgnoreCase.Equals(validationResult.UserId, userInfo.AzureObjectId))
                    {
                        throw new LogonFailureException(LogonFailureReason.InvalidCredentials,
                            AccessControlStrings.ErrorIdTokenDifferentUser, null);
                    }

                    // Records when the token was accepted, not the token's own issue time; it
                    // gates GetResultLogonSession and is what GetPasswordVerifiedAtUtc returns.
                    tokenIssuedAtUtc = DateTime.UtcNow;
                }
                catch (LogonFailureException e)
                {
                    ProcessFailedSignInAttemptAction(e);
                    throw;
                }
            }
            public override void ProcessFailedSignInAttemptAction(Exception exception)
            {
                Parent.ProcessFailedSignInAttemptAction(exception, null, userInfo.Username.NormalizedName);
            }

            /// <summary>
            /// Setting the token is the only gate, since Totp is always null in this mode.
            /// </summary>
            public override IClientLogonSession GetResultLogonSession()
            {
                if (!tokenIssuedAtUtc.HasValue)
                {
                    throw new InvalidOperationException(
                        AccessControlStrings.ErrorIdTokenMustBeSetBeforeAuth);
                }
                return GetResultLogonSessionUnsafe();
            }

            public override IClientLogonSession GetResultLogonSessionUnsafe()
            {
                return Parent.ClientLogonService.CreateFor(
                    userInfo.Username, ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);
            }

            public override DateTime? GetPasswordVerifiedAtUtc()
            {
                return tokenIssuedAtUtc;
            }

            /// <summary>
            /// Every check runs at construction. For synced hidden accounts the GUID comes from
            /// onPremisesObjectGuid, otherwise from objectGuid. A missing GUID or adm-AzureId is
            /// treated as a missing object.
            /// </summary>
            private class UserInfo
            {
                public ResolvedUsername Username { get; }
                public Guid UserGuid { get; }
                public string AzureObjectId { get; }

                public UserInfo(ResolvedUsername username)
                {
                    Username = username;

                    AdmSearchResult searchResult = username.GetProperties(
                        "objectGuid",
                        "userAccountControl",
                        "onPremisesObjectGuid",
                        "adm-AzureId");
                    if (searchResult == null)
                    {
                        throw new DirectoryObjectNotFoundException();
                    }

                    Guid? userGuid;
                    if (username.IsAzureADSyncedHiddenAccount())
                    {
                        userGuid = searchResult.GetGuidValue("onPremisesObjectGuid");
                    }
                    else
                    {
                        userGuid = searchResult.GetObjectGuid();
                    }

                    if (!userGuid.HasValue)
                    {
                        throw new DirectoryObjectNotFoundException();
                    }

                    UserGuid = userGuid.Value;

                    AzureObjectId = searchResult.GetValue<string>("adm-AzureId");

                    if (string.IsNullOrEmpty(AzureObjectId))
                    {
                        throw new DirectoryObjectNotFoundException();
                    }

                    // Disabled state is read from the userAccountControl bit in the search result,
                    // without binding the account.
                    if ((searchResult.GetValue<int>("userAccountControl") & (int)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) != 0)
                    {
                        throw new LogonFailureException(LogonFailureReason.AccountDisabled);
                    }
                }
            }
        }
    }
}
