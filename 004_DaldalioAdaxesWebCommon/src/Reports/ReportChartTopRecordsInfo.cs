/*
 * Extends the base chart info for a top-records chart. It adds the column shown first, the column
 * used for sorting and how many records to show.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Web.Common.Reports
{
	/// <summary>
	/// Contains immutable information on top records chart.
	/// </summary>
	public class ReportChartTopRecordsInfo : ReportChartInfo
	{
		private ReportTopRecordsColumnInfo firstColumn;
		private ReportTopRecordsColumnInfo sortByColumn;
		/// <summary>
		/// Stored as given. The constructor does not check this value against any range.
		/// </summary>
		private int numberOfRecords;

		public ReportChartTopRecordsInfo(ADM_REPORTCHARTTYPE_ENUM type, int color, bool displayTotalCount,
			ReportTopRecordsColumnInfo firstColumn, ReportTopRecordsColumnInfo sortByColumn, int numberOfRecords)
			: base(type, color, displayTotalCount)
		{
			this.firstColumn = firstColumn;
			this.sortByColumn = sortByColumn;
			this.numberOfRecords = numberOfRecords;
		}

		public ReportTopRecordsColumnInfo FirstColumn
		{
			get { return firstColumn; }
		}

		public ReportTopRecordsColumnInfo SortByColumn
		{
			get { return sortByColumn; }
		}

		public int NumberOfRecords
		{
			get { return numberOfRecords; }
		}
	}
}
