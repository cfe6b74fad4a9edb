/*
 * Holds the security-question settings for password self-service. These cover enrollment state,
 * how many questions must be answered, the predefined questions, and how many questions users
 * write themselves. They also cover the length, uniqueness, case and overlap rules for questions
 * and answers. The constructor checks the counts and the question sequence, then copies everything
 * into read-only fields. The only way to change an instance afterwards is through the elements of
 * the exposed array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService.Dto;

namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService
{
    public class PssQuestionsAuthParams
    {
        private readonly bool isEnrolled;
        private readonly int numberQuestionsToAnswer;
        private readonly PssQuestionDto[] questions;
        private readonly int numberUserQuestions;
        private readonly int userQuestionMinLength;
        /// <summary>
        /// Null means no minimum answer length is set. When a value is present, it must be zero or
        /// more.
        /// </summary>
        private readonly int? answerMinLength;
        private readonly bool identicalAnswersAllowed;
        private readonly bool answersAreCaseSensitive;
        private readonly bool answerCannotBePartOfQuestion;

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a negative count or a negative answer minimum,
        /// and ArgumentNullException for null questions. numberQuestionsToAnswer is never compared
        /// with the number of questions, so a value of 3 with only two questions is accepted.
        /// </summary>
        public PssQuestionsAuthParams(bool isEnrolled, int numberQuestionsToAnswer, IEnumerable<PssQuestionDto> questions, int numberUserQuestions,
            int userQuestionMinLength, int? answerMinLength, bool identicalAnswersAllowed, bool answersAreCaseSensitive, bool answerCannotBePartOfQuestion)
        {
            if (numberQuestionsToAnswer < 0)
                throw new ArgumentOutOfRangeException(nameof(numberQuestionsToAnswer));

            if (questions == null)
                throw new ArgumentNullException(nameof(questions));

            if (numberUserQuestions < 0)
                throw new ArgumentOutOfRangeException(nameof(numberUserQuestions));

            if (answerMinLength != null && answerMinLength.Value < 0)
                throw new ArgumentOutOfRangeException(nameof(answerMinLength));


            this.isEnrolled = isEnrolled;
            this.numberQuestionsToAnswer = numberQuestionsToAnswer;
            // ToArray takes a snapshot of the sequence, so later changes to the caller's
            // collection do not show here. Questions returns this same array, so its elements can
            // still be replaced through the property.
            this.questions = questions.ToArray();
            this.numberUserQuestions = numberUserQuestions;
            // userQuestionMinLength has no range check, so any int, including a negative one, is
            // stored.
            this.userQuestionMinLength = userQuestionMinLength;
            this.answerMinLength = answerMinLength;
            this.identicalAnswersAllowed = identicalAnswersAllowed;
            this.answersAreCaseSensitive = answersAreCaseSensitive;
            this.answerCannotBePartOfQuestion = answerCannotBePartOfQuestion;
        }

        public bool IsEnrolled
        {
            get { return isEnrolled; }
        }

        public int NumberQuestionsToAnswer
        {
            get { return numberQuestionsToAnswer; }
        }

        public PssQuestionDto[] Questions
        {
            get { return questions; }
        }

        public int NumberUserQuestions
        {
            get { return numberUserQuestions; }
        }

        public int UserQuestionMinLength
        {
            get { return userQuestionMinLength; }
        }

        public int? AnswerMinLength
        {
            get { return answerMinLength; }
        }

        public bool IdenticalAnswersAllowed
        {
            get { return identicalAnswersAllowed; }
        }

        public bool AnswersAreCaseSensitive
        {
            get { return answersAreCaseSensitive; }
        }

        public bool AnswerCannotBePartOfQuestion
        {
            get { return answerCannotBePartOfQuestion; }
        }
    }
}
