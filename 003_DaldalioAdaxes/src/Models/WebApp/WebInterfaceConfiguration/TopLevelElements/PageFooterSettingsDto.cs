namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Page footer settings.</summary>
public class PageFooterSettingsDto
{
    /// <summary>Gets or sets a value indicating whether custom footer is enabled.</summary>
    public bool CustomFooterEnabled { get; set; }

    /// <summary>Gets or sets custom HTML code displayed at the bottom of the home page.</summary>
    public string CustomFooterHtml { get; set; }
}
