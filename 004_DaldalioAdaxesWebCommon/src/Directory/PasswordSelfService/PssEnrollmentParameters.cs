using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Directory.PasswordSelfService
{
    /// <summary>
    /// Represents password self-service enrolment policy parameters.
    /// </summary>
    public class PssEnrollmentParameters
    {
        /// <summary>
        /// The list is created once and only exposed through Questions. Callers add to it in place;
        /// it is never replaced.
        /// </summary>
        private readonly List<PssQuestion> questions = new List<PssQuestion>();
        /// <summary>
        /// This is the only field set by the constructor. Every other setting starts at its type
        /// default (false, 0 or null) until it is assigned.
        /// </summary>
        private readonly Guid policyGuid;
        private bool questionsAndAnswersEnabled;
        /// <summary>
        /// Nothing here checks this count against the size of Questions or against
        /// NumberUserQuestions, and the value may be zero or negative.
        /// </summary>
        private int numberQuestionsToAnswer;
        private int numberUserQuestions;
        private int userQuestionMinLength;
        private bool answerMinLengthEnabled;
        /// <summary>
        /// This is only meaningful when AnswerMinLengthEnabled is true; the two values are stored
        /// separately.
        /// </summary>
        private int answerMinLength;
        private bool identicalAnswersAllowed;
        private bool answersAreCaseSensitive;
        private bool answerCannotBePartOfQuestion;
        private bool smsVerificationEnabled;
        /// <summary>
        /// This holds the name of a directory property, not the phone number itself.
        /// </summary>
        private string smsVerificationPropertyName;
        private bool smsVerificationPropertyModifyAllowed;
        /// <summary>
        /// Despite the name, true means the field must be non-empty.
        /// </summary>
        private bool smsVerificationPropertyEmpty;
        private bool smsVerificationNoMobileNumberBypassed;
        private bool emailVerificationEnabled;
        /// <summary>
        /// This holds the name of a directory property, not the address itself.
        /// </summary>
        private string emailVerificationPropertyName;
        private bool emailVerificationPropertyModifyAllowed;
        /// <summary>
        /// Despite the name, true means the field must be non-empty, the same as the SMS flag.
        /// </summary>
        private bool emailVerificationPropertyEmpty;
        private bool emailVerificationEmptyAddressBypassed;
        private bool unlockAccountEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="PssEnrollmentParameters"/> class.
        /// </summary>
        /// <param name="policyGuid">The GUID of the policy.</param>
        public PssEnrollmentParameters(Guid policyGuid)
        {
            this.policyGuid = policyGuid;
        }

        /// <summary>
        /// Gets the GUID of the policy.
        /// </summary>
        public Guid PolicyGuid
        {
            get { return policyGuid; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Questions And answers confirmations are enabled for the policy.
        /// </summary>
        public bool QuestionsAndAnswersEnabled
        {
            get { return questionsAndAnswersEnabled; }
            set { questionsAndAnswersEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the number pf questions to answer.
        /// </summary>
        public int NumberQuestionsToAnswer
        {
            get { return numberQuestionsToAnswer; }
            set { numberQuestionsToAnswer = value; }
        }

        /// <summary>
        /// Gets the list of security questions.
        /// </summary>
        public IList<PssQuestion> Questions
        {
            // Returns the live list, so changes made by a caller show up in this object.
            get { return questions; }
        }

        /// <summary>
        /// Gets or sets the number of security questions the user must supply.
        /// </summary>
        public int NumberUserQuestions
        {
            get { return numberUserQuestions; }
            set { numberUserQuestions = value; }
        }

        /// <summary>
        /// Gets or sets the minimum length of text in user's question.
        /// </summary>
        public int UserQuestionMinLength
        {
            get { return userQuestionMinLength; }
            set { userQuestionMinLength = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether answer min length check is enabled.
        /// </summary>
        public bool AnswerMinLengthEnabled
        {
            get { return answerMinLengthEnabled; }
            set { answerMinLengthEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the minimum length of answer on the question.
        /// </summary>
        public int AnswerMinLength
        {
            get { return answerMinLength; }
            set { answerMinLength = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether identical answers are allowed.
        /// If it is set to false, the user's entire answer list should be compared with each answer and reopen the page if at least two answers are the same; otherwise - true.
        /// </summary>
        public bool IdenticalAnswersAllowed
        {
            get { return identicalAnswersAllowed; }
            set { identicalAnswersAllowed = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to treat answers case sensitive.  If it is set to true the case of the answer will important, otherwise - false.
        /// </summary>
        public bool AnswersAreCaseSensitive
        {
            get { return answersAreCaseSensitive; }
            set { answersAreCaseSensitive = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether answer cannot be part of the question.
        /// If it is set to true the user's answer should not contain the text from the user's question, otherwise - false.
        /// </summary>
        public bool AnswerCannotBePartOfQuestion
        {
            get { return answerCannotBePartOfQuestion; }
            set { answerCannotBePartOfQuestion = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether SMS Verification Code Confirmation is enabled for the policy.
        /// </summary>
        public bool SmsVerificationEnabled
        {
            get { return smsVerificationEnabled; }
            set { smsVerificationEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the AD property from which the user's mobile phone number will be obtained. The property is specified the policy settings.
        /// </summary>
        public string SmsVerificationPropertyName
        {
            get { return smsVerificationPropertyName; }
            set { smsVerificationPropertyName = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is allowed to change the mobile phone number.
        /// </summary>
        public bool SmsVerificationPropertyModifyAllowed
        {
            get { return smsVerificationPropertyModifyAllowed; }
            set { smsVerificationPropertyModifyAllowed = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether mobile phone field required field.
        /// If it is set to true the mobile phone number text box must be non-empty while sending data to server; otherwise, the empty text box is allowed.
        /// </summary>
        public bool SmsVerificationPropertyEmpty
        {
            get { return smsVerificationPropertyEmpty; }
            set { smsVerificationPropertyEmpty = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to continue if the user has no mobile phone specified.
        /// If it is set to true, the user will pass this Confirmation step if their previously-configured mobile phone number field is empty, otherwise - false.
        /// </summary>
        public bool SmsVerificationNoMobileNumberBypassed
        {
            get { return smsVerificationNoMobileNumberBypassed; }
            set { smsVerificationNoMobileNumberBypassed = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Email Verification Code Confirmation is enabled for the policy.
        /// </summary>
        public bool EmailVerificationEnabled
        {
            get { return emailVerificationEnabled; }
            set { emailVerificationEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the AD property from which the user's email address will be obtained. The property is specified the policy settings.
        /// </summary>
        public string EmailVerificationPropertyName
        {
            get { return emailVerificationPropertyName; }
            set { emailVerificationPropertyName = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user is allowed to change the email address.
        /// </summary>
        public bool EmailVerificationPropertyModifyAllowed
        {
            get { return emailVerificationPropertyModifyAllowed; }
            set { emailVerificationPropertyModifyAllowed = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether email address field required field.
        /// If it is set to true the email address text box must be non-empty while sending data to server; otherwise, the empty text box is allowed.
        /// </summary>
        public bool EmailVerificationPropertyEmpty
        {
            get { return emailVerificationPropertyEmpty; }
            set { emailVerificationPropertyEmpty = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to continue if the user has no email address specified.
        /// If it is set to true, the user will pass this Confirmation step if their previously-configured email address field is empty, otherwise - false.
        /// </summary>
        public bool EmailVerificationEmptyAddressBypassed
        {
            get { return emailVerificationEmptyAddressBypassed; }
            set { emailVerificationEmptyAddressBypassed = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether unlock is enabled.
        /// If it is set to true and the account was locked, account will be unlocked when user see the results, otherwise - false.
        /// </summary>
        public bool UnlockAccountEnabled
        {
            get { return unlockAccountEnabled; }
            set { unlockAccountEnabled = value; }
        }
    }
}
