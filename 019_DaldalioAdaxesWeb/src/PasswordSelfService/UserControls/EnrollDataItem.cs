/*
 * Immutable holder for six enrollment values passed to the constructor and exposed through
 * read-only properties of the same names. It applies none of the rules those names describe and
 * checks nothing itself.
 */
namespace Daldalio.Adaxes.Web.PasswordSelfService.UserControls
{
    public sealed class EnrollDataItem
    {
        /// <summary>
        /// Fields are set once in the constructor and never changed afterwards.
        /// </summary>
        private bool isQuestionRequired;

        private string selectedQuestion;

        private bool answerCannotBePartOfQuestion;

        /// <summary>
        /// The length values are stored as given, with no range check, so zero or negative numbers
        /// pass through unchanged.
        /// </summary>
        private int answerMinLength;

        private bool identicalAnswersAllowed;

        private int userQuestionMinLength;

        /// <summary>
        /// Arguments map one-to-one onto fields in the same order. selectedQuestion may be null,
        /// since nothing here rejects it.
        /// </summary>
        public EnrollDataItem(
            bool isQuestionRequired,
            string selectedQuestion,
            bool answerCannotBePartOfQuestion, 
            int answerMinLength, 
            bool identicalAnswersAllowed, 
            int userQuestionMinLength)
        {
            this.isQuestionRequired = isQuestionRequired;
            this.selectedQuestion = selectedQuestion;
            this.answerCannotBePartOfQuestion = answerCannotBePartOfQuestion;
            this.answerMinLength = answerMinLength;
            this.identicalAnswersAllowed = identicalAnswersAllowed;
            this.userQuestionMinLength = userQuestionMinLength;
        }

        public bool IsQuestionRequired
        {
            get
            {
                return this.isQuestionRequired;
            }
        }

        public string SelectedQuestion
        {
            get
            {
                return this.selectedQuestion;
            }
        }

        public bool AnswerCannotBePartOfQuestion
        {
            get
            {
                return this.answerCannotBePartOfQuestion;
            }
        }

        public int AnswerMinLength
        {
            get
            {
                return this.answerMinLength;
            }
        }

        public bool IdenticalAnswersAllowed
        {
            get
            {
                return this.identicalAnswersAllowed;
            }
        }

        public int UserQuestionMinLength
        {
            get
            {
                return this.userQuestionMinLength;
            }
        }
    }
}
