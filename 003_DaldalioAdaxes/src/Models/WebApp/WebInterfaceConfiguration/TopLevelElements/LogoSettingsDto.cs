using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Logo settings.</summary>
public class LogoSettingsDto
{
    /// <summary>Gets a value indicating whether logo is displayed.</summary>
    public bool LogoEnabled { get; set; }

    /// <summary>Logo file bytes.</summary>
    [Display(Name = "Logo")]
    [MaxBytes(102400)]
    [JsonConverter(typeof(ByteArrayJsonConverter))]
    public byte[] LogoBytes { get; set; }
}
