/*
 * An immutable record of a pinned report: its display name, the report's info and the arguments to
 * run it with. No value is validated, so any of them may be null.
 */
namespace Daldalio.Adaxes.Web.Common.Reports
{
    public class PinnedReport
    {
        private string displayName;
        private ReportInfo report;
        private ReportArguments reportArguments;

        public PinnedReport(string displayName, ReportInfo report, ReportArguments reportArguments)
        {
            this.displayName = displayName;
            this.report = report;
            this.reportArguments = reportArguments;
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public ReportInfo Report
        {
            get { return report; }
        }

        public ReportArguments ReportArguments
        {
            get { return reportArguments; }
        }
    }
}
