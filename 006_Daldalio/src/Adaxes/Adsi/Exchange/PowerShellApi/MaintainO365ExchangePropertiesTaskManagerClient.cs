/*
 * Schedules and runs Exchange property stamping for Office 365 tenants, and allows only one batch
 * to run at a time. When the tracker reports changes to tenant-associated objects, the outer
 * client resets the next-stamping time of each tenant that this server owns or that has no owner,
 * clears the queue and aborts the running batch. In other polls, once stampingTaskPollTime has
 * passed, the nested client supplies per-tenant stamping tasks. These are wrapped with a
 * CheckAssociatedTenantTask into one CompositeTask, which is either returned or queued.
 * NotifyTaskIsExecuted frees the running slot and passes each finished stamping task back to the
 * nested client, which writes that tenant's next stamping time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.CloudServices.Office365;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange.PowerShellApi
{
    /// <summary>
    /// Represents a client of task manager for maintaining task to update
    /// exchange-related properties of Office365 tenant.
    /// </summary>
    internal class MaintainO365ExchangePropertiesTaskManagerClient : TaskManagerClient
    {
        /// <summary>
        /// Finds the tenants' stamping task objects, builds one stamping task per tenant and writes
        /// the next run time after each finished run.
        /// </summary>
        private class StampO365ExchangePropertiesTaskManagerClient : CrossServiceSyncTaskManagerClient
        {
            /// <summary>
            /// Added to DateTime.UtcNow to get the next stamping time after a completed,
            /// non-aborted run.
            /// </summary>
            private readonly TimeSpan stampPropertiesPeriod;

            public StampO365ExchangePropertiesTaskManagerClient()
                : this(O365ConfigurationSettings.Instance.StampExchangePropertiesPeriod)
            {
            }

            /// <summary>
            /// The same period goes to the base class and is also kept here for rescheduling.
            /// </summary>
            public StampO365ExchangePropertiesTaskManagerClient(TimeSpan stampPropertiesPeriod)
                : base(stampPropertiesPeriod)
            {
                this.stampPropertiesPeriod = stampPropertiesPeriod;
            }

            protected override AdsPath SearchTasksBaseObjectPath
            {
                get { return O365ConfigurationSettings.Instance.TopContainerPath; }
            }

            protected override string SearchTasksFilter
            {
                get
                {
                    // Builds an LDAP AND filter that matches objects named AdmStampingTask of
                    // object type adm-O365TenantStampTask.
                    var filterBuilder = new System.Text.StringBuilder();
                    filterBuilder.Append("(&");
                    filterBuilder.Append(FilterBuilder.Create("name", "AdmStampingTask"));
                    filterBuilder.Append(FilterBuilder.CreateObjectTypeFilter("adm-O365TenantStampTask"));
                    filterBuilder.Append(")");

                    return filterBuilder.ToString();
                }
            }

            protected override ADS_SCOPEENUM SearchTasksScope
            {
                // Subtree scope finds task objects at any depth below the top container.
                get { return ADS_SCOPEENUM.ADS_SCOPE_SUBTREE; }
            }

            protected override CrossServiceSyncTask CreateTask(IAdmObject admObject)
            {
                if (admObject == null)
                {
                    throw new ArgumentNullException("admObject");
                }

                // The tenant is bound from the parent DN of the task object, on the same server as
                // that object.
                var tenant = new O365Tenant(AdmObjectBinder.BindToObject(new AdsPath(admObject.ObjectInfo.Path.Server, admObject.ObjectInfo.DN.Parent.ToString())));

                // Returns null instead of a task when the tenant has no credential.
                if (tenant.Credential == null)
                {
                    return null;
                }
                return new StampO365ExchangePropertiesTenantTask(tenant, new O365ExchangePropertiesStamper());
            }

            /// <summary>
            /// Skips tasks of other types and aborted runs, so an aborted tenant keeps its stored
            /// next-stamping time.
            /// </summary>
            protected override void NotifyTaskIsExecuted(CrossServiceSyncTask task)
            {
                var stampTenantTask = task as StampO365ExchangePropertiesTenantTask;
                if (stampTenantTask != null && !stampTenantTask.Aborted)
                {
                    try
                    {
                        var stampingTaskAdmObject = stampTenantTask.Tenant.EnsureStampingTaskObjectCreated();
                        // DateTime.MinValue is the default when the attribute is missing, and the
                        // condition below treats it as "not scheduled".
                        var whenNextStamping = AdsiHelper.GetAttributeValue(stampingTaskAdmObject, "adm-O365TenantWhenNextStamping", DateTime.MinValue);

                        // The stored UTC time is converted to local time because StartedDateTime
                        // comes from DateTime.Now. For example, if the run started at 10:00 and
                        // the stored time is 09:00, it becomes UtcNow plus the period. A stored
                        // 10:05, written by a reset during the run, is kept so the tenant is
                        // stamped again soon.
                        if (whenNextStamping == DateTime.MinValue || whenNextStamping.ToLocalTime() <= stampTenantTask.StartedDateTime)
                        {
                            stampingTaskAdmObject.Put("adm-O365TenantWhenNextStamping", DateTime.UtcNow.Add(stampPropertiesPeriod));
                            stampingTaskAdmObject.SetInfo();
                        }
                    }
                    catch (COMException ex)
                    {
                        // A COM failure while saving is logged and not rethrown, so the stored
                        // schedule stays as it was.
                        string message = string.Format(
                            System.Globalization.CultureInfo.CurrentCulture,
                            Office365Strings.ErrorSaveTaskTemplate,
                            typeof(StampO365ExchangePropertiesTaskManagerClient).FullName);
                        Logger.Log(MessageType.Error, message, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Stamps every object associated with one tenant, one at a time, and checks the abort flag
        /// between objects.
        /// </summary>
        private class StampO365ExchangePropertiesTenantTask : CrossServiceSyncTask
        {
            private O365Tenant tenant;
            private IO365ExchangePropertiesStamper stamper;
            /// <summary>
            /// Set when Execute starts and read by the nested client to decide whether to overwrite
            /// the next stamping time.
            /// </summary>
            private DateTime startedDateTime;
            private const string TaskName = "StampO365ExchangePropertiesTenantTask";

            /// <summary>
            /// The base receives the tenant's stamping task object, which is created if needed;
            /// CalculateNextExecutionTime later reads it as AdmObject.
            /// </summary>
            public StampO365ExchangePropertiesTenantTask(O365Tenant tenant, IO365ExchangePropertiesStamper stamper) : 
                base(tenant.EnsureStampingTaskObjectCreated())
            {
                this.tenant = tenant;
                this.stamper = stamper;
            }

            public override TaskExecutionMode ExecutionMode
            {
                get { return TaskExecutionMode.SeparateThread; }
            }

            public override void Execute()
            {
                startedDateTime = DateTime.Now;

                // Loads only objectClass and objectGuid, in pages of 100 with no result caching.
                var searcher = tenant.GetAssociatedObjectsSearcher(new string[] {"objectClass", "objectGuid"});
                searcher.SearchParameters.PageSize = 100;
                searcher.SearchParameters.CacheResults = false;

                AdmSearchResult[] all;
                using (ISearchResultIterator results = searcher.ExecuteSearch())
                {
                    // FetchAll reads every result into memory so the iterator is disposed before
                    // the long, throttled loop starts.
                    all = results.FetchAll();
                }

                Logger.Log(
                    MessageType.Information,
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Office365Strings.ExchangeStampTaskStartedTemplate,
                        tenant.Name,
                        all.Length));

                // Declared outside the loop so the number of objects handled is available for both
                // the abort message and the finish message.
                var i = 0;
                for (; i < all.Length; ++i)
                {
                    // Abort is checked only before each object, so the current object is always
                    // stamped to the end before the task stops.
                    if (Aborted)
                    {
                        Logger.Log(
                            MessageType.Information,
                            string.Format(
                                System.Globalization.CultureInfo.CurrentCulture,
                                Office365Strings.ExchangeStampTaskAbordedTemplate,
                                tenant.Name,
                                i)
                        );
                        
                        return;
                    }

                    // Each object costs at least 400 ms, so 1,000 objects take about 400 seconds
                    // of sleep alone.
                    System.Threading.Thread.Sleep(StampObjectDelay);                    
                    var admObject = AdmObjectBinder.BindToObject(all[i], disposeResult: false);
                    //we couldn't reuse all[i] going forward,
                    //so just allow GC to release this native resource
                    all[i] = null;

                    StampProperties(stamper, admObject, tenant);
                }

                Logger.Log(
                    MessageType.Information,
                    string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        Office365Strings.ExchangeStampTaskFinishedTemplate,
                        tenant.Name,
                        i));
            }

            public override DateTime CalculateNextExecutionTime()
            {
                // Falls back to UtcNow when the attribute is missing, which makes the task due at
                // once; the result is converted to local time.
                return AdsiHelper.GetAttributeValue(this.AdmObject, "adm-O365TenantWhenNextStamping", DateTime.UtcNow).ToLocalTime();
            }

            public override string ToString()
            {
                return TaskName;
            }

            public O365Tenant Tenant
            {
                get { return tenant; }
            }

            public DateTime StartedDateTime
            {
                get
                {
                    return startedDateTime;
                }
            }

            static readonly TimeSpan StampObjectDelay = TimeSpan.FromMilliseconds(400);
            
            /// <summary>
            /// Catches and logs every exception per object, so one failing object does not stop the
            /// rest of the tenant's objects.
            /// </summary>
            static void StampProperties(IO365ExchangePropertiesStamper stamper, IAdmObject targetObject, O365Tenant associatedTenant)
            {
                try
                {
                    stamper.StampProperties(targetObject, associatedTenant);
                }
                catch (Exception e)
                {
                    var errorMessage = string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        AdsiStrings.ErrorStampExchangeOnlinePropertiesTemplate,
                            ObjectNameHelper.GetObjectNameForErrorMessage(targetObject));
                    Logger.Log(MessageType.Error, errorMessage, e);
                }
            }
        }

        /// <summary>
        /// Holds batches built while another batch is running; they are handed out one per poll
        /// after the running one finishes.
        /// </summary>
        private readonly Queue<CompositeTask> taskQueue = new Queue<CompositeTask>();
        /// <summary>
        /// Guards taskQueue, runningTask and stampingTaskPollTime, which the polling thread and the
        /// completion notification both use.
        /// </summary>
        private readonly object syncRoot = new object();
        private readonly IO365TenantManager tenantManager;
        private readonly TimeSpan pollClientPeriod;
        private readonly StampO365ExchangePropertiesTaskManagerClient stampPropertiesTaskManagerClient;
        private readonly IDirectoryChangesTracker tenantChangesTracker;

        /// <summary>
        /// The one batch handed out and not yet reported as executed; null when nothing is running.
        /// </summary>
        private CompositeTask runningTask;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first poll without tracked changes asks the nested
        /// client for tasks at once.
        /// </summary>
        private DateTime stampingTaskPollTime;

        public MaintainO365ExchangePropertiesTaskManagerClient(IO365TenantManager tenantManager, TimeSpan pollClientPeriod)
        {
            this.tenantManager = tenantManager;
            this.stampPropertiesTaskManagerClient = new StampO365ExchangePropertiesTaskManagerClient();
            this.tenantChangesTracker = tenantManager.CreateAssociatedObjectChangesTracker();
            this.pollClientPeriod = pollClientPeriod;
        }
        
        /// <summary>
        /// The first poll comes one poll period after this property is read.
        /// </summary>
        public override DateTime FirstPollDateTime
        {
            get { return DateTime.Now.Add(this.pollClientPeriod); }
        }

        public override System.Collections.Generic.IList<ITask> GetTasksForExecuting(
            out TimeSpan nextPollTimeSpan)
        {
            // The outer polling interval is always the fixed period; the nested client's period
            // only moves stampingTaskPollTime.
            nextPollTimeSpan = this.pollClientPeriod;

            if (!this.tenantChangesTracker.IsUpToDate)
            {
                // Reload is called before the tenants are listed, so later changes show up as "not
                // up to date" on a following poll.
                this.tenantChangesTracker.Reload();
                var tenants = tenantManager.GetRegisteredTenants();
                var thisServerDnsHostName =
                    BackendInfo.Current.NtdsBasicInfo.DnsHostName;
                foreach (var tenant in tenants)
                {
                    var stampingTaskAdmObject = tenant.EnsureStampingTaskObjectCreated();
                    var crossServiceSyncRoot = new CrossServiceSyncRoot(stampingTaskAdmObject);
                    // Resets only tenants that have no owner service or whose owner matches this
                    // server's DNS host name, ignoring case.
                    if (crossServiceSyncRoot.OwnerServiceDnsHostName == null
                        || StringComparer.OrdinalIgnoreCase.Equals(
                            thisServerDnsHostName, crossServiceSyncRoot.OwnerServiceDnsHostName))
                    {
                        // Writing UtcNow makes the tenant due on the nested client's next poll.
                        stampingTaskAdmObject.Put("adm-O365TenantWhenNextStamping", DateTime.UtcNow);
                        stampingTaskAdmObject.SetInfo();
                    }
                }
                lock (this.syncRoot)
                {
                    // Pushes the next nested poll one full period ahead, which gives the tenant
                    // changes time to settle before stamping starts again.
                    this.stampingTaskPollTime = DateTime.Now.Add(this.pollClientPeriod);
                    //we need it because subscriptions could have been deleted;
                    //otherwise each new CompositeTask will create new
                    //StampO365ExchangePropertiesTenantTask which will repeat stamping
                    this.taskQueue.Clear();

                    if (this.runningTask != null)
                    {
                        this.runningTask.Abort();
                    }
                }

                // Returns no tasks in this poll; the reset tenants are picked up by later polls.
                return new ITask[0];
            }

            var stampPropertiesTaskIsTimeToExecute = false;
            lock (this.syncRoot)
            {
                if (this.stampingTaskPollTime < DateTime.Now)
                {
                    stampPropertiesTaskIsTimeToExecute = true;
                }
            }
            if (stampPropertiesTaskIsTimeToExecute)
            {
                TimeSpan stampTaskPollPeriod;
                // Called outside the lock because it searches the directory.
                var tasks = this.stampPropertiesTaskManagerClient.GetTasksForExecuting(out stampTaskPollPeriod);

                lock (this.syncRoot)
                {
                    this.stampingTaskPollTime = DateTime.Now.Add(stampTaskPollPeriod);
                    // CheckAssociatedTenantTask is appended last, so every batch contains at least
                    // one task even when no tenant needs stamping.
                    var stampAndPingTasks = new List<ITask>(tasks.Count + 1);
                    stampAndPingTasks.AddRange(tasks);
                    stampAndPingTasks.Add(new CheckAssociatedTenantTask(this.tenantManager, new ExtendingObjectFetcher()));
                    
                    var stampTask = new CompositeTask(stampAndPingTasks, TaskExecutionMode.SeparateThread);
                    // Only one batch runs at a time; a batch built while another is running waits
                    // in the queue.
                    if (this.runningTask == null)
                    {
                        this.runningTask = stampTask;
                        return new ITask[]
                            {
                                this.runningTask
                            };
                    }
                    this.taskQueue.Enqueue(stampTask);
                }
            }
            else
            {
                lock (this.syncRoot)
                {
                    // When no stamping is due and nothing is running, the oldest queued batch is
                    // started.
                    if (this.runningTask == null
                        && (this.taskQueue.Count > 0))
                    {
                        this.runningTask = this.taskQueue.Dequeue();
                        return new ITask[]
                            {
                                this.runningTask
                            };
                    }
                }
            }

            return new ITask[0];
        }


        /// <summary>
        /// Ignores any task other than the current running batch. It clears runningTask under the
        /// lock so the next poll can dequeue, then passes the stamping subtasks to the nested
        /// client outside the lock.
        /// </summary>
        public override void NotifyTaskIsExecuted(
            ITask task)
        {
            CompositeTask stampTask;
            lock (this.syncRoot)
            {
                if (this.runningTask != task)
                {
                    return;
                }

                stampTask = this.runningTask;
                this.runningTask = null;
            }

            foreach (var stampPropertiesTask in stampTask.GetTasks())
            {
                if (stampPropertiesTask is StampO365ExchangePropertiesTenantTask)
                {
                    this.stampPropertiesTaskManagerClient.NotifyTaskIsExecuted(stampPropertiesTask);
                }
            }
        }
    }
}
