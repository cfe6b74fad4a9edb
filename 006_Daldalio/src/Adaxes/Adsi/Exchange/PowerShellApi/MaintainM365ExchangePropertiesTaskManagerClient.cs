/*
 * Schedules periodic stamping of Exchange Online properties for Microsoft 365 tenants as a polled
 * task manager client. Each poll first asks the tenant changes tracker whether tenant or scope
 * configuration changed. If it did, the client marks the tenants this service may own for
 * immediate stamping, drops queued work, aborts the running task and returns nothing. Otherwise,
 * once the stamping poll time has passed, it gets due per-tenant stamping tasks from an inner
 * client and wraps them with a CheckAssociatedTenantTask into one composite that it starts or
 * queues. runningTask, taskQueue and stampingTaskPollTime are shared under syncRoot.
 * NotifyTaskIsExecuted frees the slot and forwards finished stamping subtasks, so the inner client
 * can write each tenant's next stamping time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.ExtendingObjects;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using IADs = Daldalio.Adaxes.Interop.Adsi.IADs;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi;

internal class MaintainM365ExchangePropertiesTaskManagerClient : TaskManagerClient
{
    private readonly object syncRoot = new object();
    private readonly IM365TenantManager tenantManager;
    private readonly TimeSpan pollClientPeriod;
    private readonly StampM365ExchangePropertiesTaskManagerClient stampPropertiesTaskManagerClient;
    private readonly IDirectoryChangesTracker tenantChangesTracker;
    /// <summary>
    /// The composite currently handed out, or null when none runs. It is reset to null only in
    /// NotifyTaskIsExecuted, so an aborted task keeps the slot until it reports back.
    /// </summary>
    private CompositeTask runningTask;
    /// <summary>
    /// Local time after which a poll asks the inner client for stamping tasks. It starts at
    /// DateTime.MinValue, so the first poll without changes asks at once.
    /// </summary>
    private DateTime stampingTaskPollTime;
    private readonly Queue<CompositeTask> taskQueue = new Queue<CompositeTask>();

    public MaintainM365ExchangePropertiesTaskManagerClient(IM365TenantManager tenantManager,
        TimeSpan pollClientPeriod)
    {
        this.tenantManager = tenantManager;
        stampPropertiesTaskManagerClient = new StampM365ExchangePropertiesTaskManagerClient();
        tenantChangesTracker = tenantManager.CreateAssociatedObjectChangesTracker();
        this.pollClientPeriod = pollClientPeriod;
    }

    public override DateTime FirstPollDateTime => DateTime.Now.Add(pollClientPeriod);

    public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
    {
        nextPollTimeSpan = pollClientPeriod;
        if (!tenantChangesTracker.IsUpToDate)
        {
            // Reloading first keeps the same change from being handled again on the next poll.
            tenantChangesTracker.Reload();
            var tenants = tenantManager.GetRegisteredTenants();
            var currentDnsHostName = BackendInfo.Instance.NtdsBasicInfo.DnsHostName;
            foreach (var tenant in tenants)
            {
                var admObject = tenant.EnsureStampingTaskObjectCreated();
                var syncRoot = new CrossServiceSyncRoot(admObject);
                // A tenant is touched only when no service owns its stamping task object or the
                // owner's DNS host name equals this one, compared without case. Writing the
                // current UTC time makes that tenant due right away.
                if (syncRoot.OwnerServiceDnsHostName == null
                    || StringComparer.OrdinalIgnoreCase.Equals(
                    currentDnsHostName, syncRoot.OwnerServiceDnsHostName))
                {
                    ((IADs)admObject).Put("adm-O365TenantWhenNextStamping", DateTime.UtcNow);
                    ((IADs)admObject).SetInfo();
                }
            }

            // The loop's local syncRoot hides the field, hence this.syncRoot here.
            lock (this.syncRoot)
            {
                // Defers the next stamping poll by one period, discards composites queued under
                // the old configuration and asks the running one to stop.
                stampingTaskPollTime = DateTime.Now.Add(pollClientPeriod);
                taskQueue.Clear();
                var currentTask = runningTask;
                currentTask?.Abort();
            }

            return Array.Empty<ITask>();
        }

        bool needStampProperties = false;
        lock (this.syncRoot)
        {
            if (stampingTaskPollTime < DateTime.Now)
            {
                needStampProperties = true;
            }
        }
        if (needStampProperties)
        {
            var stampPropertiesTasks = stampPropertiesTaskManagerClient.GetTasksForExecuting(
                out TimeSpan stampPropertiesTaskPollTimeSpan);
            lock (syncRoot)
            {
                // The span returned by the inner client sets when it is asked again; e.g. a span
                // of 10 minutes means polls in the next 10 minutes only dequeue.
                stampingTaskPollTime = DateTime.Now.Add(stampPropertiesTaskPollTimeSpan);
                var newTasks = new List<ITask>(stampPropertiesTasks.Count + 1);
                newTasks.AddRange(stampPropertiesTasks);
                // CheckAssociatedTenantTask is added to every composite, so it runs even when no
                // tenant is due for stamping.
                newTasks.Add(new CheckAssociatedTenantTask(tenantManager,
                    ExtendingObjectFetcher.Instance));
                var newTask = new CompositeTask(newTasks, TaskExecutionMode.SeparateThread);
                // Only one composite runs at a time. A new one waits in the queue until a later
                // poll finds the slot free.
                if (runningTask == null)
                {
                    runningTask = newTask;
                    return [runningTask];
                }
                else
                {
                    taskQueue.Enqueue(newTask);
                }
            }
        }
        else
        {
            lock (syncRoot)
            {
                // With no stamping poll due, a free slot is filled from the queue in arrival
                // order.
                if (runningTask == null && taskQueue.Count > 0)
                {
                    runningTask = taskQueue.Dequeue();
                    return [runningTask];
                }
            }
        }
        return Array.Empty<ITask>();
    }

    public override void NotifyTaskIsExecuted(ITask task)
    {
        CompositeTask currentTask;
        lock (syncRoot)
        {
            // Notifications for anything but the running composite are ignored.
            if (runningTask != task) { return; }
            currentTask = runningTask;
            runningTask = null;
        }

        // Runs outside the lock; each finished stamping subtask goes to the inner client, which
        // sets that tenant's next stamping time.
        foreach (var subTask in currentTask.GetTasks())
        {
            if (subTask is StampM365ExchangePropertiesTenantTask)
            {
                stampPropertiesTaskManagerClient.NotifyTaskIsExecuted(subTask);
            }
        }
    }

    /// <summary>
    /// Looks for stamping task objects in the subtree of the CloudServicesO365 container and builds
    /// a per-tenant stamping task for each one. It uses the stamping period from
    /// M365ConfigurationSettings.
    /// </summary>
    private class StampM365ExchangePropertiesTaskManagerClient : CrossServiceSyncTaskManagerClient
    {
        private readonly TimeSpan stampPropertiesPeriod;

        public StampM365ExchangePropertiesTaskManagerClient()
            : this(M365ConfigurationSettings.Instance.StampExchangePropertiesPeriod)
        {
        }
        private StampM365ExchangePropertiesTaskManagerClient(TimeSpan stampPropertiesPeriod)
            : base(stampPropertiesPeriod)
        {
            this.stampPropertiesPeriod = stampPropertiesPeriod;
        }

        protected override AdsPath SearchTasksBaseObjectPath =>
            BackendInfo.GetContainerPath("CloudServicesO365");

        protected override Criteria TaskSearchCriteria => Criteria.Create<string>(
            "name", ["AdmStampingTask"], "adm-O365TenantStampTask");

        protected override ADS_SCOPEENUM SearchTasksScope => ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

        protected override CrossServiceSyncTask CreateTask(IAdmObject admObject)
        {
            if (admObject == null) { throw new ArgumentNullException(nameof(admObject)); }

            // The tenant is the parent of the task object, bound on the same server.
            var tenant = new M365Tenant(AdmObjectBinder.BindToObject(
                new AdsPath(admObject.ObjectInfo.Path.Server, admObject.ObjectInfo.DN.Parent.ToString())));
            // A tenant without a credential yields null instead of a task.
            if (tenant.Credential == null) { return null; }

            return new StampM365ExchangePropertiesTenantTask(tenant,
                new ExchangeOnlinePropertiesStamper());
        }

        protected override void NotifyTaskIsExecuted(CrossServiceSyncTask task)
        {
            if (task is StampM365ExchangePropertiesTenantTask currentTask)
            {
                // Aborted runs leave the stored next stamping time as it was.
                if (!task.Aborted)
                {
                    try
                    {
                        var admObject = currentTask.Tenant.EnsureStampingTaskObjectCreated();
                        var nextStamping = admObject.GetAttributeValue("adm-O365TenantWhenNextStamping",
                            DateTime.MinValue);
                        // The time moves one period ahead only if it is unset or not later than
                        // the run's start. E.g. for a run started at 10:00 with a one-hour period,
                        // a stored 09:00 becomes about 11:00. A 10:05 written by the change path
                        // during the run is kept, so the tenant is stamped again soon.
                        if (nextStamping == DateTime.MinValue
                            || nextStamping.ToLocalTime() <= currentTask.StartedDateTime)
                        {
                            ((IADs)admObject).Put("adm-O365TenantWhenNextStamping",
                                DateTime.UtcNow.Add(stampPropertiesPeriod));
                            ((IADs)admObject).SetInfo();
                        }
                    }
                    catch (COMException e)
                    {
                        // A COMException while saving is logged rather than thrown.
                        Logger.Log(LogMessagesService.ErrorSaveTask,
                            typeof(StampM365ExchangePropertiesTaskManagerClient).FullName,
                            new LogMessageOptions { Exception = e });
                    }
                }
            }
        }
    }

    private class StampM365ExchangePropertiesTenantTask : CrossServiceSyncTask
    {
        private readonly M365Tenant tenant;
        private readonly IExchangeOnlinePropertiesStamper stamper;
        private DateTime startedDateTime;
        private const string taskName = "StampM365ExchangePropertiesTenantTask";
        /// <summary>
        /// Pause taken before each cloud object is stamped.
        /// </summary>
        private static readonly TimeSpan stampObjectDelay = TimeSpan.FromMilliseconds(400);

        /// <summary>
        /// The base task is bound to the tenant's stamping task object, whose next stamping
        /// attribute CalculateNextExecutionTime reads.
        /// </summary>
        public StampM365ExchangePropertiesTenantTask(M365Tenant tenant, IExchangeOnlinePropertiesStamper stamper)
            : base(tenant.EnsureStampingTaskObjectCreated())
        {
            this.tenant = tenant;
            this.stamper = stamper;
        }

        public override TaskExecutionMode ExecutionMode => TaskExecutionMode.SeparateThread;

        public override void Execute()
        {
            startedDateTime = DateTime.Now;
            var directorySearcher = tenant.GetAssociatedObjectsSearcher(["objectClass", "objectGuid", "adm-DirectoryType"]);
            // Results are paged 100 at a time without caching and all fetched before the loop, so
            // the search is disposed before any stamping starts.
            directorySearcher.SearchParameters.PageSize = 100;
            directorySearcher.SearchParameters.CacheResults = false;
            AdmSearchResult[] searchResults;
            using (var result = directorySearcher.ExecuteSearch())
            {
                searchResults = result.FetchAll();
            }
            Logger.Log(LogMessagesService.ExchangeStampTaskStarted, tenant.Name, searchResults.Length);
            int i;
            for (i = 0; i < searchResults.Length; i++)
            {
                // Abort is checked before each object, and the log records the index reached.
                if (Aborted)
                {
                    Logger.Log(LogMessagesService.ExchangeStampTaskAborted, tenant.Name, i);
                    return;
                }

                var searchResult = searchResults[i];
                // Only objects that are not on-premises are stamped, each after the 400 ms pause.
                if (searchResult.GetValue<int>("adm-DirectoryType") != (int)Directory.DirectoryType.OnPremise)
                {
                    System.Threading.Thread.Sleep(stampObjectDelay);
                    var adminObject = AdmObjectBinder.BindToObject(searchResult);
                    // Clearing the slot drops the array's reference to this result once it is
                    // bound.
                    searchResults[i] = null;
                    StampProperties(stamper, adminObject, tenant);
                }
            }
            // At this point i equals the number of results examined, on-premises ones included.
            Logger.Log(LogMessagesService.ExchangeStampTaskFinished, tenant.Name, i);
        }

        public override DateTime CalculateNextExecutionTime()
        {
            // A missing value defaults to one hour ago, so a tenant with no stored time is due at
            // once.
            var nextStamping = AdmObject.GetAttributeValue("adm-O365TenantWhenNextStamping",
                DateTime.UtcNow.AddHours(-1));
            return nextStamping.ToLocalTime();
        }

        public override string ToString()
        {
            return taskName;
        }

        public M365Tenant Tenant => tenant;

        public DateTime StartedDateTime => startedDateTime;

        private static void StampProperties(IExchangeOnlinePropertiesStamper stamper, IAdmObject targetObject,
            M365Tenant associatedTenant)
        {
            // A failure on one object is logged and the loop in Execute goes on with the next.
            try
            {
                stamper.StampProperties(targetObject, associatedTenant,
                    StampExchangeOnlinePropertiesOptions.None);
            }
            catch (Exception e)
            {
                var adsObject = (IADs)targetObject;
                Logger.Log(LogMessagesService.ErrorStampExchangeOnlineProperties, ObjectNameHelper.GetObjectNameForErrorMessage(adsObject),
                    new LogMessageOptions { Exception = e });
            }
        }
    }
}
