/*
 * Lets a task manager run at most one subclass-created task at a time, guarded by an integer flag
 * that is swapped atomically. GetTasksForExecuting claims the flag and returns one new task, or an
 * empty list while the flag is held. NotifyTaskIsExecuted releases the flag, so each task handed
 * out must be reported before another can be created.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Daldalio.Adaxes.Utils
{
  public abstract class SingleTaskManagerClient : TaskManagerClient
  {
    private readonly TimeSpan nextPollTimeSpanValue;
    private readonly TimeSpan nextPollWhenTaskIsRunningTimeSpanValue;

    /// <summary>
    /// Holds isRunningValue from a successful claim until NotifyTaskIsExecuted or a failed task
    /// creation resets it.
    /// </summary>
    private int isRunning;
    private const int isRunningValue = 1;
    private const int isNotRunningValue = 0;

    protected abstract ITask CreateTask();

    protected SingleTaskManagerClient(TimeSpan nextPollTimeSpanValue, TimeSpan nextPollWhenTaskIsRunningTimeSpanValue)
    {
      // Zero intervals are accepted; only negative ones throw.
      if (nextPollTimeSpanValue < TimeSpan.Zero)
      {
        throw new ArgumentOutOfRangeException("nextPollTimeSpanValue");
      }
      if (nextPollWhenTaskIsRunningTimeSpanValue < TimeSpan.Zero)
      {
        throw new ArgumentOutOfRangeException("nextPollWhenTaskIsRunningTimeSpanValue");
      }

      this.nextPollTimeSpanValue = nextPollTimeSpanValue;
      this.nextPollWhenTaskIsRunningTimeSpanValue = nextPollWhenTaskIsRunningTimeSpanValue;
    }

    public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
    {
      // Exchange sets the flag and returns its old value, so only a caller that saw 0 goes on; the
      // others get the running-task interval and no tasks.
      if (Interlocked.Exchange(ref isRunning, isRunningValue) == isRunningValue)
      {
        nextPollTimeSpan = nextPollWhenTaskIsRunningTimeSpanValue;
        return Array.Empty<ITask>();
      }

      // The slot is already claimed here; if CreateTask throws, the slot is released again and the
      // exception is passed on.
      try
      {
        nextPollTimeSpan = CalculateNextPollTimeSpan();

        return new ITask[] { CreateTask() };
      }
      catch
      {
        Interlocked.Exchange(ref isRunning, isNotRunningValue);
        throw;
      }
    }

    public override void NotifyTaskIsExecuted(ITask task)
    {
      Interlocked.Exchange(ref isRunning, isNotRunningValue);
    }

    internal bool IsRunning
    {
      get
      {
        return isRunning == isRunningValue;
      }
    }

    protected virtual TimeSpan CalculateNextPollTimeSpan()
    {
      return nextPollTimeSpanValue;
    }
  }
}
