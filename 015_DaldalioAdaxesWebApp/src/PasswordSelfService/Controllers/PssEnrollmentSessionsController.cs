/*
 * Serves the HTTP actions of a per-user password self-service enrollment session. A client creates
 * a session, works through verification-code, TOTP and question-and-answer steps against it, and
 * then enrolls. Each session is stored under an id that pairs the client-supplied Guid with the
 * authenticated user's SID, so the same Guid used by another user resolves to a different key.
 * CreateSession fixes the enrollment parameters from the user's PSS status, and later actions read
 * them back from the stored session. SendVerificationCode must come before VerifyVerificationCode,
 * whose success EnrollVerificationCode requires unless the session skips that check;
 * GenerateTotpSetupParams must come before VerifyTotpCode and EnrollTotp can use a secret key.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;

using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration.Restrictors;
using Daldalio.Adaxes.Web.App.Directory.Api.EffectivePropertyPatterns;
using Daldalio.Adaxes.Web.App.PasswordSelfService.Operations;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common.AccessControl.Http;
using Daldalio.Adaxes.Web.Common.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.Http;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.PropertyPatterns.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Directory;
using Daldalio.Adaxes.Web.Core.Directory.Dto;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.Directory.Totp;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;

using DataConstraints = Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers
{
    /// <summary>
    /// The attributes tie these actions to the Pss web interface configuration type and to
    /// AdmAuthorize; the base class supplies the restrictor, the authenticated user provider and
    /// the crypto manager used below.
    /// </summary>
    [ConfigurationTypeRestrictFilter(
        WebInterfaceConfiguration.WebInterfaceConfigurationType.Pss)]
    [AdmAuthorize]
    public class PssEnrollmentSessionsController
        : PssControllerBase
    {
        #region Fields

        // RFC3966 is standard that defines the format of telephone numbers in URLs.
        // So an RFC3966 mobile number is likely to be acceptable across various systems.
        // Our default regular expression is somewhat boarder than RFC3966.
        private const string defaultMobileNumberRegEx
            = @"^\+?[\(\)\.\-\ ]*\d[\d\(\)\.\-\ ]*$";

        private const string defaultEmailRegEx
            = @"^[^@]+@([a-zA-Z0-9_\-]+\.)+[a-zA-Z0-9_\-]+$";

        /// <summary>
        /// Holds the sessions keyed by UserSpecificItemId: CreateSession adds them, GetSession
        /// reads them and Delete removes them.
        /// </summary>
        private readonly IPssEnrollmentSessionStorage sessionStorage;
        private readonly IResourceProvider resourceProvider;
        private readonly CreateDirectoryObjectDtoParametersFactory createDirectoryObjFactory;
        private readonly IEffectivePropertyPatternProvider propertyPatternProvider;
        private readonly IDirectoryOperationExecutor operationExecutor;

        #endregion

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException before any
        /// field is assigned.
        /// </summary>
        public PssEnrollmentSessionsController(
            IAppConfigurationRestrictor configurationRestrictor,
            IAuthenticatedUserInfoProvider authUserInfoProvider,
            ICryptoManager cryptoManager,
            IPssEnrollmentSessionStorage sessionStorage,
            IResourceProvider resourceProvider,
            CreateDirectoryObjectDtoParametersFactory createDirectoryObjFactory,
            IEffectivePropertyPatternProvider propertyPatternProvider,
            IDirectoryOperationExecutor operationExecutor)
            : base(configurationRestrictor, authUserInfoProvider, cryptoManager)
        {
            if (sessionStorage == null)
                throw new ArgumentNullException(nameof(sessionStorage));
            if (resourceProvider == null)
                throw new ArgumentNullException(nameof(resourceProvider));
            if (createDirectoryObjFactory == null)
                throw new ArgumentNullException(nameof(createDirectoryObjFactory));
            if (propertyPatternProvider == null)
                throw new ArgumentNullException(nameof(propertyPatternProvider));
            if (operationExecutor == null)
                throw new ArgumentNullException(nameof(operationExecutor));

            this.sessionStorage = sessionStorage;
            this.resourceProvider = resourceProvider;
            this.createDirectoryObjFactory = createDirectoryObjFactory;
            this.propertyPatternProvider = propertyPatternProvider;
            this.operationExecutor = operationExecutor;
        }

        [HttpPost]
        public PssEnrollmentSessionInfo CreateSession(PssCreateEnrollmentSessionModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            EnsurePssComponentIsEnabled();

            var user = AuthUserInfoProvider.GetAuthUser();
            var loadDirUserDtoParams = this.createDirectoryObjFactory.Invoke(
                attributeNames: null,
                thumbnailMode: FetchDirectoryObjectThumbnailMode.None);
            // The user is loaded with no extra attribute names and no thumbnail, and the cast
            // requires that the authenticated user converts to a DirectoryUserDto.
            var userDto = (DirectoryUserDto)user.ToDto(loadDirUserDtoParams);

            var pssOps = user.As<IPasswordSelfServiceOps>();
            var pssUserStatus = pssOps.GetPssStatus();
            // A null PSS status means no policy applies to the user, reported as 404 with the same
            // message used below.
            if (pssUserStatus == null)
            {
                throw new WebApiException(
                    this.resourceProvider.GetString("Pss.ErrorEnrollNoEffectivePolicy"),
                    HttpStatusCode.NotFound);
            }

            PssUserEnrollmentParams enrollParamsToUse;
            var resultIsEffectivePolicy = false;
            // Three cases: skip requested with an enrollment policy present gives the effective
            // params and flag true; no enrollment policy gives the effective params and flag
            // false; otherwise the enrollment policy params are used and the flag stays false.
            if (model.SkipEnrollmentPolicy || pssUserStatus.EnrollmentPolicyParams == null)
            {
                enrollParamsToUse = pssUserStatus.EffectivePolicyParams;
                resultIsEffectivePolicy = pssUserStatus.EnrollmentPolicyParams != null;
            }
            else
            {
                enrollParamsToUse = pssUserStatus.EnrollmentPolicyParams;
            }
            // Both policy parameter sets can be null, so the chosen set is checked again with the
            // same 404.
            if (enrollParamsToUse == null)
            {
                throw new WebApiException(
                    this.resourceProvider.GetString("Pss.ErrorEnrollNoEffectivePolicy"),
                    HttpStatusCode.NotFound);
            }

            // The session Guid is generated here on the server; every later action receives it
            // back as its id argument and combines it with the user's SID.
            var id = Guid.NewGuid();
            var sessionId = this.CreateSessionId(id);

            // When the user's PSS operations cannot send verification codes, the session is told
            // to skip the verified-value check that EnrollVerificationCode otherwise enforces.
            var session = new PssEnrollmentSession(
                sessionId,
                enrollParamsToUse,
                userDto,
                resultIsEffectivePolicy,
                skipVerificationCodePropertyValueVerification: !pssOps.IsSendVerificationCodeSupported);

            this.sessionStorage.Add(session);

            return session.ToSessionInfo();
        }

        [HttpPost]
        public DateTime Renew(Guid id)
        {
            // GetSession turns an unknown or foreign id into 404 before Renew is reached.
            var session = this.GetSession(itemId: id);
            return session.Renew();
        }

        /// <summary>
        /// Returns a one-entry dictionary keyed by the verification property name, or an empty
        /// dictionary when the session's policy has no verification-code authentication.
        /// </summary>
        [HttpGet]
        [ActionName("verificationCodePropertyPatterns")]
        public async Task<IDictionary<string, EffectivePropertyPatternItemDto>> GetVerificationCodePropertyPatterns(Guid id)
        {
            this.EnsurePssComponentIsEnabled();

            var session = this.GetSession(itemId: id);
            var authParams = session.EnrollmentParams.VerificationCodeAuth;
            if (authParams == null)
            {
                return new Dictionary<string, EffectivePropertyPatternItemDto>();
            }

            var user = AuthUserInfoProvider.GetAuthUser();
            // A null result means no property pattern applies to this property for the user, which
            // selects the built-in defaults below.
            var propPatsResult
                = await this.propertyPatternProvider.GetEffectivePropertyPatternItemAsync(
                    user,
                    authParams.PropertyName);

            // Defaults if nothing is defined
            string hint = this.resourceProvider.GetString(
                authParams.VerificationType == PssCodeBasedVerificationType.Sms
                    ? "Pss.PhoneNumber_Srv"
                    : "Pss.Email_Srv");

            // In both branches, required-ness comes from the policy (required unless the method
            // can be bypassed) and any default value is dropped.
            EffectivePropertyPatternItemDto resultItem;

            if (propPatsResult == null)
            {
                // Built-in defaults: no constraints, the SMS or email hint, and the
                // "Directory.Default" display name; EnsureRegExpConstraintExist then adds the
                // default regular expression.
                resultItem = new EffectivePropertyPatternItemDto(
                    isRequired: !authParams.CanBeBypassed,
                    defaultValue: null,
                    constraints: Array.Empty<PropertyPatternConstraintInfo>(),
                    hint: hint,
                    propertyInfoMode: PropertyPatternInfoMode.UseDefaultHintOnly,
                    customHelpText: null,
                    propertyPatternDisplayNames: new[]
                    {
                        resourceProvider.GetString("Directory.Default")
                    });
            }
            else
            {
                // The merged item is cast to DefaultPropertyPatternItemDto to read its hint, mode,
                // constraints and help text.
                var defPatItem = (DefaultPropertyPatternItemDto)propPatsResult.MergedItem;

                var propInfoMode = defPatItem.PropertyInfoMode;
                // UseDefault is narrowed to UseDefaultHintOnly; every other mode passes through
                // unchanged.
                if (propInfoMode == PropertyPatternInfoMode.UseDefault)
                {
                    propInfoMode = PropertyPatternInfoMode.UseDefaultHintOnly;
                }

                var hintToUse = defPatItem.Hint;
                // An empty or null pattern hint falls back to the SMS or email default hint.
                if (string.IsNullOrEmpty(hintToUse))
                {
                    hintToUse = hint;
                }

                resultItem = new EffectivePropertyPatternItemDto(
                    isRequired: !authParams.CanBeBypassed,
                    defaultValue: null,
                    constraints: defPatItem.Constraints,
                    hint: hintToUse,
                    propertyInfoMode: propInfoMode,
                    customHelpText: defPatItem.CustomHelpText,
                    propertyPatternDisplayNames: propPatsResult.UsedPropertyPatternNames);
            }

            // Whichever branch ran, the item leaves here with a regular expression constraint.
            resultItem = this.EnsureRegExpConstraintExist(
                propertyItem: resultItem,
                authParams: authParams);

            return new Dictionary<string, EffectivePropertyPatternItemDto>
            {
                { authParams.PropertyName, resultItem }
            };
        }

        [HttpPost]
        public void SendVerificationCode(Guid id, PssSendVerificationCodeModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            this.EnsurePssComponentIsEnabled();

            // The session lookup happens before any code is sent, so an unknown session never
            // triggers a message.
            var session = this.GetSession(itemId: id);
            var verificationAuthParams = session.EnrollmentParams.VerificationCodeAuth;
            if (verificationAuthParams == null)
            {
                throw new WebApiException(
                    Strings.ErrorOperationNotAvailable,
                    HttpStatusCode.MethodNotAllowed);
            }

            var user = AuthUserInfoProvider.GetAuthUser();
            var pssOps = user.As<IPasswordSelfServiceOps>();

            string verCode;
            // SMS and email are the only two paths; any verification type other than Sms is sent
            // by email.
            if (verificationAuthParams.VerificationType == PssCodeBasedVerificationType.Sms)
            {
                try
                {
                    verCode = pssOps.SendVerificationCodeViaSms(whereToSend: model.WhereToSend);
                }
                catch (HttpSmsSenderException hse)
                {
                    // An SMS sender failure is returned as 500 with the sender's message; failures
                    // of the email path propagate unchanged.
                    throw new WebApiException(
                        hse.Message,
                        HttpStatusCode.InternalServerError);
                }
            }
            else
            {
                verCode = pssOps.SendVerificationCodeViaEmail(email: model.WhereToSend);
            }

            // The code and the value it went to are replaced together.
            lock (session)
            {
                // Each send replaces the previous code, so only the most recently sent code can
                // verify.
                session.VerificationCode = verCode;
                session.VerificationCodeDestination = model.WhereToSend;
            }
        }

        /// <summary>
        /// Compares the submitted code with the stored one ordinally, so case matters; before any
        /// code was sent the result is false, and the stored code is not cleared either way.
        /// </summary>
        [HttpPost]
        public bool VerifyVerificationCode(Guid id, PssVerifyCodeModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            this.EnsurePssComponentIsEnabled();

            var session = this.GetSession(itemId: id);
            lock (session)
            {
                bool verified = session.VerificationCode != null &&
                    StringComparer.Ordinal.Equals(session.VerificationCode, model.CodeToVerify);
                // A matching code verifies the value it went to, which enrollment then accepts.
                if (verified)
                {
                    // Verifying, for example, a code sent to "x" records "x"; a later send to "y"
                    // changes the destination but not this value until its own code is verified.
                    session.VerifiedPropertyValue = session.VerificationCodeDestination;
                }
                return verified;
            }
        }

        /// <summary>
        /// Each call replaces the session's setup parameters, so VerifyTotpCode and EnrollTotp use
        /// the secret key from the latest call.
        /// </summary>
        [HttpPost]
        public TotpSetupParameters GenerateTotpSetupParams(Guid id)
        {
            this.EnsurePssComponentIsEnabled();

            var session = this.GetSession(itemId: id);
            var pssOps = AuthUserInfoProvider.GetAuthUser().As<ITotpEnrollmentOps>();
            session.TotpSetupParameters = pssOps.GenerateSetupParams();

            return session.TotpSetupParameters;
        }

        [HttpPost]
        public bool VerifyTotpCode(Guid id, PssVerifyCodeModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            this.EnsurePssComponentIsEnabled();

            var session = this.GetSession(itemId: id);
            // A policy without TOTP authentication rejects the check with 405.
            if (session.EnrollmentParams.TotpAuth == null)
            {
                throw new WebApiException(
                    Strings.ErrorOperationNotAvailable,
                    HttpStatusCode.MethodNotAllowed);
            }

            // Without setup parameters there is no secret key to check against, so the code simply
            // fails rather than raising an error.
            if (session.TotpSetupParameters == null)
            {
                return false;
            }

            var pssOps = this.AuthUserInfoProvider.GetAuthUser().As<ITotpEnrollmentOps>();
            // The code is checked against the session's secret key only; nothing is enrolled here.
            return pssOps.PreCheckSecretKey(
                session.TotpSetupParameters.SecretKey,
                model.CodeToVerify);
        }

        [HttpPost]
        [ActionName("enrollQuestionsAndAnswers")]
        public Task<OperationResult> EnrollQuestionsAndAnswers(Guid id, PssEnrollQuestionsAndAnswersModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            this.EnsurePssComponentIsEnabled();

            // Answers require decryption.
            foreach (var qa in model.QuestionsWithAnswers)
            {
                qa.Answer.Decrypt(this.CryptoManager);
            }

            // The component check already ran above, so GetPssOps is asked not to repeat it.
            var pssOps = this.GetPssOps(checkHasPssComponent: false);
            var session = this.GetSession(itemId: id);

            // The policy Guid comes from the stored session parameters, not from the request.
            return pssOps.EnrollQuestionsAndAnswers(
                session.EnrollmentParams.PolicyGuid,
                model.QuestionsWithAnswers);
        }

        [HttpPost]
        [ActionName("enrollVerificationCode")]
        public Task<OperationResult> EnrollVerificationCode(Guid id, PssEnrollVerificationCodeModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));

            this.EnsurePssComponentIsEnabled();

            var session = this.GetSession(itemId: id);
            var verificationAuthParams = session.EnrollmentParams.VerificationCodeAuth;
            if (verificationAuthParams == null)
            {
                throw new WebApiException(
                    Strings.ErrorOperationNotAvailable,
                    HttpStatusCode.MethodNotAllowed);
            }

            // Only a value a verified code went to is enrolled, unless the service cannot send codes.
            if (!session.ToSessionInfo().SkipVerifyCodePropertyValueVerification
                && !StringComparer.Ordinal.Equals(model.PropertyValue, session.VerifiedPropertyValue))
            {
                // A mismatch, or no verified value at all, is rejected with 405; after verifying a
                // code sent to "x", submitting "y" fails here.
                throw new WebApiException(
                    Strings.ErrorOperationNotAvailable,
                    HttpStatusCode.MethodNotAllowed);
            }

            // The value is written through the operation executor against the configured property
            // name of the verification method.
            var operation = new PssEnrollVerificationCodeAuthOperation(
                userInfo: this.AuthUserInfoProvider.GetAuthUser(),
                propertyName: verificationAuthParams.PropertyName,
                propertyValue: model.PropertyValue);

            return this.operationExecutor.ExecuteOperationAsync(operation);
        }

        [HttpPost]
        [ActionName("enrollTotp")]
        public Task<OperationResult> EnrollTotp(Guid id)
        {
            this.EnsurePssComponentIsEnabled();

            var session = this.GetSession(itemId: id);

            var totpParams = session.EnrollmentParams.TotpAuth;
            // A policy without TOTP authentication rejects enrollment with 405.
            if (totpParams == null)
            {
                throw new WebApiException(
                    Strings.ErrorOperationNotAvailable,
                    HttpStatusCode.MethodNotAllowed);
            }

            var totpSetupParams = session.TotpSetupParameters;

            var user = this.AuthUserInfoProvider.GetAuthUser();
            // With no setup parameters generated, nothing is enrolled and a success result
            // carrying the user's DN is returned instead.
            if (totpSetupParams == null)
            {
                return Task.FromResult(
                    new OperationResult(
                        OperationResultType.Success,
                        null,
                        null,
                        user.GetObjectDN()));
            }

            // Enrollment uses the application from the policy and the secret key from the
            // session's latest setup parameters, with a null issuer.
            return user.As<ITotpEnrollmentOps>().EnrollTotp(
                application: totpParams.TotpApplication,
                secretKey: totpSetupParams.SecretKey,
                issuer: null);
        }

        [HttpDelete]
        public void Delete(Guid id)
        {
            this.EnsurePssComponentIsEnabled();

            // The key includes the caller's SID, so deleting only ever targets a session under the
            // current user's key.
            var sessionId = this.CreateSessionId(itemId: id);
            this.sessionStorage.Remove(id: sessionId);
        }

        /// <summary>
        /// Translates the storage's not-found exception into a 404 WebApiException that keeps the
        /// storage's message.
        /// </summary>
        private PssEnrollmentSession GetSession(Guid itemId)
        {
            var id = this.CreateSessionId(itemId);
            try
            {
                return this.sessionStorage.Get(id);
            }
            catch (PssEnrollmentSessionNotFoundException notFoundEx)
            {
                throw new WebApiException(
                    notFoundEx.Message,
                    HttpStatusCode.NotFound);
            }
        }

        /// <summary>
        /// Casts the authenticated user info to AccountInfo; the same Guid under two users yields
        /// two distinct ids because the SID is part of the key.
        /// </summary>
        private UserSpecificItemId CreateSessionId(Guid itemId)
        {
            var userAccountInfo = (AccountInfo)this.AuthUserInfoProvider.GetAuthUserInfo();
            var userSid = userAccountInfo.ObjectSid;
            var sessionId = new UserSpecificItemId(itemId, userSid);
            return sessionId;
        }

        /// <summary>
        /// If any regular expression constraint is already present, the item is returned unchanged;
        /// otherwise all validation-category constraints are dropped and the default SMS or email
        /// regular expression is appended.
        /// </summary>
        private EffectivePropertyPatternItemDto EnsureRegExpConstraintExist(
            EffectivePropertyPatternItemDto propertyItem,
            PssVerificationCodeAuthParams authParams)
        {
            // We must have RegExp constrain to validate the input for empty or
            // insufficient or unexpected characters.
            foreach (var c in propertyItem.Constraints)
            {
                if (c.ConstraintType == DataConstraints.ADM_PROPERTYCONSTRAINTTYPE_ENUM
                    .ADM_RegularExpressionConstraint)
                {
                    return propertyItem;
                }
            }

            // No RegExp constraint found, need to create one and
            // add it to the property pattern item.
            RegexpConstraintInfo newRegExpConstraint;
            // Sms selects the mobile number pattern and message; every other type selects the
            // email pattern and message.
            if (authParams.VerificationType == PssCodeBasedVerificationType.Sms)
            {
                newRegExpConstraint = new RegexpConstraintInfo(
                    primaryPropertyName: null,
                    identifier: null,
                    constraintType:
                        DataConstraints.ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_RegularExpressionConstraint,
                    constraintCategory:
                        DataConstraints.ADM_PROPERTYCONSTRAINTCATEGORY_ENUM.ADM_ConstraintValidation,
                    customErrorMessage: this.resourceProvider.GetString("Pss.ErrorValueNotMobileNumber"),
                    regex: defaultMobileNumberRegEx);
            }
            else
            {
                newRegExpConstraint = new RegexpConstraintInfo(
                    primaryPropertyName: null,
                    identifier: null,
                    constraintType:
                        DataConstraints.ADM_PROPERTYCONSTRAINTTYPE_ENUM.ADM_RegularExpressionConstraint,
                    constraintCategory:
                        DataConstraints.ADM_PROPERTYCONSTRAINTCATEGORY_ENUM.ADM_ConstraintValidation,
                    customErrorMessage: this.resourceProvider.GetString("Pss.ErrorValueNotEmailAddress"),
                    regex: defaultEmailRegEx);
            }

            // Capacity is sized to the original constraint count; the kept constraints plus the
            // new one can exceed it by at most one.
            var constratintList = new List<PropertyPatternConstraintInfo>(
                capacity: propertyItem.Constraints.Length);
            foreach (var constraint in propertyItem.Constraints)
            {
                // Constraints of other categories keep their order; for example [A validation, B
                // other category] becomes [B, new regex].
                if (constraint.ConstraintCategory
                    != DataConstraints.ADM_PROPERTYCONSTRAINTCATEGORY_ENUM.ADM_ConstraintValidation)
                {
                    constratintList.Add(constraint);
                }
            }

            constratintList.Add(newRegExpConstraint);
            // A new item is built because only the constraints change; every other field is copied
            // from the input item.
            return new EffectivePropertyPatternItemDto(
                isRequired: propertyItem.IsPropertyRequired,
                defaultValue: propertyItem.DefaultValue,
                constraints: constratintList.ToArray(),
                hint: propertyItem.Hint,
                propertyInfoMode: propertyItem.PropertyInfoMode,
                customHelpText: propertyItem.CustomHelpText,
                propertyPatternDisplayNames: propertyItem.PropertyPatternDisplayNames);
        }
    }
}
