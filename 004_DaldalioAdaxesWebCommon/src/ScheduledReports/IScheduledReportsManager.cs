/*
 * Manages report schedules asynchronously. It fills list items through a builder, lists all
 * scheduled tasks or only those for one report, and schedules or unschedules a report in a task.
 * Unscheduling identifies the entry by task, report and report-data Guids, while scheduling takes
 * a ScheduleReportModel in place of a data id.
 */
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Common.Core;
using System;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.ScheduledReports
{
    public interface IScheduledReportsManager
    {
        /// <summary>
        /// Fills the the passed list items with reporting service specific list
        /// item properties.
        /// </summary>
        /// <returns>Asyhchronous task.</returns>
        Task InitListItems(IAdmListItemsBuilderWrapper listItemsBuilder);

        Task<ScheduledTask[]> GetScheduledTasks();

        Task<ReportScheduledTask[]> GetScheduledTasksForReport(Guid reportId);

        Task<OperationResult> UnscheduleReport(Guid scheduledReportTaskId, Guid reportId, Guid reportDataId);

        Task<OperationResult> ScheduleReport(Guid scheduledReportTaskId, Guid reportId, ScheduleReportModel scheduleReportModel);
    }
}
