/*
 * Reports a service status to the client; Error is omitted from the JSON when it is null.
 */
using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.Core.Common.Dto
{
    public class AdaxesServiceStatusDto
    {
        public AdaxesServiceStatus Status { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Error { get; set; }
    }
}
