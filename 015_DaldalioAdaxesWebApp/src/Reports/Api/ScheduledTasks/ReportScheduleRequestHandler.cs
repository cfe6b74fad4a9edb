/*
 * Handles four MediatR requests about report scheduling for the current user: reading a report's
 * schedule, scheduling it on a task, removing the user's own schedule, and listing the scheduled
 * tasks. Every handler first requires reports and report self-scheduling to be enabled in the host
 * settings. The three that act on one report also require generation of that report to be allowed.
 * Task and report lookups go through queries taken from the shared context's report root
 * container. Scheduling and unscheduling finish by re-reading the report's schedule, so the
 * response reflects the state after the change.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.ComponentModel.DataAnnotations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.App.Reports.Dto;

namespace Daldalio.Adaxes.Web.App.Reports.Api.ScheduledTasks;

public class GetReportScheduleRequest : IRequest<ReportScheduleDto>
{
	[Required]
	public Guid ReportId { get; set; }
}

public class ScheduleReportRequest : IRequest<ReportScheduleDto>
{
	[Required]
	public Guid ReportId { get; set; }

	[Required]
	public Guid TaskId { get; set; }

	[Required]
	public ReportScheduleDataDto Data { get; set; } = null!;
}

public class UnscheduleReportRequest : IRequest<ReportUnscheduleResultDto>
{
	public Guid ReportId { get; set; }
}

public class GetScheduledTasksRequest : IRequest<IList<ReportScheduledTaskDto>>
{
	public bool SelfScheduleOnly { get; set; }
}

/// <summary>
/// Registers this one class as the handler for all four request types, each built around the shared
/// context.
/// </summary>
[ServiceRegistration(typeof(IRequestHandler<GetReportScheduleRequest, ReportScheduleDto>))]
[ServiceRegistration(typeof(IRequestHandler<ScheduleReportRequest, ReportScheduleDto>))]
[ServiceRegistration(typeof(IRequestHandler<UnscheduleReportRequest, ReportUnscheduleResultDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetScheduledTasksRequest, IList<ReportScheduledTaskDto>>))]
public class ReportScheduleRequestHandler : IRequestHandler<GetReportScheduleRequest, ReportScheduleDto>,
	IRequestHandler<ScheduleReportRequest, ReportScheduleDto>, IRequestHandler<UnscheduleReportRequest, ReportUnscheduleResultDto>,
	IRequestHandler<GetScheduledTasksRequest, IList<ReportScheduledTaskDto>>
{
	private ReportRequestHandlerContext context;

	public ReportScheduleRequestHandler(ReportRequestHandlerContext context)
	{
		this.context = context;
	}

	/// <summary>
	/// Both guards run before any directory query, so a disabled feature or a report the user may
	/// not generate fails with ActionNotAllowedException without touching scheduled tasks.
	/// </summary>
	public Task<ReportScheduleDto> Handle(GetReportScheduleRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));

		EnsureReportSchedulingEnabled();
		EnsureReportGenerationAllowed(request.ReportId);

		return GetReportScheduleAsync(request.ReportId);
	}

	public async Task<ReportScheduleDto> Handle(ScheduleReportRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));

		EnsureReportSchedulingEnabled();
		EnsureReportGenerationAllowed(request.ReportId);

		var queries = GetScheduledTaskQueries();
		var task = await queries.GetScheduledTaskAsync(request.TaskId);

		// Only tasks flagged for self-scheduling may take a user's own schedule; any other task
		// fails the request with a localized message naming the task.
		if (!task.AllowForSelfScheduling)
		{
			throw new InvalidRequestException(string.Format(CultureInfo.CurrentCulture,
				context.ResourceProvider.GetString("Reports.ErrorScheduledTaskNotSelfSchedulingTemplate_Srv"), task.TaskName));
		}

		var reportQueries = context.ReportRootContainer.As<IReportQueries>();
		var report = reportQueries.GetReport(request.ReportId);

		
		// The task creates the scheduling data itself; the data is bound to the report and filled
		// from the request DTO before the task schedules it for the current user.
		var data = task.CreateData();
		data.Report = report;
		data.FromDto(request.Data);
		
		task.ScheduleForCurrentUser(data);

		return await GetReportScheduleAsync(request.ReportId);
	}

	public async Task<ReportUnscheduleResultDto> Handle(UnscheduleReportRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));

		EnsureReportSchedulingEnabled();
		EnsureReportGenerationAllowed(request.ReportId);

		var queries = GetScheduledTaskQueries();
		var tasks = await queries.GetScheduledTasksAsync();

		var result = new ReportUnscheduleResultDto();

		// Removes at most one entry: the first self-scheduled entry for the report found across
		// tasks in query order. The inner break ends that task's scan, and the check below ends
		// the outer loop. If none is found, Unscheduled stays null and only CurrentSchedule is
		// filled.
		foreach (var task in tasks)
		{
			var taskId = task.TaskId;
			var scheduledDatas = task.GetReportsScheduledForCurrentUser();

			foreach (var scheduledData in scheduledDatas)
			{
				if (!scheduledData.SelfScheduled)
				{
					continue;
				}

				if (request.ReportId == scheduledData.Report.GetObjectGuid())
				{
					task.UnscheduleForCurrentUser(scheduledData);
					result.Unscheduled = new UnscheduledReportDataDto
					{
						TaskId = taskId,
						Data = ToDataDto(scheduledData)
					};

					break;
				}
			}

			if (result.Unscheduled != null)
			{
				break;
			}
		}

		result.CurrentSchedule = await GetReportScheduleAsync(request.ReportId);

		return result;
	}

	public async Task<IList<ReportScheduledTaskDto>> Handle(GetScheduledTasksRequest request, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNull(request, nameof(request));

		EnsureReportSchedulingEnabled();

		var queries = GetScheduledTaskQueries();
		var tasks = await queries.GetScheduledTasksAsync();

		var result = new List<ReportScheduledTaskDto>(tasks.Length);
		foreach (var task in tasks)
		{
			// With SelfScheduleOnly set, tasks that do not allow self-scheduling are left out;
			// otherwise every task is listed.
			if (request.SelfScheduleOnly
				&& !task.AllowForSelfScheduling)
				continue;

			var taskDto = new ReportScheduledTaskDto
			{
				Id = task.TaskId,
				DisplayName = task.TaskName,
				RecurrenceType = task.RecurrenceType
			};

			result.Add(taskDto);
		}

		// Orders tasks by RecurrenceType; List.Sort is not stable, so tasks with the same
		// recurrence type can come out in any relative order.
		result.Sort((task1, task2) => task1.RecurrenceType.CompareTo(task2.RecurrenceType));

		return result;
	}

	#region Internals
	private void EnsureReportSchedulingEnabled()
	{
		// Both the reports switch and the self-scheduling switch must be on; if either is off, the
		// call throws ActionNotAllowedException.
		if (!context.HostAppOperationsSettings.ReportsEnabled
			|| !context.HostAppOperationsSettings.ReportsSettings.IsReportSelfSchedulingEnabled)
			throw new ActionNotAllowedException();
	}

	private void EnsureReportGenerationAllowed(Guid reportId)
	{
		if (!context.HostAppOperationsSettings.ReportsSettings.IsReportGenerationAllowed(reportId))
			throw new ActionNotAllowedException();
	}

	/// <summary>
	/// Adds one entry per scheduled item that targets the report, so a task holding two such items
	/// appears twice. For example, if one task has a self-scheduled item for the report and another
	/// has an item that is not self-scheduled, both tasks appear in Tasks. SelfScheduled then
	/// describes the first self-scheduled item met.
	/// </summary>
	private async Task<ReportScheduleDto> GetReportScheduleAsync(Guid reportId)
	{
		var queries = GetScheduledTaskQueries();
		var tasks = await queries.GetScheduledTasksAsync();


		var result = new List<ReportScheduledTaskDto>(tasks.Length);
		SelfScheduledReportInfoDto? selfSchedule = null;
		foreach (var task in tasks)
		{
			var taskId = task.TaskId;
			var scheduledDatas = task.GetReportsScheduledForCurrentUser();

			foreach (var scheduledData in scheduledDatas)
			{
				if (reportId != scheduledData.Report.GetObjectGuid())
					continue;

				result.Add(new ReportScheduledTaskDto
				{
					Id = taskId,
					DisplayName = task.TaskName,
					RecurrenceType = task.RecurrenceType
				});

				if (null == selfSchedule && scheduledData.SelfScheduled)
				{
					selfSchedule = new SelfScheduledReportInfoDto
					{
						TaskId = taskId,
						Data = ToDataDto(scheduledData)
					};
				}
			}
		}

		result.Sort((task1, task2) => task1.RecurrenceType.CompareTo(task2.RecurrenceType));

		var scheduleInfo = new ReportScheduleDto
		{
			ReportId = reportId,
			Tasks = result.ToArray(),
			SelfScheduled = selfSchedule
		};

		return scheduleInfo;
	}

	private static ReportScheduleDataDto ToDataDto(IScheduledReportData data)
	{
		return data.ToDto();
	}

	private IReportScheduledTaskQueries GetScheduledTaskQueries()
	{
		var obj = context.ReportRootContainer;
		return obj.As<IReportScheduledTaskQueries>();
	}
	#endregion
}
