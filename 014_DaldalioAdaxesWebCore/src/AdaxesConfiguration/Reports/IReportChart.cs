/*
 * Describes a report chart, its enabled state and its chart type. It computes chart data either
 * from a generated report result or from an overview item builder.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	/// <summary>
	/// Delegate that turns a report generation result into list items.
	/// </summary>
	public delegate ListItems.IListItems ListItemsViaReportResult(IGenerateReportResult result);

	public interface IReportChart
	{
		bool Enabled { get; }
		ADM_REPORTCHARTTYPE_ENUM ChartType { get; }

		ReportChartInfo GetChartInfo();
		ReportChartData CalculateChartData(IGenerateReportResult generateReportResult);
		ReportChartData CalculateChartData(IReportOverviewItemBuilder overviewItemBuilder);
	}
}
