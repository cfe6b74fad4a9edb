/*
 * Attaches report details to a web interface configuration. For report-backed home page content
 * items and for home page charts, it collects the report IDs and fetches them with one batched
 * GetReports call per list. It then sets ReportInfo on the matching items in place. When
 * fetchForEnabledOnly is set, it skips a disabled configuration, a disabled home page, a disabled
 * chart section and disabled items. Its changes tracker comes from the same reports object, which
 * lets a provider find out when the attached report data may be out of date.
 */
#nullable disable

using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;

public class ReportInfoConfigurationModifier : WebUIConfigurationModifier
{
    #region Public

    public ReportInfoConfigurationModifier(bool fetchForEnabledOnly, IDirectoryObjectProvider objectProvider)
    {
        this.fetchForEnabledOnly = fetchForEnabledOnly;
        this.objectProvider = objectProvider;
    }

    /// <summary>
    /// The provider stores this modifier's tracker snapshot under this Id, so the Id should stay
    /// distinct among registered modifiers: a repeated Id makes the provider's snapshot dictionary
    /// reject the second entry.
    /// </summary>
    public override string Id => "ReportInfoConfigurationModifier";

    public override IDirectoryChangesTracker GetChangesTracker()
    {
        return objectProvider.GetWellKnownObject(WellKnownDirectoryObject.Reports).As<IReportQueries>().
            GetReportsChangesTracker();
    }

    public override void ModifyConfiguration(
        WebInterfaceConfigurationBase configuration)
    {
        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        // Configurations that are not a WebInterfaceConfiguration are returned unchanged.
        WebInterfaceConfiguration webUIConfig = configuration as WebInterfaceConfiguration;
        if (webUIConfig == null)
        {
            return;
        }

        if (fetchForEnabledOnly)
        {
            if (!webUIConfig.Enabled || !webUIConfig.HomePageEnabled)
            {
                return;
            }
        }

        IReportQueries reportQueries = objectProvider.GetWellKnownObject(WellKnownDirectoryObject.Reports).As<IReportQueries>();

        // Both passes change items inside webUIConfig directly; nothing is returned or copied.
        FetchForHomePageContentItems(reportQueries, webUIConfig);
        FetchForHomePageCharts(reportQueries, webUIConfig);
    }

    #endregion

    #region Private

    private void FetchForHomePageContentItems(IReportQueries reportQueries, WebInterfaceConfiguration webUIConfig)
    {
        // reportIds and items grow in step, so one batched lookup can serve every item; two items
        // pointing at the same report both get the result through TryGetValue.
        List<Guid> reportIds = new List<Guid>();
        List<ReportHomePageContentItemDto> items = new List<ReportHomePageContentItemDto>();
        foreach (var item in webUIConfig.HomePageContent.Items)
        {
            if (item is ReportHomePageContentItemDto reportItem)
            {
                if (fetchForEnabledOnly && !item.Enabled)
                {
                    continue;
                }

                // An item whose ReportId is Guid.Empty is skipped and never looked up.
                if (reportItem.ReportId == Guid.Empty)
                {
                    continue;
                }

                try
                {
                    var reportId = reportItem.ReportId;
                    reportIds.Add(reportId);
                    items.Add(reportItem);
                }
                catch (FormatException)
                {
                }
            }
        }

        // With no eligible item, no query is sent at all.
        if (reportIds.Count == 0)
        {
            return;
        }

        // None is used for content items, while the chart pass below asks with ChartType.
        var dictionary = reportQueries.GetReports(reportIds, FetchReportInfoOptions.None);

        foreach (var item in items)
        {
            var reportId = item.ReportId;
            // A report missing from the result dictionary leaves that item's ReportInfo as it was.
            if (dictionary.TryGetValue(reportId, out ReportInfoDto reportInfo))
            {
                item.ReportInfo = reportInfo;
            }
        }
    }

    private void FetchForHomePageCharts(IReportQueries reportQueries, WebInterfaceConfiguration webUIConfig)
    {
        // When only enabled content is wanted, a disabled chart section skips the whole chart
        // pass.
        if (fetchForEnabledOnly)
        {
            if (!webUIConfig.HomePageCharts.Enabled)
            {
                return;
            }
        }

        List<Guid> reportIds = new List<Guid>();
        List<HomePageChartItemDto> items = new List<HomePageChartItemDto>();
        foreach (var item in webUIConfig.HomePageCharts.Charts)
        {
            if (fetchForEnabledOnly && !item.Enabled)
            {
                continue;
            }
            if (item.ReportId == Guid.Empty)
            {
                continue;
            }

            try
            {
                var reportId = item.ReportId;
                reportIds.Add(reportId);
                items.Add(item);
            }
            catch (FormatException)
            {
            }
        }

        if (reportIds.Count == 0)
        {
            return;
        }

        var dictionary = reportQueries.GetReports(reportIds, FetchReportInfoOptions.ChartType);

        foreach (var item in items)
        {
            var reportId = item.ReportId;
            if (dictionary.TryGetValue(reportId, out ReportInfoDto reportInfo))
            {
                item.ReportInfo = reportInfo;
            }
        }
    }

    /// <summary>
    /// Chooses between filling every item and filling only items that are enabled.
    /// </summary>
    private readonly bool fetchForEnabledOnly;
    private readonly IDirectoryObjectProvider objectProvider;
    #endregion
}
