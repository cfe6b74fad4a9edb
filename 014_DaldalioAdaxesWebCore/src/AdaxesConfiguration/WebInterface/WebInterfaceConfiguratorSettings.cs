namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

/// <summary>
/// Represents settings for Web interface configurator.
/// </summary>
public class WebInterfaceConfiguratorSettings
{
    /// <summary>
    /// Gets value indicating whether the Autologon is enabled.
    /// </summary>
    public bool IsAutologonEnabled { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="WebInterfaceConfiguratorSettings"/> class.
    /// </summary>
    /// <param name="isAutologonEnabled">Value indicating whether the Autologon is enabled.</param>
    public WebInterfaceConfiguratorSettings(
        bool isAutologonEnabled)
    {
        // Fixed at construction; the settings cannot change afterwards.
        IsAutologonEnabled = isAutologonEnabled;
    }
}
