using Daldalio.Adaxes.Web.Common.AccessControl;

namespace Daldalio.Adaxes.Web.Common.Directory.PasswordSelfService
{
    /// <summary>
    /// Represents the password self-service enrollment model.
    /// </summary>
    public class PssEnrollmentModel
    {
        /// <summary>
        /// The GUID is kept here as a string, while the policy parameters hold it as a Guid.
        /// </summary>
        private readonly string policyGuid;
        private readonly PssQuestionWithAnswer[] questionsWithAnswers;

        /// <summary>
        /// Initializes a new instance of the <see cref="PssEnrollmentModel"/> class.
        /// </summary>
        /// <param name="policyGuid">
        /// The enrolment policy GUID.
        /// </param>
        /// <param name="questionsWithAnswers">
        /// The array of security questions and answers.
        /// </param>
        public PssEnrollmentModel(string policyGuid, PssQuestionWithAnswer[] questionsWithAnswers)
        {
            // Neither argument is checked, so both properties can return null. The array is stored
            // as passed, not copied.
            this.policyGuid = policyGuid;
            this.questionsWithAnswers = questionsWithAnswers;
        }

        /// <summary>
        /// Gets the enrollment policy GUID.
        /// </summary>
        public string PolicyGuid
        {
            get
            {
                return this.policyGuid;
            }
        }

        /// <summary>
        /// Gets the array of the security questions and answers.
        /// </summary>
        public PssQuestionWithAnswer[] QuestionsWithAnswers
        {
            get
            {
                return this.questionsWithAnswers;
            }
        }
    }
}
