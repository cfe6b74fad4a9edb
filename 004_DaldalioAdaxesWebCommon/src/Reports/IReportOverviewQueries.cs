/*
 * Reads the overview tree, optionally skipping denied or disabled entries, and opens a single
 * overview by its Guid.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IReportOverviewQueries
    {
        ReportItemsGroup<ReportOverviewInfo> GetOverviewsTree(
            bool skipDenied,
            bool skipDisabled,
            FetchReportOverviewInfoOptions fetchInfoOptions);

        IAdmReportOverviewWrapper GetOverview(Guid overviewId);
    }
}
