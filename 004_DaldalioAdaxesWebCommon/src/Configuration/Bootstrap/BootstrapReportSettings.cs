/*
 * Holds six report-related feature flags as an immutable value: the constructor sets each flag
 * once in parameter order, and each is exposed read-only.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Bootstrap
{
    public class BootstrapReportSettings
    {
        private readonly bool overviews;
        private readonly bool reports;
        private readonly bool scheduledReports;
        private readonly bool recentReports;
        private readonly bool selfScheduling;
        private readonly bool pinnedReports;

        /// <summary>
        /// All arguments are positional booleans, so swapping two of them at a call site still
        /// compiles; keep the order overviews, reports, scheduledReports, recentReports,
        /// selfScheduling, pinnedReports.
        /// </summary>
        public BootstrapReportSettings(bool overviews, bool reports, bool scheduledReports, bool recentReports, bool selfScheduling, bool pinnedReports)
        {
            this.overviews = overviews;
            this.reports = reports;
            this.scheduledReports = scheduledReports;
            this.recentReports = recentReports;
            this.selfScheduling = selfScheduling;
            this.pinnedReports = pinnedReports;
        }

        public bool Overviews => this.overviews;

        public bool Reports => this.reports;

        public bool ScheduledReports => this.scheduledReports;

        public bool RecentReports => this.recentReports;

        public bool SelfScheduling => this.selfScheduling;

        public bool PinnedReports => this.pinnedReports;
    }
}
