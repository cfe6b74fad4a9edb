/*
 * Schedules and runs membership updates of rule-based groups, tracking at most one task per group
 * GUID in executingTasks under syncObject. A task-manager client polls all rule-based groups and
 * keeps those that are due and startable here. It runs them as one batch on a separate thread, one
 * batch at a time. Manual requests pass through TryAddTaskToManualUpdate to an updater that runs
 * up to five at once and queues the rest. Cross-service ownership compares a shared sync root's
 * owner host name with the backend's DNS host name. Each executor removes its own task entry when
 * done.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Task = Daldalio.Adaxes.Utils.Task;
using LdapAttributes = Daldalio.Adaxes.Ldap.AttributeNames;

namespace Daldalio.Adaxes.Adsi.RuleBasedGroups
{
    internal class RuleBasedGroupManager
    {
        public static RuleBasedGroupManager Instance => instance;


        public TaskManagerClient GroupMembershipUpdateClient => taskManagerClient;

        public void Startup()
        {
            // The helper's cleanup runs before the client is registered, so polling begins only
            // after it.
            RuleBasedGroupHelper.CleanupUnfinishedUpdatesInfo();

            TaskManager.Instance.RegisterClient(GroupMembershipUpdateClient);
        }

        public void UpdateSchedule()
        {
            // Asks the task manager for an extra poll in 10 seconds, outside the schedule computed
            // by GetTasksForMembershipUpdating.
            TimeSpan span = TimeSpan.FromSeconds(10);
            taskManagerClient.InitiateUnexpectedPoll(span);
        }

        public void UpdateGroupManually(AdmGroup group)
        {
            ExceptionHelper.ThrowIfNull(group, "group");

            // Without an extending object the request is dropped and nothing is queued.
            IAdmObject groupExtendingObject = RuleBasedGroupHelper.GetExtendingObjectForMembershipUpdate(group);
            if (groupExtendingObject == null)
            {
                return;
            }

            UpdateGroupManually((IAdmGroup2)group, groupExtendingObject);
        }

        public bool IsGroupUpdating(IAdmObject group)
        {
            ExceptionHelper.ThrowIfNull(group, "group");

            Guid groupGuid = group.ObjectInfo.ObjectGuid;
            // Local state is checked under the lock first. Only if the group is neither running
            // nor awaiting restart here is the mark on its extending object consulted. A group
            // with no extending object is reported as not updating.
            lock (syncObject)
            {
                if (IsGroupInQueueForUpdate(groupGuid) || waitingForRestartTasks.Contains(groupGuid))
                {
                    return true;
                }
            }

            IAdmObject groupExtendingObject = RuleBasedGroupHelper.GetExtendingObjectForMembershipUpdate(group);
            if (groupExtendingObject != null)
            {
                return RuleBasedGroupHelper.IsGroupMarkedAsUpdating(groupExtendingObject);
            }

            return false;
        }

        /// <summary>
        /// Reloads the sync root, then allows a start in three cases. First, this service owns it
        /// and the group is not marked as updating. Second, this service owns it and no local task
        /// exists. Third, CanUpdateAfterChangingOwnershipOfGroup permits a takeover.
        /// </summary>
        public bool IsUpdateCanBeStarted(Guid groupGuid, IAdmObject extendingObject, CrossServiceSyncRoot syncRoot)
        {
            ExceptionHelper.ThrowIfNull(syncRoot, "syncRoot");

            syncRoot.Reload();
            bool updateOwnedByCurrentService = IsGroupUpdateOwnsByCurrentService(syncRoot);

            if (!RuleBasedGroupHelper.IsGroupMarkedAsUpdating(extendingObject) && updateOwnedByCurrentService)
            {
                return true;
            }

            bool groupInQueueForUpdate = IsGroupInQueueForUpdate(groupGuid);
            if (updateOwnedByCurrentService && !groupInQueueForUpdate)
            {
                return true;
            }

            if (CanUpdateAfterChangingOwnershipOfGroup(extendingObject, syncRoot))
            {
                return true;
            }

            return false;
        }

        public static void SetOwnerToGroup(AdmObject group)
        {
            ExceptionHelper.ThrowIfNull(group, "group");

            var extendingObject = group.FetchExtendingObject(null, true);
            var syncRoot = new CrossServiceSyncRoot(extendingObject);

            SetOwnerToGroup(syncRoot);
        }

        /// <summary>
        /// Seizes the sync root only when this service is not already the recorded owner, judged
        /// after a reload.
        /// </summary>
        public static void SetOwnerToGroup(CrossServiceSyncRoot syncRoot)
        {
            ExceptionHelper.ThrowIfNull(syncRoot, "syncRoot");

            syncRoot.Reload();
            if (IsGroupUpdateOwnsByCurrentService(syncRoot))
            {
                return;
            }

            syncRoot.SeizeSyncRoot(false);
        }

        public static bool IsGroupUpdateOwnsByCurrentService(CrossServiceSyncRoot syncRoot)
        {
            // Owner identity is the backend's DNS host name, compared ordinally and ignoring case.
            var serviceDnsHostName = BackendInfo.Instance.NtdsBasicInfo.DnsHostName;

            return StringComparer.OrdinalIgnoreCase.Equals(serviceDnsHostName, syncRoot.OwnerServiceDnsHostName);
        }

        private void UpdateGroupManually(IAdmGroup2 group, IAdmObject groupExtendingObject)
        {
            ExceptionHelper.ThrowIfNull(group, "group");

            var task = new GroupMembershipUpdateTask(group, groupExtendingObject, true);
            // A task that cannot be claimed is disposed here. A claimed one is handed to the
            // manual updater, which starts or queues it.
            if (TryAddTaskToManualUpdate(task))
            {
                manualGroupUpdater.UpdateTask(task);
                return;
            }

            task.Dispose();
        }

        private bool TryAddTaskToManualUpdate(GroupMembershipUpdateTask task)
        {
            lock (syncObject)
            {
                Guid groupGuid = task.GroupGuid;
                CrossServiceSyncRoot syncRoot = task.CrossServiceSyncRoot;
                IAdmObject extendingObject = task.GroupExtendingObject;

                GroupMembershipUpdateTask executingTask;
                // If starting is not allowed, a running local task is aborted and its group marked
                // for restart. The waiter gets UpdateGroupManually as its callback for when the
                // update ends. False makes the caller dispose this task.
                if (!IsUpdateCanBeStarted(groupGuid, extendingObject, syncRoot))
                {
                    var group = (AdmGroup)task.Group;

                    // The running update is restarted once it completes
                    if (executingTasks.TryGetValue(groupGuid, out executingTask))
                    {
                        executingTask.Abort();
                        waitingForRestartTasks.Add(groupGuid);
                    }

                    GroupMembershipUpdateWaiter.Instance.WaitForUpdateCompletion(
                        group,
                        extendingObject,
                        syncRoot,
                        UpdateGroupManually
                    );
                    return false;
                }

                // No local task exists, so the group is claimed and any restart mark is cleared.
                if (!executingTasks.TryGetValue(groupGuid, out executingTask))
                {
                    waitingForRestartTasks.Remove(groupGuid);
                    executingTasks.Add(task.GroupGuid, task);
                    return true;
                }

                // A finished task still in the map is replaced. An unfinished one blocks the
                // request and the new task is disposed.
                if (executingTask.IsFinished)
                {
                    RemoveTask(executingTask, false);
                    executingTasks.Add(task.GroupGuid, task);
                    return true;
                }

                return false;
            }
        }

        private bool TryAddTask(GroupMembershipUpdateTask task)
        {
            Guid groupGuid = task.GroupGuid;
            // Cheap check before IsUpdateCanBeStarted, which reloads the sync root from the
            // directory.
            if (IsGroupInQueueForUpdate(groupGuid))
            {
                return false;
            }

            CrossServiceSyncRoot syncRoot = task.CrossServiceSyncRoot;
            IAdmObject extendingObject = task.GroupExtendingObject;
            if (!IsUpdateCanBeStarted(groupGuid, extendingObject, syncRoot))
            {
                return false;
            }

            lock (syncObject)
            {
                // Checked again under the lock: Dictionary.Add would throw if another thread
                // claimed the group in between.
                if (IsGroupInQueueForUpdate(groupGuid))
                {
                    return false;
                }

                executingTasks.Add(groupGuid, task);
            }

            return true;
        }

        /// <summary>
        /// With removeExactTask, the entry is removed only if it is this very instance. A finishing
        /// old task therefore cannot remove a newer task that replaced it for the same group.
        /// </summary>
        private void RemoveTask(GroupMembershipUpdateTask task, bool removeExactTask = false)
        {
            lock (syncObject)
            {
                Guid groupGuid = task.GroupGuid;
                if (removeExactTask)
                {
                    GroupMembershipUpdateTask executingTask;
                    if (executingTasks.TryGetValue(groupGuid, out executingTask) && ReferenceEquals(task, executingTask))
                    {
                        executingTasks.Remove(groupGuid);
                    }
                }
                else
                {
                    executingTasks.Remove(groupGuid);
                }
            }
        }

        private bool IsGroupInQueueForUpdate(Guid groupGuid)
        {
            lock (syncObject)
            {
                return executingTasks.ContainsKey(groupGuid);
            }
        }

        /// <summary>
        /// Takeover rule: no owner allows it, and ownership by this service refuses it. Otherwise
        /// the base time is the latest start-update time. If that is MinValue, the membership
        /// last-update time in local time is used instead. The helper's delay is added, plus the
        /// configured cancellation period when a start was recorded. Example: start 10:00, delay 15
        /// min, cancellation 5 min, so takeover is allowed only after 10:20.
        /// </summary>
        private static bool CanUpdateAfterChangingOwnershipOfGroup(IAdmObject groupExtendingObject, CrossServiceSyncRoot syncRoot)
        {
            if (string.IsNullOrEmpty(syncRoot.OwnerServiceDnsHostName))
            {
                return true;
            }

            if (IsGroupUpdateOwnsByCurrentService(syncRoot))
            {
                return false;
            }

            bool updateWasStarted = true;
            DateTime lastUpdateTime = RuleBasedGroupHelper.GetMaxStartUpdateTime(groupExtendingObject);
            if (lastUpdateTime == DateTime.MinValue)
            {
                updateWasStarted = false;
                lastUpdateTime = AdmGroupHelper.GetMembershipLastUpdateDateUtc(groupExtendingObject).ToLocalTime();
            }

            TimeSpan changeOwnershipDelay = RuleBasedGroupHelper.CalculateChangeOwnershipDelay(groupExtendingObject);
            DateTime changeOwnershipTime = lastUpdateTime.Add(changeOwnershipDelay);

            if (updateWasStarted)
            {
                var cancellationPeriod = (TimeSpan)ConfigurationParameterCache.Instance.GetParameter("Group.UpdateMembershipCancellationPeriod");
                changeOwnershipTime = changeOwnershipTime.Add(cancellationPeriod);
            }

            return changeOwnershipTime < DateTime.Now;
        }

        /// <summary>
        /// The next poll is at most 10 minutes away. One minute is used after errors, when the
        /// computed time has already passed, and while a batch is still running.
        /// </summary>
        static readonly TimeSpan minNextPollTimeSpan = TimeSpan.FromMinutes(1);
        static readonly TimeSpan maxNextPollTimeSpan = TimeSpan.FromMinutes(10);
        static readonly TimeSpan nextPollTimeSpanIfBusy = minNextPollTimeSpan;

        static readonly RuleBasedGroupManager instance = new RuleBasedGroupManager();

        /// <summary>
        /// Guards executingTasks and waitingForRestartTasks. C# locks are re-entrant, so
        /// IsGroupInQueueForUpdate and IsUpdateCanBeStarted may run while it is held.
        /// </summary>
        private readonly object syncObject;

        /// <summary>
        /// Groups whose running task was aborted by a manual request, reported as updating until a
        /// new manual task claims them.
        /// </summary>
        private readonly HashSet<Guid> waitingForRestartTasks;
        /// <summary>
        /// One task per group GUID, shared by scheduled and manual updates.
        /// </summary>
        private readonly Dictionary<Guid, GroupMembershipUpdateTask> executingTasks;

        private readonly ManualGroupUpdater manualGroupUpdater = new ManualGroupUpdater();

        private RuleBasedGroupManager()
        {
            syncObject = new object();
            waitingForRestartTasks = new HashSet<Guid>();
            executingTasks = new Dictionary<Guid, GroupMembershipUpdateTask>();
        }

        private readonly GroupMembershipUpdateTaskManagerClient taskManagerClient = new GroupMembershipUpdateTaskManagerClient();

        class ManualGroupUpdater
        {
            /// <summary>
            /// Caps concurrent manual updates at five; extra tasks wait in FIFO order.
            /// </summary>
            const int maxUpdatingGroupCount = 5;

            int updatingGroupCount;
            private readonly object updatingGroupCountSyncRoot = new object();

            readonly Queue<GroupMembershipUpdateTask> waitingQueue;

            public ManualGroupUpdater()
            {
                waitingQueue = new Queue<GroupMembershipUpdateTask>();
            }

            /// <summary>
            /// The count check and increment share one lock, so a sixth update cannot start. When
            /// all slots are taken, the task is queued.
            /// </summary>
            public void UpdateTask(GroupMembershipUpdateTask task)
            {
                lock (updatingGroupCountSyncRoot)
                {
                    if (updatingGroupCount < maxUpdatingGroupCount)
                    {
                        updatingGroupCount++;
                        StartUpdate(task);
                        return;
                    }
                }

                AddTask(task);
            }

            void StartUpdate(GroupMembershipUpdateTask task)
            {

                var taskExecutor = new GroupMembershipUpdateTaskExecutor(task);

                TaskManager.Instance.ExecuteTaskAsync(
                    taskExecutor, 
                    UpdateNext
                );
            }

            /// <summary>
            /// Completion callback: frees a slot and starts the oldest queued task, if any, under
            /// the same lock.
            /// </summary>
            void UpdateNext()
            {
                lock (updatingGroupCountSyncRoot)
                {
                    updatingGroupCount--;

                    if (updatingGroupCount < maxUpdatingGroupCount)
                    {
                        var task = GetTask();
                        if (task != null)
                        {
                            updatingGroupCount++;
                            StartUpdate(task);
                        }
                    }
                }
            }

            void AddTask(GroupMembershipUpdateTask task)
            {
                lock (waitingQueue)
                {
                    waitingQueue.Enqueue(task);
                }
            }

            GroupMembershipUpdateTask GetTask()
            {
                lock (waitingQueue)
                {
                    if (waitingQueue.Count == 0)
                    {
                        return null;
                    }

                    return waitingQueue.Dequeue();
                }
            }
        }

        class GroupMembershipUpdateTaskManagerClient : TaskManagerClient
        {
            GroupMembershipUpdateTaskExecutor taskExecutor;

            readonly object syncObject = new object();

            /// <summary>
            /// The first scheduled poll comes one minute after this property is read.
            /// </summary>
            public override DateTime FirstPollDateTime
            {
                get
                {
                    return DateTime.Now.AddMinutes(1);
                }
            }

            /// <summary>
            /// Hands out at most one executor at a time. While the previous batch has not been
            /// reported executed, the poll returns nothing and retries in one minute.
            /// </summary>
            public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
            {
                // If an operation is busy. We have to wait.
                lock (syncObject)
                {
                    if (taskExecutor != null)
                    {
                        nextPollTimeSpan = nextPollTimeSpanIfBusy;
                        return new List<ITask>(0);
                    }
                }

                try
                {
                    var tasks = GetTasksForMembershipUpdating(out nextPollTimeSpan);
                    if (tasks.IsNullOrEmpty())
                    {
                        return Array.Empty<ITask>();
                    }

                    lock (syncObject)
                    {
                        var notInTheQueueTasks = new List<GroupMembershipUpdateTask>(tasks.Count);
                        foreach (var task in tasks)
                        {
                            // Groups already running locally, or not startable by this service,
                            // are dropped from the batch.
                            if (RuleBasedGroupManager.Instance.TryAddTask(task))
                            {
                                notInTheQueueTasks.Add(task);
                            }
                        }

                        if (notInTheQueueTasks.IsNullOrEmpty())
                        {
                            return Array.Empty<ITask>();
                        }

                        // Kept so later polls see the client as busy until NotifyTaskIsExecuted
                        // clears it.
                        taskExecutor = new GroupMembershipUpdateTaskExecutor(notInTheQueueTasks);

                        return new ITask[] { taskExecutor };
                    }
                }
                catch (Exception err)
                {
                    // Any failure is logged, no tasks are returned, and the next poll is in one
                    // minute.
                    Logger.Log(LogEvents.UnexpectedCannotStartScheduleTask, new LogMessageOptions
                    {
                        Exception = err
                    });

                    nextPollTimeSpan = minNextPollTimeSpan;
                    return Array.Empty<ITask>();
                }
            }

            public override void NotifyTaskIsExecuted(ITask task)
            {
                lock (syncObject)
                {
                    taskExecutor = null;
                }
            }

            /// <summary>
            /// Scans every rule-based group and keeps those due now. The next poll is the earliest
            /// upcoming update time, capped at 10 minutes. Due groups contribute the time after
            /// this run, and MinValue means no next time. Example: now 12:00, next times 12:04 and
            /// 12:30, so the poll is in 4 minutes; a past result falls back to 1 minute.
            /// </summary>
            static List<GroupMembershipUpdateTask> GetTasksForMembershipUpdating(out TimeSpan nextPollTimeSpan)
            {
                var updateTasks = new List<GroupMembershipUpdateTask>();

                var serverNow = DateTime.Now;
                var pollingDt = serverNow + maxNextPollTimeSpan;

                foreach (var record in RuleBasedGroupHelper.GetRuleBasedGroups(true))
                {
                    var (groupAdObject, searchResult) = record;
                    IAdmObject group = AdmObjectBinder.BindToObject(searchResult, null, false);

                    var task = new GroupMembershipUpdateTask(groupAdObject, group);

                    bool isNeedToUpdate = task.NeedToUpdate(serverNow, out DateTime nextUpdatingTime);

                    if (isNeedToUpdate)
                    {
                        nextUpdatingTime = task.CalculateNextExecutionTimeAfterNow(serverNow);
                    }

                    if (nextUpdatingTime != DateTime.MinValue && nextUpdatingTime < pollingDt)
                    {
                        pollingDt = nextUpdatingTime;
                    }

                    if (isNeedToUpdate)
                    {
                        updateTasks.Add(task);
                    }
                }

                nextPollTimeSpan = pollingDt - serverNow;

                if (nextPollTimeSpan.TotalMilliseconds < 0)
                {
                    nextPollTimeSpan = minNextPollTimeSpan;
                }

                return updateTasks;
            }
        }

        /// <summary>
        /// Runs one or more tasks in list order on a separate thread.
        /// </summary>
        class GroupMembershipUpdateTaskExecutor : Task
        {
            private readonly List<GroupMembershipUpdateTask> tasks;

            public GroupMembershipUpdateTaskExecutor(GroupMembershipUpdateTask task)
            {
                ExceptionHelper.ThrowIfNull(task, "task");

                tasks = new List<GroupMembershipUpdateTask>(1) { task };
            }

            public GroupMembershipUpdateTaskExecutor(List<GroupMembershipUpdateTask> tasks)
            {
                ExceptionHelper.ThrowIfNullOrEmpty(tasks, "tasks");

                this.tasks = tasks;
            }

            public override TaskExecutionMode ExecutionMode
            {
                get
                {
                    return TaskExecutionMode.SeparateThread;
                }
            }

            /// <summary>
            /// Aborts each task and removes it from the manager by identity. A failing abort is
            /// logged and does not stop the remaining tasks.
            /// </summary>
            public override void Abort()
            {
                foreach (var task in tasks)
                {
                    try
                    {
                        task.Abort();

                        RuleBasedGroupManager.Instance.RemoveTask(task, true);
                    }
                    catch (Exception err)
                    {
                        var name = ObjectNameHelper.GetObjectName(task.Group, ObjectNameFormattingOptions.IncludeParentPath);

                        string.Format(
                            CultureInfo.CurrentCulture,
                            "Error occupied during aborting rule-based group '{0}'!",
                            name
                        );

                        Logger.Log(LogEvents.UnexpectedCannotStartScheduleTask, new LogMessageOptions
                        {
                            Exception = err
                        });
                    }
                }

                base.Abort();
            }

            public override void Execute()
            {
                foreach (var task in tasks)
                {
                    // Checked only between tasks; after an abort the remaining tasks are skipped.
                    if (Aborted)
                    {
                        return;
                    }

                    try
                    {
                        task.Execute();
                    }
                    catch (Exception err)
                    {
                        // A failed group update is logged under the group's name with its parent
                        // path, and the loop moves on to the next group.
                        var name = ObjectNameHelper.GetObjectName(task.Group, ObjectNameFormattingOptions.IncludeParentPath);

                        string.Format(
                            CultureInfo.CurrentCulture,
                            "Error occupied during updating rule-based group '{0}'!",
                            name
                        );

                        Logger.Log(
                            LogEvents.ErrorFailedToUpdateRuleBasedGroup,
                            name,
                            new LogMessageOptions
                            {
                                Exception = err
                            }
                        );
                    }
                    finally
                    {
                        // Runs whether or not the update succeeds, removing this exact instance.
                        RuleBasedGroupManager.Instance.RemoveTask(task, true);
                    }
                }
            }
        }
    }
}
