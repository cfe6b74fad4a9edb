/*
 * Base class for task-manager clients that leaves polling to subclasses and supplies the event
 * through which a client asks for an early poll. InitiateUnexpectedPoll rejects negative delays
 * and raises UnexpectedPollRequired with the delay; TaskManager's ClientInfo handles it by
 * rescheduling that client's next poll.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils
{
	public abstract class TaskManagerClient : ITaskManagerClient
	{
		#region ITaskManagerClient Members
		public abstract DateTime FirstPollDateTime { get; }

		public event EventHandler<UnexpectedPollRequiredEventArgs>? UnexpectedPollRequired;

		public abstract IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan);

		public abstract void NotifyTaskIsExecuted(ITask task);

		public virtual void InitiateUnexpectedPoll(TimeSpan pollDelayTimeSpan)
		{
			if (pollDelayTimeSpan < TimeSpan.Zero)
			{
				throw new ArgumentOutOfRangeException(nameof(pollDelayTimeSpan));
			}

			var args = new UnexpectedPollRequiredEventArgs(pollDelayTimeSpan);
			OnUnexpectedPollRequired(args);
		}

		protected virtual void OnUnexpectedPollRequired(UnexpectedPollRequiredEventArgs args)
		{
			UnexpectedPollRequired?.Invoke(this, args);
		}
		#endregion
	}
}
