/*
 * Runs the work for one overview item and exposes its results. State moves through the
 * build-status values. The chart and item count hold the output. Three separate logs cover report
 * generation, data retrieval and the chart.
 */
namespace Daldalio.Adaxes.Interop.Adsi.Reports.Overviews
{
    using System.Runtime.InteropServices;
    using Daldalio.Adaxes.Interop.Adsi.Reports.Document;

    [ComVisible(true)]
    [Guid("3910DBF0-9C10-4C43-A88A-B8AA9F782D07")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmReportOverviewItemBuilder
    {
        string Title { get; }
        ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM State { get; }
        IAdmReportChart Chart { get; }
        IAdmExecutionLogEntryCollection ReportGenerationLog { get; }
        IAdmExecutionLogEntryCollection DataRetrievalLog { get; }
        IAdmExecutionLogEntryCollection ChartLog { get; }
        int ReportItemCount { get; }

        void Build();

        /// <summary>
        /// Cancel is a separate call from Build; read State afterwards to tell a completed build
        /// from a cancelled one.
        /// </summary>
        void Cancel();

        object GetChartData();
    }
}
