/*
 * Holds pending and running sync tasks for a shared task runner and decides on each poll whether
 * this service may run them. It coordinates with other services through a sync root stored in the
 * shared results object. When this service owns the root, takes it over, or is asked to seize it,
 * pending tasks move to running and are returned; otherwise they are dropped. NotifyTaskIsExecuted
 * lets each task save and log its result, then removes it from running. Every access to both
 * dictionaries happens under lockObj, since scheduling and polling can come from different
 * threads.
 */
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.PasswordSelfService.EntraIdIntegration;

internal class PssClientEntraIdSyncTaskManagerClient : TaskManagerClient
{
	private readonly ICurrentDateTime currentDate;
	private readonly Dictionary<string, PssClientEntraIdSyncTask> pendingTasks = [];
	private readonly Dictionary<string, PssClientEntraIdSyncTask> runningTasks = [];
	private readonly object lockObj = new object();
	/// <summary>
	/// A successor may take the root once the owner has not touched it for this long, even if the
	/// owner still looks alive.
	/// </summary>
	private TimeSpan syncRootAccessDelay = TimeSpan.FromHours(1);
	
	/// <summary>
	/// One-shot request that the next poll consumes.
	/// </summary>
	private bool isSeizingSyncRootRequested;
		
	public PssClientEntraIdSyncTaskManagerClient(ICurrentDateTime currentDate)
	{
		this.currentDate = currentDate;
	}
	
	public override DateTime FirstPollDateTime => currentDate.GetNow();

	public bool IsPending
	{
		get
		{
			lock (lockObj)
			{
				return pendingTasks.Count > 0;
			}
		}
	}

	public bool IsRunning
	{
		get
		{
			lock (lockObj)
			{
				return runningTasks.Count > 0;
			}
		}
	}

	/// <summary>
	/// Binds the results object again on every access, so each poll works on the single snapshot
	/// taken at the start of GetTasksForExecuting.
	/// </summary>
	private CrossServiceSyncRoot SyncRoot =>
		new(AdmSelfServiceClientSettings.BindToEntraIdSyncResultsObject());

	public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
	{
		// No timed repoll; the next poll comes only through InitiateUnexpectedPoll, for example
		// from ScheduleTask.
		nextPollTimeSpan = Timeout.InfiniteTimeSpan;
			
		bool isSeizingRequested;
		lock (lockObj)
		{
			// Read and reset happen under one lock, so a request is honoured by exactly one poll.
			isSeizingRequested = isSeizingSyncRootRequested;
			isSeizingSyncRootRequested = false;
		}
			
		var syncRoot = SyncRoot;
		bool seizingRootNeeded = !syncRoot.IsSeized
		                         || isSeizingRequested;
		if (seizingRootNeeded)
		{
			syncRoot.SeizeSyncRoot(false);
			syncRoot.SetSuccessor();
			return GetTasksCore();
		}

		if (syncRoot.IsCurrentServiceOwner())
		{
			syncRoot.TouchSyncRoot();
			return GetTasksCore();
		}

		var now = currentDate.GetNow();
		// For example, a last access at 10:00 plus one hour is earlier than 11:30, so the owner
		// counts as stale. Takeover still requires this service to be the recorded successor.
		if ((!syncRoot.IsOwnerAlive() || 
		     syncRoot.LastAccessTime.Add(syncRootAccessDelay) < now) && 
		    syncRoot.IsCurrentServiceSuccessor())
		{
			syncRoot.SeizeSyncRoot(false);
			syncRoot.SetSuccessor();
			return GetTasksCore();
		}

		lock (lockObj)
		{
			// A service that neither owns nor takes over the root discards its queue, so those
			// tasks are not run later from here.
			pendingTasks.Clear();
		}

		return Array.Empty<ITask>();
	}

	public override void NotifyTaskIsExecuted(ITask task)
	{
		if (task is not PssClientEntraIdSyncTask pssTask)
		{
			return;
		}

		try
		{
			pssTask.AfterTaskIsExecuted();
		}
		finally
		{
			lock (lockObj)
			{
				// A reschedule can replace the running entry for the same Id. The reference check
				// keeps an older task that finishes late from removing its replacement.
				if (runningTasks.TryGetValue(pssTask.Id, out var runningTask) && ReferenceEquals(runningTask, pssTask))
				{
					runningTasks.Remove(pssTask.Id);
				}
			}
		}
	}

	public void SeizeSyncRootInNextPoll()
	{
		lock (lockObj)
		{
			isSeizingSyncRootRequested = true;
		}
	}

	public void ScheduleTask(PssClientEntraIdSyncTask task)
	{
		lock (lockObj)
		{
			// If a task with this Id is already pending, that one stays and the new one is
			// dropped. Any running task with the same Id is aborted and forgotten.
			pendingTasks.TryAdd(task.Id, task);
			runningTasks.GetValueOrDefault(task.Id)?.Abort();
			runningTasks.Remove(task.Id);
		}

		// Asks for an immediate poll so the queued task can be picked up without delay.
		InitiateUnexpectedPoll(TimeSpan.Zero);
	}

	public bool IsDomainTasksPending(string domainName)
	{
		lock (lockObj)
		{
			return pendingTasks.Values.Any(t => StringComparer.OrdinalIgnoreCase.Equals(t.Domain.Name, domainName));
		}
	}

	public bool IsDomainTasksRunning(string domainName)
	{
		lock (lockObj)
		{
			return runningTasks.Values.Any(t => StringComparer.OrdinalIgnoreCase.Equals(t.Domain.Name, domainName));
		}
	}

	public void CancelAllTasks()
	{
		lock (lockObj)
		{
			pendingTasks.Clear();
			foreach (var task in runningTasks.Values)
			{
				task.Abort();
			}
			runningTasks.Clear();
		}
	}
		
	public void CancelDomainTasks(string domainName)
	{
		lock (lockObj)
		{
			// Ids are collected first because removing entries while enumerating a Dictionary
			// throws.
			List<string> ids = new();
			foreach (var pair in pendingTasks)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(pair.Value.Domain.Name, domainName))
				{
					ids.Add(pair.Key);
				}
			}	
		
			foreach (string id in ids)
			{
				pendingTasks.Remove(id);
			}
		
			List<string> runningIds = new();
			foreach (var pair in runningTasks)
			{
				if (StringComparer.OrdinalIgnoreCase.Equals(pair.Value.Domain.Name, domainName))
				{
					runningIds.Add(pair.Key);
				}
			}
			foreach (string id in runningIds)
			{
				runningTasks[id].Abort();
				runningTasks.Remove(id);
			}	
		}
	}
	
	private IList<ITask> GetTasksCore()
	{
		lock (lockObj)
		{
			List<ITask> tasks = new List<ITask>();
			foreach (var pair in pendingTasks)
			{
				tasks.Add(pair.Value);
				// Each pending task moves to running under the same key before the pending queue
				// is cleared.
				runningTasks.Add(pair.Key, pair.Value);
			}

			pendingTasks.Clear();

			return tasks;
		}
	}
}
