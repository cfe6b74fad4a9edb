/*
 * Schedules the pending approval requests warning task, giving the base class a zero span and a
 * five-minute span, with the first poll five minutes after this property is read. Regular polls
 * come every 120 minutes. After each run, if the warning notice is on the board, an extra poll is
 * started five minutes later.
 */
using System;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ApprovalRequests
{
    internal class PendingApprovalRequestsWarningTaskManagerClient : SingleTaskManagerClient
    {
        const int updateIntervalWarningNotRegisteredMin = 120;
        const int updateIntervalWarningRegisteredMin = 5;

        public PendingApprovalRequestsWarningTaskManagerClient()
            : base(TimeSpan.Zero, TimeSpan.FromMinutes(updateIntervalWarningRegisteredMin))
        {
        }

        public override DateTime FirstPollDateTime
        {
            get { return System.DateTime.Now.AddMinutes(updateIntervalWarningRegisteredMin); }
        }

        public override void NotifyTaskIsExecuted(ITask task)
        {
            base.NotifyTaskIsExecuted(task);

            int warningIndex = AdmServiceNoticeBoardManager.GetInstance().GetNoticeIndex(
                PendingApprovalRequestsWarningTask.PendingRequestsWarningNoticeId);
            // A negative index means no warning is shown, so the regular 120-minute schedule
            // applies.
            if (warningIndex >= 0)
            {
                InitiateUnexpectedPoll(TimeSpan.FromMinutes(updateIntervalWarningRegisteredMin));
            }

        }

        protected override ITask CreateTask()
        {
            return new PendingApprovalRequestsWarningTask();
        }

        protected override System.TimeSpan CalculateNextPollTimeSpan()
        {
            return TimeSpan.FromMinutes(updateIntervalWarningNotRegisteredMin);
        }
    }
}
