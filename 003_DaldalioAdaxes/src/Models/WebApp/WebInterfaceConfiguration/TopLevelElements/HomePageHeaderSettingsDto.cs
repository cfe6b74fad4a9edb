namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Home page header settings.</summary>
public class HomePageHeaderSettingsDto
{
    /// <summary>Gets or sets a value indicating whether user information is displayed on the home page.</summary>
    public bool DisplayUserInfo { get; set; }
}
