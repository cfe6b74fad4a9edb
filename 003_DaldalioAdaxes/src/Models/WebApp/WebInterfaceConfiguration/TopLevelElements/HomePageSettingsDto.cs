/*
 * Home page settings made of three parts: content, cards and charts.
 */
namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements
{
	public sealed class HomePageSettingsDto
	{
		public HomePageContentSettingsDto Content { get; set; }
		public HomePageCardsSettingsDto Cards { get; set; }
		public HomePageChartsSettingsDto Charts { get; set; }
	}
}
