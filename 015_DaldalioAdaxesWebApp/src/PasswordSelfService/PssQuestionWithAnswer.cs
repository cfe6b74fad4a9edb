using System;
using Daldalio.Adaxes.Web.Common.AccessControl;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    /// <summary>
    /// Represents a question presented to a user and an answer provided by the user.
    /// </summary>
    public class PssQuestionWithAnswer
    {
        /// <summary>
        /// The question.
        /// </summary>
        string question;

        /// <summary>
        /// The answer.
        /// </summary>
        SecuritySensitiveData answer;


        /// <summary>
        /// Initializes a new instance of the <see cref="PssQuestionWithAnswer"/> class.
        /// </summary>
        /// <param name="question">
        /// The question.
        /// </param>
        /// <param name="answer">
        /// The answer.
        /// </param>
        public PssQuestionWithAnswer(string question, SecuritySensitiveData answer)
        {
            // An empty question is rejected the same way as null, so Question is never null or
            // empty once constructed.
            if (string.IsNullOrEmpty(question)) 
            {
                throw new ArgumentNullException("question");
            }

            // The cast to object forces a reference comparison, so any equality operator overload
            // on SecuritySensitiveData is not used for this null check.
            if ((object)answer == null) 
            {
                throw new ArgumentNullException("answer");
            }

            this.question = question;
            this.answer = answer;
        }


        /// <summary>
        /// Gets the question.
        /// </summary>
        /// <value>
        /// The question.
        /// </value>
        public string Question
        {
            get { return this.question; }
        }

        /// <summary>
        /// Gets the answer.
        /// </summary>
        /// <value>
        /// The answer.
        /// </value>
        public SecuritySensitiveData Answer
        {
            get { return this.answer; }
        }
    }
}
