/*
 * Wraps the question-and-answer array of an enrollment request in a holder that refuses a null
 * array.
 */
using System;

using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Controllers
{
    public class PssEnrollQuestionsAndAnswersModel
    {
        private readonly PssQuestionWithAnswer[] questionsWithAnswers;

        public PssEnrollQuestionsAndAnswersModel(PssQuestionWithAnswer[] questionsWithAnswers)
        {
            if (questionsWithAnswers == null)
                throw new ArgumentNullException(nameof(questionsWithAnswers));

            // The reference is kept, not copied, so its elements can still change; an empty array
            // is accepted.
            this.questionsWithAnswers = questionsWithAnswers;
        }

        public PssQuestionWithAnswer[] QuestionsWithAnswers => this.questionsWithAnswers;
    }
}
