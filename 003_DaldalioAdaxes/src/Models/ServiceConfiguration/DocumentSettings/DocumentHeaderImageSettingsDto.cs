using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.ServiceConfiguration.DocumentSettings
{
    /// <summary>
    /// A header image settings.
    /// </summary>
    public class DocumentHeaderImageSettingsDto
    {
        /// <summary>
        /// If a header image is configured, title and footer texts are ignored.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Base-64 image bytes.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? ImageBase64 { get; set; }

        /// <summary>
        /// Horizontal arrangement of displaying for the header image.
        /// </summary>
        public DocumentHeaderImageAlignment Alignment { get; set; }
    }
}
