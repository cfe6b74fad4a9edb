/*
 * Decides whether a user may schedule or unschedule a report for themselves. Preprocess denies the
 * command unless the target is a scheduled report task and the schedule data, when present, is
 * marked self-scheduled. Unscheduling stops there, while scheduling also needs the task to allow
 * self-scheduling and the user to be allowed to generate the report.
 */
using System;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop.Adsi.Reports.Schedule;


namespace Daldalio.Adaxes.AccessControl
{
    /// <summary>
    /// Checks access for ReportSelfScheduleAction and UndoReportSelfScheduleAction requests.
    /// </summary>
    public class SelfScheduleReportActionChecker : BaseCommandChecker
    {
        /// <inheritdoc/>
        protected override bool CanCheck(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }


            return command.Action is IAdmSelfScheduleReportAction;
        }


        /// <inheritdoc/>
        protected override void Postprocess(ICommand command)
        {
        }


        /// <inheritdoc/>
        protected override void Preprocess(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }


            var scheduledReportTask = command.TargetObject as IAdmReportScheduledTask;
            if (scheduledReportTask == null)
            {
                FailCommandWithAccessDenied(command);
                return;
            }


            var action = (IAdmSelfScheduleReportAction)command.Action;
            var scheduleData = action.ScheduleData;

            // Null schedule data passes this check.
            if (scheduleData != null && !scheduleData.SelfScheduled)
            {
                FailCommandWithAccessDenied(command);
                return;
            }


            // Unscheduling skips the task and report checks below.
            if (action.Unschedule)
            {
                return;
            }


            if (!scheduledReportTask.AllowForSelfScheduling)
            {
                FailCommandWithAccessDenied(command);
                return;
            }


            var report = Daldalio.Adaxes.Adsi.Utils.AdsiHelper.GetPipelined(
                scheduleData.Report, false);

            // The report is fetched through the pipeline, and its categories are checked against
            // the caller's access token.
            if (!GenerateReportActionChecker.IsGenerationAllowed(
                report.Categories, command.ClientContext.AccessToken))
            {
                FailCommandWithAccessDenied(command);
            }
        }
    }
}
