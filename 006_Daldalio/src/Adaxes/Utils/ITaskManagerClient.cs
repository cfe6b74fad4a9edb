using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Utils;

/// <summary>
/// Source of tasks polled by the task manager.
/// </summary>
public interface ITaskManagerClient
{
	/// <summary>
	/// Raised to ask for a poll before the scheduled time.
	/// </summary>
	event EventHandler<UnexpectedPollRequiredEventArgs> UnexpectedPollRequired;

	/// <summary>
	/// Defines the DateTime when the first call to the GetTasksForExecuting
	/// must occur at the the latest.
	/// </summary>
	DateTime FirstPollDateTime { get; }

	/// <summary>
	/// nextPollTimeSpan tells the manager when to poll next.
	/// </summary>
	IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan);

	/// <summary>
	/// Called after each returned task has run.
	/// </summary>
	void NotifyTaskIsExecuted(ITask task);
}
