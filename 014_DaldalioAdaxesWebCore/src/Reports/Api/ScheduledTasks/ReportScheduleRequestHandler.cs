/*
 * Serves self-scheduling of reports for the current user: reading a report's schedule, adding it
 * to a scheduled task, removing the user's self-scheduled entry, and listing scheduled tasks.
 * Every handler first checks that reports and self-scheduling are enabled, and the per-report
 * handlers also check that generation of that report is allowed. Task data comes from the report
 * root container held by the shared ReportRequestHandlerContext. The schedule and unschedule
 * handlers finish by rebuilding the report's schedule through GetReportScheduleAsync, so callers
 * get the state after the change.
 */
namespace Daldalio.Adaxes.Web.Core.Reports.Api.ScheduledTasks;

using MediatR;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Reports.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

[ServiceRegistration(typeof(IRequestHandler<GetReportScheduleRequest, ReportScheduleDto>))]
[ServiceRegistration(typeof(IRequestHandler<ScheduleReportRequest, ReportScheduleDto>))]
[ServiceRegistration(typeof(IRequestHandler<UnscheduleReportRequest, ReportUnscheduleResultDto>))]
[ServiceRegistration(typeof(IRequestHandler<GetScheduledTasksRequest, IList<ReportScheduledTaskDto>>))]
public class ReportScheduleRequestHandler :
    IRequestHandler<GetReportScheduleRequest, ReportScheduleDto>,
    IRequestHandler<ScheduleReportRequest, ReportScheduleDto>,
    IRequestHandler<UnscheduleReportRequest, ReportUnscheduleResultDto>,
    IRequestHandler<GetScheduledTasksRequest, IList<ReportScheduledTaskDto>>
{
    private ReportRequestHandlerContext context;

    public ReportScheduleRequestHandler(ReportRequestHandlerContext context)
    {
        this.context = context;
    }

    /// <summary>
    /// This method is not async, so the guard exceptions are thrown straight from Handle rather
    /// than stored in the returned task.
    /// </summary>
    public Task<ReportScheduleDto> Handle(GetReportScheduleRequest request,
        CancellationToken cancellationToken)
    {
        request.ThrowIfNull(nameof(request));
        EnsureReportSchedulingEnabled();
        EnsureReportGenerationAllowed(request.ReportId);

        return GetReportScheduleAsync(request.ReportId);
    }

    public async Task<ReportScheduleDto> Handle(ScheduleReportRequest request,
        CancellationToken cancellationToken)
    {
        request.ThrowIfNull(nameof(request));
        EnsureReportSchedulingEnabled();
        EnsureReportGenerationAllowed(request.ReportId);

        IReportScheduledTask task = await GetScheduledTaskQueries()
            .GetScheduledTaskAsync(request.TaskId);

        // Tasks not open to self-scheduling are refused with a localized message that names the
        // task.
        if (!task.AllowForSelfScheduling)
        {
            throw new InvalidRequestException(String.Format(CultureInfo.CurrentCulture,
                context.ResourceProvider.GetString("Reports.ErrorScheduledTaskNotSelfSchedulingTemplate_Srv"),
                task.TaskName));
        }

        IReport report = context.ReportRootContainer.As<IReportQueries>()
            .GetReport(request.ReportId);

        // The report is attached to the new data before the request's DTO values are copied onto
        // it, and only then is the data scheduled for the current user.
        IScheduledReportData data = task.CreateData();
        data.Report = report;
        data.FromDto(request.Data);

        task.ScheduleForCurrentUser(data);

        // Reads the schedule again after the change, so the response reflects the stored state
        // rather than the request.
        return await GetReportScheduleAsync(request.ReportId);
    }

    public async Task<ReportUnscheduleResultDto> Handle(UnscheduleReportRequest request,
        CancellationToken cancellationToken)
    {
        request.ThrowIfNull(nameof(request));
        EnsureReportSchedulingEnabled();
        EnsureReportGenerationAllowed(request.ReportId);

        IReportScheduledTask[] tasks = await GetScheduledTaskQueries()
            .GetScheduledTasksAsync();

        var result = new ReportUnscheduleResultDto();

        foreach (IReportScheduledTask task in tasks)
        {
            Guid taskId = task.TaskId;
            // Only self-scheduled entries for the requested report are removed, and only the first
            // match: the inner break ends this task and the check below ends the outer loop.
            foreach (IScheduledReportData data in task.GetReportsScheduledForCurrentUser())
            {
                if (!data.SelfScheduled)
                {
                    continue;
                }

                if (!request.ReportId.Equals(data.Report.GetObjectGuid()))
                {
                    continue;
                }

                task.UnscheduleForCurrentUser(data);

                // Unscheduled stays null when no self-scheduled entry matched, yet CurrentSchedule
                // is still filled below.
                result.Unscheduled = new UnscheduledReportDataDto()
                {
                    TaskId = taskId,
                    Data = ToDataDto(data)
                };

                break;
            }

            if (result.Unscheduled != null)
            {
                break;
            }
        }

        result.CurrentSchedule = await GetReportScheduleAsync(request.ReportId);

        return result;
    }

    public async Task<IList<ReportScheduledTaskDto>> Handle(GetScheduledTasksRequest request,
        CancellationToken cancellationToken)
    {
        request.ThrowIfNull(nameof(request));
        EnsureReportSchedulingEnabled();

        IReportScheduledTask[] tasks = await GetScheduledTaskQueries()
            .GetScheduledTasksAsync();

        var result = new List<ReportScheduledTaskDto>(tasks.Length);
        foreach (IReportScheduledTask task in tasks)
        {
            // With SelfScheduleOnly set, tasks that do not allow self-scheduling are left out;
            // otherwise every task is listed.
            if (request.SelfScheduleOnly && !task.AllowForSelfScheduling)
            {
                continue;
            }

            var entry = new ReportScheduledTaskDto()
            {
                Id = task.TaskId,
                DisplayName = task.TaskName,
                RecurrenceType = task.RecurrenceType
            };

            result.Add(entry);
        }

        // List.Sort is not stable, so tasks with equal recurrence types may come back in any
        // relative order.
        result.Sort((task1, task2) => task1.RecurrenceType.CompareTo(task2.RecurrenceType));

        return result;
    }

    private void EnsureReportSchedulingEnabled()
    {
        // Both the global reports switch and the self-scheduling switch must be on.
        if (!context.HostAppOperationsSettings.ReportsEnabled ||
                !context.HostAppOperationsSettings.ReportsSettings.IsReportSelfSchedulingEnabled)
        {
            throw new ActionNotAllowedException();
        }
    }

    private void EnsureReportGenerationAllowed(Guid reportId)
    {
        if (!context.HostAppOperationsSettings.ReportsSettings.IsReportGenerationAllowed(reportId))
        {
            throw new ActionNotAllowedException();
        }
    }

    private async Task<ReportScheduleDto> GetReportScheduleAsync(Guid reportId)
    {
        IReportScheduledTask[] tasks = await GetScheduledTaskQueries()
            .GetScheduledTasksAsync();

        var resultTasks = new List<ReportScheduledTaskDto>(tasks.Length);
        SelfScheduledReportInfoDto? selfScheduled = null;

        foreach (IReportScheduledTask task in tasks)
        {
            Guid taskId = task.TaskId;
            foreach (IScheduledReportData data in task.GetReportsScheduledForCurrentUser())
            {
                // Every entry of the current user for this report adds a task row, including
                // entries that are not self-scheduled, so a task holding two entries for the
                // report appears twice.
                if (!reportId.Equals(data.Report.GetObjectGuid()))
                {
                    continue;
                }

                resultTasks.Add(new ReportScheduledTaskDto()
                {
                    Id = taskId,
                    DisplayName = task.TaskName,
                    RecurrenceType = task.RecurrenceType
                });

                // Only the first self-scheduled entry met in task order is reported as
                // SelfScheduled.
                if (selfScheduled == null && data.SelfScheduled)
                {
                    selfScheduled = new SelfScheduledReportInfoDto()
                    {
                        TaskId = taskId,
                        Data = ToDataDto(data)
                    };
                }
            }
        }

        resultTasks.Sort((task1, task2) => task1.RecurrenceType.CompareTo(task2.RecurrenceType));

        return new ReportScheduleDto()
        {
            ReportId = reportId,
            Tasks = resultTasks.ToArray(),
            SelfScheduled = selfScheduled
        };
    }

    private static ReportScheduleDataDto ToDataDto(IScheduledReportData data)
    {
        return data.ToDto();
    }

    /// <summary>
    /// Goes through the context's cached root container, so every call in this handler uses the
    /// same directory object.
    /// </summary>
    private IReportScheduledTaskQueries GetScheduledTaskQueries()
    {
        return context.ReportRootContainer.As<IReportScheduledTaskQueries>();
    }
}
