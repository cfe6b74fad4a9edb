/*
 * Runs LegacyAdaxesServiceNotifyTask through SingleTaskManagerClient, passing 60 minutes for both
 * base interval arguments and reporting a first poll time 60 minutes after the moment
 * FirstPollDateTime is read.
 */
using System;

namespace Daldalio.Adaxes.Utils
{
    class LegacyAdaxesServiceNotifyTaskManagerClient : SingleTaskManagerClient
    {
        const int updateIntervalNotifyMin = 60;
        public LegacyAdaxesServiceNotifyTaskManagerClient()
            : base(TimeSpan.FromMinutes(updateIntervalNotifyMin), TimeSpan.FromMinutes(updateIntervalNotifyMin))
        {
        }

        public override DateTime FirstPollDateTime
        {
            get
            {
                return DateTime.Now.AddMinutes(updateIntervalNotifyMin);
            }
        }

        protected override ITask CreateTask()
        {
            return new LegacyAdaxesServiceNotifyTask();
        }
    }
}
