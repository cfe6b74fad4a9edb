/*
 * Combines the content, cards and charts settings of the home page into one sealed holder.
 */
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    public sealed class HomePageSettings
    {
        HomePageContentSettings homePageContentSettings;
        HomePageCardsSettings homePageCardsSettings;
        HomePageChartsSettings homePageChartsSettings;

        /// <summary>
        /// None of the three arguments is checked, so each property returns exactly what was passed
        /// here, including null.
        /// </summary>
        public HomePageSettings(HomePageContentSettings homePageContentSettings, 
            HomePageCardsSettings homePageCardsSettings,
            HomePageChartsSettings homePageChartsSettings)
        {
            this.homePageContentSettings = homePageContentSettings;
            this.homePageCardsSettings = homePageCardsSettings;
            this.homePageChartsSettings = homePageChartsSettings;
        }

        public HomePageContentSettings HomePageContentSettings => homePageContentSettings;

        public HomePageCardsSettings HomePageCardsSettings => homePageCardsSettings;

        public HomePageChartsSettings HomePageChartsSettings => homePageChartsSettings;
    }
}
