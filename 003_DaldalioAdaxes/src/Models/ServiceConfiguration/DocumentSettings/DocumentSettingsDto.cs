using System.Text.Json.Serialization;
namespace Daldalio.Adaxes.Models.ServiceConfiguration.DocumentSettings
{
    /// <summary>
	/// Global document settings for Adaxes.
	/// </summary>
	public class DocumentSettingsDto
    {
        /// <summary>
        /// Document header image settings.
        /// </summary>
        public DocumentHeaderImageSettingsDto? HeaderImage { get; set; }

        /// <summary>
        /// Document header text font.
        /// </summary>
        public string? Font { get; set; }

        /// <summary>
        /// Document header text color as 32-bit ARGB with leading '#'.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? TitleColor { get; set; }

        /// <summary>
        /// Text message in the end of the document.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string? FooterText { get; set; }
    }
}
