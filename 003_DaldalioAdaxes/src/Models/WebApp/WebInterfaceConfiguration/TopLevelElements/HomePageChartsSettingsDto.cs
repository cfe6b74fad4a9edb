using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Home page charts settings.</summary>
public class HomePageChartsSettingsDto
{
    /// <summary>Gets or sets a value indicating whether charts are displayed.</summary>
    public bool Enabled { get; set; }

    /// <summary>Gets or sets charts settings.</summary>
    public HomePageChartItemDto[] Charts { get; set; }
}
