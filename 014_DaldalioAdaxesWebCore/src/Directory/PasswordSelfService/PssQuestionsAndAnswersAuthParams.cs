using Daldalio.Adaxes.Web.Core.AccessControl;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService
{
    /// <summary>
    /// A question the user can choose. Required marks whether the user's questions must all be
    /// answered.
    /// </summary>
    public class PssQuestion
    {
        public PssQuestion(string question, bool required)
        {
            Question = question;
            Required = required;
        }

        public string Question { get; set; }

        /// <summary>
        /// if true, all user's questions are to be answered
        /// </summary>
        public bool Required { get; set; }
    }

    /// <summary>
    /// Question-and-answer policy as shown to the user. The counts and the answer minimum are
    /// checked to be non-negative.
    /// </summary>
    public class PssQuestionsAndAnswersAuthParams
    {
        private readonly bool isEnrolled;
        private readonly int numberQuestionsToAnswer;
        private readonly PssQuestion[] questions;
        private readonly int numberUserQuestions;
        private readonly int userQuestionMinLength;
        private readonly int? answerMinLength;
        private readonly bool identicalAnswersAllowed;
        private readonly bool answersAreCaseSensitive;
        private readonly bool answerCannotBePartOfQuestion;

        public PssQuestionsAndAnswersAuthParams(bool isEnrolled, int numberQuestionsToAnswer,
            IEnumerable<PssQuestion> questions, int numberUserQuestions, int userQuestionMinLength,
            int? answerMinLength, bool identicalAnswersAllowed, bool answersAreCaseSensitive,
            bool answerCannotBePartOfQuestion)
        {
            // Zero is allowed. There is no check that the count fits within the number of
            // questions.
            if (numberQuestionsToAnswer < 0)
            {
                throw new ArgumentOutOfRangeException("numberQuestionsToAnswer");
            }

            if (questions == null)
            {
                throw new ArgumentNullException("questions");
            }

            if (numberUserQuestions < 0)
            {
                throw new ArgumentOutOfRangeException("numberUserQuestions");
            }

            if (answerMinLength.HasValue && answerMinLength.Value < 0)
            {
                throw new ArgumentOutOfRangeException("answerMinLength");
            }

            this.isEnrolled = isEnrolled;
            this.numberQuestionsToAnswer = numberQuestionsToAnswer;
            // The questions are copied into an array, so later changes to the source do not affect
            // this object. An empty sequence is allowed.
            this.questions = questions.ToArray();
            this.numberUserQuestions = numberUserQuestions;
            // This value has no range check, unlike the other lengths.
            this.userQuestionMinLength = userQuestionMinLength;
            // Null means no minimum is set, and zero is allowed.
            this.answerMinLength = answerMinLength;
            this.identicalAnswersAllowed = identicalAnswersAllowed;
            this.answersAreCaseSensitive = answersAreCaseSensitive;
            this.answerCannotBePartOfQuestion = answerCannotBePartOfQuestion;
        }

        /// <summary>
        /// If true, the user has been enrolled with question-and-answer authentication.
        /// </summary>
        public bool IsEnrolled
        {
            get
            {
                return this.isEnrolled;
            }
        }

        /// <summary>
        /// The number of questions the user must answer.
        /// </summary>
        public int NumberQuestionsToAnswer
        {
            get
            {
                return this.numberQuestionsToAnswer;
            }
        }

        /// <summary>
        /// The list of selectable questions.
        /// </summary>
        public IReadOnlyList<PssQuestion> Questions
        {
            get
            {
                return this.questions;
            }
        }

        /// <summary>
        /// The number of questions the user may select when enrolling.
        /// </summary>
        public int NumberUserQuestions
        {
            get
            {
                return this.numberUserQuestions;
            }
        }

        /// <summary>
        /// The minimum length of the text that the user must enter in order to create his or her own question.
        /// </summary>
        public int UserQuestionMinLength
        {
            get
            {
                return this.userQuestionMinLength;
            }
        }

        /// <summary>
        /// The minimum number of characters for an answer.
        /// </summary>
        public int? AnswerMinLength
        {
            get
            {
                return this.answerMinLength;
            }
        }

        /// <summary>
        /// Indicates if user answers may match.
        /// </summary>
        public bool IdenticalAnswersAllowed
        {
            get
            {
                return this.identicalAnswersAllowed;
            }
        }

        /// <summary>
        /// Indicates if answers are case-sensitive.
        /// </summary>
        public bool AnswersAreCaseSensitive
        {
            get
            {
                return this.answersAreCaseSensitive;
            }
        }

        /// <summary>
        /// Indicates if an answer cannot be a part of its question.
        /// </summary>
        public bool AnswerCannotBePartOfQuestion
        {
            get
            {
                return this.answerCannotBePartOfQuestion;
            }
        }
    }
}
