/*
 * One row of a top-records list: the value of the first column and the value of the column the
 * list is sorted by. Each is a ReportTopRecordsColumnValue stored as passed, possibly null.
 */
namespace Daldalio.Adaxes.Web.Common.Reports
{
    public class ReportTopRecordsItem
    {
        private ReportTopRecordsColumnValue firstColumn;
        private ReportTopRecordsColumnValue sortByColumn;

        public ReportTopRecordsItem(
            ReportTopRecordsColumnValue firstColumn, 
            ReportTopRecordsColumnValue sortByColumn)
        {
            this.firstColumn = firstColumn;
            this.sortByColumn = sortByColumn;
        }

        public ReportTopRecordsColumnValue FirstColumn
        {
            get { return firstColumn; }
        }

        public ReportTopRecordsColumnValue SortByColumn
        {
            get { return sortByColumn; }
        }
    }
}
