/*
 * Serves report scheduling over HTTP: reading a report's schedule, scheduling and unscheduling it,
 * and listing scheduled tasks. Every action hands its bound request to the inherited mediator and
 * returns the handler's result unchanged. The controller keeps no state, and all scheduling logic
 * lives in the handlers. The class attributes limit access to authenticated users on the
 * CommonSignIn configuration type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using MediatR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Configuration;
using Daldalio.Adaxes.Web.Core.Controllers;
using Daldalio.Adaxes.Web.Core.Reports.Api.ScheduledTasks;
using Daldalio.Adaxes.Web.Core.Reports.Dto;

namespace Daldalio.Adaxes.Web.App.Controllers
{
	[Authorize]
	[ConfigurationTypeRestrictFilter(WebInterfaceConfigurationType.CommonSignIn)]
	[Route("api/reportSchedule")]
	[ApiController]
	public class ReportScheduledTasksController: MediatorApiController
	{
		[HttpGet]
		public Task<ReportScheduleDto> GetSchedule(
			[FromQuery] GetReportScheduleRequest request)
		{
			// A null request stops here with ExceptionHelper's error instead of reaching the
			// mediator; the other three actions guard the same way.
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			return Mediator.Send(request);
		}

		[HttpPost("schedule")]
		public Task<ReportScheduleDto> Schedule(ScheduleReportRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			return Mediator.Send(request);
		}

		[HttpPost("unschedule")]
		public Task<ReportUnscheduleResultDto> Unschedule(UnscheduleReportRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			return Mediator.Send(request);
		}

		[HttpGet("tasks")]
		public Task<IList<ReportScheduledTaskDto>> GetTasks(
			[FromQuery] GetScheduledTasksRequest request)
		{
			ExceptionHelper.ThrowIfNull(request, nameof(request));

			return Mediator.Send(request);
		}
	}
}
