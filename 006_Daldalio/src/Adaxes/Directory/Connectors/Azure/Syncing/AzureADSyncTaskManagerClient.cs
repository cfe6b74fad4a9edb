/*
 * Schedules Azure AD sync work for a polling task manager; all state is guarded by syncRoot. For
 * each Azure domain this service owns, an entry runs an initial sync until the domain's store
 * reports Ready. After that it runs delta, external-resource and on-premise-property tasks, each
 * holding at most one running task and a next-run time. A separate ownership task covers every
 * Azure domain on a five-minute cycle. Polls collect due tasks and the shortest wait, completion
 * notices free each slot and schedule the next run, and domain change notices rebuild a domain's
 * entry or queue extra maintenance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Store;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Syncing
{
  using Domains = Dictionary<string, AzureADSyncTaskManagerClient.SyncDomainTasksInfo>;

  internal class AzureADSyncTaskManagerClient : TaskManagerClient
  {
    private static readonly TimeSpan maintainDomainInterval = TimeSpan.FromMinutes(5);
    /// <summary>
    /// Shared by all entries to stagger first runs; access goes through a lock because
    /// System.Random is not thread-safe.
    /// </summary>
    private static readonly Random random = new Random(DateTime.Now.Millisecond);

    private readonly object syncRoot = new object();
    /// <summary>
    /// Keyed by domain name, ignoring case; it holds only domains this service owns, that are not
    /// waiting for init and that have a credential.
    /// </summary>
    private readonly Domains tasks;
    /// <summary>
    /// Receives every Azure domain, owned or not, unlike the tasks dictionary.
    /// </summary>
    private readonly TakeAzureADDomainOwnershipTaskInfo takeOwnershipTask;

    public AzureADSyncTaskManagerClient(IList<ManagedDomain> domains)
    {
      tasks = new Domains(domains.Count, StringComparer.OrdinalIgnoreCase);
      takeOwnershipTask = new TakeAzureADDomainOwnershipTaskInfo();
      foreach (ManagedDomain managedDomain in domains)
      {
        if (!(managedDomain is AzureADManagedDomain azureADManagedDomain))
          continue;
        takeOwnershipTask.AddDomain(azureADManagedDomain);
        // Domains that are waiting for init, owned elsewhere or already added are listed for
        // ownership checks only.
        if (managedDomain.Status.IsWaitingForInit || !azureADManagedDomain.Settings.IsCurrentServiceOwner ||
            tasks.ContainsKey(azureADManagedDomain.Name))
          continue;
        SyncDomainTasksInfo tasksInfo = CreateTasksInfo(azureADManagedDomain);
        if (tasksInfo != null)
          tasks.Add(azureADManagedDomain.Name, tasksInfo);
      }
    }

    public override DateTime FirstPollDateTime => DateTime.Now;

    public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
    {
      List<ITask> result = new List<ITask>();
      DateTime now = DateTime.Now;
      // Default 60-second cap; each entry and the ownership timer can only shorten it, for example
      // to 20 s when a delta run is due in 20 s.
      nextPollTimeSpan = TimeSpan.FromSeconds(60);
      lock (syncRoot)
      {
        foreach (KeyValuePair<string, SyncDomainTasksInfo> domainTasksInfo in tasks)
        {
          domainTasksInfo.Value.AddTasksForExecuting(result, out TimeSpan nextPollSpanForResource);
          if (nextPollSpanForResource < nextPollTimeSpan)
            nextPollTimeSpan = nextPollSpanForResource;
        }
        // DateTime.MinValue means it has never run; GetTaskForExecution stamps the time even with
        // no domains, so an empty set waits another five minutes.
        if (takeOwnershipTask.LastExecutedTime == DateTime.MinValue || now - takeOwnershipTask.LastExecutedTime > maintainDomainInterval)
        {
          MaintainAzureADDomainOwnershipTask task = takeOwnershipTask.GetTaskForExecution();
          if (task != null)
            result.Add(task);
        }
        else
        {
          // For example, last run 2 min ago gives 3 min, which leaves the 60-second default in
          // place.
          TimeSpan nextRun = maintainDomainInterval - (now - takeOwnershipTask.LastExecutedTime);
          if (nextRun < nextPollTimeSpan)
            nextPollTimeSpan = nextRun;
        }
      }
      return result;
    }

    public override void NotifyTaskIsExecuted(ITask task)
    {
      if (task == null)
        throw new ArgumentNullException(nameof(task));
      // Tasks that don't implement IAzureADDomainSyncTask are ignored.
      if (!(task is IAzureADDomainSyncTask domainSyncTask))
        return;
      string domainName = domainSyncTask.Domain.Name;
      lock (syncRoot)
      {
        // The entry may already have been removed by NotifyDomainChanged.
        if (!tasks.TryGetValue(domainName, out SyncDomainTasksInfo tasksInfo))
          return;
        tasksInfo.CurrentTaskMarkAsCompleted(task);
        // Wakes NotifyDomainChanged if it is waiting in Monitor.Wait for a deactivated domain's
        // tasks to finish.
        Monitor.PulseAll(syncRoot);
      }
    }

    public void NotifyDomainChanged(ManagedDomain managedDomain, ManagedDomain prevManagedDomain, bool finalRemove)
    {
      bool needPoll = false;
      // The && binds first: the on-premise domain must have just become operating, or be in final
      // removal.
      if (managedDomain is OnPremiseManagedDomain onPrem && (onPrem.Status.IsOperating && !prevManagedDomain.Status.IsOperating || finalRemove))
      {
        lock (syncRoot)
        {
          foreach (KeyValuePair<string, SyncDomainTasksInfo> t in tasks)
          {
            // A poll is requested only when some Azure domain newly queues this on-premise domain.
            if (t.Value.MaintainOnPremisePropsTaskInfo.InitiateOutOfTurnMaintenance(onPrem.Name))
              needPoll = true;
          }
        }
      }
      else if (managedDomain is AzureADManagedDomain azureManaged)
      {
        // tenant is changed -> init sync, etc
        lock (syncRoot)
        {
          if (tasks.TryGetValue(azureManaged.Name, out SyncDomainTasksInfo tasksInfo))
          {
            tasksInfo.Deactivate();
            for (int i = 0; i < 5; i++)
            {
              if (tasksInfo.AreAllTasksCompleted())
                break;
              // Monitor.Wait releases syncRoot so completions can come in; after five one-second
              // waits the entry is removed even if tasks are still running.
              Monitor.Wait(syncRoot, 1000); // wait for current tasks are completed
            }
            tasks.Remove(azureManaged.Name);
          }
          // Removed first because the ownership dictionary's Add throws on an existing key;
          // re-adding stores the new domain object.
          takeOwnershipTask.RemoveDomain(azureManaged.Name);
          if (!finalRemove)
            takeOwnershipTask.AddDomain(azureManaged);
          if (!finalRemove && !managedDomain.Status.IsWaitingForInit && azureManaged.Settings.IsCurrentServiceOwner)
          {
            tasksInfo = CreateTasksInfo(azureManaged);
            if (tasksInfo != null)
            {
              tasks.Add(azureManaged.Name, tasksInfo);
              needPoll = true;
            }
          }
        }
      }

      if (needPoll)
        InitiateUnexpectedPoll(TimeSpan.Zero);
    }

    /// <summary>
    /// Returns null when this service is not the owner or no credential is available; such a domain
    /// gets no tasks until it changes again.
    /// </summary>
    private static SyncDomainTasksInfo CreateTasksInfo(AzureADManagedDomain managedDomain)
    {
      if (!managedDomain.Settings.IsCurrentServiceOwner)
        return null;
      if (managedDomain.GetCredential(false) == null)
        return null;

      return new SyncDomainTasksInfo(managedDomain);
    }

    #region TasksInfo classes

    internal class SyncDomainTasksInfo
    {
      private readonly AzureADManagedDomain domain;

      /// <summary>
      /// While this is set, nothing else is scheduled for the domain.
      /// </summary>
      private AzureADInitialSyncTask initialSyncTask;
      /// <summary>
      /// Once true it is not checked again; while false, each poll asks the store and starts an
      /// initial sync if the store is not Ready.
      /// </summary>
      private bool isStoreReady;
      private bool deactivated;

      private readonly DeltaSyncTaskInfo deltaSyncTaskInfo;
      private readonly SyncExternalResourcesTaskInfo externalResourcesTaskInfo;
      private readonly MaintainOnPremisePropertiesTaskInfo maintainOnPremisePropsTaskInfo;

      public SyncDomainTasksInfo(AzureADManagedDomain domain)
      {
        this.domain = domain;
        deltaSyncTaskInfo = new DeltaSyncTaskInfo(this.domain);
        externalResourcesTaskInfo = new SyncExternalResourcesTaskInfo(this.domain);
        maintainOnPremisePropsTaskInfo = new MaintainOnPremisePropertiesTaskInfo(this.domain);
      }

      public MaintainOnPremisePropertiesTaskInfo MaintainOnPremisePropsTaskInfo => maintainOnPremisePropsTaskInfo;

      /// <summary>
      /// A deactivated entry reports TimeSpan.MaxValue so it never shortens the poll; otherwise the
      /// domain's SyncDataInterval is the starting cap, and each task info may lower it.
      /// </summary>
      public void AddTasksForExecuting(IList<ITask> tasks, out TimeSpan nextPollTimeSpan)
      {
        if (deactivated)
        {
          nextPollTimeSpan = TimeSpan.MaxValue;
          return;
        }

        nextPollTimeSpan = domain.Settings.SyncDataInterval;
        if (initialSyncTask != null)
          return;

        if (!isStoreReady)
        {
          var store = new AzureADObjectBackendStore(domain);
          isStoreReady = store.GetCacheStatus().StatusType == AzureADDomainCacheStatusType.Ready;
          if (!isStoreReady)
          {
            initialSyncTask = new AzureADInitialSyncTask(domain);
            tasks.Add(initialSyncTask);
            return;
          }
        }

        deltaSyncTaskInfo.TryAddTask(tasks, ref nextPollTimeSpan);
        externalResourcesTaskInfo.TryAddTask(tasks, ref nextPollTimeSpan);
        maintainOnPremisePropsTaskInfo.TryAddTask(tasks, ref nextPollTimeSpan);
      }

      public bool AreAllTasksCompleted()
      {
        if (initialSyncTask != null)
          return false;

        return !deltaSyncTaskInfo.TaskIsRunning && !externalResourcesTaskInfo.TaskIsRunning &&
               !maintainOnPremisePropsTaskInfo.TaskIsRunning;
      }

      public void CurrentTaskMarkAsCompleted(ITask task)
      {
        if (task is AzureADInitialSyncTask)
        {
          // A completion from an older initial sync does not clear the current one.
          if (!ReferenceEquals(initialSyncTask, task))
            return;
          initialSyncTask = null;
        }
        else if (task is AzureADDeltaSyncTask deltaTask)
        {
          deltaSyncTaskInfo.MarkAsCompleted(deltaTask);
        }
        else if (task is AzureADExternalResourcesSyncTask resourcesTask)
        {
          externalResourcesTaskInfo.MarkAsCompleted(resourcesTask);
        }
        else if (task is AzureADMaintainOnPremisePropertiesTask propsTask)
        {
          maintainOnPremisePropsTaskInfo.MarkAsCompleted(propsTask);
        }
      }

      /// <summary>
      /// Calling it twice does nothing. The initial sync is aborted, but its field stays set until
      /// its completion arrives, so AreAllTasksCompleted stays false until then.
      /// </summary>
      public void Deactivate()
      {
        if (deactivated)
          return;
        deactivated = true;
        initialSyncTask?.Abort();
        deltaSyncTaskInfo.CancelTask();
        externalResourcesTaskInfo.CancelTask();
        maintainOnPremisePropsTaskInfo.CancelTask();
      }
    }

    internal abstract class SyncDomainTaskInfoBase<T> where T : class, ITask
    {
      private T currentTask;
      /// <summary>
      /// Set when a running task is aborted; its completion then skips OnTaskCompleted, so the
      /// next-run time is not moved.
      /// </summary>
      private bool cancelled;
      private readonly AzureADManagedDomain domain;
      private DateTime nextRunTime;

      protected SyncDomainTaskInfoBase(AzureADManagedDomain domain, DateTime nextRunTime)
      {
        this.domain = domain;
        this.nextRunTime = nextRunTime;
      }

      public bool TaskIsRunning => currentTask != null;

      protected AzureADManagedDomain Domain => domain;

      /// <summary>
      /// Completions for tasks other than the current one are ignored.
      /// </summary>
      public void MarkAsCompleted(T task)
      {
        if (ReferenceEquals(currentTask, task))
        {
          currentTask = null;
          if (cancelled)
            cancelled = false;
          else
            OnTaskCompleted(task);
        }
      }

      /// <summary>
      /// Only marks cancellation when a task is actually running; with nothing running the flag
      /// stays false.
      /// </summary>
      public void CancelTask()
      {
        if (cancelled)
          return;
        if (currentTask != null)
        {
          cancelled = true;
          currentTask.Abort();
        }
      }

      /// <summary>
      /// Holding one task in currentTask keeps a second copy from starting; when nothing is due,
      /// the remaining wait lowers the caller's poll interval.
      /// </summary>
      public void TryAddTask(IList<ITask> tasks, ref TimeSpan nextPollTimeSpan)
      {
        if (currentTask != null)
          return;

        T task = TryCreateTask(out TimeSpan timeLeft);
        if (task == null)
        {
          if (timeLeft < nextPollTimeSpan)
            nextPollTimeSpan = timeLeft;
          return;
        }

        currentTask = task;
        tasks.Add(currentTask);
      }

      /// <summary>
      /// The next-run time is not advanced here; it moves only in OnTaskCompleted overrides, so a
      /// task is due again as soon as its slot is freed unless completion reschedules it.
      /// </summary>
      protected virtual T TryCreateTask(out TimeSpan timeLeft)
      {
        DateTime now = DateTime.Now;
        if (nextRunTime > now)
        {
          timeLeft = nextRunTime - now;
          return null;
        }

        timeLeft = TimeSpan.Zero;
        return CreateTask();
      }

      protected abstract T CreateTask();

      protected virtual void OnTaskCompleted(T task)
      { }

      protected abstract TimeSpan GetRunInterval();

      protected void SetNextRunTime()
      {
        nextRunTime = DateTime.Now.Add(GetRunInterval());
      }

      /// <summary>
      /// With a SyncDataInterval of 10 minutes and a coefficient of 20 this gives 200 minutes; a
      /// coefficient of 1 or less returns the base interval.
      /// </summary>
      protected static TimeSpan CalculateRunInterval(AzureADManagedDomain domain, int coefficient)
      {
        TimeSpan runInterval = domain.Settings.SyncDataInterval;
        if (coefficient <= 1)
          return runInterval;
        return TimeSpan.FromTicks(runInterval.Ticks * coefficient);
      }

      /// <summary>
      /// Random.Next excludes its upper bound, so with 20 the multiplier is 1 to 19, which spreads
      /// first runs across domains.
      /// </summary>
      protected static TimeSpan CalculateRandomRunInterval(AzureADManagedDomain domain, int maxCoefficient)
      {
        if (maxCoefficient <= 1)
          return CalculateRunInterval(domain, 1);
        int coefficient;
        lock (random)
          coefficient = random.Next(1, maxCoefficient);
        return CalculateRunInterval(domain, coefficient);
      }
    }

    private class DeltaSyncTaskInfo : SyncDomainTaskInfoBase<AzureADDeltaSyncTask>
    {
      /// <summary>
      /// The first delta sync is due as soon as the store is ready.
      /// </summary>
      public DeltaSyncTaskInfo(AzureADManagedDomain domain) : base(domain, DateTime.Now)
      {
      }

      protected override AzureADDeltaSyncTask CreateTask()
      {
        return new AzureADDeltaSyncTask(Domain);
      }

      protected override TimeSpan GetRunInterval()
      {
        return CalculateRunInterval(Domain, 1);
      }

      protected override void OnTaskCompleted(AzureADDeltaSyncTask task)
      {
        base.OnTaskCompleted(task);
        // The interval counts from completion, not from start.
        SetNextRunTime();
      }
    }

    private class SyncExternalResourcesTaskInfo : SyncDomainTaskInfoBase<AzureADExternalResourcesSyncTask>
    {
      public SyncExternalResourcesTaskInfo(AzureADManagedDomain domain)
        : base(domain, DateTime.Now.Add(CalculateRandomRunInterval(domain, RunIntervalCoefficient)))
      {
      }

      private static int RunIntervalCoefficient =>
        (int) ConfigurationParameterCache.Instance.GetParameter("O365.SyncExternalResourcesCoefficient");

      protected override AzureADExternalResourcesSyncTask CreateTask()
      {
        return new AzureADExternalResourcesSyncTask(Domain);
      }

      protected override TimeSpan GetRunInterval()
      {
        return CalculateRunInterval(Domain, RunIntervalCoefficient);
      }

      protected override void OnTaskCompleted(AzureADExternalResourcesSyncTask task)
      {
        base.OnTaskCompleted(task);
        SetNextRunTime();
      }
    }

    internal class MaintainOnPremisePropertiesTaskInfo : SyncDomainTaskInfoBase<AzureADMaintainOnPremisePropertiesTask>
    {
      private const int runIntervalCoefficient = 20;

      public MaintainOnPremisePropertiesTaskInfo(AzureADManagedDomain domain)
        : base(domain, DateTime.Now.Add(CalculateRandomRunInterval(domain, runIntervalCoefficient)))
      {
      }

      protected override void OnTaskCompleted(AzureADMaintainOnPremisePropertiesTask task)
      {
        base.OnTaskCompleted(task);
        // Only a full maintenance moves the schedule; out-of-turn runs leave the next scheduled
        // run where it was.
        if (task.IsFullMaintain)
          SetNextRunTime();
      }

      /// <summary>
      /// A due scheduled run wins and discards queued out-of-turn domains. Otherwise the queued
      /// domains make a task at once, without waiting for nextRunTime. Either way, timeLeft from
      /// the base still reports the wait until the scheduled run.
      /// </summary>
      protected override AzureADMaintainOnPremisePropertiesTask TryCreateTask(out TimeSpan timeLeft)
      {
        AzureADMaintainOnPremisePropertiesTask task = base.TryCreateTask(out timeLeft);
        if (task != null)
        {
          outOfTurnRunInfo = null;
          return task;
        }
        if (outOfTurnRunInfo != null)
        {
          task = new AzureADMaintainOnPremisePropertiesTask(Domain, outOfTurnRunInfo.OnPremisesDomains.ToArray());
          outOfTurnRunInfo = null;
          return task;
        }
        return null;
      }

      protected override AzureADMaintainOnPremisePropertiesTask CreateTask()
      {
        // Passing no domain list marks this as the scheduled run.
        return new AzureADMaintainOnPremisePropertiesTask(Domain, null);
      }

      protected override TimeSpan GetRunInterval()
      {
        return CalculateRunInterval(Domain, runIntervalCoefficient);
      }

      private class OutOfTurnRunInfo
      {
        public readonly HashSet<string> OnPremisesDomains =
          new HashSet<string>(StringComparer.OrdinalIgnoreCase);
      }

      private OutOfTurnRunInfo outOfTurnRunInfo;

      /// <summary>
      /// Returns true only if the name was not already queued, ignoring case; the queue is consumed
      /// by the next TryCreateTask call.
      /// </summary>
      public bool InitiateOutOfTurnMaintenance(string onPremDomainName)
      {
        if (outOfTurnRunInfo == null)
          outOfTurnRunInfo = new OutOfTurnRunInfo();

        return outOfTurnRunInfo.OnPremisesDomains.Add(onPremDomainName);
      }
    }

    private class TakeAzureADDomainOwnershipTaskInfo
    {
      private readonly Dictionary<string, AzureADManagedDomain> domains =
        new Dictionary<string, AzureADManagedDomain>(StringComparer.OrdinalIgnoreCase);

      private DateTime lastExecutedTime;

      public DateTime LastExecutedTime => lastExecutedTime;

      public void AddDomain(AzureADManagedDomain domain)
      {
        domains.Add(domain.Name, domain);
      }

      public void RemoveDomain(string domainName)
      {
        domains.Remove(domainName);
      }

      public MaintainAzureADDomainOwnershipTask GetTaskForExecution()
      {
        // The time is stamped before the empty check, so the five-minute timer restarts even when
        // no task is created.
        lastExecutedTime = DateTime.Now;
        if (domains.Count == 0)
          return null;
        return new MaintainAzureADDomainOwnershipTask(domains.Values);
      }
    }

    #endregion
  }
}
