namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Theme settings.</summary>
public class ThemeSettingsDto
{
    /// <summary>Gets or sets a value indicating whether dark mode is enabled.</summary>
    public bool AllowDarkMode { get; set; }
}
