/*
 * Runs a password self-service reset session over MediatR: each request type gets its own Handle
 * overload, and all of them share one set of per-request dependencies. Create builds a reset
 * manager through a factory taken from the request state, registers it as a session when asked to,
 * and reports which verification steps the user must pass. The other handlers find that manager
 * again by session id and run one step on it: verifying codes or answers, sending codes, working
 * with passwords, or starting and polling unlock and reset. Every handler checks its argument for
 * null and then checks that self-service is enabled before it does anything else. Failures become
 * typed error DTOs or OperationResult values, except an expired session, which becomes
 * ItemNotFoundException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.PasswordSelfService.Reset;
using Daldalio.Adaxes.AccessControl.Captcha;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Password;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
    // The attribute list mirrors the implemented interface list one for one, so a new request type
    // needs both an interface entry and a matching attribute here.
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionCreateRequest, PssResetSessionResponseDto>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionRenewRequest, DateTime>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionDeleteRequest>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionVerifyAuthAppRequest, PssResetSessionResponseDto>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionVerifySmsEmailCodeRequest, PssResetSessionResponseDto>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionSendSmsEmailCodeRequest, bool>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionVerifyAnswerRequest, PssResetSessionResponseDto>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionGeneratePasswordRequest, string>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionSpellOutPasswordRequest, PasswordSpellOutItemDto[]>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionGetPasswordRequirementsRequest, PasswordRequirementDto[]>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionGetPasswordPolicyRequest, string>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionUnlockAccountRequest, OperationResult>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionGetUnlockAccountResultRequest, OperationResult>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionResetPasswordRequest, OperationResult>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionGetResetPasswordResultRequest, OperationResult>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionSetClientRequestKeyRequest, PssResetSessionResponseDto>))]
    [ServiceRegistration(typeof(IRequestHandler<PssResetSessionGetCaptchaRequest, byte[]>))]
    public class PssResetSessionRequestHandler :
        IRequestHandler<PssResetSessionCreateRequest, PssResetSessionResponseDto>,
        IRequestHandler<PssResetSessionRenewRequest, DateTime>,
        IRequestHandler<PssResetSessionDeleteRequest>,
        IRequestHandler<PssResetSessionVerifyAuthAppRequest, PssResetSessionResponseDto>,
        IRequestHandler<PssResetSessionVerifySmsEmailCodeRequest, PssResetSessionResponseDto>,
        IRequestHandler<PssResetSessionSendSmsEmailCodeRequest, bool>,
        IRequestHandler<PssResetSessionVerifyAnswerRequest, PssResetSessionResponseDto>,
        IRequestHandler<PssResetSessionGeneratePasswordRequest, string>,
        IRequestHandler<PssResetSessionSpellOutPasswordRequest, PasswordSpellOutItemDto[]>,
        IRequestHandler<PssResetSessionGetPasswordRequirementsRequest, PasswordRequirementDto[]>,
        IRequestHandler<PssResetSessionGetPasswordPolicyRequest, string>,
        IRequestHandler<PssResetSessionUnlockAccountRequest, OperationResult>,
        IRequestHandler<PssResetSessionGetUnlockAccountResultRequest, OperationResult>,
        IRequestHandler<PssResetSessionResetPasswordRequest, OperationResult>,
        IRequestHandler<PssResetSessionGetResetPasswordResultRequest, OperationResult>,
        IRequestHandler<PssResetSessionSetClientRequestKeyRequest, PssResetSessionResponseDto>,
        IRequestHandler<PssResetSessionGetCaptchaRequest, byte[]>
    {
        // Per-request state: it supplies the active configuration's name and brute-force settings,
        // the client host, and the service object from which GetFactory takes the manager factory.
        private readonly AppHttpRequestState requestState;
        // Read only by EnsurePssEnabled, which gates every handler.
        private readonly IHostAppOperationsSettings hostAppSettings;
        // Used only by the spell-out handler, which needs the service settings object rather than
        // a session.
        private readonly IDirectoryObjectProvider objectProvider;

        public PssResetSessionRequestHandler(IHostAppOperationsSettings hostAppSettings, AppHttpRequestState requestState, IDirectoryObjectProvider objectProvider)
        {
            this.hostAppSettings = hostAppSettings;
            this.requestState = requestState;
            this.objectProvider = objectProvider;
        }

        // Starts a reset session and describes it to the client. Any failure after the enabled
        // check comes back as an error DTO instead of an exception. This is the only caller that
        // lets CreateError replace specific messages with a generic one.
        public async Task<PssResetSessionResponseDto> Handle(PssResetSessionCreateRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            var factory = GetFactory();

            try
            {
                // The session is tied to the active configuration's name and to the caller's host.
                // EasierCaptcha is set exactly when no registration is wanted.
                var createParams = new CreatePssManagerParams(request.Username, requestState.ActiveConfiguration.Name)
                {
                    ClientHostName = requestState.UserHost.ToString(),
                    EasierCaptcha = request.NoRegistration
                };
                // A captcha is present when the client retries after a CaptchaRequired error. The
                // puzzle bytes that CreateError sent out come back here, are rebuilt into a
                // puzzle, and are paired with the user's solutions.
                if (request.Captcha != null)
                {
                    createParams.CaptchaPuzzle = CaptchaPuzzle.FromBinary(request.Captcha.Puzzle);
                    createParams.CaptchaSolutions = request.Captcha.Solutions;
                }
                var manager = await factory.CreateAsync(createParams);
                var session = new PssResetSessionDto();

                // With NoRegistration the session DTO gets no Id or ExpiresAtUtc, so the response
                // only lists the verification options.
                if (!request.NoRegistration)
                {
                    // Once the manager is created it belongs to this method until registration
                    // succeeds. It is disposed on failure, then the exception is rethrown so the
                    // outer catch still maps it to an error DTO.
                    try
                    {
                        var registration = await factory.RegisterAsync(manager);
                        session.Id = registration.Id;
                        session.ExpiresAtUtc = registration.ExpiresAtUtc;
                    }
                    catch (Exception)
                    {
                        (manager as IDisposable)?.Dispose();
                        throw;
                    }
                }

                if (manager.TotpVerificationEnabled)
                {
                    // The manager's TOTP application value is cast straight to the web layer's
                    // AuthApplication enum.
                    session.AuthApp = new PssResetSessionAuthAppDto()
                    {
                        Application = (Web.Core.Directory.AuthApps.AuthApplication)manager.TotpApplication,
                        CodeLength = manager.TotpCodeLength
                    };
                }
                // SMS takes precedence over email. If both are enabled, only the phone number and
                // SMS code length are reported, which matches the branch used when a code is sent.
                if (manager.SmsVerificationEnabled)
                {
                    session.VerificationCode = new PssResetSessionVerificationCodeDto()
                    {
                        Phone = manager.SmsVerificationMobileNumber,
                        CodeLength = manager.SmlVerificationCodeLength
                    };
                }
                else if (manager.EmailVerificationEnabled)
                {
                    session.VerificationCode = new PssResetSessionVerificationCodeDto()
                    {
                        Emails = manager.EmailVerificationAddresses,
                        CodeLength = manager.EmailVerificationCodeLength
                    };
                }

                if (manager.QuestionsAndAnswersEnabled)
                {
                    // The manager is asked for NumberQuestionsToAnswer questions by index, from 0
                    // to count minus 1. For example, a count of 3 fetches GetQuestion(0), (1) and
                    // (2). With a count of 0, Questions stays null and the client sees no question
                    // step.
                    int numQuestions = manager.NumberQuestionsToAnswer;
                    string[] questions = new string[numQuestions];

                    for (int i = 0; i < numQuestions; i++)
                    {
                        questions[i] = manager.GetQuestion(i);
                    }
                    if (questions.Length > 0)
                    {
                        session.Questions = new PssResetSessionQuestionsDto()
                        {
                            Questions = questions,
                            AnswersCaseSensitive = manager.AnswersAreCaseSensitive,
                        };
                    }
                }
                // These flags tell the client whether an unlock action can be offered and whether
                // the new password should be generated rather than typed.
                session.UnlockAllowed = manager.CanAccountBeUnlocked;
                session.RandomPassword = manager.PasswordAutoGenerationEnabled;

                return new PssResetSessionResponseDto(session);
            }
            catch (Exception e)
            {
                // Passing true lets brute-force settings hide which check failed, for example an
                // ambiguous username.
                return new PssResetSessionResponseDto(CreateError(e, true));
            }
        }

        // Extends the session and returns its new expiry. An expired session becomes
        // ItemNotFoundException, and any other failure propagates unchanged.
        public async Task<DateTime> Handle(PssResetSessionRenewRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            var factory = GetFactory();

            try
            {
                return await factory.RenewAsync(request.Id);
            }
            catch (SelfPasswordResetException e) when (e.Reason == SelfPasswordResetExceptionReason.CookieExpired)
            {
                throw new ItemNotFoundException(e.Message);
            }
        }

        // Runs synchronously: the session is unregistered by id and a completed task is returned.
        public Task Handle(PssResetSessionDeleteRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            var factory = GetFactory();

            factory.Unregister(request.Id);

            return Task.CompletedTask;
        }

        // GetManager runs outside the try, so an unknown or expired session surfaces as
        // ItemNotFoundException rather than as an error DTO. Code-check failures go through
        // CreateError with false, so their specific codes are never masked.
        public async Task<PssResetSessionResponseDto> Handle(PssResetSessionVerifyAuthAppRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            IPssResetManager manager = await GetManager(request.Id);

            try
            {
                var result = await manager.CheckTotpVerificationCodeAsync(request.Body.Code);
                return new PssResetSessionResponseDto(result);
            }
            catch (Exception e)
            {
                return new PssResetSessionResponseDto(CreateError(e, false));
            }
        }

        // Follows the same pattern as the authenticator check, but for the SMS or email code. A
        // wrong code maps to InvalidVerificationCode, and too many tries map to
        // TooManyVerificationAttempts.
        public async Task<PssResetSessionResponseDto> Handle(PssResetSessionVerifySmsEmailCodeRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            IPssResetManager manager = await GetManager(request.Id);

            try
            {
                var result = await manager.CheckVerificationCodeAsync(request.Body.Code);
                return new PssResetSessionResponseDto(result);
            }
            catch (Exception e)
            {
                return new PssResetSessionResponseDto(CreateError(e, false));
            }
        }

        // Mirrors Create's precedence: email is sent whenever SMS is not enabled. The result is
        // always true, and any failure propagates as an exception instead of an error DTO.
        public async Task<bool> Handle(PssResetSessionSendSmsEmailCodeRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            IPssResetManager manager = await GetManager(request.Id);
            if (manager.SmsVerificationEnabled)
            {
                manager.SendSmsVerificationCode();
            }
            else
            {
                manager.SendEmailVerificationCode();
            }

            return true;
        }

        public async Task<PssResetSessionResponseDto> Handle(PssResetSessionVerifyAnswerRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            IPssResetManager manager = await GetManager(request.Id);

            try
            {
                // The captcha is checked before the answer. A bad or missing captcha therefore
                // stops the attempt, and the response carries a fresh puzzle.
                if (request.Body.Captcha != null)
                {
                    await manager.VerifyCaptchaAsync(CaptchaPuzzle.FromBinary(request.Body.Captcha.Puzzle), request.Body.Captcha.Solutions);
                }

                // Index refers to a position in the question list returned by Create.
                var result = await manager.AnswerQuestionAsync(request.Body.Index, request.Body.Answer);
                return new PssResetSessionResponseDto(result);
            }
            catch (CaptchaInvalidOrMissingException e)
            {
                // CreateError turns this into CaptchaRequired, with the new puzzle bytes as Data.
                return new PssResetSessionResponseDto(CreateError(e, false));
            }
            catch (Exception e)
            {
                return new PssResetSessionResponseDto(CreateError(e, false));
            }
        }

        // Returns a password produced by the session's manager. Failures are not caught here and
        // propagate to the caller.
        public async Task<string> Handle(PssResetSessionGeneratePasswordRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            var manager = await GetManager(request.Id);
            return manager.GeneratePassword();
        }

        public async Task<PasswordSpellOutItemDto[]> Handle(PssResetSessionSpellOutPasswordRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            // Spelling out does not use the session manager. It uses the service settings object, so
            // the session id is not looked up.
            var prototype = await this.objectProvider.GetWellKnownObjectAsync(WellKnownDirectoryObject.ServiceSettings);
            // The password is spelled out as an array of items, one PasswordSpellOutItemDto per
            // entry.
            return prototype.As<IPasswordOps>().SpellOut(request.Body.Password);
        }

        // The requirements come from the session's manager, so they can differ from one session to
        // another.
        public async Task<PasswordRequirementDto[]> Handle(PssResetSessionGetPasswordRequirementsRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            var manager = await GetManager(request.Id);
            return manager.GetPasswordRequirements();
        }

        // Returns the policy as HTML produced by the session's manager.
        public async Task<string> Handle(PssResetSessionGetPasswordPolicyRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            var manager = await GetManager(request.Id);
            return manager.GetPasswordPolicyHtml();
        }

        // Only starts the unlock. An exception becomes a failed OperationResult, while Success
        // means the call returned. The actual outcome is read later through the unlock result
        // handler.
        public async Task<OperationResult> Handle(PssResetSessionUnlockAccountRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            IPssResetManager manager = await GetManager(request.Id);

            try
            {
                manager.UnlockAccount();
            }
            catch (Exception e)
            {
                return OperationResult.Create(e);
            }

            return OperationResult.Success;
        }

        // Polls the unlock started above. The info is cast to the interop interface to read
        // OperationSucceeded, and a failure is reported with the details taken from that info.
        public async Task<OperationResult> Handle(PssResetSessionGetUnlockAccountResultRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            IPssResetManager manager = await GetManager(request.Id);
            var operInfo = (Interop.IAdmOperationInfo2)manager.GetUnlockAccountInfo();
            // A null info means the operation has not finished yet, and it is reported as
            // Pending rather than as a failure.
            if (operInfo == null)
            {
                return new OperationResult(OperationResultType.Pending, null, null, null);
            }

            if (!operInfo.OperationSucceeded)
            {
                return OperationResult.CreateFailed(operInfo);
            }

            return OperationResult.Success;
        }

        // Works like unlock: the reset is started here, exceptions become an OperationResult, and
        // the outcome is polled through the reset result handler.
        public async Task<OperationResult> Handle(PssResetSessionResetPasswordRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            IPssResetManager manager = await GetManager(request.Id);

            try
            {
                manager.ResetPassword(request.Body.Password);
            }
            catch (Exception e)
            {
                return OperationResult.Create(e);
            }

            return OperationResult.Success;
        }

        // Polls the reset: null info means Pending, a failed operation gives CreateFailed, and
        // otherwise the result is Success.
        public async Task<OperationResult> Handle(PssResetSessionGetResetPasswordResultRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            IPssResetManager manager = await GetManager(request.Id);
            var operInfo = (Interop.IAdmOperationInfo2)manager.GetResetPasswordInfo();
            // As with unlock, no operation info means the reset is still pending and is reported
            // as Pending.
            if (operInfo == null)
            {
                return new OperationResult(OperationResultType.Pending, null, null, null);
            }

            if (!operInfo.OperationSucceeded)
            {
                return OperationResult.CreateFailed(operInfo);
            }

            return OperationResult.Success;
        }

        // Validates the client's request key before storing it. Any validation exception, whatever
        // its type, becomes InvalidClientRequestKey without passing through CreateError. On
        // success the manager's response key is returned.
        public async Task<PssResetSessionResponseDto> Handle(PssResetSessionSetClientRequestKeyRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            IPssResetManager manager = await GetManager(request.Id);

            try
            {
                manager.ValidateSelfServiceClientRequestKey(request.Body.RequestKey);
            }
            catch (Exception)
            {
                return new PssResetSessionResponseDto(new PssResetSessionErrorDto()
                {
                    Code = PssResetSessionErrorCode.InvalidClientRequestKey
                });
            }

            // Only failures that happen after validation are mapped through CreateError.
            try
            {
                manager.SetSelfServiceClientRequestKey(request.Body.RequestKey);
                return new PssResetSessionResponseDto(manager.GetSelfServiceClientResponseKey());
            }
            catch (Exception e)
            {
                return new PssResetSessionResponseDto(CreateError(e, false));
            }
        }

        // Needs no session id: the puzzle comes straight from the factory. It is serialized with
        // ToBinary(false), the same form CreateError uses for CaptchaRequired data.
        public Task<byte[]> Handle(PssResetSessionGetCaptchaRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));
            EnsurePssEnabled();

            var factory = GetFactory();

            return Task.FromResult(factory.GetCaptchaPuzzle().ToBinary(false));
        }

        // Every handler calls this before touching the factory or a manager, so a disabled service
        // fails with ActionNotAllowedException and no session work is done.
        private void EnsurePssEnabled()
        {
            if (!this.hostAppSettings.PasswordSelfServiceEnabled)
            {
                throw new ActionNotAllowedException();
            }
        }

        // Maps an exception to a session error code. allowGenericErrorReplacement is true only
        // from Create, so the masking below never applies to the verification steps.
        private PssResetSessionErrorDto CreateError(Exception e, bool allowGenericErrorReplacement)
        {
            // The captcha case is checked first and is never masked, because the client needs the
            // puzzle bytes to go on.
            if (e is CaptchaInvalidOrMissingException captchaError)
            {
                return new PssResetSessionErrorDto()
                {
                    Code = PssResetSessionErrorCode.CaptchaRequired,
                    Data = captchaError.Puzzle.ToBinary(false)
                };
            }

            // A generic message is used only when replacement is allowed and brute-force
            // protection is present and enabled. It also needs ShowGenericErrorMessageEnabled to
            // be true; null counts as false.
            bool showGenericErrorMessage = false;
            if (allowGenericErrorReplacement && 
                this.requestState.ActiveConfiguration.BruteForceProtection != null && 
                this.requestState.ActiveConfiguration.BruteForceProtection.Enabled)
            {
                if (this.requestState.ActiveConfiguration.BruteForceProtection.ShowGenericErrorMessageEnabled.GetValueOrDefault())
                {
                    showGenericErrorMessage = true;
                }
            }

            // Ambiguous usernames, too many attempts, wrong codes and wrong answers can be masked.
            // InvalidUsername and configuration problems are always reported as they are.
            PssResetSessionErrorCode? errorCode = null;
            if (e is UsernameIsAmbiguousException)
            {
                errorCode = showGenericErrorMessage ? PssResetSessionErrorCode.GenericError : PssResetSessionErrorCode.UsernameIsAmbiguous;
            }
            else if (e is InvalidUsernameException)
            {
                errorCode = PssResetSessionErrorCode.InvalidUsername;
            }
            else if (e is SelfPasswordResetException specificException)
            {
                switch (specificException.Reason)
                {
                    case SelfPasswordResetExceptionReason.TooManyResetAttempts:
                        errorCode = showGenericErrorMessage ? PssResetSessionErrorCode.GenericError : PssResetSessionErrorCode.TooManyResetAttempts;
                        break;
                    case SelfPasswordResetExceptionReason.TooManyVerificationAttempts:
                        errorCode = showGenericErrorMessage ? PssResetSessionErrorCode.GenericError : PssResetSessionErrorCode.TooManyVerificationAttempts;
                        break;
                    case SelfPasswordResetExceptionReason.TooManyAnswers:
                        errorCode = showGenericErrorMessage ? PssResetSessionErrorCode.GenericError : PssResetSessionErrorCode.TooManyAnswers;
                        break;
                    case SelfPasswordResetExceptionReason.MobileNumberIsNotSpecified:
                        errorCode = PssResetSessionErrorCode.MobileNumberIsNotSpecified;
                        break;
                    // This throws rather than returning a DTO, even when CreateError is called
                    // from a handler's catch block. An expired session therefore always reaches
                    // the caller as not found.
                    case SelfPasswordResetExceptionReason.CookieExpired:
                        throw new ItemNotFoundException(e.Message);
                    case SelfPasswordResetExceptionReason.ServiceBusy:
                        errorCode = PssResetSessionErrorCode.ServiceBusy;
                        break;
                    case SelfPasswordResetExceptionReason.NoEmailAddressesForVerification:
                        errorCode = PssResetSessionErrorCode.EmailIsNotSpecified;
                        break;
                    // A missing user maps to the same InvalidUsername code as an invalid username.
                    case SelfPasswordResetExceptionReason.UserDoesNotExist:
                        errorCode = PssResetSessionErrorCode.InvalidUsername;
                        break;
                    case SelfPasswordResetExceptionReason.InvalidVerificationCode:
                        errorCode = showGenericErrorMessage ? PssResetSessionErrorCode.GenericError : PssResetSessionErrorCode.InvalidVerificationCode;
                        break;
                    case SelfPasswordResetExceptionReason.InvalidAnswer:
                        errorCode = showGenericErrorMessage ? PssResetSessionErrorCode.GenericError : PssResetSessionErrorCode.InvalidAnswer;
                        break;
                    // A disabled account is reported with the same code the client uses for
                    // self-service being unavailable.
                    case SelfPasswordResetExceptionReason.AccountIsDisabled:
                        errorCode = PssResetSessionErrorCode.PssDisabled;
                        break;
                }
            }

            // Reasons with no case leave errorCode null and fall through to Unknown.
            if (errorCode != null)
            {
                return new PssResetSessionErrorDto()
                {
                    Code = (PssResetSessionErrorCode)errorCode
                };
            }

            // Unknown carries the raw exception message as Data, so the client can show it.
            return new PssResetSessionErrorDto()
            {
                Code = PssResetSessionErrorCode.Unknown,
                Data = e.Message,
            };
        }


        // Looks up a registered session's manager. Only CookieExpired is turned into
        // ItemNotFoundException, and all other lookup failures propagate to the handler's caller.
        private async Task<IPssResetManager> GetManager(string id)
        {
            try
            {
                var factory = GetFactory();

                return await factory.GetAsync(id);
            }
            catch (SelfPasswordResetException e) when (e.Reason == SelfPasswordResetExceptionReason.CookieExpired)
            {
                throw new ItemNotFoundException(e.Message);
            }
        }

        // The factory is fetched again from the request state's service on every call, with no
        // caching, and cast to the managed factory interface.
        private IPssResetManagerFactory GetFactory()
        {
            return (IPssResetManagerFactory)this.requestState.AdaxesService.GetSelfPasswordResetManagerFactory();
        }
    }
}
