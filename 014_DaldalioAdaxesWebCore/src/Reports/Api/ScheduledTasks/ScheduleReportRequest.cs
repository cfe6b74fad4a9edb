/*
 * Request to schedule one report under an existing scheduled task for the current user, with all
 * three values marked required.
 */
namespace Daldalio.Adaxes.Web.Core.Reports.Api.ScheduledTasks;

using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Reports.Dto;
using System;
using System.ComponentModel.DataAnnotations;

public class ScheduleReportRequest : IRequest<ReportScheduleDto>
{
    [Required]
    public Guid ReportId { get; set; }
    [Required]
    public Guid TaskId { get; set; }
    [Required]
    public ReportScheduleDataDto Data { get; set; } = null!;
}
