using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage;
using System;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    public class HomePageChartsSettings
    {
        readonly bool enabled;
        readonly ReadOnlyCollection<HomePageChartItem> charts;

        /// <summary>
        /// A null charts array becomes an empty collection. The collection wraps the passed array
        /// without copying it, so later changes to that array are visible through Charts.
        /// </summary>
        public HomePageChartsSettings(bool enabled, HomePageChartItem[] charts)
        {
            this.enabled = enabled;
            this.charts = new ReadOnlyCollection<HomePageChartItem>(charts ?? Array.Empty<HomePageChartItem>());
        }

        /// <summary>
        /// Gets an flag that indicates whether content displaying is enabled.
        /// </summary>
        public bool Enabled => enabled;

        /// <summary>
        /// Gets an collection of chart items (its types and parameters)
        /// </summary>
        public ReadOnlyCollection<HomePageChartItem> Charts => charts;
    }
}
