/*
 * Runs one user's self-service password reset or unlock session. The constructor binds the target
 * account, swapping a cloud account for its on-premises sync source. It rejects blocked, disabled,
 * expired or unmanaged accounts, settles the effective policy, and builds one verification helper
 * for each method the policy enables: security questions, SMS code, email code or TOTP. Each
 * successful check sets that helper's verified flag, and each wrong answer or code records a
 * failed attempt on the account. The Async wrappers add captcha gating and brute-force delays.
 * GeneratePassword, both ResetPassword entry points and UnlockAccount call
 * EnsureAllVerificationsPassed first, then run a SelfPasswordResetAction through the command
 * pipeline and keep its outcome in lastOperationInfo or in a SuspendedCommandWaiter.
 */
using System.Globalization;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.AccessControl.Captcha;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.PasswordSelfService.Reset;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Task = System.Threading.Tasks.Task;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Utils.ValueReferences;
using Strings = Daldalio.Adaxes.Resources.PasswordSelfServiceStrings;

namespace Daldalio.Adaxes.PasswordSelfService;

/// <summary>
/// Performs self password reset.
/// </summary>
[ComVisible(true)]
public sealed class AdmSelfPasswordResetManager : AdmMarshalByRefObject,
    IAdmSelfPasswordResetManager6,
    IAdmLastOperationOps,
    IPssResetManager,
    IDisposable
{
    /// <summary>
    /// Win32 code for a missing directory object; ComHresult.FromWin32 converts it to an HRESULT
    /// before it is compared with COMException.ErrorCode, both when binding the user and when
    /// reading the effective policy.
    /// </summary>
    private const int ErrorDsNoSuchObject = 8240;
    /// <summary>
    /// HRESULT matched against COMException.ErrorCode when an attribute is absent, both for the
    /// enrollment data and for the mobile number; unchecked lets the high-bit value be stored as a
    /// negative int.
    /// </summary>
    private const int PropertyNotFoundHResult = unchecked((int)0x8000500D);
    /// <summary>
    /// Solution length passed to CaptchaManager.Create for every new puzzle this class issues, both
    /// on a failed verification and when the stored captcha level is too low.
    /// </summary>
    private const int CaptchaSolutionLength = 20;

    /// <summary>
    /// Message ids passed to Logger.Log: a failed notification send, unresolved references in the
    /// notification text, SMS warnings and email warnings, in that order.
    /// </summary>
    private const int ResetPasswordSendMailErrorMessageId = 1401;
    private const int ResetPasswordMailWarningMessageId = 1403;
    private const int SendSmsWarningMessageId = 1404;
    private const int SendEmailWarningMessageId = 1405;

    /// <summary>
    /// Injected through the second constructor; the first constructor supplies the default sender,
    /// the shared MailerFactory instance and a new key exchanger.
    /// </summary>
    private ISmsSender smsSender;
    private IMailerFactory mailerFactory;

    /// <summary>
    /// Passed with every success or failure record written through AddSelfPasswordResetAttempt,
    /// next to the client context host name.
    /// </summary>
    private string uiHostname;
    /// <summary>
    /// Account being reset. The constructor may replace it with the on-premises sync source, so
    /// every later check, attempt record and pipeline command works on that replacement.
    /// </summary>
    private IAdmObject targetUser;
    /// <summary>
    /// Effective policy. Either TryInitEnrolledUser or InitDisenrolledUser sets it, or construction
    /// throws, so a constructed instance always has it.
    /// </summary>
    private PasswordSelfServicePolicy policy;

    /// <summary>
    /// Each verification field is null when its method does not apply to this user. A non-null
    /// field is a method that EnsureAllVerificationsPassed requires to have succeeded.
    /// </summary>
    private QuestionsAndAnswersVerificationInfo questionsAndAnswersVerificationInfo;
    private SmsVerificationInfo smsVerificationInfo;
    private EmailVerificationInfo emailVerificationInfo;
    private TotpVerificationInfo totpVerificationInfo;

    /// <summary>
    /// Cleared at the start of the interface ResetPassword and filled in its finally block;
    /// GetLastOperationInfo throws while it is null.
    /// </summary>
    private AdmOperationInfo lastOperationInfo;

    /// <summary>
    /// Difficulty of the last captcha solved. VerifyCaptchaAsync writes it, AnswerQuestionAsync
    /// zeroes it, and EnsureCaptchaIsVerified compares it; every access goes through Interlocked.
    /// </summary>
    private byte verifiedCaptchaLevel;
    /// <summary>
    /// Wrong answers counted only by AnswerQuestionAsync; each time it reaches a multiple of the
    /// brute-force limit, the captcha level drops back to zero.
    /// </summary>
    private int invalidAnswersCount;

    private ClientContext clientContext;
    /// <summary>
    /// Created only when the enrolled user's policy enables password auto-generation, and stays
    /// null otherwise. While it exists, both ResetPassword methods accept only a password still
    /// held here from GeneratePassword.
    /// </summary>
    private Queue<string> allowedPasswords;
    /// <summary>
    /// Queue length at which GeneratePassword drops the oldest entry, so at most nine generated
    /// passwords stay acceptable at once.
    /// </summary>
    private const int allowedPasswordsMaxCount = 10;
    private ISelfServiceClientKeyExchanger selfServiceClientKeyExchanger;

    /// <summary>
    /// Set by UnlockAccount for each command it runs; GetUnlockAccountInfo reads it and DisposeCore
    /// disposes it.
    /// </summary>
    private SuspendedCommandWaiter unlockResultWaiter;

    /// <summary>
    /// Set by the public ResetPassword for each command it runs; GetResetPasswordInfo reads it and
    /// DisposeCore disposes it.
    /// </summary>
    private SuspendedCommandWaiter resetPwdResultWaiter;

    /// <summary>
    /// Production constructor; it supplies the real SMS sender, the shared mailer factory and a new
    /// client key exchanger.
    /// </summary>
    internal AdmSelfPasswordResetManager(ResolvedUsername username, string clientContextHostName, string uiHostname)
        : this(
            username,
            clientContextHostName,
            uiHostname,
            new SmsSender(),
            MailerFactory.Instance,
            new SelfServiceClientKeyExchanger())
    {
    }

    /// <summary>
    /// Checks run in order: account binding, the account state checks, the policy choice, the
    /// verification helpers, then the client context. Any failure in that sequence aborts
    /// construction.
    /// </summary>
    internal AdmSelfPasswordResetManager(ResolvedUsername username, string clientContextHostName, string uiHostname,
        ISmsSender smsSender, IMailerFactory mailerFactory,
        ISelfServiceClientKeyExchanger selfServiceClientKeyExchanger)
    {
        // A null uiHostname or clientContextHostName is not rejected here; only the username and
        // the three collaborators are checked.
        ExceptionHelper.ThrowIfNull(username, nameof(username));
        ExceptionHelper.ThrowIfNull(smsSender, nameof(smsSender));
        ExceptionHelper.ThrowIfNull(mailerFactory, nameof(mailerFactory));
        ExceptionHelper.ThrowIfNull(selfServiceClientKeyExchanger, nameof(selfServiceClientKeyExchanger));

        // The outer catch suppresses the finalizer before rethrowing, so an instance whose
        // constructor failed never reaches DisposeCore from the finalizer.
        try
        {
            this.uiHostname = uiHostname;
            this.smsSender = smsSender;
            this.mailerFactory = mailerFactory;
            this.selfServiceClientKeyExchanger = selfServiceClientKeyExchanger;

            IClientLogonSession logonSession;
            try
            {
                // Logs on as the given username with default authentication flags; the session is
                // kept in a local because CreateClientContext needs it at the end.
                logonSession = ClientLogonService.Instance.CreateFor(username,
                    default(ADS_AUTHENTICATION_ENUM));
                targetUser = logonSession.BindToObject();

                // Account Sync: if target user is a cloud (Azure AD) user, find the on-premises (AD DS) counterpart
                if (targetUser.DirectoryType == DirectoryType.AzureAD)
                {
                    // When the cloud account has no on-premises source, the cloud account itself
                    // remains the target.
                    var onPremSource = targetUser.GetOnPremiseSyncSource();
                    if (onPremSource != null)
                    {
                        targetUser = onPremSource;
                    }
                }

                // Runs after the sync-source swap, so the check applies to the account that will
                // actually be reset.
                if (UnmanagedAccountsCache.Instance.IsAccountUnmanaged(targetUser))
                {
                    throw new DirectoryObjectNotFoundException();
                }
            }
            catch (COMException exc)
            {
                // Only the missing-object error becomes UserDoesNotExist with the normalized name
                // in the message; every other COM error propagates unchanged.
                if (exc.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                {
                    string message = string.Format(CultureInfo.CurrentCulture,
                        PasswordSelfServiceStrings.ErrorUserNotExistTemplate, username.NormalizedName);
                    throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.UserDoesNotExist, message);
                }

                throw;
            }

            // The rest of the class casts targetUser to IPasswordSelfServiceOps freely; this check
            // makes those casts valid.
            if (targetUser is not IPasswordSelfServiceOps)
            {
                throw new ArgumentException(PasswordSelfServiceStrings.ErrorPssNotAvailableForAccount);
            }

            // Blocked, disabled and expired accounts fail here, before TryInitEnrolledUser can
            // disenroll anyone or read enrollment data.
            EnsureUserIsNotBlocked();
            EnsureUserAccountEnabledNotExpired();

            // An enrolled user with questions and answers takes the first path. Otherwise the
            // effective policy must offer SMS, email or TOTP, or InitDisenrolledUser throws.
            if (!TryInitEnrolledUser())
            {
                InitDisenrolledUser();
            }

            // Each helper is built only when the policy has its section. TOTP throws when the user
            // is not enrolled in the configured application, and SMS or email may be skipped under
            // their bypass rules.
            InitTotpVerificationInfo();
            InitSmsVerificationInfo();
            InitEmailVerificationInfo();

            // Built last, once the account and policy are accepted; if the user has no logon
            // context, the service context is used instead.
            clientContext = CreateClientContext(logonSession, clientContextHostName);
        }
        catch (Exception)
        {
            // The exception is rethrown unchanged after the finalizer is suppressed.
            GC.SuppressFinalize(this);
            throw;
        }
    }

    /// <summary>
    /// Runs only for instances that were constructed and never disposed.
    /// </summary>
    ~AdmSelfPasswordResetManager()
    {
        // Releases whichever result waiters exist; both may be null.
        DisposeCore();
    }


    #region Public interface

    /// <summary>
    /// Gets value indicating whether questions and answers verification is enabled for a target user.
    /// </summary>
    public bool QuestionsAndAnswersEnabled => questionsAndAnswersVerificationInfo != null;

    /// <summary>
    /// Gets a number of questions that a target user should answer.
    /// </summary>
    public int NumberQuestionsToAnswer
    {
        get
        {
            // The question members all guard on the same null field and throw
            // InvalidOperationException when questions are not part of this user's verification.
            if (questionsAndAnswersVerificationInfo == null)
            {
                throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorQuestionsAndAnswersDisabled);
            }

            // Length of the selected question array, which can be smaller than the number of
            // questions the user enrolled with (see BuildQuestions).
            return questionsAndAnswersVerificationInfo.NumberQuestionsToAnswer;
        }
    }

    /// <summary>
    /// Gets a value indicating whether answers of a target user are case sensitive.
    /// </summary>
    public bool AnswersAreCaseSensitive
    {
        get
        {
            if (questionsAndAnswersVerificationInfo == null)
            {
                throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorQuestionsAndAnswersDisabled);
            }

            return questionsAndAnswersVerificationInfo.AnswersAreCaseSensitive;
        }
    }

    /// <summary>
    /// Gets value indicating whether sms verification code verification is enabled for a target user.
    /// </summary>
    public bool SmsVerificationEnabled => smsVerificationInfo != null;

    /// <summary>
    /// Gets a part of the mobile number of the target user.
    /// </summary>
    /// <remarks>
    /// It returns the mobile number with some substituted symbols for security reasons.
    /// </remarks>
    public string SmsVerificationMobileNumber
    {
        get
        {
            if (smsVerificationInfo == null)
            {
                throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorSmsVerificationCodeDisabled);
            }

            // Masks all but the last three characters; for example, a stored number 0123456789 is
            // shown as *******789.
            return smsVerificationInfo.GetMobileNumber(true);
        }
    }

    // NOTE: This property is monitored by Self-Service
    public bool CaptchaEnabled => policy.CaptchaEnabled;

    // NOTE: This method is monitored by Self-Service
    public string GetQuestion(int questionIndexArg)
    {
        // Guards on the question helper, then the blocked state, before any index is read.
        if (questionsAndAnswersVerificationInfo == null)
        {
            throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorQuestionsAndAnswersDisabled);
        }

        EnsureUserIsNotBlocked();
        // The index is into the selected questions, from 0 to NumberQuestionsToAnswer - 1; any
        // other value makes the array access throw.
        return questionsAndAnswersVerificationInfo.GetQuestion(questionIndexArg);
    }

    // NOTE: This method is monitored by Self-Service
    public void AnswerQuestion(int questionIndexArg, string answerArg)
    {
        if (questionsAndAnswersVerificationInfo == null)
        {
            throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorQuestionsAndAnswersDisabled);
        }

        EnsureUserIsNotBlocked();

        // A correct answer marks that question checked, and it stays checked. A wrong answer
        // records a failed attempt on the account and leaves earlier answers untouched.
        if (!questionsAndAnswersVerificationInfo.CheckAnswer(questionIndexArg, answerArg))
        {
            // Mark invalid attempts here so MSC monitor (and other clients) are guaranteed to see it.
            ((IPasswordSelfServiceOps)targetUser).AddSelfPasswordResetAttempt(false, policy, clientContext.Hostname,
                uiHostname);
            // AnswerQuestionAsync catches this exception and returns false, because its reason is
            // not AccountIsBlocked.
            throw new SelfPasswordResetException(PasswordSelfServiceStrings.ErrorAnswerIsIncorrect);
        }
    }

    /// <summary>
    /// Sends SMS verification code.
    /// </summary>
    public void SendVerificationCode()
    {
        // Every SMS and email member guards on its own helper first, so a disabled method gives
        // InvalidOperationException, not a SelfPasswordResetException.
        if (smsVerificationInfo == null)
        {
            throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorSmsVerificationCodeDisabled);
        }

        EnsureUserIsNotBlocked();
        // The code is generated once, when the helper is constructed, so each send delivers the
        // same code for the life of this session.
        smsVerificationInfo.SendVerificationCode();
    }

    /// <summary>
    /// Checks a code that is sent by SendVerificationCode().
    /// </summary>
    /// <param name="verificationCodeArg">Code to check.</param>
    public void CheckVerificationCode(string verificationCodeArg)
    {
        if (smsVerificationInfo == null)
        {
            throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorSmsVerificationCodeDisabled);
        }

        EnsureUserIsNotBlocked();

        // On success the SMS helper's Verified becomes true and stays true; a wrong code records a
        // failed attempt and throws.
        smsVerificationInfo.CheckVerificationCode(verificationCodeArg, policy, clientContext.Hostname, uiHostname);
    }

    /// <summary>
    /// Generates a new password that complies the effective password policy of target user.
    /// </summary>
    /// <returns>New password.</returns>
    public string GeneratePassword()
    {
        // Both guards run before any password is produced, so an unverified caller never receives
        // a generated password.
        EnsureUserIsNotBlocked();
        EnsureAllVerificationsPassed();
        // Password generation is done by the operations object bound to RootDSE on the backend
        // server, applying the target user's effective password rules.
        IAdmPasswordOps passwordOps =
            (IAdmPasswordOps)AdmObjectBinder.BindToObject(
                new AdsPath(BackendInfo.Instance.Server, "RootDSE"));

        string tempPwd = passwordOps.GeneratePassword(targetUser);
        // Example: after nine calls the queue holds nine; the tenth call enqueues a tenth, the
        // count reaches 10, and the oldest is removed, leaving nine.
        if (allowedPasswords != null)
        {
            allowedPasswords.Enqueue(tempPwd);
            if (allowedPasswords.Count >= allowedPasswordsMaxCount)
            {
                allowedPasswords.Dequeue();
            }
        }

        return tempPwd;
    }

    /// <summary>
    /// Returns the password policy of target user.
    /// </summary>
    public IAdmPasswordPolicyInfo GetPasswordPolicy()
    {
        EnsureUserIsNotBlocked();
        IAdmPasswordOps passwordOps =
            (IAdmPasswordOps)AdmObjectBinder.BindToObject(
                new AdsPath(BackendInfo.Instance.Server, "RootDSE"));
        return passwordOps.GetPasswordPolicyInfoForUser(targetUser);
    }


    // NOTE: This method is monitored by Self-Service
    void IAdmSelfPasswordResetManager.ResetPassword(string newPasswordArg)
    {
        // Cleared before the guards, so a call that throws before reaching the pipeline leaves
        // GetLastOperationInfo throwing rather than showing an older result.
        lastOperationInfo = null;

        EnsureUserIsNotBlocked();
        EnsureAllVerificationsPassed();

        // A null password skips the generated-password check; the action then changes the password
        // only if it has one.
        if (newPasswordArg != null)
        {
            // With auto-generation on, a password typed by the user is refused; only one returned
            // by GeneratePassword in this session is accepted.
            if (allowedPasswords is { } && !allowedPasswords.Contains(newPasswordArg))
            {
                throw new UnwillingToPerformException(PasswordSelfServiceStrings.ErrorGeneratePwdBeforeReset);
            }
        }

        bool unlockAccount = false;
        // A failure reading the lock state counts as unlocked (see IsTargetUserLocked), so no
        // unlock is requested then.
        if (policy.UnlockAccountEnabled && IsTargetUserLocked())
        {
            unlockAccount = true;
        }

        // Built with the optional password and the unlock flag. When it carries no property
        // changes, the method returns with no notification, no attempt record and no
        // lastOperationInfo.
        var action = new SelfPasswordResetAction(newPasswordArg, unlockAccount, clientContext, false);
        if (action.PropertyList.PropertyCount == 0)
        {
            // Nothing needs to be done for self password reset action
            return;
        }

        // The path is refreshed, then the account is rebound under the client context, so the
        // pipeline processes the command for the client and not for the bare service binding.
        targetUser.UpdateAdsPath();
        IAdmObject taskTargetUser = AdmObjectBinder.BindToObject(targetUser.ObjectInfo.Path, clientContext);
        var command = action.ToCommand(taskTargetUser, CommandSender.Service, clientContext);

        try
        {
            // A pipeline exception still reaches the finally block, then propagates, so no
            // notification, attempt record or key exchange follows a failure.
            PipelineProcessor.ProcessCommand(command);
        }
        finally
        {
            // Success means the command reached the Executed stage; the command's execution log is
            // copied in as well.
            lastOperationInfo = new AdmOperationInfo(command.ToString(), taskTargetUser.ADsPath,
                command.ExecutionStage == CommandExecutionStage.Executed);

            command.ExecutionLog.CopyTo(lastOperationInfo.ExecutionLog);
        }

        // Example: a locked account reset with a null password only unlocks, so no mail is sent;
        // any reset that sets a non-empty password sends one.
        if (!unlockAccount || !string.IsNullOrEmpty(newPasswordArg))
        {
            // Notify the target user unless only the account was unlocked.
            SendResetPasswordNotification();
        }

        ((IPasswordSelfServiceOps)targetUser).AddSelfPasswordResetAttempt(true, policy, clientContext.Hostname,
            uiHostname);
        // The key exchanger only receives a password that was actually set, never the null of an
        // unlock-only call.
        if (newPasswordArg != null)
        {
            selfServiceClientKeyExchanger.SetUserPassword(targetUser, newPasswordArg);
        }
    }

    /// <summary>
    /// Gets a value indicating whether it is possible to unlock target user account.
    /// </summary>
    public bool CanAccountBeUnlocked
    {
        get
        {
            // True only when the policy allows unlocking and the account is currently locked; a
            // lock-state read error gives false.
            if (!policy.UnlockAccountEnabled)
            {
                return false;
            }

            if (!IsTargetUserLocked())
            {
                return false;
            }

            return true;
        }
    }

    public void PingIAdmSelfPasswordResetManager2() { }

    public bool PasswordAutoGenerationEnabled => policy.PasswordAutoGenerationEnabled;

    public void PingIAdmSelfPasswordResetManager3() { }

    /// <summary>
    /// Gets value indicating whether email verification code verification is enabled for a target user.
    /// </summary>
    public bool EmailVerificationEnabled => emailVerificationInfo != null;

    /// <summary>
    /// Gets mail addresses which the verification code will be sent to.
    /// </summary>
    /// <remarks>
    /// It returns the addresses with some substituted symbols for security reasons.
    /// </remarks>
    public string[] EmailVerificationAddresses
    {
        get
        {
            if (emailVerificationInfo == null)
            {
                throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorEmailVerificationCodeDisabled);
            }

            // Each address is masked by HidePartlyAddress; see that method for a worked example.
            return emailVerificationInfo.GetAddresses(true);
        }
    }

    /// <summary>
    /// Sends email verification code.
    /// </summary>
    public void SendEmailVerificationCode()
    {
        if (emailVerificationInfo == null)
        {
            throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorEmailVerificationCodeDisabled);
        }

        EnsureUserIsNotBlocked();
        // Sends the code generated when the email helper was built, the same one on every call.
        emailVerificationInfo.SendVerificationCode();
    }

    /// <summary>
    /// Checks a code that is sent by SendEmailVerificationCode().
    /// </summary>
    /// <param name="verificationCodeArg">Code to check.</param>
    public void CheckEmailVerificationCode(string verificationCodeArg)
    {
        if (emailVerificationInfo == null)
        {
            throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorEmailVerificationCodeDisabled);
        }

        EnsureUserIsNotBlocked();
        // Same contract as the SMS check: the email helper's Verified becomes true on a match, and
        // a mismatch records a failed attempt.
        emailVerificationInfo.CheckVerificationCode(verificationCodeArg, policy, clientContext.Hostname, uiHostname);
    }

    public void PingIAdmSelfPasswordResetManager4() { }

    /// <summary>
    /// The three key methods pass straight to the client key exchanger with no blocked or
    /// verification checks.
    /// </summary>
    public void SetRequestKey(string requestKeyArg)
    {
        selfServiceClientKeyExchanger.SetRequestKey(requestKeyArg);
    }

    public string GetResponseKey()
    {
        return selfServiceClientKeyExchanger.GetResponseKey();
    }

    public void ValidateRequestKey(string requestKeyArg)
    {
        selfServiceClientKeyExchanger.ValidateRequestKey(requestKeyArg);
    }

    public void PingIAdmSelfPasswordResetManager5() { }

    /// <summary>
    /// Gets the application in which OTP codes are generated by the user.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// TOTP verification is not configured for the policy that is applied to the target user.
    /// </exception>
    public ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication
    {
        get
        {
            // Guards on the TOTP helper, which exists only when the policy configures TOTP and the
            // user is enrolled in its application.
            if (totpVerificationInfo is null)
            {
                throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorTotpVerificationDisabled);
            }

            return totpVerificationInfo.TotpApplication;
        }
    }

    /// <summary>
    /// Gets a value indicating whether TOTP verification is enabled for the target user.
    /// </summary>
    /// <value>
    /// <c>true</c> if the configured policy that is applied to the target user contains TOTP
    /// verification info; otherwise, <c>false</c>.
    /// </value>
    /// <seealso cref="CheckTotpVerificationCode"/>
    public bool TotpVerificationEnabled => totpVerificationInfo != null;

    /// <summary>
    /// Checks the specified TOTP code that is generated by the authenticator registered for the target user.
    /// </summary>
    /// <param name="verificationCodeArg">The code that is generated by the authenticator.</param>
    /// <exception cref="InvalidOperationException">
    /// <see cref="TotpVerificationEnabled"/> is <c>false</c>.
    /// </exception>
    /// <exception cref="SelfPasswordResetException">
    /// The specified code is not correct.
    /// </exception>
    public void CheckTotpVerificationCode(string verificationCodeArg)
    {
        if (totpVerificationInfo is null)
        {
            throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorTotpVerificationDisabled);
        }

        EnsureUserIsNotBlocked();
        // Unlike SMS and email, each TOTP check overwrites the verified flag, so a wrong code
        // after a correct one clears it again.
        totpVerificationInfo.CheckVerificationCode(verificationCodeArg, policy, clientContext.Hostname, uiHostname);
    }

    public void PingIAdmSelfPasswordResetManager6() { }

    /// <summary>
    /// Gets information about the most recent operation that has been performed.
    /// </summary>
    /// <value>
    /// A <see cref="IAdmOperationInfo"/> instance that contains information about the most recent operation that
    /// has been performed.
    /// </value>
    /// <exception cref="InvalidOperationException">
    /// No operations have been performed yet.
    /// </exception>
    public IAdmOperationInfo GetLastOperationInfo()
    {
        // Only the interface ResetPassword fills this; UnlockAccount and the public ResetPassword
        // report through their waiters.
        if (lastOperationInfo is null)
        {
            throw new InvalidOperationException();
        }

        return lastOperationInfo;
    }

    /// <summary>
    /// Returns the length (number of digits) of an SMS verification code.
    /// </summary>
    /// <remarks>
    /// If SMS verification code is not enabled, a default number is returned.
    /// </remarks>
    public int SmlVerificationCodeLength => AdmUserHelper.PssVerificationCodeLength;

    /// <summary>
    /// Returns the length (number of digits) of an email verification code.
    /// </summary>
    /// <remarks>
    /// If email verification code is not enabled, a default number is returned.
    /// </remarks>
    public int EmailVerificationCodeLength => AdmUserHelper.PssVerificationCodeLength;

    /// <summary>
    /// Returns the length (number of digits) of a TOTP verification code.
    /// </summary>
    public int TotpCodeLength => totpVerificationInfo.CodeLength;

    /// <summary>
    /// Asynchronously verifies Captcha response.
    /// </summary>
    /// <returns>A task that represents the asynchronous operation.</returns>
    /// <exception cref="CaptchaInvalidOrMissingException">
    /// The solutions are not valid for the specified puzzle.
    /// </exception>
    public async Task VerifyCaptchaAsync(CaptchaPuzzle puzzle, byte[][] solutions)
    {
        // Both arguments are required; null throws before any verification or brute-force
        // bookkeeping.
        ExceptionHelper.ThrowIfNull(puzzle, nameof(puzzle));
        ExceptionHelper.ThrowIfNull(solutions, nameof(solutions));

        // A solved puzzle stores its difficulty. Only a stored level at or above the currently
        // required difficulty later satisfies EnsureCaptchaIsVerified.
        bool verified = CaptchaManager.Instance.Verify(puzzle, solutions);
        if (verified)
        {
            Interlocked.Exchange(ref verifiedCaptchaLevel, puzzle.Difficulty);
        }

        if (verified)
        {
            return;
        }

        // A failed solution counts as a brute-force attempt and waits out the delay. The thrown
        // exception carries a fresh puzzle at the current difficulty.
        BruteForceProtector.Instance.NotifyInvalidAttempt();
        await BruteForceProtector.Instance.Delay(false).ConfigureAwait(false);

        throw new CaptchaInvalidOrMissingException(CaptchaManager.Instance.Create(
            BruteForceProtector.Instance.GetCaptchaDifficulty(false), CaptchaSolutionLength));
    }

    public async Task<bool> AnswerQuestionAsync(int questionIndex, string answer)
    {
        // Throws with a new puzzle when captcha is on and the stored level is below the required
        // difficulty; the answer is not checked in that case.
        EnsureCaptchaIsVerified(false);

        try
        {
            AnswerQuestion(questionIndex, answer);
            return true;
        }
        catch (SelfPasswordResetException e)
        {
            // Example: with a limit of 3, the third, sixth and ninth wrong answers reset the
            // captcha level, so the next AnswerQuestionAsync demands a new captcha.
            if (Interlocked.Increment(ref invalidAnswersCount)
                % BruteForceProtector.Instance.GetResetCaptchaInvalidAttemptsLimit() == 0)
            {
                Interlocked.Exchange(ref verifiedCaptchaLevel, (byte)0);
            }

            BruteForceProtector.Instance.NotifyInvalidAttempt();
            await BruteForceProtector.Instance.Delay(false).ConfigureAwait(false);

            // Only a blocked account is reported as an exception; any other wrong answer becomes
            // false after the delay.
            if (e.Reason == SelfPasswordResetExceptionReason.AccountIsBlocked)
            {
                throw;
            }
            else
            {
                return false;
            }
        }
    }

    public void SendSmsVerificationCode()
    {
        // Alias for SendVerificationCode, with the same guards.
        SendVerificationCode();
    }

    public async Task<bool> CheckVerificationCodeAsync(string verificationCode)
    {
        try
        {
            // SMS takes precedence. Without SMS the email check runs, and if email is also
            // disabled its InvalidOperationException is not caught here.
            if (SmsVerificationEnabled)
            {
                CheckVerificationCode(verificationCode);
            }
            else
            {
                CheckEmailVerificationCode(verificationCode);
            }

            return true;
        }
        catch (SelfPasswordResetException e)
        {
            // Every SelfPasswordResetException, including a blocked account, counts as an invalid
            // attempt and is delayed before the result is decided.
            BruteForceProtector.Instance.NotifyInvalidAttempt();
            await BruteForceProtector.Instance.Delay(false).ConfigureAwait(false);

            if (e.Reason == SelfPasswordResetExceptionReason.AccountIsBlocked)
            {
                throw;
            }
            else
            {
                return false;
            }
        }
    }

    public void SetSelfServiceClientRequestKey(string requestKeyArg)
    {
        // The three key-exchange aliases forward to the members above.
        SetRequestKey(requestKeyArg);
    }

    public string GetSelfServiceClientResponseKey()
    {
        return GetResponseKey();
    }

    public void ValidateSelfServiceClientRequestKey(string requestKeyArg)
    {
        ValidateRequestKey(requestKeyArg);
    }

    public async Task<bool> CheckTotpVerificationCodeAsync(string verificationCode)
    {
        try
        {
            // A disabled TOTP method throws InvalidOperationException, which passes through
            // uncaught.
            CheckTotpVerificationCode(verificationCode);
            return true;
        }
        catch (SelfPasswordResetException e)
        {
            BruteForceProtector.Instance.NotifyInvalidAttempt();
            await BruteForceProtector.Instance.Delay(false).ConfigureAwait(false);

            if (e.Reason == SelfPasswordResetExceptionReason.AccountIsBlocked)
            {
                throw;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Returns password requirements and relative resolution (on policy/attributes) for current user.
    /// </summary>
    /// <returns>Requirements array.</returns>
    public PasswordRequirementDto[] GetPasswordRequirements()
    {
        // GetPasswordPolicy checks the blocked state but does not require verification, so the
        // requirements can be shown before the user is verified.
        return PasswordRequirementsFactory.CreateForResetPassword(GetPasswordPolicy(), targetUser);
    }


    public string GetPasswordPolicyHtml()
    {
        // Cast to the richer policy interface for its HTML requirements; the out flag about
        // applied policies is discarded.
        IAdmPasswordPolicyInfo3 passwordPolicyInfo = (IAdmPasswordPolicyInfo3)GetPasswordPolicy();
        return passwordPolicyInfo.GetPolicyRequirementsHtml(out bool passwordPoliciesApplied);
    }

    /// <summary>
    /// Unlocks the target user account.
    /// </summary>
    /// <exception cref="InvalidOperationException">
    /// Unable to fulfill the operation as unlocking of the target user account is disabled in the effective
    /// <see cref="PasswordSelfServicePolicy"/>.
    /// </exception>
    public void UnlockAccount()
    {
        // Verification is required before the unlock policy is even consulted.
        EnsureUserIsNotBlocked();
        EnsureAllVerificationsPassed();

        if (!policy.UnlockAccountEnabled)
        {
            throw new InvalidOperationException(PasswordSelfServiceStrings.ErrorUnlockAccountDisabled);
        }

        // Returns silently when the account is not locked, and unlockResultWaiter is not replaced,
        // so GetUnlockAccountInfo keeps any earlier result or stays null.
        if (!IsTargetUserLocked())
        {
            return;
        }

        // A null password with the unlock flag set, so the action only unlocks.
        var action = new SelfPasswordResetAction(null, true, clientContext, false);

        // The same path refresh and client-context rebinding as the reset methods.
        targetUser.UpdateAdsPath();
        IAdmObject taskTargetUser = AdmObjectBinder.BindToObject(targetUser.ObjectInfo.Path, clientContext);
        var command = action.ToCommand(taskTargetUser, CommandSender.Service, clientContext);

        // The waiter is attached to the command before ProcessCommand runs it. Its callback
        // records a successful attempt only on success and sends no notification for an unlock.
        unlockResultWaiter = new SuspendedCommandWaiter(command)
        {
            OnComplete = result =>
            {
                if (!result.OperationSucceeded)
                {
                    return;
                }

                ((IPasswordSelfServiceOps)targetUser).AddSelfPasswordResetAttempt(true, policy,
                    clientContext.Hostname, uiHostname);
            }
        };

        PipelineProcessor.ProcessCommand(command);
    }

    public IAdmOperationInfo GetUnlockAccountInfo()
    {
        // Null until UnlockAccount has created a waiter; otherwise the waiter supplies the command
        // result.
        return unlockResultWaiter?.GetCommandResult();
    }

    /// <summary>
    /// Resets the password for the target user.
    /// </summary>
    /// <param name="newPassword">
    /// The password to set as the target user's password.
    /// </param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="newPassword"/> is <see langword="null"/>.
    /// </exception>
    /// <exception cref="UnwillingToPerformException">
    /// PassGen enabled and password wasn't generated before calling this method.
    /// </exception>
    public void ResetPassword(string newPassword)
    {
        // Unlike the interface entry point, a null password is rejected here, so this method
        // always sets a password.
        ExceptionHelper.ThrowIfNull(newPassword, nameof(newPassword));

        EnsureUserIsNotBlocked();
        EnsureAllVerificationsPassed();

        // With auto-generation on, only a password still held in the queue is accepted.
        if (allowedPasswords is not null && !allowedPasswords.Contains(newPassword))
        {
            throw new UnwillingToPerformException(PasswordSelfServiceStrings.ErrorGeneratePwdBeforeReset);
        }

        // The account is unlocked in the same command when the policy allows it and it is locked.
        bool unlockAccount = false;
        if (policy.UnlockAccountEnabled && IsTargetUserLocked())
        {
            unlockAccount = true;
        }

        var action = new SelfPasswordResetAction(newPassword, unlockAccount, clientContext, false);

        targetUser.UpdateAdsPath();
        IAdmObject taskTargetUser = AdmObjectBinder.BindToObject(targetUser.ObjectInfo.Path, clientContext);
        var command = action.ToCommand(taskTargetUser, CommandSender.Service, clientContext);
        // Notification, the success record and the key exchange are deferred to completion and
        // skipped when the operation fails.
        resetPwdResultWaiter = new SuspendedCommandWaiter(command)
        {
            OnComplete = result =>
            {
                if (!result.OperationSucceeded)
                {
                    return;
                }

                this.SendResetPasswordNotification();
                ((IPasswordSelfServiceOps)targetUser).AddSelfPasswordResetAttempt(true, policy,
                    clientContext.Hostname, uiHostname);
                selfServiceClientKeyExchanger.SetUserPassword(targetUser, newPassword);
            }
        };

        // Exceptions from processing propagate to the caller; the waiter reports results for
        // commands the pipeline accepted.
        PipelineProcessor.ProcessCommand(command);
    }

    public IAdmOperationInfo GetResetPasswordInfo()
    {
        // Null until the public ResetPassword has created a waiter.
        return resetPwdResultWaiter?.GetCommandResult();
    }

    #endregion

    /// <inheritdoc/>
    public void Dispose()
    {
        // Suppressing the finalizer first keeps DisposeCore from running a second time later from
        // the finalizer.
        GC.SuppressFinalize(this);
        DisposeCore();
    }

    /// <summary>
    /// Password Self-Service Policy used by the user
    /// </summary>
    internal PasswordSelfServicePolicy Policy => policy;

    /// <summary>
    /// No effect when the policy has captcha off. The required difficulty comes from the
    /// brute-force protector, with easier passed through unchanged.
    /// </summary>
    internal void EnsureCaptchaIsVerified(bool easier = false)
    {
        if (policy.CaptchaEnabled)
        {
            byte required = BruteForceProtector.Instance.GetCaptchaDifficulty(easier);
            // CompareExchange with zero for both values reads the level atomically; a stored zero
            // stays zero and any other value is left untouched.
            if (Interlocked.CompareExchange(ref verifiedCaptchaLevel, (byte)0, (byte)0) < required)
            {
                throw new CaptchaInvalidOrMissingException(CaptchaManager.Instance.Create(required,
                    CaptchaSolutionLength));
            }
        }
    }

    /// <summary>
    /// Returns false, without touching the field, whenever the user cannot be treated as enrolled
    /// with questions. Some of those cases also disenroll the user.
    /// </summary>
    private bool TryInitEnrolledUser()
    {
        IPasswordSelfServiceOps pssOps = (IPasswordSelfServiceOps)targetUser;
        // Not enrolled means the caller falls back to InitDisenrolledUser.
        if (!pssOps.IsEnrolled)
        {
            return false;
        }

        // A local that shadows the field; the field is set only once enrollment data has been
        // read.
        PasswordSelfServicePolicy policy = pssOps.GetEnrollmentPolicySafe();
        if (policy == null
            || policy.QuestionsAndAnswersInfo == null)
        {
            return false;
        }

        EnrollmentInfo enrollmentInfo;
        try
        {
            // NOTE: This call will return an EnrollmentInfo with empty answer list if the user has
            // not been enrolled. Pay attention to that fact in this method
            enrollmentInfo = pssOps.EnrollmentInfo;
            // An enrollment with no answered questions is cleared, and the user continues as
            // disenrolled.
            if (enrollmentInfo.AnsweredQuestions.Count == 0)
            {
                pssOps.DisenrollUserSafe();
                return false;
            }
        }
        catch (COMException exc)
        {
            // 0x8000500D - the enrollment property is not found
            if (exc.ErrorCode != PropertyNotFoundHResult)
            {
                throw;
            }

            pssOps.DisenrollUserSafe();
            return false;
        }
        catch (Exception)
        {
            // Any non-COM failure reading the enrollment also disenrolls the user and falls back.
            pssOps.DisenrollUserSafe();
            return false;
        }

        // Reached only with a policy that has questions and a non-empty answer list.
        this.policy = policy;

        // The questions to ask are chosen once, here, and stay the same for the whole session.
        questionsAndAnswersVerificationInfo = new QuestionsAndAnswersVerificationInfo(enrollmentInfo, this.policy);

        // Auto-generation is honored only on this enrolled path; InitDisenrolledUser never creates
        // the queue.
        if (this.policy.PasswordAutoGenerationEnabled)
        {
            allowedPasswords = new Queue<string>();
        }

        return true;
    }

    private void InitDisenrolledUser()
    {
        IPasswordSelfServiceOps pssOps = (IPasswordSelfServiceOps)targetUser;
        try
        {
            // Reads the effective policy from its DN on the user, whatever enrollment policy was
            // found earlier.
            PasswordSelfServicePolicy policy = PasswordSelfServicePolicy.GetPolicy(pssOps.EffectivePolicyDN);
            // A policy with questions means a user without enrollment cannot proceed; a policy
            // without questions is accepted only if SMS, email or TOTP is configured.
            if (policy.QuestionsAndAnswersInfo == null)
            {
                // user is not enrolled and is allowed to use SMS Verification, Email Verification or TOTP Verification
                if (policy.SmsVerificationInfo != null
                    || policy.EmailVerificationInfo != null
                    || policy.TotpVerificationInfo != null)
                {
                    this.policy = policy;
                    return;
                }
            }

            throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.UserIsNotEnrolled,
                PasswordSelfServiceStrings.UserNotEnrolledInPss);
        }
        catch (COMException exc)
        {
            // A missing policy object becomes NoEffectivePolicy; other COM errors propagate
            // unchanged.
            if (exc.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
            {
                throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.NoEffectivePolicy,
                    PasswordSelfServiceStrings.NoEffectivePolicyForUser);
            }

            throw;
        }
    }

    /// <summary>
    /// Leaves smsVerificationInfo null when the policy has no SMS section, so SMS is then not
    /// required.
    /// </summary>
    private void InitSmsVerificationInfo()
    {
        if (policy.SmsVerificationInfo == null)
        {
            return;
        }

        try
        {
            smsVerificationInfo =
                new SmsVerificationInfo(targetUser, policy.SmsVerificationInfo.Message, smsSender);
        }
        catch (SelfPasswordResetException e)
        {
            // Example: no mobile number, bypass enabled and questions configured means the helper
            // stays null and SMS is skipped. If any one of the three does not hold, construction
            // fails.
            if (e.Reason == SelfPasswordResetExceptionReason.MobileNumberIsNotSpecified
                && policy.SmsVerificationInfo.NoMobileNumberBypassed
                && (IsQuestionsAndAnswersConfigured() || IsTotpVerificationConfigured()))
            {
                return;
            }

            throw;
        }
    }

    private void InitEmailVerificationInfo()
    {
        if (policy.EmailVerificationInfo == null)
        {
            return;
        }

        try
        {
            emailVerificationInfo =
                new EmailVerificationInfo(targetUser, policy.EmailVerificationInfo.Address,
                    policy.EmailVerificationInfo.Subject, policy.EmailVerificationInfo.Body, mailerFactory);
        }
        catch (SelfPasswordResetException e)
        {
            // The email equivalent of the SMS bypass: no usable address, bypass enabled, and
            // questions or TOTP configured lets the user proceed without email.
            if (e.Reason == SelfPasswordResetExceptionReason.NoEmailAddressesForVerification
                && policy.EmailVerificationInfo.EmptyAddressBypassed
                && (IsQuestionsAndAnswersConfigured() || IsTotpVerificationConfigured()))
            {
                return;
            }

            throw;
        }
    }

    private void InitTotpVerificationInfo()
    {
        if (policy.TotpVerificationInfo is null)
        {
            return;
        }

        // The helper's constructor throws UserIsNotEnrolled when the user has no enrollment for
        // the configured application; nothing here catches that.
        totpVerificationInfo = new TotpVerificationInfo(targetUser, policy.TotpVerificationInfo.TotpApplication);
    }

    /// <summary>
    /// Both bypass helpers test the policy sections, not the built helpers, so a configured method
    /// counts even if its helper is null.
    /// </summary>
    private bool IsQuestionsAndAnswersConfigured()
    {
        return policy.QuestionsAndAnswersInfo != null;
    }

    private bool IsTotpVerificationConfigured()
    {
        return policy.TotpVerificationInfo != null;
    }

    private void EnsureUserIsNotBlocked()
    {
        // Called at the start of almost every public operation, so an account blocked during the
        // session is stopped at its next call.
        if (((IPasswordSelfServiceOps)targetUser).IsBlocked)
        {
            throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.AccountIsBlocked,
                PasswordSelfServiceStrings.ErrorAccountBlockedForSelfPwdReset);
        }
    }

    private void EnsureUserAccountEnabledNotExpired()
    {
        // Objects that are not users skip the disabled and expiry checks.
        if (targetUser is not IAdmUser user)
        {
            return;
        }

        if (user.AccountDisabled)
        {
            throw new SelfPasswordResetException(
                SelfPasswordResetExceptionReason.AccountIsDisabled,
                PasswordSelfServiceStrings.ErrorAccountIsDisabled);
        }

        if (AdsiHelper.IsAccountExpired(user))
        {
            throw new SelfPasswordResetException(
                SelfPasswordResetExceptionReason.AccountIsExpired,
                PasswordSelfServiceStrings.ErrorAccountIsExpired);
        }
    }

    /// <summary>
    /// Requires at least one method and then that every method in force has succeeded. The checks
    /// run questions, SMS, email, TOTP, so the first unmet one decides the message.
    /// </summary>
    private void EnsureAllVerificationsPassed()
    {
        if (questionsAndAnswersVerificationInfo == null
            && smsVerificationInfo == null
            && emailVerificationInfo == null
            && totpVerificationInfo == null)
        {
            throw new InvalidOperationException(
                PasswordSelfServiceStrings.ErrorQAndAVerificationCodeVerificationDisabled);
        }

        if (questionsAndAnswersVerificationInfo != null)
        {
            // Throws for the first question not yet answered correctly.
            questionsAndAnswersVerificationInfo.EnsureAllQuestionsAreChecked();
        }

        if (smsVerificationInfo != null)
        {
            if (!smsVerificationInfo.Verified)
            {
                throw new SelfPasswordResetException(Strings.ErrorResetPwdSmsCodeNotChecked);
            }
        }

        if (emailVerificationInfo != null)
        {
            if (!emailVerificationInfo.Verified)
            {
                throw new SelfPasswordResetException(Strings.ErrorResetPwdEmailCodeNotChecked);
            }
        }

        if (totpVerificationInfo != null)
        {
            if (!totpVerificationInfo.Verified)
            {
                // The message names the configured authenticator application, resolved from the
                // policy.
                string totpApplicationName = TotpApplicationNameHelper.GetApplicationName(
                    policy.TotpVerificationInfo.TotpApplication);

                throw new SelfPasswordResetException(
                    string.Format(CultureInfo.CurrentCulture, Resources.Strings.ErrorTotpCodeNotCheckedTemplate,
                        totpApplicationName));
            }
        }
    }

    /// <summary>
    /// Falls back to the pipeline's service context on any COM error from the logon session, so
    /// later attempt records use that context's host name.
    /// </summary>
    private static ClientContext CreateClientContext(IClientLogonSession clientLogonSession,
        string clientContextHostName)
    {
        try
        {
            // The caller-supplied host name and the current client version are passed as context
            // parameters.
            return clientLogonSession.GetClientContext(new ClientContextParams
            {
                CustomClientDnsHostName = clientContextHostName,
                ClientVersion = ClientVersionHolder.Get()
            });
        }
        catch (COMException)
        {
            // Perhaps, target user does not have a persistent object
            return PipelineProcessor.ServiceClientContext;
        }
    }

    /// <summary>
    /// Returns false for non-user objects and for any COM error while reading the lock state.
    /// </summary>
    private bool IsTargetUserLocked()
    {
        if (targetUser is not IAdmUser user)
        {
            return false;
        }

        try
        {
            return user.IsAccountLocked;
        }
        catch (COMException)
        {
            return false;
        }
    }

    /// <summary>
    /// Never throws: any error, including a missing mail attribute, is logged with the client user
    /// name, so a completed reset is not undone by a mail failure.
    /// </summary>
    private void SendResetPasswordNotification()
    {
        if (policy.PasswordResetNotificationInfo == null)
        {
            return;
        }

        try
        {
            // The notification always goes to the user's mail attribute, not to the addresses used
            // for email verification.
            const string MailPropertyName = "mail";
            string address = AdsiHelper.GetAttributeValue<string>(targetUser, MailPropertyName);

            if (string.IsNullOrEmpty(address))
            {
                // target user does not have property `Mail` specified.
                throw new InvalidOperationException(
                    PasswordSelfServiceStrings.ErrorMailAddressNotSpecified);
            }

            // The subject is sent as written; only the body has its value references resolved
            // against the user.
            string subject = policy.PasswordResetNotificationInfo.Subject;
            var valueReferencesHelper = new ValueReferencesHelper(
                PasswordSelfServiceStrings.ResetPwdNotificationInvalidRefTemplate,
                PasswordSelfServiceStrings.ResetPwdNotificationInvalidRefsTemplate,
                PasswordSelfServiceStrings.ResetPwdNotificationEmptyStrTemplate);

            string body = valueReferencesHelper.ResolveValueReference(
                policy.PasswordResetNotificationInfo.Text, targetUser);
            // Warnings are logged only after the mail was sent; a send failure goes to the catch
            // block and those warnings are not logged.
            mailerFactory.Create().Send(address, subject, body, null);

            string[] warnings = valueReferencesHelper.Warnings;
            if (warnings is { Length: > 0 })
            {
                Logger.Log(ResetPasswordMailWarningMessageId,
                    new LogMessageOptions
                    {
                        AdditionalInfo = BuildLogWarningDetails(targetUser, warnings)
                    });
            }
        }
        catch (Exception e)
        {
            Logger.Log(ResetPasswordSendMailErrorMessageId,
                new object[]
                {
                    clientContext.Username,
                    e.Message
                },
                new LogMessageOptions
                {
                    Exception = e
                });
        }
    }

    /// <summary>
    /// The output is the object's display name on one line, then each warning on its own line with
    /// one leading space.
    /// </summary>
    private static string BuildLogWarningDetails(IAdmObject targetUser, IList<string> warnings)
    {
        var builder = new StringBuilder();

        builder.Append(ObjectNameHelper.GetObjectNameForErrorMessage(targetUser));
        builder.AppendLine();

        foreach (string warning in warnings)
        {
            builder.Append(' ');
            builder.AppendLine(warning);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Releases whichever result waiters exist; both may be null.
    /// </summary>
    private void DisposeCore()
    {
        unlockResultWaiter?.Dispose();
        resetPwdResultWaiter?.Dispose();
    }

    /// <summary>
    /// Holds the questions chosen for this session, with a checked flag for each one.
    /// </summary>
    private class QuestionsAndAnswersVerificationInfo
    {
        private sealed class QuestionVerificationInfo
        {
            private readonly PssAnsweredQuestion answeredQuestion;
            /// <summary>
            /// Set only by a correct answer and never cleared.
            /// </summary>
            private bool @checked;

            public QuestionVerificationInfo(PssAnsweredQuestion answeredQuestion)
            {
                this.answeredQuestion = answeredQuestion;
            }

            public PssAnsweredQuestion AnsweredQuestion => answeredQuestion;

            public bool Checked
            {
                get => @checked;
                set => @checked = value;
            }
        }

        private readonly QuestionVerificationInfo[] questions;
        private readonly bool answersAreCaseSensitive;

        public QuestionsAndAnswersVerificationInfo(EnrollmentInfo enrollmentInfo,
            PasswordSelfServicePolicy passwordSelfServicePolicy)
        {
            questions = BuildQuestions(enrollmentInfo, passwordSelfServicePolicy);
            // Case sensitivity comes from the enrollment record, not from the policy.
            answersAreCaseSensitive = enrollmentInfo.AnswersAreCaseSensitive;
        }

        public bool AnswersAreCaseSensitive => answersAreCaseSensitive;

        public int NumberQuestionsToAnswer => questions.Length;

        public string GetQuestion(int index)
        {
            return questions[index].AnsweredQuestion.Question;
        }

        public bool CheckAnswer(int index, string answer)
        {
            if (!questions[index].AnsweredQuestion.IsAnswerCorrect(answer, answersAreCaseSensitive))
            {
                return false;
            }

            questions[index].Checked = true;
            return true;
        }

        /// <summary>
        /// The index in the message is zero-based, the same position GetQuestion uses.
        /// </summary>
        public void EnsureAllQuestionsAreChecked()
        {
            for (int i = 0; i < questions.Length; ++i)
            {
                if (!questions[i].Checked)
                {
                    throw new SelfPasswordResetException(
                        string.Format(CultureInfo.CurrentCulture,
                            PasswordSelfServiceStrings.ErrorResetPwdQuestionNotAnsweredTemplate, i));
                }
            }
        }

        private static readonly Random random = new Random(DateTime.Now.GetHashCode());

        /// <summary>
        /// Picks which enrolled questions to ask: all of them, one random one, or a random mix that
        /// includes at most one required question first.
        /// </summary>
        private static QuestionVerificationInfo[] BuildQuestions(EnrollmentInfo enrollmentInfo,
            PasswordSelfServicePolicy passwordSelfServicePolicy)
        {
            int actualNumberQuestionsToAnswer = enrollmentInfo.CalculateNumberQuestionsToVerify(passwordSelfServicePolicy);

            // When the computed count equals the number of enrolled answers, every question is
            // asked in enrollment order.
            if (actualNumberQuestionsToAnswer == enrollmentInfo.AnsweredQuestions.Count)
            {
                // need to answer all questions
                var questions = new QuestionVerificationInfo[enrollmentInfo.AnsweredQuestions.Count];
                for (int i = 0; i < enrollmentInfo.AnsweredQuestions.Count; ++i)
                {
                    questions[i] = new QuestionVerificationInfo(enrollmentInfo.AnsweredQuestions[i]);
                }

                return questions;
            }

            // A single question is drawn at random from all answers, whether or not it is marked
            // required.
            if (actualNumberQuestionsToAnswer == 1)
            {
                // need to answer the only question
                int questionIndex = random.Next(enrollmentInfo.AnsweredQuestions.Count);
                return new[]
                {
                    new QuestionVerificationInfo(enrollmentInfo.AnsweredQuestions[questionIndex])
                };
            }

            // Required questions are matched to answers by question text, ignoring case.
            HashSet<string> requiredQuestionStrings =
                new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (PssQuestion question in passwordSelfServicePolicy.QuestionsAndAnswersInfo.Questions)
            {
                if (question.Required)
                {
                    requiredQuestionStrings.Add(question.Question);
                }
            }

            // Answered required Questions
            var requiredQuestions = new List<PssAnsweredQuestion>();
            var questionsToChoseFrom = new List<PssAnsweredQuestion>();

            for (int i = 0; i < enrollmentInfo.AnsweredQuestions.Count; ++i)
            {
                PssAnsweredQuestion question = enrollmentInfo.AnsweredQuestions[i];
                if (requiredQuestionStrings.Contains(question.Question))
                {
                    requiredQuestions.Add(question);
                }
                else
                {
                    questionsToChoseFrom.Add(question);
                }
            }

            // At most one required question is guaranteed a place; other required questions
            // compete with the rest.
            const int numberOfRequiredQuestions = 1;

            var resultQuestions = new List<QuestionVerificationInfo>();
            for (int j = 0; j < numberOfRequiredQuestions; j++)
            {
                if (requiredQuestions.Count == 0)
                {
                    break;
                }

                int answeredQuestionIndex = random.Next(requiredQuestions.Count);
                resultQuestions.Add(new QuestionVerificationInfo(requiredQuestions[answeredQuestionIndex]));
                requiredQuestions.RemoveAt(answeredQuestionIndex);
            }

            // Example: five answers, two of them required, three to ask. One required is picked
            // first, then two are drawn from the remaining four (one required, three optional).
            var questionCountRequiredTypes = new List<PssAnsweredQuestion>(requiredQuestions.Count + questionsToChoseFrom.Count);
            questionCountRequiredTypes.AddRange(requiredQuestions);
            questionCountRequiredTypes.AddRange(questionsToChoseFrom);

            int restQuestionCount = actualNumberQuestionsToAnswer - resultQuestions.Count;
            for (int i = 0; i < restQuestionCount; i++)
            {
                // When fewer answers exist than the count asks for, the array is shorter, and
                // NumberQuestionsToAnswer reports that shorter length.
                if (questionCountRequiredTypes.Count == 0)
                {
                    break;
                }

                int answeredQuestionIndex = random.Next(questionCountRequiredTypes.Count);
                resultQuestions.Add(new QuestionVerificationInfo(questionCountRequiredTypes[answeredQuestionIndex]));
                questionCountRequiredTypes.RemoveAt(answeredQuestionIndex);
            }

            return resultQuestions.ToArray();
        }
    }

    /// <summary>
    /// Shared by the SMS and email helpers. It owns the per-session code, the resolved message and
    /// the collected warnings, and sets the verified flag on a matching code.
    /// </summary>
    private abstract class VerificationInfoBase
    {
        protected const char HideSign = '*';

        private readonly string verificationCode;
        private readonly string message;
        private bool verified;

        private readonly IAdmObject targetUser;
        private readonly List<string> warnings = new List<string>();

        protected VerificationInfoBase(IAdmObject targetUser, string messageTemplate)
        {
            // The target is assigned and the code generated before the template is resolved,
            // because resolution reads both the user and the code through the data retriever.
            this.targetUser = targetUser;
            verificationCode = GenerateVerificationCode();
            message = ResolveMessageTemplate(messageTemplate);
        }

        public bool Verified => verified;

        protected string Message => message;

        protected List<string> Warnings => warnings;

        protected IAdmObject TargetUser => targetUser;

        public void CheckVerificationCode(string codeToCheck, PasswordSelfServicePolicy policy, string hostname,
            string uiHostname)
        {
            // Exact ordinal match; a null or differently cased code fails. Verified is never
            // reset, so one correct code is enough for the session.
            if (!string.Equals(verificationCode, codeToCheck, StringComparison.Ordinal))
            {
                // Mark invalid attempts here so MSC monitor (and other clients) are guaranteed to see it.
                ((IPasswordSelfServiceOps)targetUser).AddSelfPasswordResetAttempt(false, policy, hostname,
                    uiHostname);

                throw new SelfPasswordResetException(PasswordSelfServiceStrings.ErrorVerificationCodeIncorrect);
            }

            verified = true;
        }

        /// <summary>
        /// Exposes the session code under a custom property name, so message, subject and address
        /// templates can all reference it.
        /// </summary>
        protected CustomPropertyValueRetriever CreateValueReferenceDataRetriever()
        {
            // ReSharper disable once StringLiteralTypo
            const string SmsVerificationCodePropertyName = "adm-SmsVerificationCode";

            var dataRetriever = new CustomPropertyValueRetriever();
            dataRetriever.AddCustomValue(SmsVerificationCodePropertyName, verificationCode);
            return dataRetriever;
        }

        private static string GenerateVerificationCode()
        {
            return AdmUserHelper.GeneratePssVerificationCode();
        }

        private string ResolveMessageTemplate(string messageTemplate)
        {
            var dataRetriever = CreateValueReferenceDataRetriever();
            var valueReferencesHelper = new ValueReferencesHelper(
                PasswordSelfServiceStrings.MessageInvalidValRefTemplate,
                PasswordSelfServiceStrings.MessageInvalidValRefsTemplate,
                PasswordSelfServiceStrings.MessageResolvedEmptyStrTemplate);

            string resolvedMessage = valueReferencesHelper.ResolveValueReference(messageTemplate, TargetUser,
                dataRetriever, new PlainPropertyAliasResolver(AttributeAliasCache.Instance.GetAttributeAliases()));

            // Template warnings are kept and later logged with any send warnings.
            warnings.AddRange(valueReferencesHelper.Warnings);
            return resolvedMessage;
        }
    }

    /// <summary>
    /// Checks that SMS can be sent, then reads the mobile number. The message template has already
    /// been resolved by the base constructor.
    /// </summary>
    private class SmsVerificationInfo : VerificationInfoBase
    {
        private readonly string mobileNumber;
        private readonly ISmsSender smsSender;

        public SmsVerificationInfo(IAdmObject targetUser, string messageTemplate, ISmsSender smsSender)
            : base(targetUser, messageTemplate)
        {
            this.smsSender = smsSender;
            try
            {
                this.smsSender.ThrowIfCannotSendSms();
            }
            catch (Exception exc)
            {
                // Any failure of the sender's readiness check becomes SmsSettingsNotConfigured
                // with the same message.
                throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.SmsSettingsNotConfigured, exc.Message);
            }

            string mobileNumberPropertyName;
            // An empty configured property name falls back to the mobile attribute.
            if (string.IsNullOrEmpty(this.smsSender.MobileNumberPropertyName))
            {
                mobileNumberPropertyName = "mobile";
            }
            else
            {
                mobileNumberPropertyName = this.smsSender.MobileNumberPropertyName;
            }

            try
            {
                mobileNumber = ((IADs)targetUser).Get(mobileNumberPropertyName).ToString();
            }
            catch (COMException exc)
            {
                // An absent number becomes MobileNumberIsNotSpecified, the one reason
                // InitSmsVerificationInfo may bypass; other COM errors propagate.
                if (exc.ErrorCode == PropertyNotFoundHResult)
                {
                    throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.MobileNumberIsNotSpecified,
                        PasswordSelfServiceStrings.CanNotUserPssNoMobileNumber);
                }

                throw;
            }
        }

        public string GetMobileNumber(bool hidePartly)
        {
            if (hidePartly)
            {
                // Builds a string of the same length with every character but the last three
                // replaced by the hide sign.
                var mobileNumberBuilder = new StringBuilder(mobileNumber.Length);
                for (int i = 0; i < mobileNumber.Length; ++i)
                {
                    if (i < mobileNumber.Length - 3)
                    {
                        mobileNumberBuilder.Append(HideSign);
                    }
                    else
                    {
                        mobileNumberBuilder.Append(mobileNumber[i]);
                    }
                }

                return mobileNumberBuilder.ToString();
            }

            return mobileNumber;
        }

        public void SendVerificationCode()
        {
            // The sender's warnings are added to the ones kept from construction, so each send
            // logs every warning gathered so far.
            smsSender.Send(GetMobileNumber(false), Message, TargetUser, out string[] localWarnings);
            if (localWarnings != null)
            {
                Warnings.AddRange(localWarnings);
            }

            if (Warnings.Count != 0)
            {
                Logger.Log(SendSmsWarningMessageId,
                    new LogMessageOptions
                    {
                        AdditionalInfo = BuildLogWarningDetails(TargetUser, Warnings)
                    });
            }
        }
    }

    private class EmailVerificationInfo : VerificationInfoBase
    {
        /// <summary>
        /// States of HidePartlyAddress: two visible local characters, hidden rest up to '@', two
        /// visible domain characters, hidden domain up to the last dot, then visible text to the
        /// end.
        /// </summary>
        private enum HideAddressState
        {
            VisibleLocalPart,
            HiddenLocalPart,
            VisibleDomainPart,
            HiddenDomainPart,
            VisibleRootDomainPart
        }

        /// <summary>
        /// Resolved addresses compared case-insensitively, so duplicates from several templates are
        /// kept once.
        /// </summary>
        private readonly HashSet<string> addresses;
        private readonly string subject;
        private readonly IMailerFactory mailerFactory;

        public EmailVerificationInfo(IAdmObject targetUser, string addressesTemplate, string subjectTemplate,
            string messageTemplate, IMailerFactory mailerFactory) :
            base(targetUser, messageTemplate)
        {
            this.mailerFactory = mailerFactory;

            // The mailer is created here only to confirm an SMTP server is set;
            // SendVerificationCode creates its own.
            IMailer mailer = this.mailerFactory.Create();

            try
            {
                mailer.ThrowIfSmtpServerNotSpecified();
            }
            catch (Exception exc)
            {
                throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.EmailSettingsNotConfigured, exc.Message);
            }

            addresses = ResolveAddresses(addressesTemplate, targetUser);
            // The subject stays null when the template is empty.
            if (!string.IsNullOrEmpty(subjectTemplate))
            {
                subject = ResolveSubject(subjectTemplate, targetUser);
            }

            // Unlike SMS, warnings are logged at construction, before the empty-address check can
            // throw.
            if (Warnings.Count != 0)
            {
                Logger.Log(SendEmailWarningMessageId,
                    new LogMessageOptions
                    {
                        AdditionalInfo = BuildLogWarningDetails(TargetUser, Warnings)
                    });
            }

            // No valid address gives NoEmailAddressesForVerification, which
            // InitEmailVerificationInfo may bypass.
            if (addresses.Count == 0)
            {
                throw new SelfPasswordResetException(SelfPasswordResetExceptionReason.NoEmailAddressesForVerification,
                    PasswordSelfServiceStrings.ErrorNoEmailAddressForVerification);
            }
        }

        public string[] GetAddresses(bool hidePartly)
        {
            // Returns a copy in the set's enumeration order, masked when requested, so callers
            // cannot change the stored set.
            var addresses = new string[this.addresses.Count];
            this.addresses.CopyTo(addresses);

            if (hidePartly)
            {
                for (int i = 0; i < addresses.Length; ++i)
                {
                    addresses[i] = HidePartlyAddress(addresses[i]);
                }
            }

            return addresses;
        }

        public void SendVerificationCode()
        {
            var addressesToSendTo = new string[addresses.Count];
            addresses.CopyTo(addressesToSendTo);

            IMailer mailer = mailerFactory.Create();
            // One mail goes to all addresses at once, joined with commas.
            mailer.Send(string.Join(",", addressesToSendTo), subject, Message, null);
        }

        private static string HidePartlyAddress(string str)
        {
            var builder = new StringBuilder(str.Length);
            var state = HideAddressState.VisibleLocalPart;
            int counter = 0;
            // The last dot anywhere in the string; in a.b@host it lies in the local part, so the
            // whole domain after its first two characters stays hidden.
            int dotIndex = str.LastIndexOf('.');
            for (int i = 0; i < str.Length; ++i)
            {
                char c = str[i];
                switch (state)
                {
                    case HideAddressState.VisibleLocalPart:
                        builder.Append(c);
                        if (++counter == 2)
                        {
                            state = HideAddressState.HiddenLocalPart;
                        }

                        break;
                    case HideAddressState.HiddenLocalPart:
                        if (c == '@')
                        {
                            builder.Append(c);
                            state = HideAddressState.VisibleDomainPart;
                            counter = 0;
                        }
                        else
                        {
                            builder.Append(HideSign);
                        }

                        break;
                    case HideAddressState.VisibleDomainPart:
                        builder.Append(c);
                        if (++counter == 2)
                        {
                            state = HideAddressState.HiddenDomainPart;
                        }

                        break;
                    case HideAddressState.HiddenDomainPart:
                        if (i == dotIndex)
                        {
                            builder.Append(c);
                            state = HideAddressState.VisibleRootDomainPart;
                        }
                        else
                        {
                            builder.Append(HideSign);
                        }

                        break;
                    case HideAddressState.VisibleRootDomainPart:
                        {
                            builder.Append(c);
                            break;
                        }
                    default:
                        {
                            continue;
                        }
                }
            }

            return builder.ToString();
        }

        private HashSet<string> ResolveAddresses(string addressesTemplate, IAdmObject targetUser)
        {
            var addresses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Templates are separated by semicolons; each is trimmed, and empty pieces are
            // skipped.
            string[] addressTemplates = addressesTemplate.Split(';');
            foreach (string untrimmedTemplate in addressTemplates)
            {
                string addressTemplate = untrimmedTemplate.Trim();
                if (string.IsNullOrEmpty(addressTemplate))
                {
                    continue;
                }

                // The warning templates include the original address template, so each warning
                // names the entry that produced it.
                string valueReferenceStr = string.Format(CultureInfo.CurrentCulture,
                    PasswordSelfServiceStrings.EmailAddrInvalidValRefTemplate, addressTemplate);
                string valueReferencesStr = string.Format(CultureInfo.CurrentCulture,
                    PasswordSelfServiceStrings.EmailAddrInvalidValRefsTemplate, addressTemplate);

                CustomPropertyValueRetriever dataRetriever = CreateValueReferenceDataRetriever();
                var valueReferencesHelper = new ValueReferencesHelper(
                    valueReferenceStr,
                    valueReferencesStr,
                    PasswordSelfServiceStrings.EmailAddrResolvedEmptyStrTemplate);

                string resolvedAddress = valueReferencesHelper.ResolveValueReference(
                    addressTemplate, targetUser, dataRetriever, new PlainPropertyAliasResolver(AttributeAliasCache.Instance.GetAttributeAliases()));

                Warnings.AddRange(valueReferencesHelper.Warnings);

                // A template that resolves to an empty string adds nothing to the set and no
                // invalid-address warning.
                if (string.IsNullOrEmpty(resolvedAddress))
                {
                    continue;
                }

                // Throws exceptions if address is not valid

                try
                {
                    // MailAddress parses the value; its string form is what gets stored and
                    // deduplicated.
                    var addressObj = new MailAddress(resolvedAddress);
                    string normalizedAddress = addressObj.ToString();
                    addresses.Add(normalizedAddress);
                }
                catch (Exception)
                {
                    // An unparsable address becomes a warning naming the template and its resolved
                    // value, and the loop continues.
                    string warning = string.Format(CultureInfo.CurrentCulture,
                        PasswordSelfServiceStrings.ErrorResolvedStrIsNotValidEmailTemplate, addressTemplate,
                        resolvedAddress);
                    Warnings.Add(warning);
                }
            }

            return addresses;
        }

        private string ResolveSubject(string subjectTemplate, IAdmObject targetUser)
        {
            var dataRetriever = CreateValueReferenceDataRetriever();
            var valueReferencesHelper = new ValueReferencesHelper(
                PasswordSelfServiceStrings.EmailSubjInvalidValRefTemplate,
                PasswordSelfServiceStrings.EmailSubjInvalidValRefsTemplate,
                PasswordSelfServiceStrings.EmailSubjResolvedEmptyStrTemplate);

            // The subject can reference user attributes and the session code, the same as the
            // message.
            string resolvedSubject = valueReferencesHelper.ResolveValueReference(subjectTemplate, targetUser,
                dataRetriever, new PlainPropertyAliasResolver(AttributeAliasCache.Instance.GetAttributeAliases()));
            Warnings.AddRange(valueReferencesHelper.Warnings);
            return resolvedSubject;
        }
    }


    /// <summary>
    /// Checks a one-time password from the user's registered authenticator; there is no stored
    /// code, and the flag reflects the most recent check.
    /// </summary>
    private class TotpVerificationInfo
    {
        private readonly IAdmObject targetUser;
        private readonly ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication;
        private bool verified;

        public TotpVerificationInfo(IAdmObject targetUser, ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication)
        {
            // Enrollment is checked before any field is set, so a user without enrollment never
            // gets a helper.
            EnsureUserIsEnrolledFor(targetUser, totpApplication);

            this.targetUser = targetUser;
            this.totpApplication = totpApplication;
        }

        public ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication => totpApplication;

        /// <summary>
        /// Read from the user's enrollment on each access.
        /// </summary>
        public int CodeLength => ((IAdmTotpEnrollmentOps)targetUser).OneTimePasswordLength;

        public void CheckVerificationCode(string verificationCode, PasswordSelfServicePolicy policy, string hostname,
            string uiHostname)
        {
            var totpEnrollmentOps = (IAdmTotpEnrollmentOps)targetUser;
            // The application is taken from the policy passed in, which is the same policy whose
            // application was checked at construction.
            ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApp = policy.TotpVerificationInfo.TotpApplication;

            // Overwritten on every call, so EnsureAllVerificationsPassed sees only the outcome of
            // the latest code.
            verified = totpEnrollmentOps.VerifyOneTimePassword(totpApp, verificationCode);

            if (!verified)
            {
                // Mark invalid attempts here so MSC monitor (and other clients) are guaranteed to see it.
                ((IPasswordSelfServiceOps)targetUser).AddSelfPasswordResetAttempt(false, policy, hostname,
                    uiHostname);

                throw new SelfPasswordResetException(
                    PasswordSelfServiceStrings.ErrorVerificationCodeIncorrect);
            }
        }

        public bool Verified => verified;

        private static void EnsureUserIsEnrolledFor(IAdmObject targetUser,
            ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApplication)
        {
            var user = (IAdmTotpEnrollmentOps)targetUser;
            ADM_TOTPENROLLMENTAPPLICATION_ENUM[] applicationsEnrolledIn = user.GetApplicationsUserEnrolledIn();

            // IndexOf returns -1 when the configured application is not among those the user is
            // enrolled in.
            if (Array.IndexOf(applicationsEnrolledIn, totpApplication) == -1)
            {
                throw new SelfPasswordResetException(
                    SelfPasswordResetExceptionReason.UserIsNotEnrolled,
                    PasswordSelfServiceStrings.UserNotEnrolledInPss);
            }
        }
    }
}
