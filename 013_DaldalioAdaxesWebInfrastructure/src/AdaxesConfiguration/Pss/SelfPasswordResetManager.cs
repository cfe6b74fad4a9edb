/*
 * Adapts a self password reset manager for the web layer, mostly forwarding properties and
 * verification calls straight to the adaptee. TOTP features exist only on the version 6 interface,
 * so those members first check that the adaptee implements it and ping it, and they fall back to
 * false or null when either step fails. Password reset builds an OperationResult from the
 * adaptee's last-operation data rather than letting a failure escape. Several "Async" methods do
 * their work synchronously and return completed tasks.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Pss;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Resources;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using Task = System.Threading.Tasks.Task;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.Pss
{
    [ServiceRegistration(typeof(ISelfPasswordResetManager))]
    public class SelfPasswordResetManager
        : BaseAdsiAdapter<IAdmSelfPasswordResetManager5>, ISelfPasswordResetManager
    {
        public SelfPasswordResetManager(IAdmSelfPasswordResetManager5 adaptee, AdsiAdapterContext context)
            : base(adaptee, context)
        {
            if (adaptee == null)
            {
                throw new ArgumentNullException(nameof(adaptee));
            }
        }

        public bool SmsVerificationEnabled => Adaptee.SmsVerificationEnabled;

        public bool QuestionsAndAnswersEnabled => Adaptee.QuestionsAndAnswersEnabled;

        public bool CaptchaEnabled => Adaptee.CaptchaEnabled;

        public bool EmailVerificationEnabled => Adaptee.EmailVerificationEnabled;

        public bool TotpVerificationEnabled
        {
            get
            {
                IAdmSelfPasswordResetManager6 adType;
                try
                {
                    // Getting past the type check is not enough; the ping below must also succeed
                    // before the version 6 members are used.
                    if (Adaptee is not IAdmSelfPasswordResetManager6 managerV6)
                    {
                        return false;
                    }

                    managerV6.PingIAdmSelfPasswordResetManager6();
                    adType = managerV6;
                }
                catch (Exception)
                {
                    // Any failure of the check or the ping is reported as TOTP being disabled.
                    return false;
                }

                // This read is outside the try, so an exception raised here reaches the caller.
                return adType.TotpVerificationEnabled;
            }
        }

        public ADM_TOTPENROLLMENTAPPLICATION_ENUM? TotpApplication
        {
            get
            {
                IAdmSelfPasswordResetManager6 adType;
                try
                {
                    if (Adaptee is not IAdmSelfPasswordResetManager6 managerV6)
                    {
                        return null;
                    }

                    managerV6.PingIAdmSelfPasswordResetManager6();
                    adType = managerV6;
                }
                catch (Exception)
                {
                    return null;
                }

                // An application is returned only when TOTP verification is enabled on the version
                // 6 manager; otherwise the result is null.
                if (!adType.TotpVerificationEnabled)
                {
                    return null;
                }

                return adType.TotpApplication;
            }
        }

        public string SmsVerificationMobileNumber => Adaptee.SmsVerificationMobileNumber;

        public string[] EmailVerificationAddresses => Adaptee.EmailVerificationAddresses;

        public int NumberQuestionsToAnswer => Adaptee.NumberQuestionsToAnswer;

        public bool CanAccountBeUnlocked => Adaptee.CanAccountBeUnlocked;

        public bool PasswordAutoGenerationEnabled => Adaptee.PasswordAutoGenerationEnabled;

        public string GetQuestion(int questionIndex)
        {
            return Adaptee.GetQuestion(questionIndex);
        }

        public Task SendSmsVerificationCodeAsync()
        {
            Adaptee.SendVerificationCode();
            return Task.CompletedTask;
        }

        public void CheckSmsVerificationCode(string verificationCode)
        {
            Adaptee.CheckVerificationCode(verificationCode);
        }

        public Task SendEmailVerificationCodeAsync()
        {
            Adaptee.SendEmailVerificationCode();
            return Task.CompletedTask;
        }

        public void CheckEmailVerificationCode(string verificationCode)
        {
            Adaptee.CheckEmailVerificationCode(verificationCode);
        }

        public void CheckTotpVerificationCode(string verificationCode)
        {
            IAdmSelfPasswordResetManager6 managerV6;
            try
            {
                if (Adaptee is not IAdmSelfPasswordResetManager6 typed)
                {
                    return;
                }

                typed.PingIAdmSelfPasswordResetManager6();
                managerV6 = typed;
            }
            catch (Exception)
            {
                return;
            }

            // The check runs outside the try, so a failed verification raised by the manager
            // reaches the caller.
            managerV6.CheckTotpVerificationCode(verificationCode);
        }

        public void AnswerQuestion(int questionIndex, string answer)
        {
            Adaptee.AnswerQuestion(questionIndex, answer);
        }

        /// <summary>
        /// A plain property held on this wrapper; nothing shown here passes it to the adaptee.
        /// </summary>
        public string SessionId { get; set; }

        public Task SetRequestKey(string requestKey)
        {
            Adaptee.SetRequestKey(requestKey);
            return Task.CompletedTask;
        }

        public string GetResponseKey()
        {
            return Adaptee.GetResponseKey();
        }

        public void ValidateRequestKey(string requestKey)
        {
            Adaptee.ValidateRequestKey(requestKey);
        }

        public Task<OperationResult> ResetPassword(string newPassword)
        {
            // The cast happens before the try, so an adaptee without last-operation data throws
            // InvalidCastException straight away.
            var lastOperation = (IAdmLastOperationOps)Adaptee;

            Context.Logger.Trace(LogStrings.EnterMethodTemplate, "IAdmSelfPasswordResetManager.ResetPassword");
            try
            {
                Adaptee.ResetPassword(newPassword);
                Context.Logger.Trace(LogStrings.ExitMethodTemplate, "IAdmSelfPasswordResetManager.ResetPassword");
                // On success the result is built from the adaptee's last-operation data with no
                // exception.
                return Task.FromResult(Context.AdsiConvert.CreateLastOperationResult(lastOperation, null, null));
            }
            catch (Exception e)
            {
                Context.Logger.Trace(LogStrings.ExitMethodWithExceptionTemplate, "IAdmSelfPasswordResetManager.ResetPassword", e);
                try
                {
                    // On failure the exception is folded into an OperationResult, so the caller
                    // gets a result instead of an exception.
                    return Task.FromResult(Context.AdsiConvert.CreateLastOperationResult(lastOperation, e, null));
                }
                catch (InvalidOperationException)
                {
                    // If no result can be built from the failure, the original exception is thrown
                    // in its place.
                    throw e;
                }
            }
        }

        public string GeneratePassword()
        {
            return Adaptee.GeneratePassword();
        }

        public string GetPasswordPolicy()
        {
            // The policy is cast to the version 3 info interface to get its requirements as HTML;
            // the second output value is discarded.
            var policy = (IAdmPasswordPolicyInfo3)Adaptee.GetPasswordPolicy();
            return policy.GetPolicyRequirementsHtml(out _);
        }
    }
}
