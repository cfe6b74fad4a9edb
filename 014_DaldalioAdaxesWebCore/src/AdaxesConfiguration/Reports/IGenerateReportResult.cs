using System;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports
{
	/// <summary>
	/// A report generation in progress or done: its items, chart data and log.
	/// </summary>
	public interface IGenerateReportResult
	{
		bool IsReady { get; }
		bool IsAborted { get; }
		Guid ReportId { get; }
		ReportArgumentsDto ReportArguments { get; }

		ReportChartData GetChartData();
		IListItems GetListItems();
		void BuildLog(ReportLogBuilder builder);

		/// <summary>
		/// Stops the generation.
		/// </summary>
		void Stop();
	}
}
