/*
 * Holds a report chart's type, its color as an int and whether the total count is shown. The
 * multi-item and top-records chart infos derive from it and add their own data.
 */
using Daldalio.Adaxes.Interop.Adsi.Reports;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    /// <summary>
    /// Contains immutable information on report chart.
    /// </summary>
    public class ReportChartInfo
    {
        private ADM_REPORTCHARTTYPE_ENUM type;
        private int color;
        private bool displayTotalCount;

        public ReportChartInfo(ADM_REPORTCHARTTYPE_ENUM type, int color, bool displayTotalCount)
        {
            this.type = type;
            this.color = color;
            this.displayTotalCount = displayTotalCount;
        }

        public ADM_REPORTCHARTTYPE_ENUM Type
        {
            get { return type; }
        }

        public int Color
        {
            get { return color; }
        }

        public bool DisplayTotalCount
        {
            get { return displayTotalCount; }
        }
    }
}
