/*
 * Declares report and overview restrictions: per-item checks by Guid, filters that return a group,
 * and switches for showing, pinning and self-scheduling reports.
 */
using System;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;

namespace Daldalio.Adaxes.Web.Core.Common.Settings
{
    /// <summary>
    /// Represents restrictions for the report settings.
    /// </summary>
    public interface IConfigurationRestrictorReportsSettings
    {
        bool IsOverviewAllowed(Guid overviewId);

        bool IsReportGenerationAllowed(Guid reportId);

        bool IsReportBrowseAllowed(Guid reportId);

        /// <summary>
        /// Use the returned group, because the filtered result is handed back as the return value.
        /// </summary>
        ReportItemsGroup<ReportOverviewInfo> FilterOverviews(ReportItemsGroup<ReportOverviewInfo> overviews);

        ReportItemsGroup<ReportInfoDto> FilterReports(ReportItemsGroup<ReportInfoDto> reports);
        
        bool ShowOverviewsEnabled { get; }

        bool ShowReportsEnabled { get; }

        bool PinningOfReportsEnabled { get; }

        bool IsReportSelfSchedulingEnabled { get; }
    }
}
