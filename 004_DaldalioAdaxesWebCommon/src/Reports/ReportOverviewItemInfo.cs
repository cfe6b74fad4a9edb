/*
 * Bundles one overview item: its position, the report it shows, an optional custom title, chart
 * info, arguments and related reports, all fixed at construction.
 */
using System;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	/// <summary>
	/// Encapsulates basic report overview item data.
	/// </summary>
	public class ReportOverviewItemInfo
	{
		#region Constructors

		public ReportOverviewItemInfo(
			int itemIndex,
			ReportInfo reportInfo,
			string customTitle,
			ReportChartInfo chartInfo,
			ReportArguments reportArguments,
			ReportInfo[] relatedReports)
		{
			// itemIndex must be zero or more and reportInfo non-null; customTitle, chartInfo and
			// reportArguments may be null and are kept as given.
			if (itemIndex < 0)
				throw new ArgumentOutOfRangeException("itemIndex");
			if (reportInfo == null)
				throw new ArgumentNullException("reportInfo");

			this.itemIndex = itemIndex;
			this.reportInfo = reportInfo;
			this.customTitle = customTitle;
			this.chartInfo = chartInfo;
			this.reportArguments = reportArguments;
			// A null relatedReports becomes an empty array, so RelatedReports never returns null;
			// a passed array is kept by reference, so later changes to it show through.
			this.relatedReports = (relatedReports == null ? new ReportInfo[0] : relatedReports);
		}

		#endregion

		#region Properties

		public int ItemIndex
		{
			get { return itemIndex; }
		}

		public ReportInfo ReportInfo
		{
			get { return reportInfo; }
		}

		public string CustomTitle
		{
			get { return customTitle; }
		}

		public ReportChartInfo ChartInfo
		{
			get { return chartInfo; }
		}

		public ReportArguments ReportArguments
		{
			get { return reportArguments; }
		}

		public System.Collections.Generic.IReadOnlyList<ReportInfo> RelatedReports
		{
			get { return relatedReports; }
		}

		#endregion

		#region Private Fields

		private int itemIndex;
		private ReportInfo reportInfo;
		private string customTitle;
		private ReportChartInfo chartInfo;
		private ReportArguments reportArguments;
		private ReportInfo[] relatedReports;

		#endregion
	}
}
