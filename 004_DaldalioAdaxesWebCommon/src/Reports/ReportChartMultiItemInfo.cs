using Daldalio.Adaxes.Interop.Adsi.Reports;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    /// <summary>
    /// Contains immutable information on linked cells, linked columns or custom list chart.
    /// </summary>
    public class ReportChartMultiItemInfo : ReportChartInfo
    {
        /// <summary>
        /// The array is exposed read-only, but it is not copied, so whoever holds it can still
        /// change it.
        /// </summary>
        private ReportChartItemInfo[] items;

        public ReportChartMultiItemInfo(ADM_REPORTCHARTTYPE_ENUM type, int color, bool displayTotalCount,
            ReportChartItemInfo[] items) :
            base(type, color, displayTotalCount)
        {
            this.items = items;
        }

        public IReadOnlyList<ReportChartItemInfo> Items
        {
            get { return items; }
        }
    }
}
