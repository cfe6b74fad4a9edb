/*
 * Base class for report request handlers. It checks requests against the host reports settings and
 * looks up reports under a lazily cached report root container. It also prunes configurations of
 * links to reports the current user may not browse. Guards throw ActionNotAllowedException, a
 * missing report becomes a 404 WebApiException, and a null argument becomes a 400.
 * BrowsableReportPredicate decides which linked or related reports stay, and one predicate
 * instance loads its allowed-id set at most once.
 */
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Reports.Api;

using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi.Reports;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using System;
using System.Net;

public abstract class ReportsBaseRequestHandler
{
    private readonly IDirectoryObjectProvider objectProvider;
    private readonly IHostAppOperationsSettings hostAppSettings;
    private IDirectoryObject? reportRootContainer;

    protected ReportsBaseRequestHandler(IDirectoryObjectProvider objectProvider,
        IHostAppOperationsSettings hostAppSettings)
    {
        this.objectProvider = objectProvider;
        this.hostAppSettings = hostAppSettings;
    }

    protected IHostAppOperationsSettings HostAppSettings => hostAppSettings;

    /// <summary>
    /// Fetched on first access and cached per handler instance; the predicate also reads it through
    /// its owner.
    /// </summary>
    protected IDirectoryObject ReportRootContainer => reportRootContainer ??=
        objectProvider.GetWellKnownObject(Models.WellKnownDirectoryObject.ReportRoot);

    private IReportQueries ReportQueries => ReportRootContainer.As<IReportQueries>();

    protected static void EnsureThatNotNull(object? value, string name)
    {
        if (value == null)
        {
            // Uses the standard ArgumentNullException message for the given name, but reports it
            // as HTTP 400 instead of throwing the argument exception itself.
            throw new WebApiException(new ArgumentNullException(name).Message,
                HttpStatusCode.BadRequest);
        }
    }

    protected void EnsureReportGenerationAllowed(Guid reportId)
    {
        if (!HostAppSettings.ReportsSettings.IsReportGenerationAllowed(reportId))
        {
            throw new ActionNotAllowedException();
        }
    }

    protected void EnsureOverviewsEnabled()
    {
        if (!HostAppSettings.ReportsSettings.ShowOverviewsEnabled)
        {
            throw new ActionNotAllowedException();
        }
    }

    protected void EnsureOverviewGenerationAllowed(Guid overviewId)
    {
        if (!HostAppSettings.ReportsSettings.IsOverviewAllowed(overviewId))
        {
            throw new ActionNotAllowedException();
        }
    }

    protected IReport GetReport(Guid reportId)
    {
        try
        {
            return ReportQueries.GetReport(reportId);
        }
        catch (DirectoryObjectNotFoundException x)
        {
            // A not-found error from the directory becomes HTTP 404 with the same message.
            throw new WebApiException(x.Message, HttpStatusCode.NotFound);
        }
    }

    protected ReportConfigurationDto GetConfiguration(IReport report,
        bool resolveValRefs, BrowsableReportPredicate? browsableReportPredicate)
    {
        if (report == null)
        {
            throw new ArgumentNullException(nameof(report));
        }

        ReportConfigurationDto result = report.GetConfiguration().ToDto(resolveValRefs);
        // When no predicate is passed, one is created here and used for both the chart and the
        // related reports, so its allowed-id set is loaded at most once for the whole
        // configuration.
        BrowsableReportPredicate activePredicate = browsableReportPredicate ?? new (this);

        ReportChartInfo? chart = result.Chart;
        if (result.Chart != null)
        {
            result.Chart = RemoveNotBrowsableReports(chart!, activePredicate);
        }

        List<ReportInfoDto> relatedReports = new (result.RelatedReports.Length);
        foreach (ReportInfoDto relatedReport in result.RelatedReports)
        {
            if (activePredicate.IsMatch(relatedReport))
            {
                relatedReports.Add(relatedReport);
            }
        }

        // The array is replaced only when something was dropped. For example, four related reports
        // with one disallowed become a new array of three, while four allowed ones keep the
        // original array.
        if (relatedReports.Count != result.RelatedReports.Length)
        {
            result.RelatedReports = relatedReports.ToArray();
        }

        return result;
    }

    protected static ReportChartInfo RemoveNotBrowsableReports(ReportChartInfo chart,
        BrowsableReportPredicate predicate)
    {
        if (chart == null)
        {
            throw new ArgumentNullException(nameof(chart));
        }

        if (predicate == null)
        {
            throw new ArgumentNullException(nameof(predicate));
        }

        // Only pie and bar charts are cast to the multi-item form and pruned; any other chart type
        // is returned as given.
        if (chart.Type is ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_PIE
            or ADM_REPORTCHARTTYPE_ENUM.ADM_REPORTCHARTTYPE_BAR)
        {
            bool hasChanges = false;

            var multiItemChart = (ReportChartMultiItemInfo)chart;
            var newItems = new ReportChartItemInfo[multiItemChart.Items.Length];

            for (int i = 0; i < multiItemChart.Items.Length; ++i)
            {
                var item = multiItemChart.Items[i];
                if (item.LinkedReport is null)
                {
                    newItems[i] = item;
                    continue;
                }
                else if (predicate.IsMatch(item.LinkedReport))
                {
                    newItems[i] = item;
                    continue;
                }

                hasChanges = true;

                // A disallowed link is cut by copying the label, tooltip and colour into an item
                // with no linked report or arguments, so the item itself stays in the chart.
                newItems[i] = new ReportChartItemInfo(item.Label, item.Tooltip, item.Color,
                    linkedReport: null, linkedReportArguments: null);
            }

            // Without changes the original chart instance is returned; with any change, a new
            // chart carries the same type, colour and total-count flag.
            if (hasChanges)
            {
                return new ReportChartMultiItemInfo(chart.Type, chart.Color,
                    multiItemChart.DisplayTotalCount, newItems);
            }
        }

        return chart;
    }

    /// <summary>
    /// Decides whether a report may be shown as a link. The report must not be disabled, must pass
    /// the host browse setting, and must be among the ids the report root container lists as
    /// allowed.
    /// </summary>
    protected class BrowsableReportPredicate
    {
        private readonly ReportsBaseRequestHandler owner;
        private HashSet<Guid>? allowedReportIds;

        public BrowsableReportPredicate(ReportsBaseRequestHandler owner)
        {
            this.owner = owner;
        }

        public bool IsMatch(ReportInfoDto reportInfo)
        {
            if (reportInfo == null)
            {
                throw new ArgumentNullException(nameof(reportInfo));
            }

            if (reportInfo.Disabled)
            {
                return false;
            }

            if (!owner.HostAppSettings.ReportsSettings.IsReportBrowseAllowed(reportInfo.Id))
            {
                return false;
            }

            // The allowed-id set is loaded on the first report that passes the cheaper checks,
            // then reused for the life of this predicate.
            if (allowedReportIds == null)
            {
                var container = owner.ReportRootContainer.As<IAllowedReportOps>();
                allowedReportIds = container.GetAllowedReportIds();
            }

            return allowedReportIds.Contains(reportInfo.Id);
        }
    }
}
