/*
 * Pairs a property name with the display name of a column in a top-records view; both are stored
 * as given, with no null checks.
 */
namespace Daldalio.Adaxes.Web.Common.Reports
{
    public class ReportTopRecordsColumnInfo
    {
        private string propertyName;
        private string displayName;

        public ReportTopRecordsColumnInfo(string propertyName, string displayName)
        {
            this.propertyName = propertyName;
            this.displayName = displayName;
        }

        public string PropertyName
        {
            get { return propertyName; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }
    }
}
