/*
 * Attaches report metadata to the home page of a web UI type configuration. Report IDs are
 * gathered from report content items and from chart items. Each list is resolved with one batched
 * query against the report root, and every report that is found is written back onto its item.
 * Content items are handled before charts, and only the chart query asks for chart type details.
 * The changes tracker comes from the same report root, which lets the provider notice report
 * changes and discard configurations built from stale data.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Provider
{
    using Daldalio.Adaxes.Web.Common.Configuration.HomePage;
    using Daldalio.Adaxes.Web.Common.Directory;
    using Daldalio.Adaxes.Web.Common.Reports;
    using System;
    using System.Collections.Generic;

    public class ReportInfoConfigurationModifier : WebUIConfigurationModifier
    {
        /// <summary>
        /// When true, disabled configurations, disabled home pages, disabled chart settings and
        /// disabled items are skipped. When false, every item with a non-empty report ID is filled.
        /// </summary>
        private bool fetchForEnabledOnly;
        private IAdmObjectProvider objectProvider;

        public ReportInfoConfigurationModifier(bool fetchForEnabledOnly, IAdmObjectProvider objectProvider)
        {
            this.fetchForEnabledOnly = fetchForEnabledOnly;
            this.objectProvider = objectProvider;
        }

        /// <summary>
        /// Used as the key for this modifier's tracker state in the provider's snapshot dictionary,
        /// so it must differ from every other modifier's Id or the snapshot's Add throws.
        /// </summary>
        public override string Id => "ReportInfoConfigurationModifier";

        public override IDirectoryChangesTracker GetChangesTracker() => ((IReportQueries)this.objectProvider.GetWellKnownObject(WellKnownDirectoryObject.ReportRoot)).GetReportsChangesTracker();

        public override void ModifyConfiguration(WebUIConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            // Configurations that are not web UI type configurations pass through unchanged.
            WebUITypeConfiguration configuration2 = configuration as WebUITypeConfiguration;
            if (configuration2 != null)
            {
                // Under the flag, a disabled configuration or home page returns before any report
                // query is made.
                if (this.fetchForEnabledOnly && (!configuration2.Enabled || !configuration2.HomePageEnabled))
                {
                    return;
                }
                IReportQueries reportQueries = (IReportQueries)this.objectProvider.GetWellKnownObject(WellKnownDirectoryObject.ReportRoot);
                this.FetchForHomePageContentItems(reportQueries, configuration2);
                this.FetchForHomePageCharts(reportQueries, configuration2);
            }
        }

        private void FetchForHomePageCharts(IReportQueries reportQueries, WebUITypeConfiguration webUIConfig)
        {
            // The chart-settings Enabled switch only matters under the flag; without it, charts
            // are processed even when the chart section is off.
            if (!this.fetchForEnabledOnly || webUIConfig.HomePageChartsSettings.Enabled)
            {
                List<Guid> ids = new List<Guid>();
                List<HomePageChartItem> chartItems = new List<HomePageChartItem>();
                foreach (HomePageChartItem item in webUIConfig.HomePageChartsSettings.Charts)
                {
                    if (!this.fetchForEnabledOnly || item.Enabled)
                    {
                        // Items with Guid.Empty as the report ID are never sent to the query and
                        // keep their current ReportInfo.
                        if (item.ReportId == Guid.Empty)
                        {
                            continue;
                        }
                        try
                        {
                            // Both lists are filled together, so chartItems holds exactly the
                            // items whose IDs were requested. Duplicate IDs may be sent. Items
                            // sharing a report each receive the same ReportInfo object from the
                            // dictionary.
                            ids.Add(item.ReportId);
                            chartItems.Add(item);
                        }
                        catch (FormatException)
                        {
                        }
                    }
                }
                // Skips the query entirely when no item qualified.
                if (ids.Count != 0)
                {
                    IDictionary<Guid, ReportInfo> dictionary = reportQueries.GetReports(ids, FetchReportInfoOptions.ChartType);
                    foreach (HomePageChartItem chartItem in chartItems)
                    {
                        ReportInfo info;
                        Guid key = chartItem.ReportId;
                        // Items whose report is absent from the result keep whatever ReportInfo
                        // they already had.
                        if (dictionary.TryGetValue(key, out info))
                        {
                            chartItem.ReportInfo = info;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Considers only ReportHomePageContentItem entries. Unlike charts, there is no
        /// section-level enabled check here; under the flag, only each item's own Enabled is
        /// tested.
        /// </summary>
        private void FetchForHomePageContentItems(IReportQueries reportQueries, WebUITypeConfiguration webUIConfig)
        {
            List<Guid> ids = new List<Guid>();
            List<ReportHomePageContentItem> reportItems = new List<ReportHomePageContentItem>();
            foreach (HomePageContentItem item in webUIConfig.HomePageContentSettings.ContentItems)
            {
                ReportHomePageContentItem reportItem = item as ReportHomePageContentItem;
                if ((reportItem != null) && ((!this.fetchForEnabledOnly || item.Enabled) && (reportItem.ReportId != Guid.Empty)))
                {
                    try
                    {
                        Guid reportId = reportItem.ReportId;
                        ids.Add(reportId);
                        reportItems.Add(reportItem);
                    }
                    catch (FormatException)
                    {
                    }
                }
            }
            if (ids.Count != 0)
            {
                // Content items ask for plain report info, while the chart query above adds the
                // chart type.
                IDictionary<Guid, ReportInfo> dictionary = reportQueries.GetReports(ids, FetchReportInfoOptions.None);
                foreach (ReportHomePageContentItem reportItem in reportItems)
                {
                    ReportInfo info;
                    Guid key = reportItem.ReportId;
                    if (dictionary.TryGetValue(key, out info))
                    {
                        reportItem.ReportInfo = info;
                    }
                }
            }
        }
    }
}
