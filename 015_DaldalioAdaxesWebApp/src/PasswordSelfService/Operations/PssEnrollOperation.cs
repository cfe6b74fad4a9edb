/*
 * Enrolls the user returned by authUserProvider in password self-service factors, using a session
 * fetched from storage by the request's Guid and that user's SID. ExecuteAsync returns a failure
 * when the session has no enrollment parameters, then checks any submitted phone or e-mail value.
 * After that it runs up to four steps in order: removing existing questions on re-enroll,
 * enrolling questions, writing the verification-code property, and activating an auth app. Each
 * step runs only if both the session parameters and the request call for it. The first failing
 * step ends the run with its result and the messages gathered so far; earlier steps are not
 * undone.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.OperationExecution;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Api;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;


namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Operations
{
    [ServiceRegistration]
    public class PssEnrollOperation : DirectoryRequestOperation<PssEnrollRequest>
    {
        /// <summary>
        /// Supplies both the user object being operated on and the SID used to build session keys.
        /// </summary>
        private readonly IAuthenticatedUserInfoProvider authUserProvider;
        /// <summary>
        /// Registered as a single instance, so sessions stored by one request can be read by later
        /// requests.
        /// </summary>
        private readonly IPssEnrollmentSessionStorage sessionStorage;
        /// <summary>
        /// The source of the localized message used when the session has no enrollment parameters.
        /// </summary>
        private readonly IResourceProvider resources;

        public PssEnrollOperation(
            PssEnrollRequest request,
            IPssEnrollmentSessionStorage sessionStorage,
            IAuthenticatedUserInfoProvider authUserProvider,
            IResourceProvider resources)
            : base(request)
        {
            this.sessionStorage = sessionStorage;
            this.resources = resources;
            this.authUserProvider = authUserProvider;
        }

        /// <summary>
        /// Rejects the whole operation with ActionNotAllowedException when the host settings
        /// disable password self-service.
        /// </summary>
        protected override void EnsureOperationIsAllowed()
        {
            if (!Context.HostAppOperationsSettings.PasswordSelfServiceEnabled)
            {
                throw new ActionNotAllowedException();
            }
        }

        /// <summary>
        /// The target is always the authenticated user, never an object named in the request.
        /// </summary>
        protected override async Task<IDirectoryObject> GetOperationObjectAsync()
        {
            return authUserProvider.GetAuthUser();
        }

        protected override async Task<OperationResult> ExecuteAsync(IDirectoryObject obj)
        {
            // The lookup key combines the request's Guid with the caller's SID; a missing session
            // surfaces as ItemNotFoundException.
            PssEnrollmentSession session = GetSession(Request.SessionId);
            // Unlike the value check below, this case is returned as a failed result wrapping
            // UnwillingToPerformException rather than thrown.
            if (session.EnrollmentParams == null)
            {
                string message = resources.GetString("Pss.ErrorEnrollNoEffectivePolicy_Srv");
                var unwillingException = new UnwillingToPerformException(message);
                return new OperationResult(unwillingException);
            }

            // A phone number or e-mail is enrolled only after a code sent to it was verified, unless
            // it is the value already set; checked before any factor is written.
            var codeAuth = session.EnrollmentParams.VerificationCodeAuth;
            string codeValue = Request.VerificationCode?.PropertyValue;
            // Example: the verified value is x and the current value is y. A request with z
            // throws, while x or y passes. A null value, or a session without
            // VerificationCodeAuth, skips the check. The comparison is ordinal, so case
            // differences fail.
            if (codeAuth != null && codeValue != null
                && !StringComparer.Ordinal.Equals(codeValue, session.VerifiedPropertyValue)
                && !StringComparer.Ordinal.Equals(codeValue, codeAuth.PropertyValue))
            {
                throw new ActionNotAllowedException();
            }

            // The same directory object is used through IPasswordSelfServiceOps for the question
            // steps and through IAuthApplicationsOps for the auth app.
            IPasswordSelfServiceOps pssOps = obj.As<IPasswordSelfServiceOps>();

            var messages = new List<OperationResultMessageDto>();
            // Starts true and is ANDed with each step's NoChanges, so it stays true only if no
            // step ran or every step that ran reported no change. Example: unchanged questions
            // (true) plus a written phone (false) gives false.
            bool noChanges = true;

            // Existing questions are removed only on a re-enroll when some are enrolled, and then
            // only if the policy has no questions factor or new answers were sent. With questions
            // in the policy but none submitted, the old ones stay.
            if (pssOps.QuestionsAndAnswersEnrolled && session.IsReenroll)
            {
                // Re-enrolls
                if (session.EnrollmentParams.QuestionsAuth == null || Request.Questions != null)
                {
                    OperationResult result = await pssOps
                        .DisenrollQuestionsAndAnswers()
                        .ConfigureAwait(continueOnCapturedContext: false);
                    messages.AddRange(result.InnerMessages);
                    // Any non-Success result stops the run here, returning that result's type,
                    // exception and DN with all messages so far; later steps do not run. The other
                    // three steps end the same way.
                    if (result.ResultType != OperationResultType.Success)
                    {
                        return new OperationResult(
                            result.ResultType, result.Exception, messages, result.ActualObjectDN);
                    }

                    noChanges &= result.NoChanges;
                }
            }

            // Runs after the removal above, and needs both a questions factor in the session
            // parameters and answers in the request.
            if (session.EnrollmentParams.QuestionsAuth != null
                && Request.Questions != null)
            {
                OperationResult result = await pssOps
                    .EnrollQuestionsAndAnswers(session.EnrollmentParams.PolicyGuid, Request.Questions.Answers)
                    .ConfigureAwait(continueOnCapturedContext: false);
                messages.AddRange(result.InnerMessages);
                if (result.ResultType != OperationResultType.Success)
                {
                    return new OperationResult(
                        result.ResultType, result.Exception, messages, result.ActualObjectDN);
                }

                noChanges &= result.NoChanges;
            }

            if (session.EnrollmentParams.VerificationCodeAuth != null
                && Request.VerificationCode != null)
            {
                // The submitted value becomes a single-valued string modification of the property
                // the session names; it has already passed the verified-or-current check above.
                var vcProp = new DirectoryPropertyModificationDto(
                    session.EnrollmentParams.VerificationCodeAuth.PropertyName,
                    DirectoryValueType.String,
                    new object[] { Request.VerificationCode.PropertyValue });

                // The change is staged with PutModifications and written by SetInfoAsync, whose
                // result is handled like the other steps.
                obj.PutModifications(new List<DirectoryPropertyModificationDto>(1) { vcProp });
                OperationResult result = await obj
                    .SetInfoAsync()
                    .ConfigureAwait(continueOnCapturedContext: false);
                messages.AddRange(result.InnerMessages);
                if (result.ResultType != OperationResultType.Success)
                {
                    return new OperationResult(
                        result.ResultType, result.Exception, messages, result.ActualObjectDN);
                }

                noChanges &= result.NoChanges;
            }

            // Requires an auth app in the policy, activation parameters holding the secret key in
            // the session, and AuthApp set in the request. oneTimePassword is passed as null, so
            // this call submits no code.
            if (session.EnrollmentParams.AuthApp != null
                && session.ActivateAuthAppParams != null
                && Request.AuthApp)
            {
                IAuthApplicationsOps authAppsOps = obj.As<IAuthApplicationsOps>();
                OperationResult result = await authAppsOps
                    .ActivateApplication(
                        session.EnrollmentParams.AuthApp.Application,
                        session.ActivateAuthAppParams.SecretKey,
                        oneTimePassword: null)
                    .ConfigureAwait(continueOnCapturedContext: false);
                messages.AddRange(result.InnerMessages);
                if (result.ResultType != OperationResultType.Success)
                {
                    return new OperationResult(
                        result.ResultType, result.Exception, messages, result.ActualObjectDN);
                }

                noChanges &= result.NoChanges;
            }

            // Success carries every collected message and the object's DN; NoChanges tells the
            // caller whether anything was actually altered.
            return new OperationResult(OperationResultType.Success, null, messages, obj.GetObjectDN())
            {
                NoChanges = noChanges
            };
        }

        /// <summary>
        /// Converts the storage's PssEnrollmentSessionNotFoundException into ItemNotFoundException,
        /// keeping the same message.
        /// </summary>
        private PssEnrollmentSession GetSession(Guid itemId)
        {
            UserSpecificItemId id = CreateSessionId(itemId);

            try
            {
                return sessionStorage.Get(id);
            }
            catch (PssEnrollmentSessionNotFoundException exception)
            {
                throw new ItemNotFoundException(exception.Message);
            }
        }

        /// <summary>
        /// Keys the session by the Guid plus the authenticated user's SID, the same UserSid that
        /// the storage compares between sessions.
        /// </summary>
        private UserSpecificItemId CreateSessionId(Guid itemId)
        {
            Sid userSid = authUserProvider.GetAuthUserInfo().ObjectSid;
            return new UserSpecificItemId(itemId, userSid);
        }
    }
}
