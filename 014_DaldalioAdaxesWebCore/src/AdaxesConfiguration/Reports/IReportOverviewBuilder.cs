/*
 * An overview builder creates one item builder per main-section or sidebar entry, chosen by index.
 * Each item builder is built or cancelled and reports its state, item count and chart. It keeps
 * separate message logs for the generation, data retrieval and chart stages.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Reports.Overviews;
using Daldalio.Adaxes.Models.OperationExecution;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	public interface IReportOverviewBuilder
	{
		IReportOverviewItemBuilder CreateMainSectionItemBuilder(int itemIndexArg);
		IReportOverviewItemBuilder CreateSidebarItemBuilder(int itemIndexArg);
	}

	public interface IReportOverviewItemBuilder
	{
		/// <summary>
		/// State comes from the interop enum, so callers can read progress from it.
		/// </summary>
		ADM_BUILDREPORTOVERVIEWITEMSTATUS_ENUM State { get; }

		IReportChart Chart { get; }

		IList<OperationResultMessageDto> GetGenerationLog();
		IList<OperationResultMessageDto> GetDataRetrievalLog();
		IList<OperationResultMessageDto> GetChartLog();

		int ReportItemCount { get; }

		void Build();
		void Cancel();

		/// <summary>
		/// Returns chart data as an untyped object, so callers must cast it to the expected type.
		/// </summary>
		object GetChartData();
	}
}
