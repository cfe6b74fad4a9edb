namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

/// <summary>Web interface selection settings.</summary>
public class WebInterfaceSelectionSettingsDto
{
    /// <summary>Gets web interface redirection type.</summary>
    public WebInterfaceRedirectionType Type { get; set; }

    /// <summary>Gets web interface selection settings for auto-selection option.</summary>
    public WebInterfaceSelectionSettingsAutoDto AutoSelection { get; set; }

    /// <summary>Gets web interface selection settings for manual selection option.</summary>
    public WebInterfaceSelectionSettingsManualDto ManualSelection { get; set; }
}
