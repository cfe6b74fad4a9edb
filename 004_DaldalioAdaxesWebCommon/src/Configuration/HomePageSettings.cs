/*
 * Groups the content, cards and charts settings of the home page into one sealed object whose
 * references never change. The constructor stores all three as given with no null checks, so any
 * property may return null.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public sealed class HomePageSettings
    {
        private HomePageContentSettings homePageContentSettings;
        private HomePageCardsSettings homePageCardsSettings;
        private HomePageChartsSettings homePageChartsSettings;

        public HomePageSettings(
            HomePageContentSettings homePageContentSettings,
            HomePageCardsSettings homePageCardsSettings,
            HomePageChartsSettings homePageChartsSettings)
        {
            this.homePageContentSettings = homePageContentSettings;
            this.homePageCardsSettings = homePageCardsSettings;
            this.homePageChartsSettings = homePageChartsSettings;
        }

        public HomePageContentSettings HomePageContentSettings
        {
            get { return homePageContentSettings; }
        }

        public HomePageCardsSettings HomePageCardsSettings
        {
            get { return homePageCardsSettings; }
        }

        public HomePageChartsSettings HomePageChartsSettings
        {
            get { return homePageChartsSettings; }
        }
    }
}
