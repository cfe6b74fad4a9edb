/*
 * Wraps a scheduled report task and exposes its id, name, recurrence type and self-scheduling
 * flag. It also offers asynchronous operations that schedule and unschedule report data for the
 * current user. CreateReportData returns the IAdmScheduledReportData type that
 * ScheduleForCurrentUser accepts. RescheduleFrom takes another task wrapper and a data Guid.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Reports
{
    public interface IAdmReportScheduledTaskWrapper : IAdmTopWrapper
    {
        string TaskID { get; }
        bool AllowForSelfScheduling { get; }
        string TaskName { get; }
        ADM_RECURRENCEPATTERNTYPE_ENUM RecurrenceType { get; }

        Task<OperationResult> ScheduleForCurrentUser(IAdmScheduledReportData reportData);
        Task<OperationResult> UnscheduleForCurrentUser(IAdmScheduledReportData scheduleDataArg);

        IAdmScheduledReportData CreateReportData();
        IAdmScheduledReportData[] GetReportsScheduledForCurrentUser();
        Task<OperationResult> RescheduleFrom(IAdmReportScheduledTaskWrapper fromTask, Guid dataId);
    }
}
