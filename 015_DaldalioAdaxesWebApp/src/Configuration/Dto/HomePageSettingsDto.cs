/*
 * Collects the home page header, content, cards and charts settings into one sealed object; each
 * part is a separate settings DTO.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Dto;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

public sealed class HomePageSettingsDto
{
    public HomePageHeaderSettingsDto Header { get; set; }

    public HomePageContentSettingsDto Content { get; set; }

    public HomePageCardsSettingsDto Cards { get; set; }

    public HomePageChartsSettingsDto Charts { get; set; }
}
