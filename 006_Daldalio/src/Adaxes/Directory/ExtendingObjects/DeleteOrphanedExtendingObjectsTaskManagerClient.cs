/*
 * Schedules the orphaned extending object cleanup task with a fixed 180-day orphan lifetime. Each
 * poll hands back one new task only when every managed domain reports that it is operating;
 * otherwise it returns no task and waits for the next poll.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.ExtendingObjects
{
    internal class DeleteOrphanedExtendingObjectsTaskManagerClient : TaskManagerClient
    {
        private readonly TimeSpan orphanedObjectLifetime = TimeSpan.FromDays(180);

        public override DateTime FirstPollDateTime => GetNextPollDate();

        public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
        {
            nextPollTimeSpan = GetNextPollDate().Subtract(DateTime.Now);
            
            if (AreAllManagedDomainsOperating())
            {
                return new ITask[] { new DeleteOrphanedExtendingObjectsTask(orphanedObjectLifetime) };
            }

            return Array.Empty<ITask>();
        }

        public override void NotifyTaskIsExecuted(ITask task)
        {
        }

        /// <summary>
        /// With a lifetime over one day, the next poll is 25 hours after today's midnight, that is
        /// 01:00 tomorrow. Shorter lifetimes poll again after now plus the lifetime.
        /// </summary>
        private DateTime GetNextPollDate()
        {
            if (orphanedObjectLifetime.TotalDays > 1)
            {
                return DateTime.Today.AddHours(25);
            }

            return DateTime.Now.Add(orphanedObjectLifetime);
        }

        /// <summary>
        /// Returns false as soon as any managed domain is not operating, and true when there are no
        /// managed domains at all.
        /// </summary>
        private static bool AreAllManagedDomainsOperating()
        {
            foreach (ManagedDomain managedDomain in ManagedDomainServices.AllManagedDomains)
            {
                if (!managedDomain.Status.IsOperating)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
