/*
 * Implements the reports restriction settings for the Configurator by granting everything: every
 * allow check returns true for any id, both filters return the group they were given, and every
 * feature flag is true. No state is held, so results never depend on the arguments or on call
 * order.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.Common.Settings;

namespace Daldalio.Adaxes.Web.Configurator.AccessControl;

/// <summary>
/// Implementation for Configurator that does not restricts anything
/// </summary>
public class ConfiguratorConfigurationRestrictorReportsSettings : IConfigurationRestrictorReportsSettings
{
    public bool IsOverviewAllowed(Guid overviewId)
    {
        return true;
    }

    public bool IsReportBrowseAllowed(Guid reportId)
    {
        return true;
    }

    public bool IsReportGenerationAllowed(Guid reportId)
    {
        return true;
    }

    /// <summary>
    /// The same instance is returned, so a caller changing the result also changes the argument,
    /// and a null argument comes back as null.
    /// </summary>
    public ReportItemsGroup<ReportOverviewInfo> FilterOverviews(ReportItemsGroup<ReportOverviewInfo> overviews)
    {
        return overviews;
    }

    public ReportItemsGroup<Models.WebApp.ReportInfoDto> FilterReports(
        ReportItemsGroup<Models.WebApp.ReportInfoDto> reports)
    {
        return reports;
    }

    public bool ShowOverviewsEnabled => true;

    public bool ShowReportsEnabled => true;

    public bool PinningOfReportsEnabled => true;

    public bool IsReportSelfSchedulingEnabled => true;
}
