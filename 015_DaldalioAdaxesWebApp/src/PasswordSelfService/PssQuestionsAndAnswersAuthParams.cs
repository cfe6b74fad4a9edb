using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService
{
    /// <summary>
    /// This class represents questions and answers authorization parameters.
    /// </summary>
    public class PssQuestionsAndAnswersAuthParams
    {
        /// <summary>
        /// isEnrolled field.
        /// </summary>
        bool isEnrolled;

        /// <summary>
        /// numberQuestionsToAnswer field.
        /// </summary>
        int numberQuestionsToAnswer;

        /// <summary>
        /// questions field.
        /// </summary>
        PssQuestion[] questions;

        /// <summary>
        /// numberUserQuestions field.
        /// </summary>
        int numberUserQuestions;

        /// <summary>
        /// userQuestionMinLength field.
        /// </summary>
        int userQuestionMinLength;

        /// <summary>
        /// answerMinLength field.
        /// </summary>
        int? answerMinLength;

        /// <summary>
        /// identicalAnswersAllowed field.
        /// </summary>
        bool identicalAnswersAllowed;

        /// <summary>
        /// answersAreCaseSensitive field.
        /// </summary>
        bool answersAreCaseSensitive;

        /// <summary>
        /// answerCannotBePartOfQuestion field.
        /// </summary>
        bool answerCannotBePartOfQuestion;


        /// <summary>
        /// Initializes a new instance of the 
        /// PssQuestionsAndAnswersAuthParams class.
        /// </summary>
        /// <param name="isEnrolled">
        /// True if the user has chosen
        /// to answer questions and uses questions and answers for unlocking an account or
        /// resetting a password.
        /// </param>
        /// <param name="numberQuestionsToAnswer">
        /// A number of questions that the user has to answer.
        /// The value is always smaller or equal to the number of available questions.
        /// Zero means that the user can bypass the authentication.
        /// </param>
        /// <param name="questions">
        /// The questions available for the user to choose from.
        /// </param>
        /// <param name="numberUserQuestions">
        /// A number of questions that the
        /// user has to define.
        /// Zero means that the user cannot define own questions.
        /// </param>
        /// <param name="userQuestionMinLength">
        /// Min length of user-defined questions.
        /// </param>
        /// <param name="answerMinLength">
        /// Minimum length of a user-defined answer.
        /// Null value means that the minimum answer length is not set by policy.
        /// </param>
        /// <param name="identicalAnswersAllowed">
        /// True if a user can provide
        /// same answers to different questions.
        /// </param>
        /// <param name="answersAreCaseSensitive">
        /// True if answers are case sensitive.
        /// </param>
        /// <param name="answerCannotBePartOfQuestion">
        /// True if a user cannot provide an answer that is a part of a corresponding question.
        /// </param>
        public PssQuestionsAndAnswersAuthParams(
            bool isEnrolled,
            int numberQuestionsToAnswer,
            IEnumerable<PssQuestion> questions,
            int numberUserQuestions,
            int userQuestionMinLength,
            int? answerMinLength,
            bool identicalAnswersAllowed,
            bool answersAreCaseSensitive,
            bool answerCannotBePartOfQuestion)
        {
            // Zero is accepted and means the questions can be bypassed; only negative counts are
            // rejected.
            if (numberQuestionsToAnswer < 0)
            {
                throw new ArgumentOutOfRangeException("numberQuestionsToAnswer");
            }

            // Null questions are rejected, but an empty sequence is accepted and produces an empty
            // list.
            if (questions == null)
            {
                throw new ArgumentNullException("questions");
            }

            // Zero is valid and means the user cannot define their own questions.
            if (numberUserQuestions < 0)
            {
                throw new ArgumentOutOfRangeException("numberUserQuestions");
            }

            // Null is allowed and means the policy sets no minimum answer length; a value that is
            // present must be zero or more.
            if (answerMinLength.HasValue && (answerMinLength.Value < 0))
            {
                throw new ArgumentOutOfRangeException("answerMinLength");
            }

            this.isEnrolled = isEnrolled;
            this.numberQuestionsToAnswer = numberQuestionsToAnswer;
            // ToArray snapshots the sequence, so later changes to the caller's collection do not
            // affect this instance, and a lazy query is evaluated only once.
            this.questions = questions.ToArray();
            this.numberUserQuestions = numberUserQuestions;
            // Unlike the other counts, this length is not range-checked, so a negative value
            // passes through unchanged.
            this.userQuestionMinLength = userQuestionMinLength;

            this.answerMinLength = answerMinLength;
            this.identicalAnswersAllowed = identicalAnswersAllowed;
            this.answersAreCaseSensitive = answersAreCaseSensitive;
            this.answerCannotBePartOfQuestion = answerCannotBePartOfQuestion;
        }


        /// <summary>
        /// Gets a value indicating whether the user has chosen
        /// to answer questions and uses questions and answers for 
        /// unlocking an account or resetting a password.
        /// </summary>
        /// <value>
        /// True if the user has chosen
        /// to answer questions and uses questions and answers for 
        /// unlocking an account or resetting a password.
        /// </value>
        /// <remarks>
        /// Determines whether a user has already answered questions. If the value is true, the questions are not set by the policy,
        /// and a user has already chosen questions they want to answer.
        /// </remarks>
        public bool IsEnrolled
        {
            get { return this.isEnrolled; }
        }

        /// <summary>
        /// Gets a number of questions that the user has to answer.
        /// </summary>
        /// <value>
        /// A number of questions that the user has to answer. The value is always smaller or equal to the number
        /// of available questions. Zero means that the user can bypass the authentication.
        /// </value>
        /// <remarks>
        /// The value is always smaller or equal to the count of <see cref="Questions" />. Zero means that the user can bypass the questions and answers authentication.
        /// </remarks>
        public int NumberQuestionsToAnswer
        {
            get { return this.numberQuestionsToAnswer; }
        }

        /// <summary>
        /// Gets the questions and indicators if the question is required.
        /// </summary>
        /// <value>
        /// Get the questions available for the user to choose from.
        /// </value>
        public IReadOnlyList<PssQuestion> Questions
        {
            // The array is exposed through IReadOnlyList, but a caller could still cast it back to
            // an array and modify its elements.
            get { return this.questions; }
        }

        /// <summary>
        /// Gets a number of questions that the user has to define.
        /// </summary>
        /// <value>
        /// A number of questions that the user has to define. Zero means that the user cannot define own questions.
        /// </value>
        public int NumberUserQuestions
        {
            get { return this.numberUserQuestions; }
        }

        /// <summary>
        /// Gets the minimum length of user-defined questions.
        /// </summary>
        /// <value>
        /// Minimum length of a user-defined question.
        /// </value>
        public int UserQuestionMinLength
        {
            get { return this.userQuestionMinLength; }
        }

        /// <summary>
        /// Gets a minimum length of a user-defined answer.
        /// </summary>
        /// <value>
        /// The minimum length of a user-defined answer. Null value means that the minimum answer length
        /// is not set by policy.
        /// </value>
        public int? AnswerMinLength
        {
            get { return this.answerMinLength; }
        }

        /// <summary>
        /// Gets a value indicating whether a user can provide same answers to 
        /// different questions.
        /// </summary>
        /// <value>
        /// True if a user can provide same answers to different questions.
        /// </value>
        public bool IdenticalAnswersAllowed
        {
            get { return this.identicalAnswersAllowed; }
        }

        /// <summary>
        /// Gets a value indicating whether answers are case sensitive.
        /// </summary>
        /// <value>
        /// True if answers are case sensitive.
        /// </value>
        public bool AnswersAreCaseSensitive
        {
            get { return this.answersAreCaseSensitive; }
        }

        /// <summary>
        /// Gets a value indicating whether a user cannot provide an answer that 
        /// is a part of a corresponding question.
        /// </summary>
        /// <value>
        /// True if a user should not provide an answer that is a part of a corresponding question.
        /// </value>
        public bool AnswerCannotBePartOfQuestion
        {
            get { return this.answerCannotBePartOfQuestion; }
        }
    }
}
