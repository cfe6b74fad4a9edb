namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Link settings.</summary>
public class LinkElementSettingsDto
{
    /// <summary>Gets or sets a value indicating whether link is enabled.</summary>
    public bool Enabled { get; set; }

    /// <summary>Gets or sets a URL.</summary>
    public string Url { get; set; }

    /// <summary>Gets or sets link text.</summary>
    public string Text { get; set; }

    /// <summary>Gets or sets link hint text.</summary>
    public string HintText { get; set; }

    /// <summary>Gets or sets a value indicating whether the link is opened in a new window.</summary>
    public bool? NewWindow { get; set; }
}
