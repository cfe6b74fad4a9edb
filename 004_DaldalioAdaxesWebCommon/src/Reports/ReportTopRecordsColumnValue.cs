/*
 * Holds one cell value for a top-records item together with a DN for linking; neither is checked,
 * so either may be null.
 */
namespace Daldalio.Adaxes.Web.Common.Reports
{
    public class ReportTopRecordsColumnValue
    {
        private object value;
        private string linkDn;

        public ReportTopRecordsColumnValue(object value, string linkDn)
        {
            this.value = value;
            this.linkDn = linkDn;
        }

        public object Value
        {
            get { return value; }
        }

        public string LinkDn
        {
            get { return linkDn; }
        }
    }
}
