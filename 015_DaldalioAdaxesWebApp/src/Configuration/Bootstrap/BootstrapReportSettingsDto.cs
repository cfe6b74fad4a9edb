/*
 * Flags sent to the client saying whether reports are on overall and which report areas are
 * enabled.
 */
namespace Daldalio.Adaxes.Web.App.Configuration.Bootstrap;

public class BootstrapReportSettingsDto
{
    public bool Enabled { get; set; }

    public bool Overviews { get; set; }

    public bool Reports { get; set; }

    public bool ScheduledReports { get; set; }

    public bool RecentReports { get; set; }

    public bool SelfScheduling { get; set; }

    public bool PinnedReports { get; set; }
}
