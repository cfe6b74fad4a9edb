using System.Text.Json.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Home page content settings.</summary>
public class HomePageContentSettingsDto
{
    /// <summary>Gets or sets content items settings.</summary>
    [JsonConverter(typeof(HomePageContentItemDtoBaseJsonConverter))]
    public HomePageContentItemDtoBase[] Items { get; set; }
}
