using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Encapsulates the settings for reports (and report overviews) in the webworkspace .
    /// </summary>
    [Serializable]
    public class ReportsSettings
    {
        private readonly bool showOverviewsEnabled;
        private readonly ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM overviewVisibilityMode;
        private ReadOnlyCollection<Guid> specificOverviews;
        private readonly bool showReportsEnabled;
        private readonly ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM reportsVisibilityMode;
        private ReadOnlyCollection<Guid> specificReports;
        private readonly bool showScheduledReportsEnabled;
        private readonly bool showRecentlyViewedReportsEnabled;
        private readonly bool selfSchedulingOfReportsEnabled;
        private readonly bool pinningOfReportsEnabled;

        /// <summary>
        /// Overview and report IDs arrive as strings and are parsed into Guids here. A null array
        /// yields an empty collection, but a null element throws ArgumentNullException and a
        /// malformed string throws FormatException, so one bad ID makes the whole constructor fail.
        /// </summary>
        public ReportsSettings(bool showOverviewsEnabled, ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM overviewVisibilityMode, string[] specificOverviews,
            bool showReportsEnabled, ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM reportsVisibilityMode, string[] specificReports,
            bool showScheduledReportsEnabled, bool showRecentlyViewedReportsEnabled, bool selfSchedulingOfReportsEnabled, bool pinningOfReportsEnabled)
        {
            this.showOverviewsEnabled = showOverviewsEnabled;
            this.overviewVisibilityMode = overviewVisibilityMode;
            // Duplicates are kept. The specific IDs are stored whatever the visibility mode is,
            // and no check ties them to it.
            var specific = new List<Guid>();
            if (specificOverviews != null)
            {
                foreach (var item in specificOverviews)
                {
                    // new Guid(string) accepts the standard textual formats, such as 32 hex digits
                    // with or without hyphens or braces.
                    specific.Add(new Guid(item));
                }
            }
            this.specificOverviews = new ReadOnlyCollection<Guid>(specific);

            this.showReportsEnabled = showReportsEnabled;
            this.reportsVisibilityMode = reportsVisibilityMode;
            var specificReportsList = new List<Guid>();
            if (specificReports != null)
            {
                foreach (var item in specificReports)
                {
                    // Parsed the same way as the overviews, so the same exceptions apply to
                    // malformed report IDs.
                    specificReportsList.Add(new Guid(item));
                }
            }
            this.specificReports = new ReadOnlyCollection<Guid>(specificReportsList);

            this.showScheduledReportsEnabled = showScheduledReportsEnabled;
            this.showRecentlyViewedReportsEnabled = showRecentlyViewedReportsEnabled;
            this.selfSchedulingOfReportsEnabled = selfSchedulingOfReportsEnabled;
            this.pinningOfReportsEnabled = pinningOfReportsEnabled;
        }

        /// <summary>
        /// Gets a value indicating whether report overviews should be displayed on the webworkspace .
        /// </summary>
        public bool ShowOverviewsEnabled => showOverviewsEnabled;

        /// <summary>
        /// Gets the mode used for displaying report overviews on the webworkspace .
        /// </summary>
        public ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM OverviewVisibilityMode => overviewVisibilityMode;

        /// <summary>
        /// Gets report overviews that should be displayed on the webworkspace .
        /// </summary>
        public ReadOnlyCollection<Guid> SpecificOverviews => specificOverviews;

        /// <summary>
        /// Gets a value indicating whether reports should be displayed on the webconole.
        /// </summary>
        public bool ShowReportsEnabled => showReportsEnabled;

        /// <summary>
        /// Gets the mode used for displaying reports on the webworkspace .
        /// </summary>
        public ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM ReportsVisibilityMode => reportsVisibilityMode;

        /// <summary>
        /// Gets reports that should be displayed on the webworkspace .
        /// </summary>
        public ReadOnlyCollection<Guid> SpecificReports => specificReports;

        /// <summary>
        /// Gets a value indicating whether scheduled reports should be displayed on the webworkspace .
        /// </summary>
        public bool ShowScheduledReportsEnabled => showScheduledReportsEnabled;

        /// <summary>
        /// Gets a value indicating whether recently viewed reports should be displayed on the webworkspace .
        /// </summary>
        public bool ShowRecentlyViewedReportsEnabled => showRecentlyViewedReportsEnabled;

        /// <summary>
        /// Gets a value indicating whether self-scheduling reports is enabled.
        /// </summary>
        public bool SelfSchedulingOfReportsEnabled => selfSchedulingOfReportsEnabled;

        /// <summary>
        /// Gets a value indicating whether pinning reports on the dashboard is enabled.
        /// </summary>
        public bool PinningOfReportsEnabled => pinningOfReportsEnabled;
    }
}
