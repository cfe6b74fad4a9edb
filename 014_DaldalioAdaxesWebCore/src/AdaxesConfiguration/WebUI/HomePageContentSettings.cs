/*
 * Wraps the home page content items in a read-only collection; a null array becomes an empty one,
 * so ContentItems is never null.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage;
using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    public class HomePageContentSettings
    {
        ReadOnlyCollection<HomePageContentItem> contentItems;

        public HomePageContentSettings(HomePageContentItem[] contentItems)
        {
            // ReadOnlyCollection wraps the passed array without copying it, so later edits to that
            // array show through ContentItems.
            this.contentItems = new ReadOnlyCollection<HomePageContentItem>(contentItems ?? Array.Empty<HomePageContentItem>());
        }

        /// <summary>
        /// Gets ReadOnlyCollection of homepage tables content items.
        /// </summary>
        public ReadOnlyCollection<HomePageContentItem> ContentItems => contentItems;
    }
}
