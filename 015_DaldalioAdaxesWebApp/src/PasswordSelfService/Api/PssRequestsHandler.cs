/*
 * Handles the enrollment side of password self-service: it reports a user's enrollment status,
 * manages enrollment sessions, validates and sends verification codes, pre-checks authenticator
 * app codes, and enrolls or disenrolls. Sessions sit in a shared storage under a key that combines
 * a Guid with the authenticated user's SID. A create call must therefore come before renew, send,
 * verify or pre-check calls for the same Guid and user. Send stores a code and its destination in
 * the session, and Verify compares a submitted code against that stored pair. Most handlers first
 * check that the component is enabled in the host settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Directory.EditValues;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Dto;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Operations;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Api;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Api
{
    using GetEnrollStatusDtoRequest = GetEmptyRequest<PssEnrollmentStatusDto>;

    [ServiceRegistration(typeof(IRequestHandler<GetEnrollStatusDtoRequest, PssEnrollmentStatusDto>))]
    [ServiceRegistration(typeof(IRequestHandler<CreatePssEnrollmentSessionRequest, PssEnrollmentSessionDto>))]
    [ServiceRegistration(typeof(IRequestHandler<RenewPssEnrollmentSessionRequest, DateTime>))]
    [ServiceRegistration(typeof(IRequestHandler<DeletePssEnrollmentSessionRequest>))]
    [ServiceRegistration(typeof(IRequestHandler<ValidatePssVerificationCodePropertyValueRequest, 
        DirectoryValueFormatErrorDto>))]
    [ServiceRegistration(typeof(IRequestHandler<SendPssVerificationCodeRequest>))]
    [ServiceRegistration(typeof(IRequestHandler<VerifyPssVerificationCodeRequest, bool>))]
    [ServiceRegistration(typeof(IRequestHandler<PreCheckPssAuthAppActivationCodeRequest, bool>))]
    [ServiceRegistration(typeof(IRequestHandler<PssEnrollRequest, OperationResult>))]
    [ServiceRegistration(typeof(IRequestHandler<PssDisenrollRequest, OperationResult>))]
    public class PssRequestsHandler : 
        IRequestHandler<GetEnrollStatusDtoRequest, PssEnrollmentStatusDto>,
        IRequestHandler<CreatePssEnrollmentSessionRequest, PssEnrollmentSessionDto>,
        IRequestHandler<RenewPssEnrollmentSessionRequest, DateTime>,
        IRequestHandler<DeletePssEnrollmentSessionRequest>,
        IRequestHandler<ValidatePssVerificationCodePropertyValueRequest, DirectoryValueFormatErrorDto>,
        IRequestHandler<SendPssVerificationCodeRequest>,
        IRequestHandler<VerifyPssVerificationCodeRequest, bool>,
        IRequestHandler<PreCheckPssAuthAppActivationCodeRequest, bool>,
        IRequestHandler<PssEnrollRequest, OperationResult>,
        IRequestHandler<PssDisenrollRequest, OperationResult>
    {
        // Fallback phone pattern: an optional leading plus, then digits mixed with parentheses,
        // dots, dashes or spaces, with at least one digit. "+1 (555) 123-4567" matches; "abc"
        // fails.
        private const string defaultMobileNumberRegEx = @"^\+?[\(\)\.\-\ ]*\d[\d\(\)\.\-\ ]*$";
        private const string defaultEmailRegEx = @"^[^@]+@([a-zA-Z0-9_\-]+\.)+[a-zA-Z0-9_\-]+$";

        private readonly IHostAppOperationsSettings hostAppSettings;
        private readonly IAuthenticatedUserInfoProvider authUserProvider;
        // Shared store of enrollment sessions; every lookup, add and remove goes through a key
        // built by CreateSessionId.
        private readonly IPssEnrollmentSessionStorage sessionStorage;
        private readonly IResourceProvider resourceProvider;
        private readonly CreateDirectoryObjectDtoParametersFactory createDirectoryObjFactory;
        private readonly IDirectoryObjectProvider objProvider;
        private readonly IDirectoryOperationExecutor operationExecutor;


        public PssRequestsHandler(
            IHostAppOperationsSettings hostAppSettings,
            IAuthenticatedUserInfoProvider authUserProvider,
            IPssEnrollmentSessionStorage sessionStorage,
            IResourceProvider resourceProvider,
            CreateDirectoryObjectDtoParametersFactory createDirectoryObjFactory,
            IDirectoryObjectProvider objProvider,
            IDirectoryOperationExecutor operationExecutor)
        {
            this.hostAppSettings = hostAppSettings;
            this.authUserProvider = authUserProvider;
            this.sessionStorage = sessionStorage;
            this.resourceProvider = resourceProvider;
            
            this.createDirectoryObjFactory = createDirectoryObjFactory;
            this.objProvider = objProvider;
            this.operationExecutor = operationExecutor;
        }


        // Never throws for a disabled component or an unauthorized user; both cases return the
        // Empty status. That lets callers ask for status before deciding whether to show
        // enrollment at all.
        public Task<PssEnrollmentStatusDto> Handle(GetEnrollStatusDtoRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            if (!hostAppSettings.PasswordSelfServiceEnabled)
            {
                return Task.FromResult(PssEnrollmentStatusDto.Empty);
            }

            // Passing true turns an UnauthorizedAccessException while resolving the user into a
            // null result, which the next check maps to Empty.
            var pssOps = GetPssOps(true);
            if (pssOps == null)
            {
                return Task.FromResult(PssEnrollmentStatusDto.Empty);
            }

            // ENROLLMENT params describe what the user may enroll in, and EFFECTIVE params
            // describe what is already in force. Both are read up front because the branches below
            // combine them.
            var userParams = pssOps.GetEnrollmentParams(ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_ENROLLMENT);
            var preconfiguredParams = pssOps.GetEnrollmentParams(ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_EFFECTIVE);

            var status = new PssEnrollmentStatusDto();
            // With no effective policy, everything comes from the enrollment params, and
            // CanDisenroll keeps its default because there is nothing in force to remove.
            if (preconfiguredParams == null)
            {
                if (userParams == null)
                {
                    return Task.FromResult(PssEnrollmentStatusDto.Empty);
                }

                status.Factors = BuildFactors(userParams);
                status.CanReenroll = CalculateCanReenroll(status.Factors);
                status.CanUnlockAccount = userParams.UnlockAccountEnabled;
                return Task.FromResult(status);
            }

            // With an effective policy, its factors are shown and disenrollment is offered.
            // Re-enrollment is still judged against the enrollment params, since those are what a
            // new session would use.
            status.Factors = BuildFactors(preconfiguredParams);
            status.CanDisenroll = true;

            if (userParams != null)
            {
                var userFactors = BuildFactors(userParams);
                status.CanReenroll = CalculateCanReenroll(userFactors);
            }

            status.CanUnlockAccount = preconfiguredParams.UnlockAccountEnabled;
            return Task.FromResult(status);
        }

        // Returns true only when the list is non-empty, every factor is already enrolled, and at
        // least one factor is not blocked by missing permissions. Example: an enrolled Sms factor
        // without permission plus an enrolled Questions factor without that flag gives true. If
        // any factor is not enrolled, the result is false at once.
        private static bool CalculateCanReenroll(PssFactorStatusDto[] factors)
        {
            if(factors.Length == 0)
            {
                return false;
            }
            var hasEnrollablePossibility = false;
            foreach (var f in factors)
            {
                if (!f.Enrolled)
                {
                    return false;
                }
                if (!f.NoPermissionsToEnroll)
                {
                    hasEnrollablePossibility = true;
                }
            }
            return hasEnrollablePossibility;
        }

        // Builds a new enrollment session for the current user and stores it. The returned DTO
        // carries the session Guid that later requests must send back.
        public Task<PssEnrollmentSessionDto> Handle(CreatePssEnrollmentSessionRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsurePssComponentIsEnabled();
            //try to retrieve the user anyway, to disallow starting flow for non-user
            var authUser = authUserProvider.GetAuthUser();
            // Resolving the user here makes a caller that is not a directory user fail before any
            // session is created; the DTO snapshot is kept in the session.
            var userParams = (DirectoryUserDto)authUser.ToDto(createDirectoryObjFactory(default, false));

            var pss = authUser.As<IPasswordSelfServiceOps>();
            PssUserEnrollmentParams enrollParams = null;
            // A re-enroll skips the effective policy and goes straight to the enrollment policy. A
            // first enroll prefers the effective one and falls back to the enrollment policy only
            // when none is in force.
            if (!request.Reenroll)
            {
                enrollParams = pss.GetEnrollmentParams(ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_EFFECTIVE);
            }
            if (enrollParams == null)
            {
                enrollParams = pss.GetEnrollmentParams(ADM_PSSPOLICYTYPE_ENUM.ADM_PSSPOLICYTYPE_ENROLLMENT);
            }
            if (enrollParams == null)
            {
                var msg = resourceProvider.GetString("Pss.ErrorEnrollNoEffectivePolicy_Srv");
                throw new InappropriateDirectoryObjectException(msg);
            }

            // The fresh Guid is paired with the caller's SID, so the stored key cannot be reached
            // from another user's requests even if they learn the Guid.
            var sessionId = CreateSessionId(Guid.NewGuid());

            var session = new PssEnrollmentSession(sessionId, request.Reenroll, enrollParams, userParams);
            // Activation params are generated only when the policy includes an authenticator app.
            // Without them, the pre-check handler returns false.
            if (enrollParams.AuthApp != null)
            {
                session.ActivateAuthAppParams = authUser.As<IAuthApplicationsOps>().GenerateActivationParams();
            }
            sessionStorage.Add(session);

            return Task.FromResult(session.ToDto());
        }

        // Renewal returns the DateTime produced by the session. An unknown Guid for this user
        // surfaces as ItemNotFoundException through GetSession.
        public Task<DateTime> Handle(RenewPssEnrollmentSessionRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            var session = GetSession(request.Id);
            return Task.FromResult(session.Renew());
        }

        public Task Handle(DeletePssEnrollmentSessionRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsurePssComponentIsEnabled();
            // The key is rebuilt from the caller's SID, so this removal can only target the
            // caller's own session for that Guid.
            var sessionId = CreateSessionId(request.Id);
            sessionStorage.Remove(sessionId);

            return Task.CompletedTask;
        }

        // Checks a proposed contact value against the directory's configured constraints for the
        // verification-code property. It returns the first failure, or Ok when every validator
        // passes.
        public async Task<DirectoryValueFormatErrorDto> Handle(ValidatePssVerificationCodePropertyValueRequest request,
            CancellationToken cancellationToken)
        {
            EnsurePssComponentIsEnabled();
            var session = GetSession(request.SessionId);
            // When the session's policy has no verification-code factor, there is nothing to
            // validate against and any value is accepted.
            var authParams = session.EnrollmentParams?.VerificationCodeAuth;
            if(authParams == null)
            {
                return DirectoryValueFormatErrorDto.Ok;
            }

            //get the configured constraints first
            var objPatternContainer = await objProvider.GetWellKnownObjectAsync<IPropertyPatternContainer>(WellKnownDirectoryObject.PropertyPatternsContainer);
            var patterns = objPatternContainer.GetPropertyConstraints(authUserProvider.GetAuthUser(), authParams.PropertyName);
            // Only constraints that can supply a validator are used; constraints of other kinds
            // are skipped silently.
            var validators = new List<IValueValidator>(patterns?.Length ?? 1);

            var hasPatternType = false;
            if (patterns != null)
            {
                foreach (var pc in patterns)
                {
                    if (pc is IValueValidatorProvider provider)
                    {
                        if (pc.Type == ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_PROPERTYCONSTRAINTTYPE_REGEXP)
                        {
                            hasPatternType = true;
                        }

                        validators.Add(provider.GetValidator(authParams.PropertyName));
                    }
                }
            }
            // The built-in phone or email pattern applies only when no configured constraint is a
            // regular expression. A configured regexp therefore replaces the default format check
            // instead of adding to it.
            if (!hasPatternType)
            {
                //add a default validator based on code type
                if (authParams.VerificationType == PssVerificationCodeAuthType.Sms)
                {
                    validators.Add(new RegexpValidator(
                        new Regex(defaultMobileNumberRegEx), resourceProvider.GetString("Common.ErrorInvalidPhone_Srv")));
                }
                else
                {
                    validators.Add(new RegexpValidator(
                        new Regex(defaultEmailRegEx), resourceProvider.GetString("Common.ErrorInvalidEmail")));
                }
            }

            //now call each found validator and report the first error if any
            foreach (var v in validators)
            {
                // Validators run in list order, so configured constraints are reported before the
                // default pattern.
                var result = v.Validate(request.Value, out var errorDto);
                if(!result)
                {
                    return errorDto;
                }
            }

            return DirectoryValueFormatErrorDto.Ok;
        }

        // Sends a code to the given destination by SMS or email, according to the session policy.
        // The code is stored in the session for the Verify handler, replacing any earlier code.
        public Task Handle(SendPssVerificationCodeRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsurePssComponentIsEnabled();
            var session = GetSession(request.SessionId);
            
            var authParams = session.EnrollmentParams?.VerificationCodeAuth;
            // A session whose policy lacks a verification-code factor may not send codes at all.
            if (authParams == null)
            {
                throw new ActionNotAllowedException();
            }

            var authUser = authUserProvider.GetAuthUser();
            var pss = authUser.As<IPasswordSelfServiceOps>();
            string code;
            if (authParams.VerificationType == PssVerificationCodeAuthType.Sms)
            {
                try
                {
                    // SMS gateway failures are rethrown as GenericException with the sender's
                    // message. Email send errors are not wrapped here.
                    code = pss.SendVerificationCodeViaSms(request.Destination);
                }
                catch (HttpSmsSenderException e)
                {
                    throw new GenericException(e.Message);
                }
            }
            else
            {
                code = pss.SendVerificationCodeViaEmail(request.Destination);
            }
            // The code and the value it went to are replaced together.
            lock (session)
            {
                session.VerificationCode = code;
                session.VerificationCodeDestination = request.Destination;
            }

            return Task.CompletedTask;
        }

        // Returns false when no code has been sent yet or when the submitted code differs by even
        // one character; the comparison is ordinal and case-sensitive.
        public Task<bool> Handle(VerifyPssVerificationCodeRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsurePssComponentIsEnabled();
            var session = GetSession(request.SessionId);
            // Uses the same session lock as Send, so the code and destination read here always
            // come from one Send call.
            lock (session)
            {
                bool verified = session.VerificationCode != null &&
                    StringComparer.Ordinal.Equals(session.VerificationCode, request.Code);
                // A matching code verifies the value it went to, which enrollment then accepts.
                if (verified)
                {
                    session.VerifiedPropertyValue = session.VerificationCodeDestination;
                }
                return Task.FromResult(verified);
            }
        }

        // Throws when the policy has no authenticator app factor. It returns false when activation
        // params are missing; otherwise it delegates the check of the user's code against the
        // session's generated secret key.
        public Task<bool> Handle(PreCheckPssAuthAppActivationCodeRequest request,
            CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsurePssComponentIsEnabled();
            var session = GetSession(request.SessionId);
            if(session.EnrollmentParams?.AuthApp == null)
            {
                throw new ActionNotAllowedException();
            }

            if(session.ActivateAuthAppParams == null)
            {
                return Task.FromResult(false);
            }

            var authUser = authUserProvider.GetAuthUser();
            var authAppOps = authUser.As<IAuthApplicationsOps>();
            var preCheckResult = authAppOps.PreCheckSecretKey(session.ActivateAuthAppParams.SecretKey, request.Code);
            return Task.FromResult(preCheckResult);
        }


        // Enrollment runs through the shared operation executor, which applies its own execution
        // flow to the PssEnrollOperation.
        public Task<OperationResult> Handle(PssEnrollRequest request, CancellationToken cancellationToken)
        {
            return operationExecutor.ExecuteOperationAsync<PssEnrollRequest, PssEnrollOperation>(request);
        }

        public Task<OperationResult> Handle(PssDisenrollRequest request, CancellationToken cancellationToken)
        {
            ExceptionHelper.ThrowIfNull(request, nameof(request));

            EnsurePssComponentIsEnabled();

            // Unlike the status handler, an unauthorized user here gets the
            // UnauthorizedAccessException rethrown rather than a null.
            var pssOps = GetPssOps(suppressException: false);
            return pssOps.DisenrollQuestionsAndAnswers();
        }


        // Turns policy params into one status entry per configured factor, in the order questions,
        // verification code, then authenticator app. Absent factors add nothing.
        private PssFactorStatusDto[] BuildFactors(PssUserEnrollmentParams policyParams)
        {
            var list = new List<PssFactorStatusDto>();

            if (policyParams.QuestionsAuth != null)
            {
                list.Add(new PssFactorStatusDto
                {
                    Type = PssFactorType.Questions,
                    Enrolled = policyParams.QuestionsAuth.IsEnrolled
                });
            }

            if (policyParams.VerificationCodeAuth != null)
            {
                // A verification-code factor is listed only if it is mandatory or the user may
                // change its property. A bypassable factor the user cannot edit is left out
                // entirely.
                if (!policyParams.VerificationCodeAuth.CanBeBypassed ||
                    policyParams.VerificationCodeAuth.IsPropertyModificationAllowed)
                {
                    if (policyParams.VerificationCodeAuth
                        .VerificationType == PssVerificationCodeAuthType.Sms)
                    {
                        list.Add(new PssFactorStatusDto
                        {
                            Type = PssFactorType.Sms,
                            Enrolled = !string.IsNullOrEmpty(policyParams.VerificationCodeAuth.PropertyValue),
                            NoPermissionsToEnroll = !policyParams.VerificationCodeAuth
                                .IsPropertyModificationAllowed
                        });
                    }
                    else if (policyParams.VerificationCodeAuth
                             .VerificationType == PssVerificationCodeAuthType.Email)
                    {
                        list.Add(new PssFactorStatusDto
                        {
                            Type = PssFactorType.Email,
                            Enrolled = !string.IsNullOrEmpty(policyParams.VerificationCodeAuth.PropertyValue),
                            NoPermissionsToEnroll = !policyParams.VerificationCodeAuth
                                .IsPropertyModificationAllowed
                        });
                    }
                }
            }

            if (policyParams.AuthApp != null)
            {
                list.Add(new PssFactorStatusDto
                {
                    Type = PssFactorType.AuthApp,
                    Enrolled = policyParams.AuthApp.IsEnrolled
                });
            }

            return list.ToArray();
        }


        private void EnsurePssComponentIsEnabled()
        {
            if (!hostAppSettings.PasswordSelfServiceEnabled)
            {
                throw new ActionNotAllowedException();
            }
        }
        // Resolves the current user's self-service interface. With suppressException true, only
        // UnauthorizedAccessException becomes null; every other exception still propagates.
        private IPasswordSelfServiceOps GetPssOps(bool suppressException)
        {
            try
            {
                var authUser = authUserProvider.GetAuthUser();
                var pssOps = authUser.As<IPasswordSelfServiceOps>();
                return pssOps;
            }
            catch (UnauthorizedAccessException)
            {
                if(suppressException)
                {
                    return null;
                }
                throw;
            }
        }

        // Every session key pairs the item Guid with the authenticated user's SID. The same Guid
        // used by a different user therefore maps to a different key.
        private UserSpecificItemId CreateSessionId(Guid itemId)
        {
            var authUserSid = authUserProvider.GetAuthUserInfo().ObjectSid;
            return new UserSpecificItemId(itemId, authUserSid);
        }
        // Storage's not-found exception is turned into ItemNotFoundException. This includes a Guid
        // that exists but belongs to another user's key.
        private PssEnrollmentSession GetSession(Guid itemId)
        {
            var sessionId = CreateSessionId(itemId);
            try
            {
                return sessionStorage.Get(sessionId);
            } catch(PssEnrollmentSessionNotFoundException e)
            {
                throw new ItemNotFoundException(e.Message);
            }
        }


        // Regex-based validator for the default phone and email checks. On failure it reports the
        // supplied message together with the pattern text.
        private class RegexpValidator : IValueValidator
        {
            private readonly Regex regex;
            private readonly string message;

            public RegexpValidator(Regex regex, string message)
            {
                this.regex = regex;
                this.message = message;
            }


            public bool Validate(object value, out DirectoryValueFormatErrorDto error)
            {
                // A null value throws instead of failing validation, while a non-string value
                // fails validation with the same error as a mismatch.
                ExceptionHelper.ThrowIfNull(value, nameof(value));

                if (!(value is string strValue) ||
                      !regex.IsMatch(strValue))
                {
                    // Data holds the pattern's source text, so the caller can see which format the
                    // value had to match.
                    error = new DirectoryValueFormatErrorDto(DirectoryValueFormatErrorId.PropertyValueDoesnotMatch)
                    {
                        Message = message,
                        Data = regex.ToString()
                    };
                    return false;
                }

                error = null;
                return true;
            }
        }
    }
}
