/*
 * Holds the home page content items as a read-only collection. A null array becomes an empty
 * collection, and any other array is wrapped rather than copied, so later changes to it remain
 * visible.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common.Configuration.HomePage;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class HomePageContentSettings
    {
        private ReadOnlyCollection<HomePageContentItem> contentItems;

        public HomePageContentSettings(HomePageContentItem[] contentItems)
        {
            this.contentItems = new ReadOnlyCollection<HomePageContentItem>(
                    (IList<HomePageContentItem>) contentItems ?? new HomePageContentItem[0]);
        }

        public ReadOnlyCollection<HomePageContentItem> ContentItems
        {
            get { return contentItems; }
        }
    }
}
