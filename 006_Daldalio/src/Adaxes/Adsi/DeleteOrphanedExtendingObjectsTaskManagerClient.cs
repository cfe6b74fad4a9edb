/*
 * Schedules the orphan cleanup task with a fixed 180-day lifetime. Each poll returns one task only
 * when all managed domains report Operating, and otherwise returns none until the next poll.
 */
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Utils;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi
{
	/// <summary>
	/// Task manager client for the <see cref="DeleteOrphanedExtendingObjectsTask"/>.
	/// </summary>
	internal class DeleteOrphanedExtendingObjectsTaskManagerClient : TaskManagerClient
	{
		private readonly TimeSpan orphanedObjectLifetime = TimeSpan.FromDays(180);

		public DeleteOrphanedExtendingObjectsTaskManagerClient()
		{
		}

		public override DateTime FirstPollDateTime => GetNextPollDate();

		public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
		{
			// The wait is measured from now. With the 180-day lifetime, a poll at 14:00 gets a
			// wait of 11 hours, until 01:00 the next day.
			nextPollTimeSpan = GetNextPollDate().Subtract(DateTime.Now);
			// A single managed domain in any status other than Operating skips this run.
			if (AreAllManagedDomainsOperating())
			{
				return new ITask[] { new DeleteOrphanedExtendingObjectsTask(orphanedObjectLifetime) };
			}

			return Array.Empty<ITask>();
		}

		public override void NotifyTaskIsExecuted(ITask task)
		{
		}

		private DateTime GetNextPollDate()
		{
			if (orphanedObjectLifetime.TotalDays > 1)
			{
				// Twenty five hours to take into account the potential 1-hour error 
				// associated with the transition to daylight saving time.
				return DateTime.Today.AddHours(25);
			}

			// For a lifetime of one day or less, the next poll comes one lifetime from now.
			return DateTime.Now.Add(orphanedObjectLifetime);
		}

		private static bool AreAllManagedDomainsOperating()
		{
			foreach (var managedDomain in ManagedDomainServices.AllManagedDomains)
			{
				if (managedDomain.Status != ManagedDomainStatus.Operating)
				{
					return false;
				}
			}

			return true;
		}
	}
}
