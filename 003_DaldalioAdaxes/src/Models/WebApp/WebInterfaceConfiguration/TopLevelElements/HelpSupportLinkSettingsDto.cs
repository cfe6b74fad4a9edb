namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Help and support links settings.</summary>
public class HelpSupportLinkSettingsDto
{
    /// <summary>Gets or sets help link.</summary>
    public LinkElementSettingsDto HelpLink { get; set; }

    /// <summary>Gets or sets support link.</summary>
    public LinkElementSettingsDto SupportLink { get; set; }
}
