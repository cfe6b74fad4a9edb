using Daldalio.Adaxes.Models.ServiceConfiguration.Reports;
using Daldalio.Adaxes.Models.WebApp;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;

/// <summary>
/// Represents a pinned report.
/// </summary>
public class PinnedReportDto
{
    /// <summary>
    /// Gets or sets the report.
    /// </summary>
    public Daldalio.Adaxes.Models.ServiceConfiguration.Reports.ReportDto Report { get; set; }

    /// <summary>
    /// Gets or sets the predefined argument values used when generating the report.
    /// </summary>
    public ReportArgumentsDto Arguments { get; set; }

    /// <summary>
    /// Gets or sets the name displayed on the quick access menu entry.
    /// </summary>
    public string DisplayName { get; set; }
}
