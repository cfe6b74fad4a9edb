/*
 * The question texts to answer in a reset session, and whether answers are case sensitive.
 */
namespace Daldalio.Adaxes.Web.App.PasswordSelfService.Dto
{
    public class PssResetSessionQuestionsDto
    {
        public string[] Questions { get; set; } = default!;
        public bool AnswersCaseSensitive { get; set; }
    }
}
