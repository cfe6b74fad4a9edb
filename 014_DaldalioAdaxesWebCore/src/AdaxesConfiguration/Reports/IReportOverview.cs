/*
 * A report overview stored as a directory object. It exposes a change number, its info, its main,
 * sidebar and related report entries, and a builder for rendering it.
 */
using Daldalio.Adaxes.Web.Core.Common;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	public interface IReportOverview : IDirectoryObject
	{
		int UsnChanged { get; }

		ReportOverviewInfo GetOverviewInfo(FetchReportOverviewInfoOptions fetchInfoOptions);
		ReportOverviewItemInfo[] GetMainReports();
		ReportOverviewItemInfo[] GetSidebarReports();
		ReportOverviewItemInfo[] GetRelatedReports();

		IReportOverviewBuilder CreateBuilder();
	}
}
