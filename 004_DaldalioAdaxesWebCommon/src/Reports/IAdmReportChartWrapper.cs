/*
 * Wraps a report chart: exposes its enabled flag and chart type, returns chart info, and computes
 * ReportChartData either from a generated report result or from an overview item builder.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IAdmReportChartWrapper
    {
        bool Enabled { get; }
        ADM_REPORTCHARTTYPE_ENUM ChartType { get; }

        ReportChartInfo GetChartInfo();
        ReportChartData CalculateChartData(IGenerateReportResult generateReportResult);
        ReportChartData CalculateChartData(IAdmReportOverviewItemBuilderWrapper overviewItemBuilder);
    }
}
