using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Dto;

/// <summary>
/// Brief web interface configuration data.
/// </summary>
public class WebuiConfigDto()
{
    /// <summary>
    /// ID.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Name (statc).
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Display name (may be localized).
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// Default display name. Should be used by client to detect config display name change.
    /// </summary>
    public string DefaultDisplayName { get; set; }

    /// <summary>
    /// Configuration type.
    /// </summary>
    public WebInterfaceConfigurationType Type { get; set; }

    /// <summary>
    /// Priority. Lower value is higher priority.
    /// </summary>
    public int Priority { get; set; }

    /// <summary>
    /// True if config is enabled (i.e. is included in list of configs available for access).
    /// </summary>
    public bool Enabled { get; set; }
}
