/*
 * Reads and writes the settings of a password self-service policy, each kept as an "adm-"
 * attribute on the directory object passed in. Reads go through AdsiHelper.GetAttributeValue and
 * writes through IAdmObject.Put, so the setters change the object's property values without
 * writing them back. The caller decides when to save. SendEnrollmentNotification is the one method
 * that also calls SetInfoEx itself. The security question list is stored as one XML string.
 * GetFindAffectedUsersSearchParameters walks every policy to build a user search for this policy's
 * activity scope.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.ActivityScope;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;
using Daldalio.Adaxes.Resources;

namespace Daldalio.Adaxes.PasswordSelfService
{
    /// <summary>
    /// Keeps no state of its own: every method works only on the IAdmObject argument. Getter and
    /// setter pairs therefore share nothing except the attribute name they both use.
    /// </summary>
    internal static class AdmPasswordSelfServicePolicyHelper
    {
        /// <summary>
        /// Win32 code wrapped into an HRESULT when affected users are requested for a policy that
        /// is disabled.
        /// </summary>
        private const int ErrorDsUnwillingToPerform = 8245;
        /// <summary>
        /// Win32 code wrapped into an HRESULT when the object's GUID matches no policy in the
        /// policy collection.
        /// </summary>
        private const int ErrorDsNoSuchObject = 8240;

        /// <summary>
        /// Passes an explicit default, so an object without this attribute reads as disabled rather
        /// than depending on the helper's own default.
        /// </summary>
        public static bool GetQuestionsAndAnswersEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-QuestionsAndAnswersEnabled", false);
        }

        /// <summary>
        /// Only sets the value through Put; nothing is saved until the caller commits the object.
        /// </summary>
        public static void SetQuestionsAndAnswersEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-QuestionsAndAnswersEnabled", value);
        }

        /// <summary>
        /// Uses the overload without a default, so what an unset attribute returns is decided by
        /// AdsiHelper, not here.
        /// </summary>
        public static int GetNumberQuestionsToAnswer(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<int>(admObject, "adm-NumberQuestionsToAnswer");
        }

        public static void SetNumberQuestionsToAnswer(IAdmObject admObject, int value)
        {
            admObject.Put("adm-NumberQuestionsToAnswer", value);
        }

        /// <summary>
        /// Always returns a collection, never null. When the attribute is absent the collection is
        /// simply left empty.
        /// </summary>
        public static IAdmPasswordSelfServiceQuestionCollection GetQuestions(IAdmObject admObject)
        {
            var coll = new AdmPasswordSelfServiceQuestionCollection(); 
            // The whole question list lives in one string attribute as XML produced by SaveToXml
            // in SetQuestions.
            var xml = AdsiHelper.GetAttributeValue<string>(admObject, "adm-SecureQuestions");
            // Skipping LoadFromXml on null is what makes a missing attribute give an empty list
            // instead of a parse attempt.
            if (xml != null)
            {
                coll.LoadFromXml(xml);
            }

            return coll;
        }

        /// <summary>
        /// A null collection clears the attribute. Any other collection, even an empty one, is
        /// serialized and stored.
        /// </summary>
        public static void SetQuestions(IAdmObject admObject, IAdmPasswordSelfServiceQuestionCollection value)
        {
            if (value == null)
            {
                admObject.Put("adm-SecureQuestions", null);
            }
            else
            {
                // Produces the XML that GetQuestions later hands to LoadFromXml, so both sides
                // must agree on the format.
                string xml = value.SaveToXml();
                admObject.Put("adm-SecureQuestions", xml);
            }
        }

        /// <summary>
        /// Like the other int getters below, this reads without a default, and its setter stores
        /// any int without a range check.
        /// </summary>
        public static int GetNumberUserQuestions(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<int>(admObject, "adm-NumberUserQuestions");
        }

        public static void SetNumberUserQuestions(IAdmObject admObject, int value)
        {
            admObject.Put("adm-NumberUserQuestions", value);
        }

        public static int GetUserQuestionMinLength(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<int>(admObject, "adm-UserQuestionMinLength");
        }

        public static void SetUserQuestionMinLength(IAdmObject admObject, int value)
        {
            admObject.Put("adm-UserQuestionMinLength", value);
        }

        /// <summary>
        /// The Enabled flag and the minimum length are separate attributes. Setting one never
        /// changes the other, so callers keep them consistent.
        /// </summary>
        public static bool GetAnswerMinLengthEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-AnswerMinLengthEnabled");
        }

        public static void SetAnswerMinLengthEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-AnswerMinLengthEnabled", value);
        }

        public static int GetAnswerMinLength(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<int>(admObject, "adm-AnswerMinLength");
        }

        public static void SetAnswerMinLength(IAdmObject admObject, int value)
        {
            admObject.Put("adm-AnswerMinLength", value);
        }

        public static bool GetIdenticalAnswersAllowed(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-IdenticalAnswersAllowed");
        }

        public static void SetIdenticalAnswersAllowed(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-IdenticalAnswersAllowed", value);
        }

        public static bool GetAnswersAreCaseSensitive(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-AnswersAreCaseSensitive");
        }

        public static void SetAnswersAreCaseSensitive(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-AnswersAreCaseSensitive", value);
        }

        public static bool GetAnswerCannotBePartOfQuestion(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-AnswerCannotBePartOfQuestion");
        }

        public static void SetAnswerCannotBePartOfQuestion(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-AnswerCannotBePartOfQuestion", value);
        }

        public static bool GetSmsVerificationEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-SmsVerificationEnabled");
        }

        public static void SetSmsVerificationEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-SmsVerificationEnabled", value);
        }

        public static string GetSmsVerificationMessage(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<string>(admObject, "adm-SmsVerificationMessage");
        }

        /// <summary>
        /// Unlike the e-mail verification subject and message setters, an empty string is passed to
        /// Put unchanged, not turned into null.
        /// </summary>
        public static void SetSmsVerificationMessage(IAdmObject admObject, string value)
        {
            admObject.Put("adm-SmsVerificationMessage", value);
        }

        public static bool GetSmsVerificationNoMobileNumberBypassed(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-SmsVerificationNoMobileNumberBypassed");
        }

        public static void SetSmsVerificationNoMobileNumberBypassed(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-SmsVerificationNoMobileNumberBypassed", value);
        }

        /// <summary>
        /// Blocking after invalid attempts is a flag plus a count in another attribute. The count
        /// is stored even while the flag is off.
        /// </summary>
        public static bool GetBlockAccountInvalidAttemptsEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-BlockAccountInvalidAttemptsEnabled");
        }

        public static void SetBlockAccountInvalidAttemptsEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-BlockAccountInvalidAttemptsEnabled", value);
        }

        public static int GetBlockAccountInvalidAttemptsNumber(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<int>(admObject, "adm-BlockAccountInvalidAttemptsNumber");
        }

        public static void SetBlockAccountInvalidAttemptsNumber(IAdmObject admObject, int value)
        {
            admObject.Put("adm-BlockAccountInvalidAttemptsNumber", value);
        }

        /// <summary>
        /// The flag and the timespan of the failed-attempt reset are written independently. No unit
        /// or range is enforced here.
        /// </summary>
        public static bool GetResetFailedAttemptsEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-ResetFailedAttemptsEnabled");
        }

        public static void SetResetFailedAttemptsEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-ResetFailedAttemptsEnabled", value);
        }

        public static int GetResetFailedAttemptsTimespan(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<int>(admObject, "adm-ResetFailedAttemptsTimespan");
        }

        public static void SetResetFailedAttemptsTimespan(IAdmObject admObject, int value)
        {
            admObject.Put("adm-ResetFailedAttemptsTimespan", value);
        }

        /// <summary>
        /// Same pattern for automatic unblocking: this flag and the timespan below are separate
        /// attributes with no cross-check.
        /// </summary>
        public static bool GetAutoUnblockAccountEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-AutoUnblockAccountEnabled");
        }

        public static void SetAutoUnblockAccountEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-AutoUnblockAccountEnabled", value);
        }

        public static int GetAutoUnblockAccountTimespan(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<int>(admObject, "adm-AutoUnblockAccountTimespan");
        }

        public static void SetAutoUnblockAccountTimespan(IAdmObject admObject, int value)
        {
            admObject.Put("adm-AutoUnblockAccountTimespan", value);
        }

        public static bool GetUnlockAccountEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-UnlockAccountEnabled");
        }

        public static void SetUnlockAccountEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-UnlockAccountEnabled", value);
        }

        public static bool GetEnrollmentInvitationEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-EnrollmentInvitationEnabled");
        }

        public static void SetEnrollmentInvitationEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-EnrollmentInvitationEnabled", value);
        }

        public static string GetEnrollmentInvitationSubject(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<string>(admObject, "adm-EnrollmentInvitationSubject");
        }

        public static void SetEnrollmentInvitationSubject(IAdmObject admObject, string value)
        {
            admObject.Put("adm-EnrollmentInvitationSubject", value);
        }

        public static string GetEnrollmentInvitationText(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<string>(admObject, "adm-EnrollmentInvitationText");
        }

        public static void SetEnrollmentInvitationText(IAdmObject admObject, string value)
        {
            admObject.Put("adm-EnrollmentInvitationText", value);
        }

        /// <summary>
        /// The stored int is cast straight to the enum. A number outside the defined members yields
        /// an undefined enum value, not an error.
        /// </summary>
        public static ADM_ENROLLINVITATIONFREQUENCY_ENUM GetEnrollmentInvitationFrequency(IAdmObject admObject)
        {
            return (ADM_ENROLLINVITATIONFREQUENCY_ENUM)AdsiHelper.GetAttributeValue<int>(admObject, "adm-EnrollmentInvitationFrequency");
        }

        public static void SetEnrollmentInvitationFrequency(IAdmObject admObject, ADM_ENROLLINVITATIONFREQUENCY_ENUM value)
        {
            // Stored as its underlying int so the getter's int read and cast round-trips it.
            admObject.Put("adm-EnrollmentInvitationFrequency", (int)value);
        }

        public static bool GetPasswordResetNotificationEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-PasswordResetNotificationEnabled");
        }

        public static void SetPasswordResetNotificationEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-PasswordResetNotificationEnabled", value);
        }

        public static string GetPasswordResetNotificationSubject(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<string>(admObject, "adm-PasswordResetNotificationSubject");
        }

        public static void SetPasswordResetNotificationSubject(IAdmObject admObject, string value)
        {
            admObject.Put("adm-PasswordResetNotificationSubject", value);
        }

        public static string GetPasswordResetNotificationText(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<string>(admObject, "adm-PasswordResetNotificationText");
        }

        public static void SetPasswordResetNotificationText(IAdmObject admObject, string value)
        {
            admObject.Put("adm-PasswordResetNotificationText", value);
        }

        /// <summary>
        /// Any int is accepted and stored; no ordering or uniqueness among policies is checked
        /// here.
        /// </summary>
        public static int GetPriority(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<int>(admObject, "adm-Priority");
        }

        public static void SetPriority(IAdmObject admObject, int value)
        {
            admObject.Put("adm-Priority", value);
        }

        public static bool GetEnabled(IAdmObject admObject)
        {
            // Defaults to true, unlike the other flags: an object without this attribute counts as
            // enabled.
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-Enabled", true);
        }

        public static void SetEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-Enabled", value);
        }

        public static bool GetCaptchaEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-CaptchaEnabled");
        }

        public static void SetCaptchaEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-CaptchaEnabled", value);
        }

        public static bool GetAutoReenrollmentEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-AutoReenrollmentEnabled");
        }

        public static void SetAutoReenrollmentEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-AutoReenrollmentEnabled", value);
        }

        /// <summary>
        /// Wraps the multi-valued scope attribute in a collection that can add and remove items.
        /// New items get the adm-ActivityScopeItem class by default, and they stay in stored order
        /// because Sorted is false.
        /// </summary>
        public static AdmCollectionBase CreateActivityScopeItems(IAdmObject admObject)
        {
            return AdmCollectionBase.Create(
                new AdmCollectionSettings(admObject, "adm-ActivityScopeItems")
                {
                    DefaultItemObjectClass = "adm-ActivityScopeItem",
                    CanManageItems = true,
                    Sorted = false,
                });
        }

        /// <summary>
        /// Finds this policy in the policy collection by GUID and collects the scopes of enabled
        /// policies seen before it. It returns search parameters that find users in its scope.
        /// Throws if the policy is disabled or cannot be found.
        /// </summary>
        public static SearchParameters GetFindAffectedUsersSearchParameters(IAdmObject admObject)
        {
            // Enumeration order of this collection determines which policies count as earlier and
            // end up in ancestorScopes.
            var policies = PasswordSelfServicePolicyCollection.Create();
            // For policies A (enabled), B (disabled), C (this one), the list ends as [A's scope].
            // B is skipped because it is disabled, and nothing after C is visited.
            var ancestorScopes = new List<ActivityScope>();
            // Stays null unless the matching policy is found, and that null is what triggers the
            // not-found error below.
            ActivityScope objectScope = null;

            foreach (PasswordSelfServicePolicy policy in policies)
            {
                // Matched by GUID, not by path, so the comparison works however the object was
                // bound.
                if (policy.PolicyGuid == admObject.ObjectInfo.ObjectGuid)
                {
                    // A disabled target is rejected before anything is collected, so no search is
                    // ever built for it.
                    if (!policy.Enabled)
                    {
                        throw new DirectoryComException(
                            PasswordSelfServiceStrings.ErrorNoAffectedUsersForDisabledPolicy, ComHresult.FromWin32(ErrorDsUnwillingToPerform));
                    }

                    // If the matching policy's ActivityScope is null, objectScope stays null. The
                    // not-found error below is then raised as well.
                    objectScope = policy.ActivityScope;
                    // Stops the walk at the match, so only policies preceding it can contribute to
                    // ancestorScopes.
                    break;
                }

                // Only reached for non-matching policies; disabled ones are left out of
                // ancestorScopes entirely.
                if (policy.Enabled)
                {
                    ancestorScopes.Add(policy.ActivityScope);
                }
            }

            // Covers both an empty collection and a collection with no policy of this GUID.
            if (objectScope == null)
            {
                // No message is given, so the exception carries only the HRESULT built from the
                // no-such-object code.
                throw new ComExceptionBuilder(
                    ComHresult.FromWin32(ErrorDsNoSuchObject), null).CreateException();
            }

            var searchParams = new SearchParameters();

            // Restricts the search to objects of type user.
            var criteria = new Criteria()
                .AddType("user");

            // The factory gets this policy's scope, the enabled scopes collected before it, and
            // the user criteria. How they combine into results is left to the factory.
            searchParams.SearchResultSourceFactory = new ScopeAffectedObjectsSearchResultSourceFactory(
                objectScope,
                ancestorScopes,
                criteria);

            // Uses the policy object's own path as the search base.
            searchParams.BaseObjectPath = admObject.ObjectInfo.Path;

            return searchParams;
        }

        /// <summary>
        /// Sets a flag attribute and saves it right away, unlike the setters here, which only call
        /// Put.
        /// </summary>
        public static void SendEnrollmentNotification(IAdmObject admObject)
        {
            admObject.Put("adm-SendEnrollmentInvitationNow", true);
            // Only the flag's attribute name is passed to SetInfoEx, so this call writes that one
            // attribute.
            admObject.SetInfoEx(new object[] { "adm-SendEnrollmentInvitationNow" });
        }

        public static bool GetPasswordAutoGenerationEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-PasswordAutoGenerationEnabled");
        }

        public static void SetPasswordAutoGenerationEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-PasswordAutoGenerationEnabled", value);
        }

        public static bool GetEmailVerificationEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-EmailVerificationEnabled");
        }

        public static void SetEmailVerificationEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-EmailVerificationEnabled", value);
        }

        public static string GetEmailVerificationAddress(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<string>(admObject, "adm-EmailVerificationAddress");
        }

        public static void SetEmailVerificationAddress(IAdmObject admObject, string value)
        {
            admObject.Put("adm-EmailVerificationAddress", value);
        }

        public static string GetEmailVerificationSubject(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<string>(admObject, "adm-EmailVerificationSubject");
        }

        /// <summary>
        /// An empty subject is turned into null before Put, so empty and null are stored the same
        /// way.
        /// </summary>
        public static void SetEmailVerificationSubject(IAdmObject admObject, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = null;
            }

            admObject.Put("adm-EmailVerificationSubject", value);
        }

        public static string GetEmailVerificationMessage(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<string>(admObject, "adm-EmailVerificationMessage");
        }

        /// <summary>
        /// Same normalization as the subject: an empty message is stored as null.
        /// </summary>
        public static void SetEmailVerificationMessage(IAdmObject admObject, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                value = null;
            }

            admObject.Put("adm-EmailVerificationMessage", value);
        }

        public static bool GetEmailVerificationEmptyAddressBypassed(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-EmailVerificationEmptyAddressBypassed");
        }

        public static void SetEmailVerificationEmptyAddressBypassed(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-EmailVerificationEmptyAddressBypassed", value);
        }

        /// <summary>
        /// Read and written as a plain int with no comparison against GetNumberQuestionsToAnswer or
        /// the number of defined questions.
        /// </summary>
        public static int GetNumberQuestionsToVerify(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<int>(admObject, "adm-NumberQuestionsToVerify");
        }

        public static void SetNumberQuestionsToVerify(IAdmObject admObject, int value)
        {
            admObject.Put("adm-NumberQuestionsToVerify", value);
        }

        public static bool GetTotpVerificationEnabled(IAdmObject admObject)
        {
            return AdsiHelper.GetAttributeValue<bool>(admObject, "adm-TotpVerificationEnabled");
        }

        public static void SetTotpVerificationEnabled(IAdmObject admObject, bool value)
        {
            admObject.Put("adm-TotpVerificationEnabled", value);
        }

        /// <summary>
        /// Cast directly from the stored int, so values outside the enum come back unchanged as
        /// undefined members.
        /// </summary>
        public static ADM_TOTPENROLLMENTAPPLICATION_ENUM GetTotpApplication(IAdmObject admObject)
        {
            return (ADM_TOTPENROLLMENTAPPLICATION_ENUM)AdsiHelper.GetAttributeValue<int>(admObject, "adm-TotpApplication");
        }

        /// <summary>
        /// Stored as the enum's int value, matching the int read in GetTotpApplication.
        /// </summary>
        public static void SetTotpApplication(IAdmObject admObject, ADM_TOTPENROLLMENTAPPLICATION_ENUM value)
        {
            admObject.Put("adm-TotpApplication", (int)value);
        }
    }
}
