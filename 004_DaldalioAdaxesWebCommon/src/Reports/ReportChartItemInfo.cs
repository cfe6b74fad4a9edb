/*
 * Describes one chart item: its label, tooltip and int color. It can also name a linked report
 * together with the arguments for opening it. Every value is stored as given and may be null.
 */
namespace Daldalio.Adaxes.Web.Common.Reports
{
    public class ReportChartItemInfo
    {
        private string label;
        private string tooltip;
        private int color;
        /// <summary>
        /// The linked report and its arguments are stored independently, so either can be present
        /// without the other.
        /// </summary>
        private ReportInfo linkedReport;
        private ReportArguments linkedReportArguments;

        public ReportChartItemInfo(string label, string tooltip, int color, ReportInfo linkedReport, ReportArguments linkedReportArguments)
        {
            this.label = label;
            this.tooltip = tooltip;
            this.color = color;
            this.linkedReport = linkedReport;
            this.linkedReportArguments = linkedReportArguments;
        }

        #region Properties

        public string Label
        {
            get { return label; }
        }

        public string Tooltip
        {
            get { return tooltip; }
        }

        public int Color
        {
            get { return color; }
        }

        public ReportInfo LinkedReport
        {
            get { return linkedReport; }
        }

        public ReportArguments LinkedReportArguments
        {
            get { return linkedReportArguments; }
        }

        #endregion
    }
}
