/*
 * Declares a flag enum for optional overview info and an overview wrapper. The wrapper returns
 * that info, its main, sidebar and related report item lists, and a builder.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    /// <summary>
    /// ItemCounts is the only optional flag; None is 0, so a caller tests a value with &amp;
    /// ItemCounts to see whether counts were requested.
    /// </summary>
    [System.Flags]
    public enum FetchReportOverviewInfoOptions
    {
        None = 0,
        ItemCounts = 0x01
    }

    public interface IAdmReportOverviewWrapper : IAdmTopWrapper
    {
        /// <summary>
        /// UsnChanged is an int here, while IAttributeFriendlyNameProvider exposes its UsnChanged
        /// as a long.
        /// </summary>
        int UsnChanged { get; }

        ReportOverviewInfo GetOverviewInfo(FetchReportOverviewInfoOptions fetchInfoOptions);

        ReportOverviewItemInfo[] GetMainReports();
        ReportOverviewItemInfo[] GetSidebarReports();
        ReportOverviewItemInfo[] GetRelatedReports();

        IAdmReportOverviewBuilderWrapper CreateBuilder();
    }
}
