/*
 * Holds whether home page charts are enabled, plus the chart list as a read-only collection that
 * is empty rather than null when no array is given.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Web.Common.Configuration.HomePage;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    public class HomePageChartsSettings
    {
        private readonly bool enabled;
        private ReadOnlyCollection<HomePageChartItem> charts;

        public HomePageChartsSettings(bool enabled, HomePageChartItem[] charts)
        {
            this.enabled = enabled;
            // The collection wraps the caller's array without copying it, so later writes to that
            // array show through Charts.
            this.charts =
                new ReadOnlyCollection<HomePageChartItem>(
                    (IList<HomePageChartItem>)charts ?? new HomePageChartItem[0]);
        }

        public bool Enabled
        {
            get { return enabled; }
        }

        public ReadOnlyCollection<HomePageChartItem> Charts
        {
            get { return charts; }
        }
    }
}
