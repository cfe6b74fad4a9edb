/*
 * Exposes a password self-service policy to COM callers as a pipelined wrapper around the
 * non-pipelined policy object that is handed to the base class. Each policy setting covers
 * security questions, SMS, email or TOTP verification, lockout and unlock, enrollment or reset
 * notifications, and priority. Each setting is a property whose getter and setter pass this
 * wrapper to a matching static method of AdmPasswordSelfServicePolicyHelper, so the wrapper stores
 * no setting values itself. The only state it keeps is a lazily created activity scope collection.
 * FindAffectedUsers wraps helper-built search parameters in a pipelined directory search bound to
 * the object's client context, and the Ping methods have empty bodies.
 */
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PasswordSelfService;

namespace Daldalio.Adaxes.PasswordSelfService
{
    /// <summary>
    /// Visible to COM and implementing the fifth policy interface; the regions below group members
    /// under the interface names shown in their headers.
    /// </summary>
    [ComVisible(true)]
    public class AdmPasswordSelfServicePolicyPipelined : AdmContainerPipelined,
        IAdmPasswordSelfServicePolicy5
    {
        /// <summary>
        /// Only forwards the policy object to AdmContainerPipelined; no field of this class is set,
        /// so activityScopeItems starts out null.
        /// </summary>
        public AdmPasswordSelfServicePolicyPipelined(
            AdmPasswordSelfServicePolicy nonPipelinedObject)
            : base(nonPipelinedObject)
        {
        }

        #region IAdmPasswordSelfServicePolicy Members

        /// <summary>
        /// Like every setting property here, both accessors pass this wrapper to the helper and do
        /// nothing else, so any checking, storage or defaults happen in the helper and behavior
        /// changes belong there.
        /// </summary>
        public bool QuestionsAndAnswersEnabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetQuestionsAndAnswersEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetQuestionsAndAnswersEnabled(this, value);}
        }

        /// <summary>
        /// No range check is made in this class; a value such as 0 or a negative number reaches the
        /// helper unchanged.
        /// </summary>
        public int NumberQuestionsToAnswer
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetNumberQuestionsToAnswer(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetNumberQuestionsToAnswer(this, value);}
        }

        /// <summary>
        /// The setter hands the whole collection to the helper and this class keeps no reference to
        /// it, so each read goes back to the helper rather than to a cached copy.
        /// </summary>
        public IAdmPasswordSelfServiceQuestionCollection Questions
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetQuestions(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetQuestions(this, value);}
        }

        /// <summary>
        /// Same pass-through as the other numeric settings: the value is forwarded as given.
        /// </summary>
        public int NumberUserQuestions
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetNumberUserQuestions(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetNumberUserQuestions(this, value);}
        }

        public int UserQuestionMinLength
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetUserQuestionMinLength(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetUserQuestionMinLength(this, value);}
        }

        /// <summary>
        /// The enabled flag and AnswerMinLength below are separate calls; nothing in this class
        /// ties them, so setting a length does not switch the flag on.
        /// </summary>
        public bool AnswerMinLengthEnabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetAnswerMinLengthEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetAnswerMinLengthEnabled(this, value);}
        }

        public int AnswerMinLength
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetAnswerMinLength(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetAnswerMinLength(this, value);}
        }

        /// <summary>
        /// Each answer rule flag is read and written on its own through the helper; this class
        /// applies none of the rules.
        /// </summary>
        public bool IdenticalAnswersAllowed
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetIdenticalAnswersAllowed(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetIdenticalAnswersAllowed(this, value);}
        }

        public bool AnswersAreCaseSensitive
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetAnswersAreCaseSensitive(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetAnswersAreCaseSensitive(this, value);}
        }

        public bool AnswerCannotBePartOfQuestion
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetAnswerCannotBePartOfQuestion(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetAnswerCannotBePartOfQuestion(this, value);}
        }

        /// <summary>
        /// The SMS flag, message and bypass flag are independent properties; setting the message
        /// does not enable SMS verification here.
        /// </summary>
        public bool SmsVerificationEnabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetSmsVerificationEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetSmsVerificationEnabled(this, value);}
        }

        /// <summary>
        /// Strings, including null or empty ones, are forwarded to the helper as given.
        /// </summary>
        public string SmsVerificationMessage
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetSmsVerificationMessage(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetSmsVerificationMessage(this, value);}
        }

        public bool SmsVerificationNoMobileNumberBypassed
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetSmsVerificationNoMobileNumberBypassed(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetSmsVerificationNoMobileNumberBypassed(this, value);}
        }

        /// <summary>
        /// The lockout flag and the attempt count below are set separately; the count is stored
        /// even when the flag is off, as far as this class is concerned.
        /// </summary>
        public bool BlockAccountInvalidAttemptsEnabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetBlockAccountInvalidAttemptsEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetBlockAccountInvalidAttemptsEnabled(this, value);}
        }

        public int BlockAccountInvalidAttemptsNumber
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetBlockAccountInvalidAttemptsNumber(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetBlockAccountInvalidAttemptsNumber(this, value);}
        }

        public bool ResetFailedAttemptsEnabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetResetFailedAttemptsEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetResetFailedAttemptsEnabled(this, value);}
        }

        /// <summary>
        /// The int is passed through unchanged; its unit is decided by the helper, not here.
        /// </summary>
        public int ResetFailedAttemptsTimespan
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetResetFailedAttemptsTimespan(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetResetFailedAttemptsTimespan(this, value);}
        }

        /// <summary>
        /// The flag and timespan pair follows the same separate-call pattern as the reset settings
        /// above.
        /// </summary>
        public bool AutoUnblockAccountEnabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetAutoUnblockAccountEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetAutoUnblockAccountEnabled(this, value);}
        }

        public int AutoUnblockAccountTimespan
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetAutoUnblockAccountTimespan(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetAutoUnblockAccountTimespan(this, value);}
        }

        public bool UnlockAccountEnabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetUnlockAccountEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetUnlockAccountEnabled(this, value);}
        }

        /// <summary>
        /// The invitation flag, subject, text and frequency are four independent helper calls.
        /// </summary>
        public bool EnrollmentInvitationEnabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetEnrollmentInvitationEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetEnrollmentInvitationEnabled(this, value);}
        }

        public string EnrollmentInvitationSubject
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetEnrollmentInvitationSubject(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetEnrollmentInvitationSubject(this, value);}
        }

        public string EnrollmentInvitationText
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetEnrollmentInvitationText(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetEnrollmentInvitationText(this, value);}
        }

        /// <summary>
        /// The enum value is passed through without checking that it is a defined member.
        /// </summary>
        public ADM_ENROLLINVITATIONFREQUENCY_ENUM EnrollmentInvitationFrequency
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetEnrollmentInvitationFrequency(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetEnrollmentInvitationFrequency(this, value);}
        }

        /// <summary>
        /// The notification flag, subject and text mirror the enrollment invitation group above.
        /// </summary>
        public bool PasswordResetNotificationEnabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetPasswordResetNotificationEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetPasswordResetNotificationEnabled(this, value);}
        }

        public string PasswordResetNotificationSubject
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetPasswordResetNotificationSubject(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetPasswordResetNotificationSubject(this, value);}
        }

        public string PasswordResetNotificationText
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetPasswordResetNotificationText(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetPasswordResetNotificationText(this, value);}
        }

        public bool CaptchaEnabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetCaptchaEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetCaptchaEnabled(this, value);}
        }

        public bool AutoReenrollmentEnabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetAutoReenrollmentEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetAutoReenrollmentEnabled(this, value);}
        }

        /// <summary>
        /// Priority is forwarded as given; this class does not compare it with other policies.
        /// </summary>
        public int Priority
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetPriority(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetPriority(this, value);}
        }

        /// <summary>
        /// Whether the whole policy is enabled is read and written through the helper like any
        /// other setting.
        /// </summary>
        public bool Enabled
        {
            get{return AdmPasswordSelfServicePolicyHelper.GetEnabled(this);}
            set{AdmPasswordSelfServicePolicyHelper.SetEnabled(this, value);}
        }

        /// <summary>
        /// Cache for ActivityScopeItems; it stays null until the first read and then holds the same
        /// instance for the life of this wrapper.
        /// </summary>
        private AdmCollectionBase activityScopeItems;

        public Adaxes.Interop.Adsi.IAdmCollection ActivityScopeItems
        {
            get
            {
                // The first read builds the collection through the helper, and later reads return
                // that same object, so changes made through it are seen by every caller using this
                // wrapper. There is no setter, so it cannot be replaced.
                if (activityScopeItems == null)
                {
                    activityScopeItems =
                        AdmPasswordSelfServicePolicyHelper.CreateActivityScopeItems(this);
                }

                return activityScopeItems;
            }
        }

        /// <summary>
        /// Does not run a search itself; it returns a search object, typed as object for COM, that
        /// pairs the helper's parameters with this wrapper's client context.
        /// </summary>
        public object FindAffectedUsers()
        {
            SearchParameters parameters =
                AdmPasswordSelfServicePolicyHelper.GetFindAffectedUsersSearchParameters(this);

            return new AdmDirectorySearchPipelined(parameters, ObjectInfo.ClientContext);
        }

        /// <summary>
        /// All work is done by the helper; this method adds nothing before or after the call.
        /// </summary>
        public void SendEnrollmentNotification()
        {
            AdmPasswordSelfServicePolicyHelper.SendEnrollmentNotification(this);
        }

        /// <summary>
        /// Pass-through like the other setting properties.
        /// </summary>
        public bool PasswordAutoGenerationEnabled
        {
            get { return AdmPasswordSelfServicePolicyHelper.GetPasswordAutoGenerationEnabled(this); }
            set { AdmPasswordSelfServicePolicyHelper.SetPasswordAutoGenerationEnabled(this, value); }
        }

        #endregion

        #region IAdmPasswordSelfServicePolicy2 Members

        /// <summary>
        /// Empty body: it only satisfies the interface member, and calling it has no effect.
        /// </summary>
        public void PingIAdmPasswordSelfServicePolicy2()
        {
        }

        #endregion

        #region IAdmPasswordSelfServicePolicy3 Members

        /// <summary>
        /// The email verification flag, address, subject, message and bypass flag are five
        /// independent helper calls.
        /// </summary>
        public bool EmailVerificationEnabled
        {
            get { return AdmPasswordSelfServicePolicyHelper.GetEmailVerificationEnabled(this); }
            set { AdmPasswordSelfServicePolicyHelper.SetEmailVerificationEnabled(this, value); }
        }

        public string EmailVerificationAddress
        {
            get { return AdmPasswordSelfServicePolicyHelper.GetEmailVerificationAddress(this); }
            set { AdmPasswordSelfServicePolicyHelper.SetEmailVerificationAddress(this, value); }
        }

        public string EmailVerificationSubject
        {
            get { return AdmPasswordSelfServicePolicyHelper.GetEmailVerificationSubject(this); }
            set { AdmPasswordSelfServicePolicyHelper.SetEmailVerificationSubject(this, value); }
        }

        public string EmailVerificationMessage
        {
            get { return AdmPasswordSelfServicePolicyHelper.GetEmailVerificationMessage(this); }
            set { AdmPasswordSelfServicePolicyHelper.SetEmailVerificationMessage(this, value); }
        }

        public bool EmailVerificationEmptyAddressBypassed
        {
            get { return
                AdmPasswordSelfServicePolicyHelper.GetEmailVerificationEmptyAddressBypassed(this); }
            set { AdmPasswordSelfServicePolicyHelper.SetEmailVerificationEmptyAddressBypassed(
                    this, value); }
        }

        #endregion

        #region IAdmPasswordSelfServicePolicy3 Members

        /// <summary>
        /// Empty, like the other Ping methods.
        /// </summary>
        public void PingIAdmPasswordSelfServicePolicy3()
        {
        }

        #endregion

        #region IAdmPasswordSelfServicePolicy4 Members

        /// <summary>
        /// Forwarded as given; this class does not compare it with NumberQuestionsToAnswer.
        /// </summary>
        public int NumberQuestionsToVerify
		{
			get { return
				AdmPasswordSelfServicePolicyHelper.GetNumberQuestionsToVerify(this); }
			set { AdmPasswordSelfServicePolicyHelper.SetNumberQuestionsToVerify(this, value); }
		}

        /// <summary>
        /// Empty, like the other Ping methods.
        /// </summary>
        public void PingIAdmPasswordSelfServicePolicy4()
        {
        }

        #endregion

        #region IAdmPasswordSelfServicePolicy5 Members

        /// <summary>
        /// The TOTP flag and application choice are separate properties; setting the application
        /// does not enable TOTP here.
        /// </summary>
        public bool TotpVerificationEnabled
        {
            get { return
                AdmPasswordSelfServicePolicyHelper.GetTotpVerificationEnabled(this); }
            set { AdmPasswordSelfServicePolicyHelper.SetTotpVerificationEnabled(this, value); }
        }

        /// <summary>
        /// The enum value is passed through without any check in this class.
        /// </summary>
        public ADM_TOTPENROLLMENTAPPLICATION_ENUM TotpApplication
        {
            get { return
                AdmPasswordSelfServicePolicyHelper.GetTotpApplication(this); }
            set { AdmPasswordSelfServicePolicyHelper.SetTotpApplication(this, value); }
        }

        /// <summary>
        /// Empty, like the other Ping methods.
        /// </summary>
        public void PingIAdmPasswordSelfServicePolicy5()
        {
        }

        #endregion
    }
}
