/*
 * Adds a "run now" queue to the cross-service task manager client. RunNow queues a task and
 * requests an immediate poll. GetTasksForExecuting then returns the queued tasks instead of the
 * scheduled ones and reports the time left until the next regular poll, so the requested poll does
 * not push that poll back. Locks on runNowInfo guard both the queue and the stored poll time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.ScheduledTasks;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.ScheduledTasks
{
	public abstract class ScheduledTasksTaskManagerClientBase : CrossServiceSyncTaskManagerClient
	{
		protected ScheduledTasksTaskManagerClientBase() :
			base(TimeSpan.FromHours(1))
		{
		}

		public override DateTime FirstPollDateTime
		{
			get
			{
				// The first poll happens 300 seconds after this is read.
				return DateTime.Now + TimeSpan.FromSeconds(firstStartDelaySec);
			}
		}

		public override IList<ITask> GetTasksForExecuting(
			out TimeSpan nextPollTimeSpan)
		{
			lock (runNowInfo)
			{
				if (runNowInfo.Tasks.Count > 0)
				{
					List<ITask> tasksToExecute = new List<ITask>(
						runNowInfo.Tasks.Count);
					tasksToExecute.AddRange(runNowInfo.Tasks);
					runNowInfo.Tasks.Clear();
					// The time left to the stored regular poll is reported. For example, a poll
					// set for 10:00 read at 09:58 gives 2 minutes, and a time already passed gives
					// zero.
					nextPollTimeSpan = runNowInfo.GetNextPollTimeSpan();
					return tasksToExecute;
				}
			}

			// The base query runs outside the lock, so RunNow can queue tasks while it is in
			// progress.
			IList<ITask> tasks = base.GetTasksForExecuting(out nextPollTimeSpan);
			lock (runNowInfo)
			{
				// The regular poll time is stored so that a later run-now poll can report it.
				runNowInfo.SetNextPollTimeSpan(nextPollTimeSpan);
			}
			return tasks;
		}

		public void InitiateUnexpectedPoll()
		{
			TimeSpan nextStart = TimeSpan.FromSeconds(10);
			InitiateUnexpectedPoll(nextStart);
		}

		public void RunNow(IAdmScheduledTask taskObj)
		{
			CrossServiceSyncTask task = CreateTask((IAdmObject)taskObj);

			lock (runNowInfo)
			{
				runNowInfo.Tasks.Add(task);
			}

			InitiateUnexpectedPoll(TimeSpan.Zero);
			Thread.Sleep(100);
		}

		private class TasksToRunNowInfo
		{
			public TimeSpan GetNextPollTimeSpan()
			{
				TimeSpan toNextPoll = NextPollTime - DateTime.Now;
				if (toNextPoll > TimeSpan.Zero)
					return toNextPoll;
				return TimeSpan.Zero;
			}

			public void SetNextPollTimeSpan(TimeSpan value)
			{
				NextPollTime = DateTime.Now.Add(value);
			}

			/// <summary>
			/// The initial value uses the same 300-second delay as FirstPollDateTime, so a run-now
			/// poll before the first regular poll reports the time left until that poll.
			/// </summary>
			private DateTime NextPollTime { get; set; } = DateTime.Now.AddSeconds(firstStartDelaySec);

			public List<CrossServiceSyncTask> Tasks { get; } = new List<CrossServiceSyncTask>();
		}

		private const int firstStartDelaySec = 300;

		private readonly TasksToRunNowInfo runNowInfo = new TasksToRunNowInfo();
	}
}
