/*
 * Read-only pair of security question text and its answer held as SecuritySensitiveData; both are
 * validated once in the constructor and then exposed unchanged.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.AccessControl;

namespace Daldalio.Adaxes.Web.Common.Directory.PasswordSelfService
{
    /// <summary>
    /// Represents a security question with answer.
    /// </summary>
    public class PssQuestionWithAnswer
    {
        private readonly string question;
        private readonly SecuritySensitiveData answer;

        public PssQuestionWithAnswer(string question, SecuritySensitiveData answer)
        {
            // An empty question is rejected just like a null one, with ArgumentNullException, and
            // a null answer throws the same exception type, so every instance has non-empty
            // question text and an answer.
            if (string.IsNullOrEmpty(question))
            {
                throw new System.ArgumentNullException("question");
            }
            if (answer == null)
            {
                throw new System.ArgumentNullException("answer");
            }

            this.question = question;
            this.answer = answer;
        }

        /// <summary>
        /// Gets the question.
        /// </summary>
        public string Question
        {
            get
            {
                return this.question;
            }
        }

        /// <summary>
        /// Gets the answer.
        /// </summary>
        public SecuritySensitiveData Answer
        {
            get
            {
                return this.answer;
            }
        }
    }
}
