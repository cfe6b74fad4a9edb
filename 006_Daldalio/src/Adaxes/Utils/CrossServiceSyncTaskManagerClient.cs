namespace Daldalio.Adaxes.Utils;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;

[CLSCompliant(false)]
public abstract class CrossServiceSyncTaskManagerClient : TaskManagerClient
{
	/// <summary>
	/// Task GUID mapped to the local time this instance seized it; a task just taken over waits one
	/// replication interval before it runs.
	/// </summary>
	private readonly Dictionary<Guid, DateTime> seizeTaskMap = [];

	/// <summary>
	/// GUIDs handed out for execution and not yet reported back, so a task is never started twice
	/// at once.
	/// </summary>
	private readonly HashSet<Guid> runningTasks = [];

	private readonly TimeSpan maxNextPollTimeSpan;

	protected CrossServiceSyncTaskManagerClient(TimeSpan maxNextPollTimeSpan)
	{
		this.maxNextPollTimeSpan = maxNextPollTimeSpan;
	}

	public override DateTime FirstPollDateTime
	{
		get
		{
			return DateTime.Now;
		}
	}

	public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
	{
		List<ITask> tasksForExecuting = new List<ITask>();
		// The wait until the next poll starts at the maximum and is lowered to the nearest due
		// time.
		nextPollTimeSpan = maxNextPollTimeSpan;

		//Build tasks list
		List<CrossServiceSyncTask> taskList = FindTasks();

		DateTime currentDate = DateTime.Now;
		string currentServiceDnsHostName = BackendInfo.Instance.NtdsBasicInfo.DnsHostName;
		TimeSpan replicationInterval = BackendInfo.Instance.CalculateReplicationInterval();

		foreach (var task in taskList)
		{
			//Owner is not specified, try to seize target object
			if (string.IsNullOrEmpty(task.CrossServiceSyncRoot.OwnerServiceDnsHostName))
			{
				SeizeTask(task);

				continue;
			}

			if (StringComparer.OrdinalIgnoreCase.Equals(currentServiceDnsHostName, task.CrossServiceSyncRoot.OwnerServiceDnsHostName)) //current id is an owner
			{
				//Touch target object
				task.CrossServiceSyncRoot.TouchSyncRoot();

				//Check whether task is running.
				lock (runningTasks)
				{
					if (runningTasks.Contains(task.TaskGuid))
					{
						continue;
					}
				}

				//Calculate next execution time
				var nextExecutionTime = task.CalculateNextExecutionTime();

				if (nextExecutionTime == DateTime.MinValue) //Not scheduled
				{
					continue;
				}

				if (nextExecutionTime > currentDate) //Not now
				{
					//Find timeout based on NextExecutionTime
					TimeSpan timeSpan = nextExecutionTime.Subtract(currentDate);

					//Revise minimal timeout
					if (timeSpan < nextPollTimeSpan)
					{
						nextPollTimeSpan = timeSpan;
					}
				}
				else //Now is time to run
				{
					//Check whether task was really executed last time or it was canceled.
					//If it was canceled during replication interval do no start it again just skip it
					lock (seizeTaskMap)
					{
						if (seizeTaskMap.TryGetValue(task.TaskGuid, out var lastExecution))
						{
							// Holds back a task seized within the last replication interval, so
							// the previous owner's latest changes can reach this instance first.
							if (lastExecution + replicationInterval > currentDate)
							{
								continue;
							}

							//To prevent big map it allows dups but check current task against key
							seizeTaskMap.Remove(task.TaskGuid);
						}
					}

					//Mark task as running
					lock (runningTasks)
					{
						runningTasks.Add(task.TaskGuid);
					}

					tasksForExecuting.Add(task);
				}
			}
			else if (!task.CrossServiceSyncRoot.IsOwnerPermanent)
			{
				// Seize object if owner has not touched it during the replication interval,
				// the maximal polling interval and one more hour.
				DateTime lastAccessTime = task.CrossServiceSyncRoot.LastAccessTime;
				// Example: replication 15 min, max poll 5 min: an owner silent for over 1 h 20 min
				// is taken over.
				DateTime maxTime = lastAccessTime.Add(replicationInterval);
				maxTime = maxTime.Add(maxNextPollTimeSpan);
				maxTime = maxTime.AddHours(1);

				//Test time to be lower than current time
				if (maxTime < currentDate)
				{
					SeizeTask(task);
				}
			}
		}

		// Drops seize entries older than one replication interval, so the map stays small.
		CleanupSeizeTaskMap(replicationInterval);

		return tasksForExecuting;
	}

	public sealed override void NotifyTaskIsExecuted(ITask task)
	{
		if (task == null)
		{
			throw new ArgumentNullException(nameof(task));
		}

		if (task is not CrossServiceSyncTask crossServiceSyncTask)
		{
			return;
		}

		lock (runningTasks)
		{
			// Removed before the abstract notification, so an exception there cannot leave the
			// task marked as running.
			runningTasks.Remove(crossServiceSyncTask.TaskGuid);
		}

		//Don't try to touch/commit target object if task is aborted, because the object may have been deleted
		if (crossServiceSyncTask.Aborted == false)
		{
			NotifyTaskIsExecuted(crossServiceSyncTask);
		}
	}

	internal bool HasRunningTasks
	{
		get
		{
			lock (runningTasks)
			{
				return runningTasks.Count > 0;
			}
		}
	}

	//Adds attribute names need to be loaded
	protected virtual void AddTaskPropertiesToBeFetched(HashSet<string> properties)
	{
		if (properties == null)
		{
			throw new ArgumentNullException(nameof(properties));
		}

		//Should always load class name, so inherited class can override functionality to find derived objects
		properties.Add("objectClass");
		properties.Add("objectGuid");
		properties.UnionWith(CrossServiceSyncRoot.AllAttributes);
	}

	protected abstract AdsPath SearchTasksBaseObjectPath { get; }
	protected abstract Criteria TaskSearchCriteria { get; }
	protected abstract ADS_SCOPEENUM SearchTasksScope { get; }
	protected abstract CrossServiceSyncTask CreateTask(IAdmObject admObject);
	protected abstract void NotifyTaskIsExecuted(CrossServiceSyncTask task);

	protected void SeizeTask(CrossServiceSyncTask task)
	{
		// The directory is written before the map is stamped, so a failed seize leaves no
		// hold-back entry.
		task.CrossServiceSyncRoot.SeizeSyncRoot();

		lock (seizeTaskMap)
		{
			seizeTaskMap[task.TaskGuid] = DateTime.Now;
		}
	}

	private List<CrossServiceSyncTask> FindTasks()
	{
		HashSet<string> attributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		AddTaskPropertiesToBeFetched(attributes);

		DirectorySearcher searchForTasks = DirectorySearcherBuilder.Default(SearchTasksBaseObjectPath)
			.Scope(SearchTasksScope)
			.DoNotCacheResults()
			.AddPropertiesToLoad([.. attributes])
			.Criteria(TaskSearchCriteria)
			.Build();

		List<CrossServiceSyncTask> taskList = [];
		foreach (AdmSearchResult searchResult in searchForTasks)
		{
			IAdmObject adsOpbject = AdmObjectBinder.BindToObject(searchResult);
			CrossServiceSyncTask? task = CreateTask(adsOpbject);
			if (task != null)
			{
				taskList.Add(task);
			}
		}

		return taskList;
	}

	private void CleanupSeizeTaskMap(TimeSpan replicationInterval)
	{
		lock (seizeTaskMap)
		{
			var expiredTasks = new List<Guid>();
			foreach (var keyValue in seizeTaskMap)
			{
				if (keyValue.Value + replicationInterval < DateTime.Now)
				{
					expiredTasks.Add(keyValue.Key);
				}
			}

			foreach (var expiredGuid in expiredTasks)
			{
				seizeTaskMap.Remove(expiredGuid);
			}
		}
	}
}
