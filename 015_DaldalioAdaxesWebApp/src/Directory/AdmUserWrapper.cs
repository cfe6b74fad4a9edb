namespace Daldalio.Adaxes.Web.App.Directory
{
using System;
using System.Globalization;
using System.Linq;
using ActiveDs = Daldalio.Adaxes.Interop.Adsi;
using Adsi;
using Common.Core;
using Common.Directory;
using Common.Directory.Exchange;
using Common.Directory.ValueReferences;
using PasswordSelfService;
using Resources;
using Daldalio.Adaxes.Utils.ValueReferences;
using System.Threading.Tasks;

/// <summary>
/// Provides an Adaxes-specific wrapper for the IAdmUser COM API object.
/// </summary>
public class AdmUserWrapper : Common.Directory.AdmUserWrapper, IPasswordSelfServiceOps, ITotpEnrollmentOps
{
    private IPropertyValueWithValueReferencesFactory valueReferenceFactory;

    /// <summary>
    /// Creates a new instance of the <see cref="AdmUserWrapper"/> class.
    /// </summary>
    /// <param name="admTop">An IAdmTop object being wrapped.</param>
    /// <param name="context">The context in which the user operates.</param>
    /// <param name="mailboxOpsFactory">A factory which creates an object providing mailbox management operations.</param>
    /// <param name="valueReferenceFactory">Value reference factory.</param>
    /// <param name="favoritesManager">Method to create a favorites manager.</param>
    public AdmUserWrapper(ActiveDs.IAdmTop admTop, AdmTopWrapperContext context,
        Func<AdmTopWrapper, IExchangeMailboxOps> mailboxOpsFactory,
        IPropertyValueWithValueReferencesFactory valueReferenceFactory,
        Func<ActiveDs.PersistentObjects.IAdmUser, Common.Directory.Favorites.IFavoritesManager> favoritesManager)
        : base(admTop, context, mailboxOpsFactory, favoritesManager)
    {
        if (valueReferenceFactory == null)
        {
            throw new ArgumentNullException("valueReferenceFactory");
        }

        this.valueReferenceFactory = valueReferenceFactory;
    }

    /// <summary>
    /// Gets a value indicating whether send verification code operation is supported by the Active Directory user.
    /// </summary>
    public bool IsSendVerificationCodeSupported
    {
        get
        {
            // Probing with no throw turns an unsupported interface into false here instead of an
            // exception.
            return this.GetAdmPasswordSelfServiceOps2(false) != null;
        }
    }

    /// <summary>
    /// Determines if the Active Directory user is supplied with PSS parameters.
    /// </summary>
    /// <returns>Describes Password Self-Service status of user.</returns>
    public PssUserStatus GetPssStatus()
    {
        // Validate that object is Adm object
        ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceOps admPssOps = (ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceOps)this.AdmTop;

        // Read once and reused, so the local-policy lookup and the returned status agree on
        // enrollment.
        var isEnrolled = admPssOps.IsEnrolled;

        // attempt to get dsc8 policy
        PssUserEnrollmentParams dsc8Policy = this.GetPssPolicyEnrollmentParameters(admPssOps, ActiveDs.PasswordSelfService.ADM_PSSPOLICYTYPE_ENUM.ADM_DSC8PSSPOLICYTYPE);

        // attempt to get local policy
        PssUserEnrollmentParams localPolicy = null;

        // local policy cannot be non empty if user is unEnrolled, so request local policy only if user is enrolled
        if (isEnrolled)
        {
            localPolicy = this.GetPssPolicyEnrollmentParameters(admPssOps, ActiveDs.PasswordSelfService.ADM_PSSPOLICYTYPE_ENUM.ADM_LOCALPSSPOLICYTYPE);
        }

        // not found policies
        if (dsc8Policy == null && localPolicy == null)
        {
            // Null rather than an empty status when neither policy exists, so callers must handle
            // a missing status.
            return null;
        }

        return new PssUserStatus(dsc8Policy, localPolicy);
    }

    public string SendVerificationCodeViaSms(string mobileNumber)
    {
        // Throws a not-supported exception instead of returning null, so a caller never
        // dereferences a missing interface.
        return this.GetAdmPasswordSelfServiceOps2(true).SendVerificationCodeViaSms(mobileNumber);
    }

    public string SendVerificationCodeViaEmail(string email)
    {
        return this.GetAdmPasswordSelfServiceOps2(true).SendVerificationCodeViaEmail(email);
    }

    /// <summary>
    /// Disenrolls the Active Directory user from Password Self-Service.
    /// </summary>
    /// <returns>
    /// The operation result. Successful without any action if the user is not enrolled.
    /// </returns>
    public Task<OperationResult> DisenrollQuestionsAndAnswers()
    {
        // Validate that object is Adm object
        ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceOps admPssOps = (ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceOps)this.AdmTop;

        if (!admPssOps.IsEnrolled)
        {
            // Already disenrolled counts as success, so repeated calls are idempotent and never
            // reach the service.
            return Task.FromResult(new OperationResult(OperationResultType.Successful, null, null, this.GetObjectDN()));
        }

        Action disenrollUserAsync = admPssOps.DisenrollUser;

        // The blocking COM call is run through the delegate's Begin/End pair so the caller gets a
        // Task instead of waiting.
        var optask = Task.Factory.FromAsync(disenrollUserAsync.BeginInvoke, disenrollUserAsync.EndInvoke, null);

        // Failures are surfaced through the wrapper's safe executor with this operation name
        // instead of escaping the task.
        return this.ExecuteTaskSafe(optask, "AdmUserWrapper.DisenrollUser"); 
    }

    /// <summary>
    /// Generates a new encrypted secret key. This key will be required by the user in order to 
    /// authenticate successfully (in conjuction with a one time password generated via the secret key) 
    /// on a RADIUS authenticator.
    /// </summary>
    /// <returns>An interface providing information about the secret key.</returns>
    /// <remarks>
    /// This method does nothing if Authenticating Server feature is not installed or the license 
    /// for that feature has expired. This generated secret key will be temporarily 
    /// stored on the server and discarded if this user is never enrolled
    /// within a certain timeframe.
    /// </remarks>
    public ActiveDs.IAdmTotpSecretKeyInfo GenerateSecretKey()
    {
        return this.GetAdmTopAsEnrollmentOpsSafe().GenerateSecretKey();
    }

    /// <summary>
    /// Retrieves all the one time password applications for which this Active Directory user has been enrolled.
    /// </summary>
    /// <returns>
    /// All the one time password applications for which this Active Directory user has been 
    /// enrolled. Null if the user has not been enrolled in any applications.
    /// </returns>
    public ActiveDs.ADM_TOTPENROLLMENTAPPLICATION_ENUM[] GetApplicationsUserEnrolledIn()
    {
        return this.GetAdmTopAsEnrollmentOpsSafe().GetApplicationsUserEnrolledIn();
    }

    /// <summary>
    /// Retrieves the enrollment time for the specified application.
    /// </summary>
    /// <param name="applicationArg">One time password application.</param>
    /// <returns>The enrollment time.</returns>
    public DateTime GetActivationTime(ActiveDs.ADM_TOTPENROLLMENTAPPLICATION_ENUM applicationArg)
    {
        // The cast is to the same enum type and changes nothing.
        ActiveDs.ADM_TOTPENROLLMENTAPPLICATION_ENUM application = (ActiveDs.ADM_TOTPENROLLMENTAPPLICATION_ENUM)applicationArg;
        return this.GetAdmTopAsEnrollmentOpsSafe().GetActivationTime(application);
    }

    /// <summary>
    /// Performs a check on the one time password given the specified 
    /// application and using the key for this Active Directory user.
    /// </summary>
    /// <param name="application">One time password application.</param>
    /// <param name="oneTimePassword">OTP</param>
    /// <returns>True in case of success verification result, false otherwise.</returns>
    public bool VerifyOneTimePassword(ActiveDs.ADM_TOTPENROLLMENTAPPLICATION_ENUM application, string oneTimePassword)
    {
        ActiveDs.ADM_TOTPENROLLMENTAPPLICATION_ENUM ac = (ActiveDs.ADM_TOTPENROLLMENTAPPLICATION_ENUM)application;

        return this.GetAdmTopAsEnrollmentOpsSafe().VerifyOneTimePassword(ac, oneTimePassword);
    }

    /// <summary>
    /// Performs a "one off" check on the one time password given the specified provisioning key 
    /// and time window for this Active Directory user. This method should be used
    /// by the calling client to ensure secret key and one time password match, as these are required
    /// to successfully enroll.
    /// </summary>
    /// <param name="secretKey">Secret key for the Active Directory user.</param>
    /// <param name="oneTimePassword">OTP.</param>
    /// <returns>True in case of success verification result, false otherwise.</returns>
    public bool PreCheckSecretKey(string secretKey, string oneTimePassword)
    {
        // Empty key or password is rejected here before any call reaches the service.
        Utils.ExceptionHelper.ThrowIfNullOrEmpty(secretKey, "secretKey");
        Utils.ExceptionHelper.ThrowIfNullOrEmpty(oneTimePassword, "oneTimePassword");

        return this.GetAdmTopAsEnrollmentOpsSafe().PreCheckSecretKey(secretKey, oneTimePassword);
    }

    /// <summary>
    /// Try to get itself as secured one time password management interface.
    /// Throws exception if ADO layer doesn't support that interface. 
    /// </summary>
    /// <returns>User object as interface which secured OTP management.</returns>
    private ActiveDs.IAdmTotpEnrollmentOps GetAdmTopAsEnrollmentOpsSafe()
    {
        try
        {
            // An unsupported interface shows up either as an invalid cast or as a failed ping;
            // both end in the same not-supported exception.
            var totpEnrollmentOps = (ActiveDs.IAdmTotpEnrollmentOps)this.AdmTop;
            totpEnrollmentOps.PingIAdmTotpEnrollmentOps();
            return totpEnrollmentOps;
        }
        catch (Exception)
        {
            throw new Utils.ServiceNotSupportFeatureException(
                string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, this.Context.Service.DnsHostName));
        }
    }

    /// <summary>
    /// Gets the User PSS properties from the ADMPolicy into its wrapper class.
    /// </summary>
    /// <param name="pssOps">PasswordSelfServiceOps interface.</param>
    /// <param name="policyType">PSS policy type.</param>
    /// <returns>User PSS enrollment parameters. Null if the policy was not found.</returns>
    private PssUserEnrollmentParams GetPssPolicyEnrollmentParameters(ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceOps pssOps, ActiveDs.PasswordSelfService.ADM_PSSPOLICYTYPE_ENUM policyType)
    {
        ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceEnrollmentParameters4 enrollmentParams;

        this.Context.Logger.Trace("Enter {0}", "IAdmPasswordSelfServiceOps.GetEnrollmentParameters");
        try
        {
            // Only the "not found" case becomes null; every other failure is rethrown in
            // normalized form.
            enrollmentParams = (ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceEnrollmentParameters4)pssOps.GetEnrollmentParameters(policyType);

            this.Context.Logger.Trace("Exit {0}", "IAdmPasswordSelfServiceOps.GetEnrollmentParameters");
        }
        catch (Exception ex)
        {
            this.Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmPasswordSelfServiceOps.GetEnrollmentParameters", ex);

            var normalizedException = this.Context.AdsiConvert.NormalizeException(ex);
            if (normalizedException is DirectoryObjectNotFoundException)
            {
                return null;
            }

            throw normalizedException;
        }

        var policyGuid = new Guid(enrollmentParams.PolicyGuid);

        PssQuestionsAndAnswersAuthParams qaParams = null;
        if (enrollmentParams.QuestionsAndAnswersEnabled)
        {
            // Questions count as enrolled only when read from the local policy, which exists only
            // for enrolled users.
            var isEnrolled = policyType == ActiveDs.PasswordSelfService.ADM_PSSPOLICYTYPE_ENUM.ADM_LOCALPSSPOLICYTYPE;
            qaParams = this.GetQuestionsAndAnswersAuth(enrollmentParams, isEnrolled);
        }

        PssVerificationCodeAuthParams verificationCodeParams = null;
        if (enrollmentParams.SmsVerificationEnabled)
        {
            // SMS takes precedence; e-mail parameters are read only when SMS verification is off.
            verificationCodeParams = this.GetSmsVerificationCodeAuth(enrollmentParams);
        }
        else if (enrollmentParams.EmailVerificationEnabled)
        {
            // A missing e-mail property name yields null here, just as with SMS.
            verificationCodeParams = this.GetEmailVerificationCodeAuth(enrollmentParams);
        }

        PssTotpAuthParams totpParams = null;
        if (enrollmentParams.TotpVerificationEnabled)
        {
            totpParams = this.GetTotpAuth(enrollmentParams);
        }

        var result = new PssUserEnrollmentParams(
            policyGuid,
            qaParams,
            verificationCodeParams,
            totpParams,
            enrollmentParams.UnlockAccountEnabled);

        return result;
    }

    /// <summary>
    /// Gets the User Questions and Answers authentication properties from the ADMPolicy into its wrapper class.
    /// </summary>
    /// <param name="admEnrollmentParams">Interface to the ADM_PSSEnrollment from ADO layer.</param>
    /// <param name="isEnrolled">True if user has a Local policy.</param>
    /// <returns>PSS Questions and Answers authentication parameters.</returns>
    private PssQuestionsAndAnswersAuthParams GetQuestionsAndAnswersAuth(
        ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceEnrollmentParameters4 admEnrollmentParams, bool isEnrolled)
    {
        // Retrieve Questions list
        var questionList = new System.Collections.Generic.List<PssQuestion>(admEnrollmentParams.Questions.Count);
        foreach (ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceQuestion adsiQuestion in admEnrollmentParams.Questions)
        {
            var question = new PssQuestion(adsiQuestion.Question, adsiQuestion.Required);

            questionList.Add(question);
        }

        // create authParams
        var result =
            new PssQuestionsAndAnswersAuthParams(
                enrolled: isEnrolled,
                totalQuestionsRequired: admEnrollmentParams.NumberQuestionsToAnswer,
                questions: questionList,
                userDefinedQuestionsAllowed: admEnrollmentParams.NumberUserQuestions,
                questionMinLength: admEnrollmentParams.UserQuestionMinLength,
                answerMinLength: admEnrollmentParams.AnswerMinLengthEnabled ? (int?)admEnrollmentParams.AnswerMinLength : null,
                isIdenticalAnswersAllowed: admEnrollmentParams.IdenticalAnswersAllowed,
                areAnswersCaseSensitive: admEnrollmentParams.AnswersAreCaseSensitive,
                isAnswerCannotBeCopiedFromQuestion: admEnrollmentParams.AnswerCannotBePartOfQuestion);

        return result;
    }

    /// <summary>
    /// Gets the User SMS verification code properties from the ADMPolicy to its wrapper class.
    /// </summary>
    /// <param name="admEnrollmentParams">Interface to the ADM_PSSEnrollment from ADO layer.</param>
    /// <returns>PSS SMS verification code parameters.</returns>
    private PssVerificationCodeAuthParams GetSmsVerificationCodeAuth(
        ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceEnrollmentParameters4 admEnrollmentParams)
    {
        string smsPropName = this.GetSmsVerificationPropertyName();      

        if (String.IsNullOrEmpty(smsPropName))
        {
            return null;
        }

        var isPropertyModificationAllowed = this.IsPropertyModificationAllowed(smsPropName);
        var isPropertyEmpty = this.IsPropertyEmpty(smsPropName);

        bool isNoMobilePhoneCaseBypassed = admEnrollmentParams.SmsVerificationNoMobileNumberBypassed;

        var result = new PssVerificationCodeAuthParams(
            smsPropName, isPropertyModificationAllowed, isPropertyEmpty, isNoMobilePhoneCaseBypassed, PssCodeBasedVerificationType.Sms);

        return result;        
    }


    /// <summary>
    /// Gets the User email verification code properties from the ADMPolicy to its wrapper class.
    /// </summary>
    /// <param name="admEnrollmentParams">Interface to the ADM_PSSEnrollment from ADO layer.</param>
    /// <returns>PSS email verification code parameters.</returns>
    private PssVerificationCodeAuthParams GetEmailVerificationCodeAuth(
        ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceEnrollmentParameters4 admEnrollmentParams)
    {
        string emailPropName = this.GetEmailVerificationPropertyName(admEnrollmentParams);

        if (String.IsNullOrEmpty(emailPropName))
        {
            return null;
        }

        var isPropertyModificationAllowed = this.IsPropertyModificationAllowed(emailPropName);
        var isPropertyEmpty = this.IsPropertyEmpty(emailPropName);

        bool isNoEmailCaseBypassed = admEnrollmentParams.EmailVerificationEmptyAddressBypassed;

        var result = new PssVerificationCodeAuthParams(
            emailPropName, isPropertyModificationAllowed, isPropertyEmpty, isNoEmailCaseBypassed, PssCodeBasedVerificationType.Email);

        return result;
    }

    /// <summary>
    /// Gets the User TOTP properties from the ADMPolicy to its wrapper class.
    /// </summary>
    /// <param name="admEnrollmentParams">Interface to the ADM_PSSEnrollment from ADO layer.</param>
    /// <returns>PSS TOTP authentication parameters.</returns>
    private PssTotpAuthParams GetTotpAuth(
        ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceEnrollmentParameters4 admEnrollmentParams)
    {
        bool isEnrolled;

        try
        {
            // Any failure while checking TOTP enrollment is reported as not enrolled, so the
            // status still loads.
            isEnrolled = this.IsTotpEnrolled(admEnrollmentParams.TotpApplication);
        }
        catch (Exception)
        {
            isEnrolled = false;
        }

        return new PssTotpAuthParams(admEnrollmentParams.TotpApplication, isEnrolled);
    }

    /// <summary>
    /// Determines whether the user is enrolled in a given TOTP application.
    /// </summary>
    /// <param name="application">Application to check.</param>
    /// <returns>true if already enrolled; otherwise false.</returns>
    private bool IsTotpEnrolled(ActiveDs.ADM_TOTPENROLLMENTAPPLICATION_ENUM application)
    {
        var ts = this.GetTotpEnrollmentOps();
        if (ts == null)
        {
            // No usable TOTP interface means not enrolled instead of an error.
            return false;
        }

        this.Context.Logger.Trace("Enter {0}", "IAdmTotpEnrollmentOps.GetApplicationsUserEnrolledIn()");
        try
        {
            var userInfo = ts.GetApplicationsUserEnrolledIn();

            this.Context.Logger.Trace("Exit {0}", "IAdmTotpEnrollmentOps.GetApplicationsUserEnrolledIn()");

            if (userInfo == null || userInfo.Length == 0)
            {
                return false;
            }

#pragma warning disable 472
            // Array.IndexOf compares with Equals, so a boxed enum value is matched by value.
            return Array.IndexOf(userInfo, application) >= 0;
#pragma warning restore 472
        }
        catch (Exception ex)
        {
            this.Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmTotpEnrollmentOps.GetApplicationsUserEnrolledIn()", ex);
            throw this.Context.AdsiConvert.NormalizeException(ex);
        }
    }

    /// <summary>
    /// Gets <see cref="ActiveDs.IAdmTotpEnrollmentOps"/> interface of this object.
    /// </summary>
    /// <returns>interface <see cref="ActiveDs.IAdmTotpEnrollmentOps"/>.</returns>
    private ActiveDs.IAdmTotpEnrollmentOps GetTotpEnrollmentOps()
    {
        var ts = this.AdmTop as ActiveDs.IAdmTotpEnrollmentOps;
        if (ts == null)
        {
            return null;
        }

        try
        {
            ts.PingIAdmTotpEnrollmentOps();
        }
        catch (Exception)
        {
            return null;
        }

        return ts;
    }

    /// <summary>
    /// Gets the sms verification code property name.
    /// </summary>
    /// <returns>Property name with sms verification code.</returns>
    /// <remarks>This method do not handle exceptions in IsSmsSettingsConfigured() method.</remarks>
    private string GetSmsVerificationPropertyName()
    {
        // Without configured SMS settings there is no phone property to offer, so SMS parameters
        // become null.
        if (!this.IsSmsSettingsConfigured())
        {
            return null;
        }

        try
        {
            return this.MobileNumberPropertyName;
        }
        catch(Exception)
        {
            // A failure reading the mobile number property name is treated the same as having
            // none.
            return null;
        }
    }

    /// <summary>
    /// Parses email verification property value to determine wether it contains property reference
    /// and return its name.
    /// </summary>
    /// <param name="admEnrollmentParams">Interface to the ADM_PSSEnrollment from ADO layer.</param>
    /// <returns>name of value reference property if email verification property contains value reference
    /// otherwise null.</returns>
    private string GetEmailVerificationPropertyName(
        ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceEnrollmentParameters3 admEnrollmentParams)
    {
        // Try to get from cache/create and parse value references
        var valueReferenceExpression = this.valueReferenceFactory.TryCreateValueReferencesExpression(
            admEnrollmentParams.EmailVerificationAddress,
            this.AdmTop.Class) as ValueReferenceExpression;
        // A null result covers both a failed parse and a non-reference-expression value.
        if (valueReferenceExpression == null)
        {
            return null;
        }

        var valueReferences = valueReferenceExpression.FindAllValueReferences();
        // Exactly one reference is required; a literal address (zero) or a composite one (two or
        // more) gives no single property to edit.
        if (valueReferences.Count != 1)
        {
            return null;
        }

        // Return name of value reference property
        return valueReferences[0].ResolvedPropertyName;
    }

    /// <summary>
    /// Determines whether modification of one of the allowed
    /// properties is allowed for the current user.
    /// </summary>
    /// <param name="propertyName">Name of the property to check.</param>
    /// <returns>True if given property name is in the list of allowed properties for the user.</returns>
    /// <remarks>The check is case-insensitive for properties.</remarks>
    private bool IsPropertyModificationAllowed(string propertyName)
    {
        var admAllowedOpsInfo = (ActiveDs.IAdmAllowedOperationsInfo)this.AdmTop;

        string[] allowedProperties;

        try
        {
            this.Context.Logger.Trace("Enter {0}", "IAdmAllowedOperationsInfo.get__PropertiesAllowedToModify");
            allowedProperties = (string[])admAllowedOpsInfo.PropertiesAllowedToModify;
            this.Context.Logger.Trace("Exit {0}", "IAdmAllowedOperationsInfo.get__PropertiesAllowedToModify");
        }
        catch (Exception ex)
        {
            this.Context.Logger.Trace("Exit {0}. Exception {1}", "IAdmAllowedOperationsInfo.get__PropertiesAllowedToModify", ex);

            // Failure to read allowed properties denies modification by default.
            return false;
        }

        for (var i = 0; i < allowedProperties.Length; ++i)
        {
            // Attribute names are compared case-insensitively, so "Mobile" matches "mobile".
            if (StringComparer.OrdinalIgnoreCase.Equals(allowedProperties[i], propertyName))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Determines whether Active Directory attribute is not populated or whether
    /// Active Directory attribute is populated.
    /// </summary>
    /// <param name="propertyName">Name of the property to check.</param>
    /// <returns>True if Active Directory attribute value is not populated, otherwise false
    /// (error getting the property value or Active Directory attribute value is populated).</returns>
    private bool IsPropertyEmpty(string propertyName)
    {
        try
        {
            var propVals = (object[])this.GetPropertyValues(propertyName, false);
            // Only a null value array counts as empty; any read error is reported as non-empty.
            return propVals == null;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Gets the object as an <see cref="ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceOps2"/> to which users can go to self-service their passwords.
    /// </summary>
    /// <param name="throwIfNotSupported">when true throws exception <see cref="Utils.ServiceNotSupportFeatureException" /> if IAdmPasswordSelfServiceOps2
    /// interface was not supported by ADO as opposed to returning of <c>null</c> result.
    /// </param>
    /// <returns>The object as an <see cref="ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceOps2"/>.</returns>
    private ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceOps2 GetAdmPasswordSelfServiceOps2(bool throwIfNotSupported)
    {
        var inst = this.AdmTop as ActiveDs.PasswordSelfService.IAdmPasswordSelfServiceOps2;
        if (inst != null)
        {
            try 
            {
                // The cast can succeed while the service still lacks the interface, so a ping is
                // needed to confirm support.
                inst.PingIAdmPasswordSelfServiceOps2();
                return inst;
            }
            catch (Exception)
            {
            }
        }

        if (throwIfNotSupported)
        {
            throw new Utils.ServiceNotSupportFeatureException(
                string.Format(CultureInfo.CurrentCulture, Strings.AdaxesServiceNotSupportFeatureTemplate, this.Context.Service.DnsHostName));
        }

        return null;
    }
}

}
