/*
 * Models a password self-service policy as an immutable snapshot read once from a directory policy
 * object, and selects which policy applies to a user. The constructor copies each enabled feature
 * into its own info object and leaves that field null when the feature is off, and every later
 * method branches on those nulls. DoesEnrollmentInfoMeetPolicy validates a user's enrollment
 * against the question rules, and GetEnrollmentParameters copies the settings into an enrollment
 * parameter object. AddPropertiesRequiredForGetNotEnrolledVerifications must run before the
 * searches whose results go to GetNotEnrolledVerifications, so those results carry the properties
 * it checks. PasswordSelfServicePolicyCollection loads the policies, sorts them by priority and
 * returns the first enabled one whose activity scope covers a user, while PssAnsweredQuestion
 * stores answers only as hashes and PssQuestion is a configured question with a required flag.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

#nullable enable
namespace Daldalio.Adaxes.PasswordSelfService
{
    #region PasswordSelfServicePolicy.cs

    /// <summary>
    /// All fields are readonly and set only in the constructor, so an instance reflects the policy
    /// object as it was when loaded and does not see later changes to it.
    /// </summary>
    internal class PasswordSelfServicePolicy
    {
        //----

        private readonly Guid policyGuid;
        private readonly DN policyDN;
        /// <summary>
        /// Each nullable info field here is null exactly when the matching feature was disabled on
        /// the policy object; methods test these for null instead of keeping separate enabled
        /// flags.
        /// </summary>
        private readonly QuestionsAndAnswersInfo? questionsAndAnswersInfo;
        private readonly SmsVerificationInfo? smsVerificationInfo;
        private readonly EmailVerificationInfo? emailVerificationInfo;
        private readonly BlockAccountInfo? blockAccountInfo;
        private readonly EnrollmentInvitationInfo? enrollmentInvitationInfo;
        private readonly MailNotificationInfo? passwordResetNotificationInfo;
        private readonly TotpVerificationInfo? totpVerificationInfo;
        private readonly bool autoReenrollmentEnabled;
        private readonly bool unlockAccountEnabled;
        private readonly int priority;
        private readonly ActivityScope activityScope;
        private readonly bool enabled;
        private readonly bool captchaEnabled;
        private readonly bool passwordAutoGenerationEnabled;

        //----

        public PasswordSelfServicePolicy(IAdmPasswordSelfServicePolicy admPolicy)
        {
            admPolicy = AdsiHelper.GetPipelined(admPolicy);
            var admObj = (IAdmObject)admPolicy;

            policyGuid = admObj.ObjectInfo.ObjectGuid;
            policyDN = admObj.ObjectInfo.DN;

            if (admPolicy.QuestionsAndAnswersEnabled)
            {
                // Null means there is no answer length rule. AnswerMinLength is read only when the
                // rule is switched on, and both DoesEnrollmentInfoMeetPolicy and
                // GetEnrollmentParameters treat null as disabled.
                int? answerMinLength = null;
                if (admPolicy.AnswerMinLengthEnabled)
                    answerMinLength = admPolicy.AnswerMinLength;

                // The direct cast to IAdmPasswordSelfServicePolicy4, like the later casts to
                // versions 2, 3 and 5, throws InvalidCastException if the object lacks that
                // interface, so construction needs all of them.
                questionsAndAnswersInfo = new QuestionsAndAnswersInfo(
                    admPolicy.NumberQuestionsToAnswer,
                    ((IAdmPasswordSelfServicePolicy4)admPolicy).NumberQuestionsToVerify,
                    admPolicy.NumberUserQuestions,
                    admPolicy.UserQuestionMinLength,
                    answerMinLength,
                    admPolicy.IdenticalAnswersAllowed,
                    admPolicy.AnswersAreCaseSensitive,
                    admPolicy.AnswerCannotBePartOfQuestion);

                foreach (IAdmPasswordSelfServiceQuestion question in admPolicy.Questions)
                {
                    // Questions with empty text are skipped, and a text already present in the
                    // list is not added again, so the first occurrence keeps its Required flag.
                    if (!string.IsNullOrEmpty(question.Question) &&
                        !questionsAndAnswersInfo.Questions.Contains(question.Question))
                    {
                        var pssQuestion = new PssQuestion(question.Question, question.Required);
                        questionsAndAnswersInfo.Questions.Add(pssQuestion);
                    }
                }
            }

            if (admPolicy.SmsVerificationEnabled)
            {
                smsVerificationInfo = new SmsVerificationInfo(
                    admPolicy.SmsVerificationMessage,
                    admPolicy.SmsVerificationNoMobileNumberBypassed);
            }

            if (admPolicy.BlockAccountInvalidAttemptsEnabled)
            {
                // Policy timespans are stored in seconds; for example 900 becomes a 15-minute
                // TimeSpan. A null period turns that part of the blocking rule off, while the
                // invalid attempt count is always passed on.
                TimeSpan? resetAttemptsPeriod = null;
                if (admPolicy.ResetFailedAttemptsEnabled)
                    resetAttemptsPeriod = TimeSpan.FromSeconds(admPolicy.ResetFailedAttemptsTimespan);

                TimeSpan? autoUnblockPeriod = null;
                if (admPolicy.AutoUnblockAccountEnabled)
                    autoUnblockPeriod = TimeSpan.FromSeconds(admPolicy.AutoUnblockAccountTimespan);

                blockAccountInfo = new BlockAccountInfo(
                    admPolicy.BlockAccountInvalidAttemptsNumber,
                    resetAttemptsPeriod,
                    autoUnblockPeriod);
            }

            if (admPolicy.EnrollmentInvitationEnabled)
            {
                enrollmentInvitationInfo = new EnrollmentInvitationInfo(
                    admPolicy.EnrollmentInvitationSubject,
                    admPolicy.EnrollmentInvitationText,
                    admPolicy.EnrollmentInvitationFrequency);
            }

            if (admPolicy.PasswordResetNotificationEnabled)
            {
                passwordResetNotificationInfo = new MailNotificationInfo(
                    admPolicy.PasswordResetNotificationSubject,
                    admPolicy.PasswordResetNotificationText);
            }

            autoReenrollmentEnabled = admPolicy.AutoReenrollmentEnabled;
            unlockAccountEnabled = admPolicy.UnlockAccountEnabled;
            priority = admPolicy.Priority;
            enabled = admPolicy.Enabled;
            captchaEnabled = admPolicy.CaptchaEnabled;

            string[] wkObjGuids;
            try
            {
                // The multi-valued adm-ActivityScopeItems attribute is converted to a string
                // array, which is the only input to the ActivityScope built below.
                wkObjGuids = AdsiConvert.ToArray<string>(((IADs)admPolicy).GetEx("adm-ActivityScopeItems"));
            }
            catch (COMException e)
            {
                // Only this one COM error code is treated as an empty scope list, giving an
                // ActivityScope built from zero items; any other COMException propagates and
                // aborts construction.
                if (e.ErrorCode != unchecked((int)0x8000500D))
                    throw;

                wkObjGuids = new string[0];
            }

            activityScope = new ActivityScope(wkObjGuids);

            var admPolicy2 = (IAdmPasswordSelfServicePolicy2)admPolicy;
            passwordAutoGenerationEnabled = admPolicy2.PasswordAutoGenerationEnabled;

            var admPolicy3 = (IAdmPasswordSelfServicePolicy3)admPolicy;
            if (admPolicy3.EmailVerificationEnabled)
            {
                emailVerificationInfo = new EmailVerificationInfo(admPolicy3.EmailVerificationAddress,
                    admPolicy3.EmailVerificationSubject, admPolicy3.EmailVerificationMessage,
                    admPolicy3.EmailVerificationEmptyAddressBypassed);
            }

            var admPolicy5 = (IAdmPasswordSelfServicePolicy5)admPolicy;
            // TOTP settings keep only the configured authenticator application, which
            // IsEnrolledForTotpApp later compares with the user's stored enrollment values.
            if (admPolicy5.TotpVerificationEnabled)
                totpVerificationInfo = new TotpVerificationInfo(admPolicy5.TotpApplication);
        }

        //----

        public Guid PolicyGuid
        {
            get { return policyGuid; }
        }

        public DN PolicyDN
        {
            get { return policyDN; }
        }

        public string Name
        {
            // The name is the value of the leaf component of the policy DN, not a separately
            // stored attribute.
            get { return policyDN.Leaf.Value; }
        }

        public QuestionsAndAnswersInfo? QuestionsAndAnswersInfo
        {
            get { return questionsAndAnswersInfo; }
        }

        public SmsVerificationInfo? SmsVerificationInfo
        {
            get { return smsVerificationInfo; }
        }

        public EmailVerificationInfo? EmailVerificationInfo
        {
            get { return emailVerificationInfo; }
        }

        public BlockAccountInfo? BlockAccountInfo
        {
            get { return blockAccountInfo; }
        }

        public EnrollmentInvitationInfo? EnrollmentInvitationInfo
        {
            get { return enrollmentInvitationInfo; }
        }

        public MailNotificationInfo? PasswordResetNotificationInfo
        {
            get { return passwordResetNotificationInfo; }
        }

        public TotpVerificationInfo? TotpVerificationInfo
        {
            get { return totpVerificationInfo; }
        }

        public bool AutoReenrollmentEnabled
        {
            get { return autoReenrollmentEnabled; }
        }

        public bool UnlockAccountEnabled
        {
            get { return unlockAccountEnabled; }
        }

        public int Priority
        {
            get { return priority; }
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public bool CaptchaEnabled
        {
            get { return captchaEnabled; }
        }

        public bool PasswordAutoGenerationEnabled
        {
            get { return passwordAutoGenerationEnabled; }
        }

        public ActivityScope ActivityScope
        {
            get { return activityScope; }
        }

        //----

        public bool DoesEnrollmentInfoMeetPolicy(EnrollmentInfo enrollmentInfo, bool strictCheck)
        {
            // Overload for callers that need only the verdict; the error message is discarded.
            return DoesEnrollmentInfoMeetPolicy(enrollmentInfo, strictCheck, out _);
        }

        public bool DoesEnrollmentInfoMeetPolicy(EnrollmentInfo enrollmentInfo, bool strictCheck,
            out string? errorMessage)
        {
            // Only question-and-answer rules are checked. A policy with that feature disabled
            // accepts any enrollment, returning true with a null message. Checks run in a fixed
            // order and the first failure returns at once with its message.
            if (questionsAndAnswersInfo != null)
            {
                // strictCheck picks the threshold: NumberQuestionsToAnswer when true,
                // NumberQuestionsToVerify when false. With 5 to answer, 3 to verify and 4 answered
                // questions, a strict check fails this step and a non-strict one passes.
                int answersNumber = strictCheck
                    ? questionsAndAnswersInfo.NumberQuestionsToAnswer
                    : questionsAndAnswersInfo.NumberQuestionsToVerify;

                if (enrollmentInfo.AnsweredQuestions.Count < answersNumber)
                {
                    errorMessage = string.Format(
                        CultureInfo.CurrentCulture,
                        PasswordSelfServiceStrings.ErrorNumberAnsweredQuestionsTemplate,
                        answersNumber);

                    return false;
                }

                // Check required questions were answered.
                //
                foreach (PssQuestion question in questionsAndAnswersInfo.Questions)
                {
                    if (question.Required)
                    {
                        // Matching is by question text; a required question missing from the
                        // answered list fails with that question's text in the message.
                        if (!enrollmentInfo.AnsweredQuestions.Contains(question.Question))
                        {
                            errorMessage = string.Format(
                                CultureInfo.CurrentCulture,
                                PasswordSelfServiceStrings.ErrorRequiredQuestionNotAnswered,
                                question.Question);

                            return false;
                        }
                    }
                }

                // Check number user questions.
                //
                int userQuestionNumber = 0;
                // Any answered question whose text is not among the configured questions counts as
                // user-defined. Each must reach UserQuestionMinLength characters, and the first
                // one that is too short fails before the count is compared with the limit.
                foreach (PssAnsweredQuestion question in enrollmentInfo.AnsweredQuestions)
                {
                    if (!questionsAndAnswersInfo.Questions.Contains(question.Question))
                    {
                        ++userQuestionNumber;

                        if (question.Question.Length < questionsAndAnswersInfo.UserQuestionMinLength)
                        {
                            errorMessage = string.Format(CultureInfo.CurrentCulture,
                                PasswordSelfServiceStrings.ErrorUserQuestionLengthTemplate,
                                question.Question,
                                questionsAndAnswersInfo.UserQuestionMinLength);

                            return false;
                        }
                    }
                }

                // With NumberUserQuestions set to 1, two custom questions give a count of 2 and
                // fail with the numeric template; with a limit of 0, any custom question fails
                // with the not-allowed message instead.
                if (userQuestionNumber > questionsAndAnswersInfo.NumberUserQuestions)
                {
                    if (questionsAndAnswersInfo.NumberUserQuestions == 0)
                    {
                        errorMessage = PasswordSelfServiceStrings.ErrorUserQuestionsNotAllower;
                    }
                    else
                    {
                        errorMessage = string.Format(
                            CultureInfo.CurrentCulture,
                            PasswordSelfServiceStrings.ErrorUserDefinedQuestionsNumberTemplate,
                            questionsAndAnswersInfo.NumberUserQuestions);
                    }

                    return false;
                }

                // Check answer length.
                //
                if (questionsAndAnswersInfo.AnswerMinLength != null)
                {
                    // Only the shortest answer, as reported by MinAnswerLength, is compared, so a
                    // single short answer fails the whole enrollment.
                    if (enrollmentInfo.MinAnswerLength < questionsAndAnswersInfo.AnswerMinLength.Value)
                    {
                        errorMessage = string.Format(
                            CultureInfo.CurrentCulture,
                            PasswordSelfServiceStrings.ErrorAnswerLengthTemplate,
                            questionsAndAnswersInfo.AnswerMinLength.Value);

                        return false;
                    }
                }

                if (questionsAndAnswersInfo.AnswerCannotBePartOfQuestion &&
                    enrollmentInfo.IsAnswerPartOfQuestion)
                {
                    errorMessage = PasswordSelfServiceStrings.ErrorAnswerPartQuestion;
                    return false;
                }

                if (!questionsAndAnswersInfo.IdenticalAnswersAllowed)
                {
                    // Answers are compared through their stored 32-bit AnswerHashCode values
                    // rather than plain text, and the first repeated value fails the check.
                    var answerHashCodes = new HashSet<int>();
                    foreach (PssAnsweredQuestion question in enrollmentInfo.AnsweredQuestions)
                    {
                        if (answerHashCodes.Contains(question.AnswerHashCode))
                        {
                            errorMessage = PasswordSelfServiceStrings.ErrorIdenticalAnswersNotAllowed;
                            return false;
                        }

                        answerHashCodes.Add(question.AnswerHashCode);
                    }
                }

                // If the policy requires case-sensitive answers but the enrollment was recorded
                // case-insensitively, the enrollment is rejected with a null message, so callers
                // must handle false without any text.
                if (questionsAndAnswersInfo.AnswersAreCaseSensitive &&
                    !enrollmentInfo.AnswersAreCaseSensitive)
                {
                    errorMessage = null;
                    return false;
                }
            }

            errorMessage = null;
            return true;
        }

        public AdmPasswordSelfServiceEnrollmentParameters GetEnrollmentParameters()
        {
            // The parameter object is keyed by the policy GUID. Each feature section is filled
            // only when its info object exists; otherwise the parameter object's own values stay
            // as they are.
            var parameters = new AdmPasswordSelfServiceEnrollmentParameters(policyGuid);

            if (questionsAndAnswersInfo != null)
            {
                parameters.QuestionsAndAnswersEnabled = true;
                parameters.NumberQuestionsToAnswer = questionsAndAnswersInfo.NumberQuestionsToAnswer;

                foreach (PssQuestion pssQuestion in questionsAndAnswersInfo.Questions)
                {
                    IAdmPasswordSelfServiceQuestion question =
                        new AdmPasswordSelfServiceQuestion(pssQuestion.Question, pssQuestion.Required);

                    parameters.Questions.Add(question);
                }

                // The question list is made read-only once it is filled, so every question must be
                // added before this call.
                parameters.Questions.MakeReadonly();

                parameters.NumberUserQuestions = questionsAndAnswersInfo.NumberUserQuestions;
                parameters.UserQuestionMinLength = questionsAndAnswersInfo.UserQuestionMinLength;
                // AnswerMinLength is copied only together with AnswerMinLengthEnabled, following
                // the info object's rule that null means disabled.
                if (questionsAndAnswersInfo.AnswerMinLength != null)
                {
                    parameters.AnswerMinLengthEnabled = true;
                    parameters.AnswerMinLength = questionsAndAnswersInfo.AnswerMinLength.Value;
                }

                parameters.IdenticalAnswersAllowed = questionsAndAnswersInfo.IdenticalAnswersAllowed;
                parameters.AnswersAreCaseSensitive = questionsAndAnswersInfo.AnswersAreCaseSensitive;
                parameters.AnswerCannotBePartOfQuestion = questionsAndAnswersInfo.AnswerCannotBePartOfQuestion;
            }

            if (smsVerificationInfo != null)
            {
                parameters.SmsVerificationEnabled = true;
                parameters.SmsVerificationNoMobileNumberBypassed = smsVerificationInfo.NoMobileNumberBypassed;
            }

            if (emailVerificationInfo != null)
            {
                parameters.EmailVerificationEnabled = true;
                parameters.EmailVerificationAddress = emailVerificationInfo.Address;
                parameters.EmailVerificationEmptyAddressBypassed = emailVerificationInfo.EmptyAddressBypassed;
            }

            if (totpVerificationInfo != null)
            {
                parameters.TotpVerificationEnabled = true;
                parameters.TotpApplication = totpVerificationInfo.TotpApplication;
            }

            parameters.UnlockAccountEnabled = unlockAccountEnabled;

            return parameters;
        }

        /// <summary>
        /// Names the user directory properties and the extending-object properties that
        /// GetNotEnrolledVerifications reads, so they can be loaded by the searches that produce
        /// its inputs. Either set may be null, and its additions are then skipped.
        /// </summary>
        public void AddPropertiesRequiredForGetNotEnrolledVerifications(
            HashSet<string> directoryProperties, HashSet<string> extendingObjProperties)
        {
            if (questionsAndAnswersInfo != null)
                extendingObjProperties?.Add("adm-PasswordSelfServiceEnrollmentPolicyDN");

            if (smsVerificationInfo != null)
            {
                directoryProperties?.Add(PasswordSelfService.SmsVerificationInfo.GetMobilePropertyName());
            }

            if (emailVerificationInfo != null)
            {
                // The e-mail property name comes from the verification settings and may be empty.
                // An empty name adds nothing here, and GetNotEnrolledVerifications then never
                // reports e-mail as missing.
                string propName = emailVerificationInfo.GetEmailPropertyName();
                if (!string.IsNullOrEmpty(propName))
                    directoryProperties?.Add(propName);
            }

            if (totpVerificationInfo != null)
                extendingObjProperties?.Add("adm-TotpEnrollmentInfo");
        }

        /// <summary>
        /// Builds a flag set of enabled verifications the user has not set up, starting from None
        /// and OR-ing one flag per missing method. A user with no mobile number, under a policy
        /// with SMS on and no bypass, whose extending object points at another policy, gets
        /// QuestionsAndAnswers | SmsVerification.
        /// </summary>
        public PssVerificationTypes GetNotEnrolledVerifications(AdmSearchResult searchResult,
            AdmSearchResult extendingObjResult)
        {
            var verifications = PssVerificationTypes.None;

            if (questionsAndAnswersInfo != null && !IsEnrolledForQuestionsAndAnswer(extendingObjResult))
                verifications |= PssVerificationTypes.QuestionsAndAnswers;

            // When users without a mobile number may bypass SMS verification, a missing number
            // does not count as unenrolled, so the property is not looked at.
            if (smsVerificationInfo != null && !smsVerificationInfo.NoMobileNumberBypassed)
            {
                string propName = PasswordSelfService.SmsVerificationInfo.GetMobilePropertyName();
                // Only whether the property is present in the search result matters; its value is
                // not inspected.
                if (!searchResult.ContainsProperty(propName))
                    verifications |= PssVerificationTypes.SmsVerification;
            }

            if (emailVerificationInfo != null && !emailVerificationInfo.EmptyAddressBypassed)
            {
                string propName = emailVerificationInfo.GetEmailPropertyName();
                if (!string.IsNullOrEmpty(propName) && !searchResult.ContainsProperty(propName))
                    verifications |= PssVerificationTypes.EmailVerification;
            }

            if (totpVerificationInfo != null &&
                !IsEnrolledForTotpApp(extendingObjResult, totpVerificationInfo.TotpApplication))
            {
                verifications |= PssVerificationTypes.Totp;
            }

            return verifications;
        }

        #region Static members

        /// <summary>
        /// Binds by GUID on the current backend server, loading all properties, and wraps the
        /// result. An object that is not a policy fails the cast with InvalidCastException.
        /// </summary>
        public static PasswordSelfServicePolicy GetPolicy(Guid policyId)
        {
            var admPolicy = (IAdmPasswordSelfServicePolicy)AdmObjectBinder.BindToObject(
                new AdsPath("Adaxes", BackendInfo.Instance.Server, policyId),
                null,
                false,
                new[] { "*" });

            return new PasswordSelfServicePolicy(admPolicy);
        }

        public static PasswordSelfServicePolicy GetPolicy(string policyDN)
        {
            // A null or empty DN is rejected before any bind is attempted.
            ExceptionHelper.ThrowIfNullOrEmpty(policyDN, nameof(policyDN));

            IAdmObject admObject = AdmObjectBinder.BindToObject(
                new AdsPath("Adaxes", BackendInfo.Instance.Server, policyDN),
                null,
                false,
                new[] { "*" });

            // An object marked as deleted is reported as not found instead of being wrapped as a
            // policy.
            if (admObject.ObjectInfo.IsDeleted)
                throw new Adsi.Exceptions.DirectoryObjectNotFoundException();

            return new PasswordSelfServicePolicy((IAdmPasswordSelfServicePolicy)admObject);
        }

        #endregion Static members

        //----

        private bool IsEnrolledForQuestionsAndAnswer(AdmSearchResult? extendingObjResult)
        {
            // A missing extending object or an empty stored DN both mean the user is not enrolled.
            if (extendingObjResult == null)
                return false;

            string? enrolledPolicyDN =
                AdmSearchResult.ExtractValue(extendingObjResult, "adm-PasswordSelfServiceEnrollmentPolicyDN") as
                    string;

            if (string.IsNullOrEmpty(enrolledPolicyDN))
                return false;

            try
            {
                // Enrollment counts only for this exact policy: the stored DN is parsed and
                // compared with this policy's DN. A malformed stored DN is treated as not enrolled
                // instead of throwing.
                return policyDN.Equals(new DN(enrolledPolicyDN));
            }
            catch (InvalidDNException)
            {
                return false;
            }
        }

        private static bool IsEnrolledForTotpApp(AdmSearchResult? extendingObjResult,
            ADM_TOTPENROLLMENTAPPLICATION_ENUM totpApp)
        {
            if (extendingObjResult == null)
                return false;

            // The attribute can hold several values. The user is enrolled if any non-empty string
            // value parses to the application configured in the policy; values that are
            // unparseable or not strings are skipped.
            IList? values = AdmSearchResult.ExtractValues(extendingObjResult, "adm-TotpEnrollmentInfo");
            if (values == null)
                return false;

            foreach (object value in values)
            {
                if (value is string totpInfo &&
                    !string.IsNullOrEmpty(totpInfo) &&
                    TotpEnrollmentInfo.TryGetApplication(totpInfo, out var enrolledApp) &&
                    enrolledApp == totpApp)
                {
                    return true;
                }
            }

            return false;
        }
    }

    #endregion PasswordSelfServicePolicy.cs

    #region PasswordSelfServicePolicyCollection.cs

    /// <summary>
    /// Holds policies in the order set by the comparer below. The wrapped list is read-only, so
    /// Add, Remove and other changes made through Collection&lt;T&gt; throw NotSupportedException.
    /// </summary>
    internal class PasswordSelfServicePolicyCollection : System.Collections.ObjectModel.Collection<PasswordSelfServicePolicy>
    {
        //----

        // Objects of this class should be created using the 'Create' static method.
        //
        private PasswordSelfServicePolicyCollection(IList<PasswordSelfServicePolicy> list) : base(list)
        {
        }

        //----

        public static PasswordSelfServicePolicyCollection Create()
        {
            // Searches only the direct children of the PasswordSelfServicePolicies container for
            // adm-PasswordSelfServicePolicy objects, loading all of their properties.
            DirectorySearcher searcher = DirectorySearcherBuilder.Default(BackendInfo.GetContainerPath("PasswordSelfServicePolicies"))
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                .AddPropertiesToLoad("*")
                .Criteria(
                    new Criteria().AddType("adm-PasswordSelfServicePolicy"))
                .Build();

            var list = new List<PasswordSelfServicePolicy>();
            foreach (AdmSearchResult searchResult in searcher)
            {
                // Results that do not bind as IAdmPasswordSelfServicePolicy are skipped instead of
                // stopping the load.
                var policy = AdmObjectBinder.BindToObject(searchResult, null, false) as
                    IAdmPasswordSelfServicePolicy;
                if (policy != null)
                {
                    var pssPolicy = new PasswordSelfServicePolicy(policy);
                    list.Add(pssPolicy);
                }
            }

            // This sort is what lets GetEffectivePolicy's first-match scan follow priority.
            list.Sort(PasswordSelfServicePolicyComparer.Instance);

            return new PasswordSelfServicePolicyCollection(list.AsReadOnly());
        }

        /// <summary>
        /// Scans in sorted order, so the lowest Priority value wins: with enabled policies of
        /// priority 1 and 2 both covering the user, priority 1 is returned. Disabled policies are
        /// skipped. A policy is tested against the user and then against the sync partner, so a
        /// policy that matches only the partner still wins if no earlier policy matched. Returns
        /// null when no policy applies.
        /// </summary>
        public PasswordSelfServicePolicy? GetEffectivePolicy(IAdmTop user, bool checkSyncPartner)
        {
            IAdmObject? syncPartner = null;
            if (checkSyncPartner)
            {
                // The sync partner is fetched once, before the loop, and only when
                // checkSyncPartner is true; a null partner means only the user is tested.
                syncPartner = ((IAdmObject)user).GetSyncPartner(false);
            }

            for (int i = 0; i < Count; ++i)
            {
                PasswordSelfServicePolicy policy = this[i];
                if (policy.Enabled)
                {
                    if (policy.ActivityScope.IsInScope(user))
                        return policy;

                    if (syncPartner != null && policy.ActivityScope.IsInScope((IAdmTop)syncPartner))
                        return policy;
                }
            }

            return null;
        }

        //----

        private class PasswordSelfServicePolicyComparer : Comparer<PasswordSelfServicePolicy>
        {
            private static readonly PasswordSelfServicePolicyComparer instance = new PasswordSelfServicePolicyComparer();

            public static PasswordSelfServicePolicyComparer Instance
            {
                get { return instance; }
            }

            //----

            public override int Compare(PasswordSelfServicePolicy? x, PasswordSelfServicePolicy? y)
            {
                // Null sorts before any policy. Equal priorities fall back to the policy GUID, so
                // the order is the same on every load.
                if (x == null)
                {
                    if (y == null)
                        return 0;

                    return -1;
                }

                if (y == null)
                    return 1;

                int result = x.Priority.CompareTo(y.Priority);
                if (result == 0)
                    return x.PolicyGuid.CompareTo(y.PolicyGuid);

                return result;
            }
        }
    }

    #endregion PasswordSelfServicePolicyCollection.cs

    #region PssAnsweredQuestion.cs

    /// <summary>
    /// Keeps an answered question without the plain answer, as a 32-bit string hash and an optional
    /// SHA-512 hex string. Objects built from typed answers always have both, while the
    /// three-argument constructor lets stored data supply a null secure hash.
    /// </summary>
    internal class PssAnsweredQuestion
    {
        //----

        private readonly string question;
        private readonly int answerHashCode;
        private readonly string? answerSecureHashCode;

        //----

        // Can be used for deserialization.
        //
        public PssAnsweredQuestion(string question, int answerHashCode, string? answerSecureHashCode)
        {
            this.question = question;
            this.answerHashCode = answerHashCode;
            this.answerSecureHashCode = answerSecureHashCode;
        }

        // Constructor for answer entered by a user.
        //
        public PssAnsweredQuestion(string question, string answer, bool isAnswerCaseSensitive)
            : this(question,
                GenerateAnswerHashCode(answer, isAnswerCaseSensitive),
                GenerateAnswerSecureHashCode(answer, isAnswerCaseSensitive))
        {
        }

        //----

        public override bool Equals(object? obj)
        {
            if (obj == null)
                return false;

            if (this == obj)
                return true;

            var other = obj as PssAnsweredQuestion;
            if (other == null)
                return false;

            // Question text and secure hash compare ignoring case, and the int hash must match
            // exactly. GetHashCode uses the same case-insensitive comparer, so equal objects hash
            // alike.
            return
                StringComparer.OrdinalIgnoreCase.Equals(question, other.Question) &&
                answerHashCode == other.AnswerHashCode &&
                StringComparer.OrdinalIgnoreCase.Equals(answerSecureHashCode, other.AnswerSecureHashCode);
        }

        public override int GetHashCode()
        {
            int hashCode = unchecked((int)0x5EC5D872);
            hashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(question);
            hashCode ^= answerHashCode;

            // A null secure hash adds nothing to the hash, which fits Equals treating two null
            // secure hashes as equal.
            if (answerSecureHashCode != null)
                hashCode ^= StringComparer.OrdinalIgnoreCase.GetHashCode(answerSecureHashCode);

            return hashCode;
        }

        //----

        public string Question
        {
            get { return question; }
        }

        public int AnswerHashCode
        {
            get { return answerHashCode; }
        }

        public string? AnswerSecureHashCode
        {
            get { return answerSecureHashCode; }
        }

        //----

        public bool IsAnswerCorrect(string answerToCheck, bool isAnswerCaseSensitive)
        {
            // The SHA-512 value is used when present, and only records without it fall back to the
            // 32-bit hash. The case flag must match the one used when the answer was stored, or a
            // correct answer hashes differently.
            if (!string.IsNullOrEmpty(answerSecureHashCode))
            {
                string userAnswerSecureHashCode = GenerateAnswerSecureHashCode(answerToCheck, isAnswerCaseSensitive);
                return StringComparer.OrdinalIgnoreCase.Equals(userAnswerSecureHashCode, answerSecureHashCode);
            }
            else
            {
                return GenerateAnswerHashCode(answerToCheck, isAnswerCaseSensitive) == answerHashCode;
            }
        }

        //----

        private static int GenerateAnswerHashCode(string answer, bool isAnswerCaseSensitive)
        {
            // Uses the framework's string comparer hash; with case ignored, 'Paris' and 'paris'
            // give the same value.
            return (isAnswerCaseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase)
                .GetHashCode(answer);
        }

        private static string GenerateAnswerSecureHashCode(string answer, bool isAnswerCaseSensitive)
        {
            // Case-insensitive answers are upper-cased with invariant rules before hashing, so
            // 'Paris' and 'PARIS' both become 'PARIS'. The UTF-8 bytes are hashed with SHA-512 and
            // turned into a hex string, which IsAnswerCorrect compares ignoring case.
            if (!isAnswerCaseSensitive)
                answer = answer.ToUpperInvariant();

            using (var secureHash = SHA512.Create())
            {
                byte[] answerBytes = Encoding.UTF8.GetBytes(answer);
                byte[] secureHashBytes = secureHash.ComputeHash(answerBytes);
                string secureHashCode = Transform.ToHexString(secureHashBytes);
                return secureHashCode;
            }
        }
    }

    #endregion PssAnsweredQuestion.cs

    #region PssQuestion.cs

    /// <summary>
    /// A configured question with its required flag. Equality and the hash code use the text,
    /// ignoring case, plus the flag, so the same text with different Required values gives distinct
    /// objects.
    /// </summary>
    internal class PssQuestion
    {
        //----

        private readonly string question;
        private readonly bool required;

        //----

        public PssQuestion(string question, bool required)
        {
            this.question = question;
            this.required = required;
        }

        //----

        public override bool Equals(object? obj)
        {
            if (obj == null)
                return false;

            if (obj == this)
                return true;

            var other = obj as PssQuestion;
            if (other == null)
                return false;

            return StringComparer.OrdinalIgnoreCase.Equals(question, other.question) &&
                   required == other.required;
        }

        public override int GetHashCode()
        {
            int hashCode = unchecked((int)0x8880941F);
            hashCode = hashCode ^ StringComparer.OrdinalIgnoreCase.GetHashCode(question);
            hashCode = hashCode ^ required.GetHashCode();
            return hashCode;
        }

        //----

        public string Question
        {
            get { return question; }
        }

        public bool Required
        {
            get { return required; }
        }
    }

    #endregion PssQuestion.cs
}
