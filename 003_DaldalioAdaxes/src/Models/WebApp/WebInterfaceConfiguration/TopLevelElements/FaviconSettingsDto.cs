using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Favicon settings.</summary>
public class FaviconSettingsDto
{
    /// <summary>Favicon file bytes.</summary>
    [Display(Name = "Favicon")]
    [MaxBytes(102400)]
    [JsonConverter(typeof(ByteArrayJsonConverter))]
    public byte[] FaviconBytes { get; set; }
}
