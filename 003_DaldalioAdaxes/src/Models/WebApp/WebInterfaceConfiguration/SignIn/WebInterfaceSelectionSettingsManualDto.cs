using System.Xml.Serialization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;

/// <summary>Web interface selection settings for manual selection option.</summary>
public class WebInterfaceSelectionSettingsManualDto
{
    /// <summary>Gets or sets available Web Interface option.</summary>
    public AvailableWebInterfacesMode AvailabilityOption { get; set; }

    /// <summary>Gets or sets allowed web interfaces.</summary>
    public string[] AllowedOnly { get; set; }

    /// <summary>Gets or sets denied web interfaces.</summary>
    public string[] DeniedOnly { get; set; }

    /// <summary>Gets or sets a value indicating whether default web interface is set.</summary>
    public bool DefaultWebInterfaceEnabled { get; set; }

    /// <summary>Gets or sets default web interface.</summary>
    public string DefaultWebInterface { get; set; }

    /// <summary>Gets or sets a value indicating whether the user's last selected web interface is remembered.</summary>
    public bool RememberSelectedWebInterface { get; set; }
}
