using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Export.Dto
{
    /// <summary>
    /// Settings of an export or report document. Type tells the format, and
    /// <see cref="DocumentDtoConverter"/> (<see cref="DocumentDtoJsonConverter"/> for System.Text.Json)
    /// picks the derived class from it when reading JSON.
    /// </summary>
    [JsonConverter(typeof(DocumentDtoConverter))]
    [System.Text.Json.Serialization.JsonConverter(typeof(DocumentDtoJsonConverter))]
    public class DocumentDto
    {
        public DocumentType Type { get; set; }

        /// <summary>
        /// Whether property values are written as stored rather than formatted for display.
        /// </summary>
        public bool UseRawValues { get; set; }
    }
}
