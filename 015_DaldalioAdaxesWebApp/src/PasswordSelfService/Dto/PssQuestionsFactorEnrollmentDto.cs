/*
 * Describes the questions factor offered for enrollment: how many questions to answer, the
 * predefined questions, how many user-written questions are allowed, the length minimums and the
 * answer rules. It also holds, separately, the answers a client submits back. PssEnrollOperation
 * passes Answers unchanged to EnrollQuestionsAndAnswers.
 */
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService;
using Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService.Dto;

namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssQuestionsFactorEnrollmentDto : PssFactorEnrollmentDto
    {
        public override PssFactorType Type => PssFactorType.Questions;
        public int NumberQuestionsToAnswer { get; set; }
        public PssQuestionDto[] Questions { get; set; }
        public int NumberUserQuestions { get; set; }
        public int UserQuestionMinLength { get; set; }
        public int? AnswerMinLength { get; set; }
        public bool IdenticalAnswersAllowed { get; set; }
        public bool AnswersAreCaseSensitive { get; set; }
        public bool AnswerCannotBePartOfQuestion { get; set; }
    }

    public class PssQuestionsFactorEnrollParamsDto
    {
        [Required]
        public PssQuestionWithAnswerDto[] Answers { get; set; }
    }
}
