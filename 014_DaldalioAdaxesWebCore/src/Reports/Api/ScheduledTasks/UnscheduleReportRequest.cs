/*
 * Request naming the report whose self-scheduled entry for the current user is removed.
 */
namespace Daldalio.Adaxes.Web.Core.Reports.Api.ScheduledTasks;

using MediatR;
using Daldalio.Adaxes.Web.Core.Reports.Dto;
using System;

public class UnscheduleReportRequest : IRequest<ReportUnscheduleResultDto>
{
    public Guid ReportId { get; set; }
}
