/*
 * Pairs a security question's text with its answer, which is held as SecuritySensitiveData. The
 * constructor rejects a null or empty question and a null answer with ArgumentNullException, so
 * both read-only properties are non-null after construction.
 */
using Daldalio.Adaxes.Web.Core.AccessControl;
using System;

namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService
{
    public class PssQuestionWithAnswer
    {
        private readonly string question;
        /// <summary>
        /// The getter hands back the same instance that was passed to the constructor.
        /// </summary>
        private readonly SecuritySensitiveData answer;

        public PssQuestionWithAnswer(string question, SecuritySensitiveData answer)
        {
            if (string.IsNullOrEmpty(question))
            {
                throw new ArgumentNullException("question");
            }

            if (answer == null)
            {
                throw new ArgumentNullException("answer");
            }

            this.question = question;
            this.answer = answer;
        }

        public string Question
        {
            get
            {
                return this.question;
            }
        }

        public SecuritySensitiveData Answer
        {
            get
            {
                return this.answer;
            }
        }
    }
}
