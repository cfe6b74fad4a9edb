/*
 * Drives password self-service over Web API. CreateSession asks the session manager to build a
 * reset manager for the user and returns parameters made from it. Each later action takes the
 * session id, looks the manager up again and runs one step on it: captcha, SMS or email codes,
 * TOTP codes, security answers, then reset or unlock. Every action except the spell-out map first
 * checks that self-service is enabled and that its arguments are non-null.
 * SelfPasswordResetException failures are turned into 403 responses that carry the reason and the
 * service's DNS host name.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.AccessControl.BruteForceProtection;
using Daldalio.Adaxes.Web.Common.Http;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Pss;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Http;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using ILogger = Daldalio.Adaxes.Web.Core.Utils.Logging.ILogger;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers
{
    public class SelfPasswordResetController : ApiController
    {
        private readonly IAppConfigurationRestrictor configurationRestrictor;
        private readonly IResourceProvider resourceProvider;
        private readonly IDirectoryObjectProvider objectProvider;
        /// <summary>
        /// Decrypts the encrypted security answer and new password sent by the client before their
        /// plain values go to the reset manager.
        /// </summary>
        private readonly ICryptoManager cryptoManager;
        private readonly IAdaxesService adaxesService;
        private readonly ILogger logger;
        /// <summary>
        /// Keyed by session id: it creates managers, hands them back for later calls, validates
        /// captchas and renews sessions.
        /// </summary>
        private readonly ISelfPasswordResetSessionManager sessionManager;
        /// <summary>
        /// Read only when session creation fails, to get the active configuration's brute-force
        /// protection settings.
        /// </summary>
        private readonly AppHttpRequestState requestState;

        /// <summary>
        /// Every dependency is required. A null one fails construction with an
        /// ArgumentNullException that names the parameter.
        /// </summary>
        public SelfPasswordResetController(IAppConfigurationRestrictor configurationRestrictor, IResourceProvider resourceProvider, IDirectoryObjectProvider objectProvider, ICryptoManager cryptoManager, IAdaxesService adaxesService, ILogger logger, ISelfPasswordResetSessionManager sessionManager, AppHttpRequestState requestState)
        {
            if (configurationRestrictor == null)
            {
                throw new ArgumentNullException(nameof(configurationRestrictor));
            }

            if (resourceProvider == null)
            {
                throw new ArgumentNullException(nameof(resourceProvider));
            }

            if (objectProvider == null)
            {
                throw new ArgumentNullException(nameof(objectProvider));
            }

            if (cryptoManager == null)
            {
                throw new ArgumentNullException(nameof(cryptoManager));
            }

            if (adaxesService == null)
            {
                throw new ArgumentNullException(nameof(adaxesService));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (sessionManager == null)
            {
                throw new ArgumentNullException(nameof(sessionManager));
            }

            if (requestState == null)
            {
                throw new ArgumentNullException(nameof(requestState));
            }

            this.configurationRestrictor = configurationRestrictor;
            this.resourceProvider = resourceProvider;
            this.objectProvider = objectProvider;
            this.cryptoManager = cryptoManager;
            this.adaxesService = adaxesService;
            this.logger = logger;
            this.sessionManager = sessionManager;
            this.requestState = requestState;
        }

        [HttpPost]
        [ActionName("CreateSession")]
        public async Task<SelfPasswordResetParameters> GetSelfPasswordResetSession(
            SelfPasswordResetSessionModel passwordResetModel)
        {
            // There is no session id yet here: this call creates the manager that later calls find
            // by id.
            EnsurePssEnabled();
            EnsureThatNotNull(passwordResetModel, nameof(passwordResetModel));

            ISelfPasswordResetManager pssManager;

            try
            {
                pssManager = await this.sessionManager.CreatePssManager(passwordResetModel);
            }
            catch(Exception exception)
            {
                // Any creation failure, whatever its type, is replaced by one generic 403 message
                // when protection is enabled and the generic-message option is true. A null option
                // counts as false, so the exception then goes through ConvertException instead.
                var protectionSettings = this.requestState.ActiveConfiguration.BruteForceProtection;
                if (protectionSettings.Enabled && (protectionSettings.ShowGenericErrorMessageEnabled ?? false))
                {
                    throw new WebApiException(this.resourceProvider.GetString("SignIn.GenericResetPwdError_Srv"), HttpStatusCode.Forbidden);
                }

                throw ConvertException(exception);
            }

            return new SelfPasswordResetParameters(pssManager);
        }

        [HttpPost]
        [AdmSelfPasswordReset]
        [ActionName("VerifyCaptcha")]
        [SessionServiceUnavailableExceptionFilter]
        public Task VerifyCaptcha(string id, CaptchaParameters captchaParameters)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");
            EnsureThatNotNull(captchaParameters, "captchaParameters");

            // The manager is fetched with bruteForceProtected false, as in the send-code,
            // generate-password and policy actions. The verify, answer, reset and unlock actions
            // use the default true.
            var pssManager = GetPssManager(id, false);

            if (!pssManager.CaptchaEnabled)
            {
                throw new WebApiException(Strings.CaptchaDisabled, HttpStatusCode.BadRequest);
            }

            // The captcha is checked by the session manager using the id, not by the reset
            // manager. Task.WhenAll with no tasks returns an already completed task.
            if (sessionManager.ValidateCaptcha(id, captchaParameters))
            {
                return Task.WhenAll();
            }

            // A wrong captcha gives 403 with the localized message plus brute-force error data of
            // type BlockList and a true flag.
            var errorData = new BruteForceProtectionErrorData(BruteForceProtectionErrorType.BlockList, true);
            throw new WebApiException(this.resourceProvider.GetString("SignIn.InvalidCaptchaMessage_Srv"), HttpStatusCode.Forbidden, data: errorData);
        }

        [HttpPost]
        [AdmSelfPasswordReset]
        [ActionName("SendSmsVerificationCode")]
        [SessionServiceUnavailableExceptionFilter]
        public async Task SendSmsVerificationCode(string id)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");

            var pssManager = GetPssManager(id, false);

            // Sending is refused with 400 when this method is off for the session, before any code
            // is requested.
            if (!pssManager.SmsVerificationEnabled)
            {
                throw new WebApiException(Strings.SmsVerificationDisabled, HttpStatusCode.BadRequest);
            }

            await pssManager.SendSmsVerificationCodeAsync();
        }

        [HttpPost]
        [AdmSelfPasswordReset]
        [ActionName("VerifySmsCode")]
        [SessionServiceUnavailableExceptionFilter]
        public void VerifySmsCode(string id, [FromBody]string verificationCode)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");
            EnsureThatNotNull(verificationCode, "verificationCode");

            // Enter and Exit traces bracket the step. Each exit path, normal or by exception,
            // writes an Exit line, and on failure it includes the exception that will be thrown.
            this.logger.Trace("Enter {0}", "SelfPasswordResetController.VerifySmsCode");

            var pssManager = GetPssManager(id);

            if (!pssManager.SmsVerificationEnabled)
            {
                var exception = new WebApiException(Strings.SmsVerificationDisabled, HttpStatusCode.BadRequest);
                this.logger.Trace("Exit {0}. Exception {1}", "SelfPasswordResetController.VerifySmsCode", exception);
                throw exception;
            }

            try
            {
                // Returns nothing. Any exception it throws is converted: a
                // SelfPasswordResetException reaches the client as 403 with its reason, and other
                // types are rethrown unchanged.
                pssManager.CheckSmsVerificationCode(verificationCode);
                this.logger.Trace("Exit {0}", "SelfPasswordResetController.VerifySmsCode");
            }
            catch(Exception ex)
            {
                var exception = ConvertException(ex);
                this.logger.Trace("Exit {0}. Exception {1}", "SelfPasswordResetController.VerifySmsCode", exception);
                throw exception;
            }
        }

        [HttpPost]
        [AdmSelfPasswordReset]
        [ActionName("SendEmailVerificationCode")]
        [SessionServiceUnavailableExceptionFilter]
        public async Task SendEmailVerificationCode(string id)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");

            var pssManager = GetPssManager(id, false);

            if (!pssManager.EmailVerificationEnabled)
            {
                throw new WebApiException(Strings.EmailVerificationDisabled, HttpStatusCode.BadRequest);
            }

            // The call is awaited, so a failure while sending surfaces from this action as the
            // exception itself, without conversion.
            await pssManager.SendEmailVerificationCodeAsync();
        }

        [HttpPost]
        [AdmSelfPasswordReset]
        [ActionName("VerifyEmailCode")]
        [SessionServiceUnavailableExceptionFilter]
        public void VerifyEmailCode(string id, [FromBody]string verificationCode)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");
            EnsureThatNotNull(verificationCode, "verificationCode");

            this.logger.Trace("Enter {0}", "SelfPasswordResetController.VerifyEmailCode");

            var pssManager = GetPssManager(id);

            if (!pssManager.EmailVerificationEnabled)
            {
                var exception = new WebApiException(Strings.EmailVerificationDisabled, HttpStatusCode.BadRequest);
                this.logger.Trace("Exit {0}. Exception {1}", "SelfPasswordResetController.VerifyEmailCode", exception);
                throw exception;
            }

            try
            {
                pssManager.CheckEmailVerificationCode(verificationCode);
                this.logger.Trace("Exit {0}", "SelfPasswordResetController.VerifyEmailCode");
            }
            catch(Exception ex)
            {
                var exception = ConvertException(ex);
                this.logger.Trace("Exit {0}. Exception {1}", "SelfPasswordResetController.VerifyEmailCode", exception);
                throw exception;
            }
        }

        [HttpPost]
        [AdmSelfPasswordReset]
        [ActionName("VerifyTotpCode")]
        [SessionServiceUnavailableExceptionFilter]
        public void VerifyTotpCode(string id, [FromBody]string verificationCode)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");
            EnsureThatNotNull(verificationCode, "verificationCode");

            this.logger.Trace("Enter {0}", "SelfPasswordResetController.VerifyTotpCode");

            // Unlike the SMS and email steps, no enabled flag is checked; the code goes straight
            // to the manager.
            var pssManager = GetPssManager(id);

            try
            {
                pssManager.CheckTotpVerificationCode(verificationCode);
                this.logger.Trace("Exit {0}", "SelfPasswordResetController.VerifyTotpCode");
            }
            catch(Exception ex)
            {
                var exception = ConvertException(ex);
                this.logger.Trace("Exit {0}. Exception {1}", "SelfPasswordResetController.VerifyTotpCode", exception);
                throw exception;
            }
        }

        [HttpPost]
        [AdmSelfPasswordReset]
        [ActionName("AnswerQuestion")]
        [SessionServiceUnavailableExceptionFilter]
        public void AnswerQuestion(string id, SecurityQuestionAnswer questionAnswer)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");
            EnsureThatNotNull(questionAnswer, "questionAnswer");

            this.logger.Trace("Enter {0}", "SelfPasswordResetController.AnswerQuestion");

            var pssManager = GetPssManager(id);

            if (!pssManager.QuestionsAndAnswersEnabled)
            {
                var exception = new WebApiException(Strings.SecurityQuestionAnswerDisabled, HttpStatusCode.BadRequest);
                this.logger.Trace("Exit {0}. Exception {1}", "SelfPasswordResetController.AnswerQuestion", exception);
                throw exception;
            }

            // Valid indexes run from 0 to NumberQuestionsToAnswer - 1. With 3 questions, 0, 1 and
            // 2 pass, while -1 or 3 give 400. With 0 questions, every index is rejected.
            if (questionAnswer.Index < 0 || questionAnswer.Index > pssManager.NumberQuestionsToAnswer - 1)
            {
                var exception = new WebApiException(Strings.IncorrectQuestionIndex, HttpStatusCode.BadRequest);
                this.logger.Trace("Exit {0}. Exception {1}", "SelfPasswordResetController.AnswerQuestion", exception);
                throw exception;
            }

            try
            {
                // A missing answer object is passed on as an empty string. Otherwise the value is
                // decrypted in place and read back from Value.
                var answer = string.Empty;
                if (questionAnswer.Answer != null)
                {
                    questionAnswer.Answer.Decrypt(cryptoManager);
                    answer = questionAnswer.Answer.Value;
                }

                pssManager.AnswerQuestion(questionAnswer.Index, answer);
                this.logger.Trace("Exit {0}", "SelfPasswordResetController.AnswerQuestion");
            }
            catch(Exception ex)
            {
                var exception = ConvertException(ex);
                this.logger.Trace("Exit {0}. Exception {1}", "SelfPasswordResetController.AnswerQuestion", exception);
                throw exception;
            }
        }

        [HttpPost]
        [AdmSelfPasswordReset]
        [ActionName("ResetPassword")]
        [SessionServiceUnavailableExceptionFilter]
        public async Task<OperationResult> ResetPassword(string id, SelfPasswordResetModel selfPasswordResetModel)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");
            EnsureThatNotNull(selfPasswordResetModel, "selfPasswordResetModel");

            var manager = GetPssManager(id);

            // A missing password object becomes an empty string. Otherwise it is decrypted in
            // place and its Value is used.
            var newPassword = string.Empty;
            if (selfPasswordResetModel.Password != null)
            {
                selfPasswordResetModel.Password.Decrypt(cryptoManager);
                newPassword = selfPasswordResetModel.Password.Value;
            }

            // The request key is optional. Errors while validating or setting it stop the reset
            // only when IsOffline is true. When online they are just logged, and the reset goes on
            // without the key.
            string errorMessage = null;
            var invalidRequestKey = false;
            var useRequestKey = false;
            if (!string.IsNullOrEmpty(selfPasswordResetModel.RequestKey))
            {
                try
                {
                    manager.ValidateRequestKey(selfPasswordResetModel.RequestKey);
                    await manager.SetRequestKey(selfPasswordResetModel.RequestKey);
                    useRequestKey = true;
                }
                catch(FormatException ex)
                {
                    // Offline, a malformed key yields the localized incorrect-key message and sets
                    // invalidRequestKey, which goes to the client in the error data.
                    if (selfPasswordResetModel.IsOffline)
                    {
                        errorMessage = this.resourceProvider.GetString("Pss.IncorrectRequestKeyMessage_Srv");
                        invalidRequestKey = true;
                    }
                    else
                    {
                        this.logger.Error(ex.Message, ex);
                    }
                }
                catch(NotSupportedException ex)
                {
                    if (selfPasswordResetModel.IsOffline)
                    {
                        // Offline, the exception's own message is used, and the invalid-key flag
                        // stays false.
                        errorMessage = ex.Message;
                    }
                    else
                    {
                        this.logger.Error(ex.Message, ex);
                    }
                }
                catch(Exception ex)
                {
                    if (selfPasswordResetModel.IsOffline)
                    {
                        // Offline, any other failure is returned as an OperationResult built from
                        // the exception instead of being thrown, and the reset is skipped.
                        return new OperationResult(ex);
                    }
                    
                    this.logger.Error(ex.Message, ex);
                }
            }
            
            if (!string.IsNullOrEmpty(errorMessage) || invalidRequestKey)
            {
                // The 403 carries reason None, the DNS host name and the invalid-key flag. So a
                // bad key (flag true) can be told apart from an unsupported one (flag false).
                throw new WebApiException(errorMessage, HttpStatusCode.Forbidden, data: new SelfPasswordResetErrorData(SelfPasswordResetExceptionReason.None, this.adaxesService.DnsHostName, invalidRequestKey));                
            }

            try
            {
                var opResult = await manager.ResetPassword(newPassword);
                // The response key is added only when the reset succeeded and the key was both
                // validated and set. For example, online with a malformed key, useRequestKey stays
                // false, so no responseKey entry appears.
                if (opResult.ResultType == OperationResultType.Success && useRequestKey)
                {
                    opResult.ExtraInfo.Add("responseKey", manager.GetResponseKey());
                }

                return opResult;
            }
            catch(Exception exc)
            {
                throw ConvertException(exc);
            }
        }

        [HttpPost]
        [AdmSelfPasswordReset]
        [ActionName("UnlockAccount")]
        [SessionServiceUnavailableExceptionFilter]
        public async Task<OperationResult> UnlockAccount(string id)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");

            var manager = GetPssManager(id);
            // Unlock reuses the reset call with null in place of a password. There is no try block
            // here, so no SelfPasswordResetException conversion is applied.
            return await manager.ResetPassword(null);
        }

        [HttpGet]
        [AdmSelfPasswordReset]
        [ActionName("GeneratePassword")]
        [SessionServiceUnavailableExceptionFilter]
        public Task<string> GeneratePassword(string id)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");

            var manager = GetPssManager(id, false);
            // The value comes synchronously from the manager and is wrapped in an already
            // completed task.
            return Task.FromResult(manager.GeneratePassword());
        }

        [HttpGet]
        [AdmSelfPasswordReset]
        [ActionName("GetPasswordPolicy")]
        [SessionServiceUnavailableExceptionFilter]
        public Task<string> GetPasswordPolicy(string id)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");

            var manager = GetPssManager(id, false);
            return Task.FromResult(manager.GetPasswordPolicy());
        }

        [HttpGet]
        [ActionName("spellOutMap")]
        [SessionServiceUnavailableExceptionFilter]
        public async Task<System.Collections.Generic.IDictionary<char, string>> GetSpellOutMap()
        {
            // Needs no session id. The character-to-string map comes from the password operations
            // of the domain's well-known directory object.
            var domainObject = await this.objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.Domain);
            var passwordOps = domainObject.As<IPasswordOps>();

            return passwordOps.GetSpellOutMap();
        }

        [HttpPost]
        [AdmSelfPasswordReset]
        [ActionName("PingSession")]
        [SessionServiceUnavailableExceptionFilter]
        public void PingSession(string id)
        {
            EnsurePssEnabled();
            EnsureThatNotNull(id, "id");

            // When renewal returns false, the client gets 404 with an empty message.
            if(!sessionManager.RenewPssSession(id))
            {
                throw new WebApiException(string.Empty, HttpStatusCode.NotFound);
            }
        }

        /// <summary>
        /// Called first in every session action, so a disabled feature is refused before any
        /// session lookup or argument use.
        /// </summary>
        private void EnsurePssEnabled()
        {
            if (!this.configurationRestrictor.PasswordSelfServiceEnabled)
            {
                throw ErrorUtils.CreateActionNotAllowedException();
            }
        }

        /// <summary>
        /// Returns rather than throws, so callers write throw ConvertException(e). Only
        /// SelfPasswordResetException is mapped: to 403 with its reason, the host name and false
        /// for the invalid-key flag. Anything else comes back as the same instance.
        /// </summary>
        private Exception ConvertException(Exception e)
        {
            if(e is SelfPasswordResetException ex)
            {
                return new WebApiException(e.Message, HttpStatusCode.Forbidden, data: new SelfPasswordResetErrorData(ex.Reason, this.adaxesService.DnsHostName, false));
            }
                
            return e;
        }

        /// <summary>
        /// A null argument becomes a 400 response whose message is the text an
        /// ArgumentNullException would carry for that name.
        /// </summary>
        private static void EnsureThatNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new WebApiException(new ArgumentNullException(name).Message, HttpStatusCode.BadRequest);
            }
        }

        /// <summary>
        /// bruteForceProtected defaults to true, so callers that omit it get the protected lookup.
        /// </summary>
        private ISelfPasswordResetManager GetPssManager(string sessionId, bool bruteForceProtected = true)
        {
            return this.sessionManager.GetPssManager(sessionId, bruteForceProtected);
        }
    }

    /// <summary>
    /// Request body for ResetPassword. Each value is set once in the constructor and only read
    /// afterwards, and any of them may be null or empty.
    /// </summary>
    public class SelfPasswordResetModel
    {
        private readonly SecuritySensitiveData password;
        private readonly bool isOffline;
        private readonly string requestKey;

        public SelfPasswordResetModel(SecuritySensitiveData password, bool isOffline, string requestKey)
        {
            this.password = password;
            this.isOffline = isOffline;
            this.requestKey = requestKey;
        }

        public SecuritySensitiveData Password
        {
            get { return this.password; }
        }

        public bool IsOffline
        {
            get { return this.isOffline; }
        }

        public string RequestKey
        {
            get { return this.requestKey; }
        }
    }

    /// <summary>
    /// Request body for CreateSession: a user name and an RSA public key, handed as one model to
    /// the session manager when it creates the reset manager.
    /// </summary>
    public class SelfPasswordResetSessionModel
    {
        private readonly string username;
        private readonly RsaPublicKey signatureKey;

        public SelfPasswordResetSessionModel(string username, RsaPublicKey signatureKey)
        {
            this.username = username;
            this.signatureKey = signatureKey;
        }

        public string Username
        {
            get { return this.username; }
        }

        public RsaPublicKey SignatureKey
        {
            get { return this.signatureKey; }
        }
    }
}
