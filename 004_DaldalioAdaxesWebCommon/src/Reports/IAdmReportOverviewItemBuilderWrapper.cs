/*
 * Builds one overview item. It exposes Build and Cancel, the interop build status in State,
 * separate generation, data-retrieval and chart logs, a report item count, a chart wrapper and the
 * chart data as an untyped object.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IAdmReportOverviewItemBuilderWrapper
    {
        ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM State { get; }
        IAdmReportChartWrapper Chart { get; }

        IList<OperationResultMessage> GetGenerationLog();
        IList<OperationResultMessage> GetDataRetrievalLog();
        IList<OperationResultMessage> GetChartLog();

        int ReportItemCount { get; }

        void Build();
        void Cancel();

        object GetChartData();
    }
}
