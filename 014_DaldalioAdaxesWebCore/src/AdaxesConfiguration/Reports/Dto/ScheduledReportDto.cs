using System;
using Daldalio.Adaxes.Models.ServiceConfiguration.Reports;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;

/// <summary>
/// Represents a scheduled report.
/// </summary>
public class ScheduledReportDto : ReportDto
{
    /// <summary>
    /// Gets or sets the schedule settings.
    /// </summary>
    public ReportScheduleDataDto ScheduleData { get; set; }

    /// <summary>
    /// Gets or sets the ID of the scheduled task used to run the report.
    /// </summary>
    public Guid TaskId { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ScheduledReportDto"/> class.
    /// </summary>
    /// <param name="guid">The globally unique identifier of the report.</param>
    /// <param name="dn">The distinguished name of the report.</param>
    /// <param name="scheduleData">The schedule settings.</param>
    /// <param name="taskId">The ID of the scheduled task.</param>
    public ScheduledReportDto(Guid guid, string dn, ReportScheduleDataDto scheduleData, Guid taskId)
        : base(guid, dn)
    {
        // These are plain settable properties, so they can still be replaced after construction;
        // the constructor only sets their first values.
        ScheduleData = scheduleData;
        TaskId = taskId;
    }
}
