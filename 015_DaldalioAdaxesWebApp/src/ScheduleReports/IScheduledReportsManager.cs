/*
 * Declares an asynchronous contract for reading scheduled report tasks, either all of them or
 * those for one report, and for scheduling or unscheduling a report, with both changes returning
 * an OperationResult.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.ScheduledReports;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.ScheduleReports
{
	public interface IScheduledReportsManager
	{
		Task InitListItems(IListItemsBuilder listItemsBuilder);
		Task<ScheduledTask[]> GetScheduledTasks();
		Task<ReportScheduledTask[]> GetScheduledTasksForReport(Guid reportId);
		Task<OperationResult> UnscheduleReport(Guid scheduledReportTaskId, Guid reportId, Guid reportDataId);
		Task<OperationResult> ScheduleReport(Guid scheduledReportTaskId, Guid reportId, ScheduleReportModel scheduleReportModel);
	}
}
