namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

/// <summary>Reports settings.</summary>
public class ReportsSettingsDto
{
    /// <summary>Gets or sets a value indicating whether magic lists are available.</summary>
    public bool Overviews { get; set; }

    /// <summary>Gets or sets magic listing visibility mode.</summary>
    public ReportVisibilityMode? OverviewsMode { get; set; }

    /// <summary>Gets or sets specific magic lists.</summary>
    public Guid[] SpecificOverviews { get; set; }

    /// <summary>Gets or sets a value indicating whether reports are available.</summary>
    public bool Reports { get; set; }

    /// <summary>Gets or sets report visibility mode.</summary>
    public ReportVisibilityMode? ReportsMode { get; set; }

    /// <summary>Gets or sets specific reports.</summary>
    public Guid[] SpecificReports { get; set; }

    /// <summary>Gets or sets a value indicating whether scheduled reports and the "My scheduled reports" box are displayed.</summary>
    public bool ScheduledReports { get; set; }

    /// <summary>Gets or sets a value indicating whether recently used reports or magic list items are displayed.</summary>
    public bool RecentReports { get; set; }

    /// <summary>Gets or sets a value indicating whether user may edit own scheduled reports and select other report recipients.</summary>
    public bool SelfScheduling { get; set; }

    /// <summary>Gets or sets a value indicating whether the user may pin reports to the Pinned reports box.</summary>
    public bool PinnedReports { get; set; }
}
