/*
 * Returns the tree of report overviews, optionally skipping denied or disabled ones, and opens a
 * single overview by GUID.
 */
using System;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	public interface IReportOverviewQueries
	{
		ReportItemsGroup<ReportOverviewInfo> GetOverviewsTree(bool skipDenied, bool skipDisabled, FetchReportOverviewInfoOptions fetchInfoOptions);
		IReportOverview GetOverview(Guid overviewId);
	}
}
