/*
 * Schedules the approval request maintenance task for 01:00 local time each day.
 * CalculateNextLaunchTime takes today's 01:00, or tomorrow's if that time has passed. Both the
 * first poll and each later interval come from it: at 14:30 the next run is tomorrow at 01:00,
 * 10.5 hours away.
 */
using System;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ApprovalRequests
{
    internal class ApprovalRequestMaintenanceTaskManagerClient : SingleTaskManagerClient
    {
        public ApprovalRequestMaintenanceTaskManagerClient()
            : base(TimeSpan.Zero, TimeSpan.FromMinutes(1))
        {
        }

        public override DateTime FirstPollDateTime
        {
            get
            {
                return CalculateNextLaunchTime(DateTime.Now);
            }
        }

        protected override ITask CreateTask()
        {
            return new ApprovalRequestMaintenanceTask();
        }

        protected override TimeSpan CalculateNextPollTimeSpan()
        {
            DateTime now = DateTime.Now;
            return CalculateNextLaunchTime(now).Subtract(now);
        }

        private static DateTime CalculateNextLaunchTime(DateTime now)
        {
            DateTime time = DateTime.Today.AddHours(1);
            // At exactly 01:00 the time is not less than now, so today's slot is kept and the poll
            // span is zero.
            if (time < now)
            {
                time = time.AddDays(1);
            }

            return time;
        }
    }
}
