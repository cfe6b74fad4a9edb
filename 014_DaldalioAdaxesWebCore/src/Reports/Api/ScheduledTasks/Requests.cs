/*
 * Request models for reading one report's schedule and for listing scheduled tasks, optionally
 * only those open to self-scheduling.
 */
namespace Daldalio.Adaxes.Web.Core.Reports.Api.ScheduledTasks;

using MediatR;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Reports.Dto;
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

public class GetReportScheduleRequest : IRequest<ReportScheduleDto>
{
    [Required]
    public Guid ReportId { get; set; }
}

public class GetScheduledTasksRequest : IRequest<IList<ReportScheduledTaskDto>>
{
    public bool SelfScheduleOnly { get; set; }
}
