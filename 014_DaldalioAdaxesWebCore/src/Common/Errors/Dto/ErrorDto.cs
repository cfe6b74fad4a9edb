/*
 * Base error body with a message and a code; the JsonDerivedType attributes let the fields of the
 * listed subtypes be serialized through an ErrorDto reference.
 */
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Web.Core.Common.Errors.Dto
{
    [JsonDerivedType(typeof(InvalidRequestErrorDto))]
    [JsonDerivedType(typeof(ApprovalRequestAlreadyProcessedErrorDto))]
    public class ErrorDto
    {
        public string Message { get; set; }

        public string Code { get; set; }

        /// <summary>
        /// Serialized under the name "innererror" and omitted when null.
        /// </summary>
        [JsonPropertyName("innererror")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public ErrorDto InnerError { get; set; }
    }
}
