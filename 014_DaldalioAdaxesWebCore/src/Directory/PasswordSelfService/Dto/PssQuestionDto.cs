/*
 * One self-service security question, with a flag saying whether answering it is required.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService.Dto
{
    public class PssQuestionDto
    {
        public string Question { get; set; }
        public bool Required { get; set; }
    }
}
