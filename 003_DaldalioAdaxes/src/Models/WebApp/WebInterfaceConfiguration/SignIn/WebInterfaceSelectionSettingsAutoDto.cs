using System.Xml.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

/// <summary>Web interface selection settings for auto-selection option.</summary>
public class WebInterfaceSelectionSettingsAutoDto
{
    /// <summary>Gets or sets auto-selection type.</summary>
    public AutoRedirectionType AutoSelectionType { get; set; }

    /// <summary>Gets or sets rules.</summary>
    public WebInterfaceSelectionRuleDto[] Rules { get; set; }

    /// <summary>Gets or sets what happens if auto-selection fails to find a Web Interface to redirect to.</summary>
    public RedirectionFallbackType WhenAutoSelectionFails { get; set; }

    /// <summary>Gets or sets error message.</summary>
    public string AutoSelectionErrorMessage { get; set; }
}
