/*
 * Fills in report details for the home page of a Web UI configuration snapshot.
 * ModifyConfiguration resolves the report root once, then handles report content items and home
 * page charts in separate passes. Each pass collects report IDs, asks for all of them in a single
 * GetReports call and sets ReportInfo on the matching items. When fetchForEnabledOnly is set,
 * disabled configurations, home pages, chart sections and items are skipped. Items with an empty
 * report ID are skipped in every case.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.HomePage;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
    public class ReportInfoConfigurationModifier : WebUIConfigurationSnapshotModifier
    {
        /// <summary>
        /// When true, nothing is fetched for a disabled configuration or home page, for a disabled
        /// chart section, or for disabled items.
        /// </summary>
        private Boolean fetchForEnabledOnly;
        private IDirectoryObjectProvider objectProvider;

        public ReportInfoConfigurationModifier(Boolean fetchForEnabledOnly, IDirectoryObjectProvider objectProvider)
        {
            this.fetchForEnabledOnly = fetchForEnabledOnly;
            this.objectProvider = objectProvider;
        }

        public override String Id => "ReportInfoConfigurationModifier";

        /// <summary>
        /// Looks up the report root again on each call and returns its reports changes tracker.
        /// </summary>
        public override IDirectoryChangesTracker GetChangesTracker()
        {
            return this.objectProvider.GetWellKnownObject(WellKnownDirectoryObject.ReportRoot).As<IReportQueries>().GetReportsChangesTracker();
        }

        public override void ModifyConfiguration(WebUIConfigurationSnapshot configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Other snapshot types pass through unchanged.
            WebUITypeConfigurationSnapshot webUIConfig = configuration as WebUITypeConfigurationSnapshot;
            if (webUIConfig == null)
            {
                return;
            }

            if (this.fetchForEnabledOnly)
            {
                if (!webUIConfig.Enabled || !webUIConfig.HomePageEnabled)
                {
                    return;
                }
            }

            IReportQueries reportQueries = this.objectProvider.GetWellKnownObject(WellKnownDirectoryObject.ReportRoot).As<IReportQueries>();
            FetchForHomePageContentItems(reportQueries, webUIConfig);
            FetchForHomePageCharts(reportQueries, webUIConfig);
        }

        private void FetchForHomePageContentItems(IReportQueries reportQueries, WebUITypeConfigurationSnapshot webUIConfig)
        {
            List<Guid> receivedReportIds = new List<Guid>();
            List<ReportHomePageContentItem> items = new List<ReportHomePageContentItem>();

            foreach (HomePageContentItem contentItem in webUIConfig.HomePageContentSettings.ContentItems)
            {
                // Only report content items are considered; other home page content is left alone.
                ReportHomePageContentItem reportContentItem = contentItem as ReportHomePageContentItem;
                if (reportContentItem != null)
                {
                    if (this.fetchForEnabledOnly)
                    {
                        if (!contentItem.Enabled)
                        {
                            continue;
                        }
                    }

                    // Items with an empty report ID are left out of the query and keep their
                    // current ReportInfo.
                    if (reportContentItem.ReportId == Guid.Empty)
                    {
                        continue;
                    }

                    try
                    {
                        Guid reportId = reportContentItem.ReportId;
                        receivedReportIds.Add(reportId);
                        items.Add(reportContentItem);
                    }
                    catch (FormatException)
                    {
                        continue;
                    }
                }
            }

            // With no IDs collected, the report query is not made at all.
            if (receivedReportIds.Count == 0)
            {
                return;
            }

            // One batched query covers all collected IDs; this pass passes
            // FetchReportInfoOptions.None, while the chart pass asks for ChartType.
            IDictionary<Guid, ReportInfo> reports = reportQueries.GetReports(receivedReportIds, FetchReportInfoOptions.None);

            foreach (ReportHomePageContentItem item in items)
            {
                Guid reportId = item.ReportId;

                ReportInfo report;
                // An item whose report is not in the result keeps its current ReportInfo.
                if (reports.TryGetValue(reportId, out report))
                {
                    item.ReportInfo = report;
                }
            }
        }

        private void FetchForHomePageCharts(IReportQueries reportQueries, WebUITypeConfigurationSnapshot webUIConfig)
        {
            // With fetchForEnabledOnly, a disabled chart section ends the pass before any chart is
            // looked at.
            if (this.fetchForEnabledOnly)
            {
                if (!webUIConfig.HomePageChartsSettings.Enabled)
                {
                    return;
                }
            }

            List<Guid> receivedReportIds = new List<Guid>();
            List<HomePageChartItem> chartItems = new List<HomePageChartItem>();

            foreach (HomePageChartItem chartItem in webUIConfig.HomePageChartsSettings.Charts)
            {
                if (this.fetchForEnabledOnly)
                {
                    if (!chartItem.Enabled)
                    {
                        continue;
                    }
                }

                if (chartItem.ReportId == Guid.Empty)
                {
                    continue;
                }

                try
                {
                    Guid reportId = chartItem.ReportId;
                    receivedReportIds.Add(reportId);
                    chartItems.Add(chartItem);
                }
                catch (FormatException)
                {
                    continue;
                }
            }

            if (receivedReportIds.Count == 0)
            {
                return;
            }

            // Charts are queried with ChartType, unlike content items; a report missing from the
            // result leaves that chart's ReportInfo unchanged.
            IDictionary<Guid, ReportInfo> reports = reportQueries.GetReports(receivedReportIds, FetchReportInfoOptions.ChartType);

            foreach (HomePageChartItem item in chartItems)
            {
                Guid reportId = item.ReportId;

                ReportInfo report;
                if (reports.TryGetValue(reportId, out report))
                {
                    item.ReportInfo = report;
                }
            }
        }
    }
}
