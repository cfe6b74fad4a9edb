/*
 * Pairs a security question with the user's answer. Both are required, and the answer may arrive
 * encrypted in JSON.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Web.Core.Directory.PasswordSelfService.Dto
{
    public class PssQuestionWithAnswerDto
    {
        [Required]
        public string Question { get; set; }

        [Required]
        [JsonConverter(typeof(PossiblyEncryptedStringJsonConverter))]
        public string Answer { get; set; }
    }
}
