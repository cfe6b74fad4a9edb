/*
 * Keeps a queue of postponed operations, each bound to a directory object and a due time. Items
 * live in an in-memory list guarded by `syncRoot` and are mirrored as `adm-PostponedOperation`
 * entries in a directory container, with the operation stored as XML. `Init` must run first: it
 * binds or creates the container, can restore entries from an LDIF backup, loads them, and
 * registers a `TaskManager` client. The client polls `GetItemsToExecute`, runs due items in one
 * thread-pool task, and reports back through `NotifyOperationsProcessed`, which deletes, requeues
 * or reschedules them. `Dispose` stops polling and exports the container to the LDIF backup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Adam;
using Daldalio.Adaxes.Utils.Ldif;

namespace Daldalio.Adaxes.Adsi.PostponedOperations
{
    /// <summary>
    /// Represents a queue that allows executing postponed operations.
    /// </summary>
    internal sealed class PostponedOperationQueue : IPostponedOperationQueue, IDisposable
    {
        /// <summary>
        /// Lazily created singleton, built by the `Instance` getter.
        /// </summary>
        private static PostponedOperationQueue instance;
        private static readonly object instanceSyncRoot = new object();

        /// <summary>
        /// Items waiting to run, in no particular order. Items taken for execution are removed from
        /// this list but keep their directory entry until the task reports back.
        /// </summary>
        private readonly List<PostponedOperationQueueItem> queuedItems = new List<PostponedOperationQueueItem>();
        private readonly object syncRoot = new object();
        /// <summary>
        /// Null until the first item is enqueued or loaded. After that it stays registered until
        /// `Dispose`.
        /// </summary>
        private ExecutePostponedOperationTaskManagerClient taskManagerClient;
        private bool isDisposed;
        private readonly AdsPath containerPath;
        private readonly string backupDirPath;
        /// <summary>
        /// Assigned in `Init`. `SaveQueueItem` creates new entries under it, so `Init` has to run
        /// before `Enqueue`.
        /// </summary>
        private IAdmContainer container;

        private const string defaultContainerRdn = "CN=Postponed Operations";
        /// <summary>
        /// Token that replaces the container DN in the exported LDIF file and is swapped back on
        /// import, so the backup does not carry the container DN itself.
        /// </summary>
        private const string ldifContainerDNSubstitution = "[PostponedCommands-{86962A79-CE21-4156-B8DC-697B49505789}]";
        /// <summary>
        /// Win32 code for a missing directory object. It is compared through `ComHresult.FromWin32`
        /// with COM error codes.
        /// </summary>
        private const int ErrorDsNoSuchObject = 8240;

        public PostponedOperationQueue(AdsPath containerPath, string backupDirPath)
        {
            this.containerPath = containerPath;
            this.backupDirPath = backupDirPath;
        }

        /// <summary>
        /// Asks the operation for its due time, and a null time means nothing is queued. Otherwise
        /// a new item with a fresh GUID is added and persisted. The first item creates the task
        /// manager client with its first poll at the item's time. Later items trigger an immediate
        /// poll, made after the lock is released, so the client recomputes its next poll time.
        /// </summary>
        public void Enqueue(IPostponedOperation operation, IAdmObject admObject, DateTime? notAfter)
        {
            DateTime? time = operation.CalculateExecutionTime(admObject);
            if (time is null)
            {
                return;
            }

            var item = new PostponedOperationQueueItem(Guid.NewGuid(), admObject.ObjectInfo.ObjectGuid,
                                                       time.Value, notAfter, operation);
            bool needPollTask = false;
            lock (syncRoot)
            {
                // Enqueueing after `Dispose` throws.
                ExceptionHelper.ThrowIfObjectDisposed(isDisposed, typeof(PostponedOperationQueue));
                queuedItems.Add(item);
                SaveQueueItem(item);
                if (taskManagerClient is null)
                {
                    CreateTaskManagerClient(item.WhenToExecute);
                }
                else
                {
                    needPollTask = true;
                }
            }

            if (needPollTask)
            {
                taskManagerClient.InitiateUnexpectedPoll(TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Repeated calls do nothing. Unregistering and the backup both happen under the lock, so
        /// no item can be added between them.
        /// </summary>
        public void Dispose()
        {
            lock (syncRoot)
            {
                if (isDisposed)
                {
                    return;
                }

                if (taskManagerClient is not null)
                {
                    TaskManager.Instance.UnregisterClient(taskManagerClient);
                    taskManagerClient = null;
                }

                BackupToLdif();
                isDisposed = true;
            }
        }

        public static PostponedOperationQueue Instance
        {
            get
            {
                // Double-checked locking: only the first caller creates the queue.
                if (instance is null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance is null)
                        {
                            // The container is `CN=Postponed Operations` directly under the local
                            // partition's root container.
                            var containerPath = BackendInfo.Instance               // backend information
                                .LocalPartition                                    // partition information
                                .RootContainerPath                                 // path to the root container
                                .CreateChildPath(defaultContainerRdn);             // path to the container

                            // The backup folder is per configuration set, so different
                            // configuration sets on one machine do not share a backup file.
                            string backupDirPath = Path.Combine(                       // base backup dir
                                AdaxesEnvironment.GetTempApplicationDataDirectory(true), // — temp directory
                                "PostponedOperationsBackup",                           // — container directory
                                BackendInfo.Instance.ConfigurationSetImmutableId.ToString("D", CultureInfo.CurrentCulture)); // — config set directory

                            var newValue = new PostponedOperationQueue(containerPath, backupDirPath);
                            // The barrier keeps the constructor's field writes ahead of publishing
                            // the reference that unlocked readers check.
                            Thread.MemoryBarrier();

                            instance = newValue;

                            // Disposing on service shutdown is what writes the LDIF backup.
                            Initializer.ServiceShuttingDown += (_, _) => newValue.Dispose();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Binds or creates the container. On first start or on a configuration restore, the
        /// container is first emptied and refilled from the LDIF backup. Stored items are then
        /// loaded, and polling starts if there are any. The first poll is at the earliest due time
        /// but no sooner than two minutes from now. For example, with items due at 10:00 and 10:05
        /// and the current time 10:30, the first poll is at 10:32. With no items, no client is
        /// created until `Enqueue`.
        /// </summary>
        public void Init(InitializationContext context)
        {
            lock (syncRoot)
            {
                container = InitContainer(containerPath);

                if (context.IsFirstStart || context.RestoreConfigurationInfo is not null)
                {
                    RestoreFromLdif();
                }

                LoadAllOperations();
                if (queuedItems.Count > 0)
                {
                    DateTime firstPoll = queuedItems[0].WhenToExecute;
                    for (int i = 1; i < queuedItems.Count; ++i)
                    {
                        if (firstPoll > queuedItems[i].WhenToExecute)
                        {
                            firstPoll = queuedItems[i].WhenToExecute;
                        }
                    }

                    DateTime firstPollAtLeastAt = DateTime.Now.AddMinutes(2);
                    if (firstPoll < firstPollAtLeastAt)
                    {
                        firstPoll = firstPollAtLeastAt;
                    }

                    CreateTaskManagerClient(firstPoll);
                }
            }
        }

        /// <summary>
        /// Binds to the container. If it does not exist, it is created as a `container` object
        /// under the parent DN, using the leaf RDN. Every other failure is wrapped in an
        /// `InitializationException` naming the container.
        /// </summary>
        private static IAdmContainer InitContainer(AdsPath containerPath)
        {
            try
            {
                return (IAdmContainer)AdmObjectBinder.BindToObject(containerPath, null, false);
            }
            catch (COMException e)
            {
                string containerName = ObjectNameHelper.GetConfigObjectNameForErrorMessage(containerPath);
                if (e.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject))
                {
                    try
                    {
                        var dn = new DN(containerPath.DN);
                        var parentDN = dn.Parent;
                        var parent = (IADsContainer)AdmObjectBinder.BindToObject(new AdsPath(containerPath.Server, parentDN.ToString()));
                        var container = (IADs)parent.Create("container", dn.Leaf.ToString());
                        container.SetInfo();

                        return (IAdmContainer)container;
                    }
                    catch (Exception ex)
                    {
                        throw new InitializationException(
                            string.Format(CultureInfo.CurrentCulture, Strings.ErrorFailedToCreateContainerTemplate,
                                          containerName),
                            ex);
                    }
                }
                else
                {
                    throw new InitializationException(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorFailedToCheckContainerExistanceTemplate,
                                      containerName),
                        e);
                }
            }
            catch (Exception e)
            {
                // Reached for non-COM failures of the first bind. Exceptions thrown inside the COM
                // handler above are not caught here.
                string containerName = ObjectNameHelper.GetConfigObjectNameForErrorMessage(containerPath);
                throw new InitializationException(
                    string.Format(CultureInfo.CurrentCulture, Strings.ErrorFailedToCheckContainerExistanceTemplate,
                                  containerName),
                    e);
            }
        }

        /// <summary>
        /// Loads items from a one-level search of the container. An entry is deleted rather than
        /// loaded if its RDN is not a GUID, if it lacks the object GUID, start time or XML data, or
        /// if the XML does not produce an operation. The RDN GUID becomes the item ID, so a saved
        /// item keeps its identity across restarts.
        /// </summary>
        private void LoadAllOperations()
        {
            foreach (AdmSearchResult item in DirectorySearcherBuilder.Default(containerPath)
                                                                     .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                                                                     .AddPropertiesToLoad("adm-PostponedOperationObjectGuid",
                                                                                          "adm-PostponedOperationStartTime",
                                                                                          "adm-PostponedOperationNotAfter",
                                                                                          "adm-SerializedXmlData")
                                                                     .Criteria(
                                                                         new Criteria().AddType("adm-PostponedOperation"))
                                                                     .Build())
            {
                var dn = new DN(item.AdsPath.DN);
                if (!Guid.TryParse(dn.Leaf.Value, out Guid id))
                {
                    AdsiHelper.DeleteEntryIfExist(item.AdsPath);
                    continue;
                }

                Guid? admObjectId = AdmSearchResult.ExtractGuidValue(item, "adm-PostponedOperationObjectGuid");
                if (admObjectId is null)
                {
                    AdsiHelper.DeleteEntryIfExist(item.AdsPath);
                    continue;
                }

                object whenToExecuteValue = AdmSearchResult.ExtractValue(item, "adm-PostponedOperationStartTime");
                if (whenToExecuteValue is null)
                {
                    AdsiHelper.DeleteEntryIfExist(item.AdsPath);
                    continue;
                }

                // Times are stored in UTC by `SaveQueueItem` and converted back to local time,
                // because due times are compared with `DateTime.Now`.
                DateTime whenToExecute = ((DateTime)whenToExecuteValue).ToLocalTime();

                object notAfterValue = AdmSearchResult.ExtractValue(item, "adm-PostponedOperationNotAfter");
                DateTime? notAfter = notAfterValue is null ? null : ((DateTime)notAfterValue).ToLocalTime();

                string serializedData = (string)AdmSearchResult.ExtractValue(item, "adm-SerializedXmlData");
                if (string.IsNullOrEmpty(serializedData))
                {
                    AdsiHelper.DeleteEntryIfExist(item.AdsPath);
                    continue;
                }

                IPostponedOperation operation;
                try
                {
                    // A deserialization failure is treated like missing data, and the entry is
                    // deleted below.
                    operation = DeserializeOperation(serializedData);
                }
                catch (Exception)
                {
                    operation = null;
                }

                if (operation is null)
                {
                    AdsiHelper.DeleteEntryIfExist(item.AdsPath);
                    continue;
                }

                queuedItems.Add(
                    new PostponedOperationQueueItem(id, admObjectId.Value, whenToExecute, notAfter, operation));
            }
        }

        /// <summary>
        /// Existing entries are deleted even when no backup file exists. Import failures are logged
        /// and do not stop initialization, so the queue can then start empty.
        /// </summary>
        private void RestoreFromLdif()
        {
            EnsureContainerIsEmpty();

            string containerDN = containerPath.DN;
            string ldifPath = BuildBackupLdifFilePath();
            if (!File.Exists(ldifPath))
            {
                return;
            }

            try
            {
                // The importer connects to the local directory instance and replaces the token
                // with the current container DN as it reads the file.
                var importer = new LdifImporter(
                    new AdamInstanceInfo(
                        BackendInfo.Instance.NtdsBasicInfo.DnsHostName,
                        BackendInfo.Instance.NtdsBasicInfo.PortNumber).Server,
                    null,
                    new LdifImportReplacement(ldifContainerDNSubstitution, containerDN));

                importer.Import(ldifPath, CancellationToken.None);
            }
            catch (Exception e)
            {
                Logger.Log(LogEvents.ID.EVENT_2123_LDIFDE_FAILED_TO_EXECUTE, new Daldalio.Adaxes.Utils.SystemLog.LogMessageOptions { Exception = e });
            }
        }

        /// <summary>
        /// Called under the lock from `Dispose`. The old file is deleted first, so a backup from an
        /// earlier run never outlives the current queue. With an empty in-memory list, no file is
        /// written. Otherwise the container's `adm-PostponedOperation` entries are exported, not
        /// the in-memory list. Failures are logged only.
        /// </summary>
        private void BackupToLdif()
        {
            string ldifPath = BuildBackupLdifFilePath();
            if (File.Exists(ldifPath))
            {
                File.Delete(ldifPath);
            }

            if (queuedItems.Count == 0)
            {
                return;
            }

            try
            {
                var ldifdeWrapper = new LdifdeWrapper(
                    new AdamInstanceInfo(
                        BackendInfo.Instance.NtdsBasicInfo.DnsHostName,
                        BackendInfo.Instance.NtdsBasicInfo.PortNumber));

                string containerDN = containerPath.DN;
                ldifdeWrapper.IsImportMode = false;
                ldifdeWrapper.BaseObjectDN = containerDN;
                ldifdeWrapper.ExcludedAttributes.UnionWith(LdifdeWrapper.CommonExcludeAttributes);
                ldifdeWrapper.LdifFilePath = ldifPath;
                ldifdeWrapper.LogFileLocation = AdaxesEnvironment.GetTempApplicationDataDirectory(true);
                ldifdeWrapper.SamLogicEnabled = true;
                ldifdeWrapper.SearchFilter = FilterBuilder.CreateObjectTypeFilter("adm-PostponedOperation");
                ldifdeWrapper.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL;
                // The container DN is written as the token, and `RestoreFromLdif` maps it back.
                ldifdeWrapper.SubstitutionFrom = containerDN;
                ldifdeWrapper.SubstitutionTo = ldifContainerDNSubstitution;
                ldifdeWrapper.Run();
            }
            catch (Exception e)
            {
                Logger.Log(LogEvents.ID.EVENT_2999_SAVE_POSTPONED_OPERATIONS_FAILED, new Daldalio.Adaxes.Utils.SystemLog.LogMessageOptions { Exception = e });
            }
        }

        /// <summary>
        /// Creates the backup folder if needed, so callers can write to the returned path directly.
        /// </summary>
        private string BuildBackupLdifFilePath()
        {
            if (!System.IO.Directory.Exists(backupDirPath))
            {
                System.IO.Directory.CreateDirectory(backupDirPath);
            }

            return Path.Combine(backupDirPath, "PostponedOperations.ldif");
        }

        /// <summary>
        /// All results are fetched before any deletion so the search is not iterating over entries
        /// it is removing. Each entry is deleted with its subtree. A failed delete is skipped and
        /// the rest continue.
        /// </summary>
        private void EnsureContainerIsEmpty()
        {
            AdmSearchResult[] items;
            using (var iterator = DirectorySearcherBuilder.Default(containerPath)
                                                          .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                                                          .AddPropertiesToLoad("objectGuid", "objectClass")
                                                          .Criteria(
                                                              new Criteria().AddType("adm-PostponedOperation"))
                                                          .Build()
                                                          .ExecuteSearch())
            {
                items = iterator.FetchAll();
            }

            foreach (AdmSearchResult item in items)
            {
                try
                {
                    var deleteOps = (IADsDeleteOps)AdmObjectBinder.BindToObject(item);
                    deleteOps.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                }
                catch (Exception)
                {
                    // Ignoring.
                }
            }
        }

        /// <summary>
        /// Walks the list backwards so `RemoveAt` does not shift items not yet visited. Items past
        /// `NotAfter` are dropped and their entries deleted. Due items are moved to the result
        /// while keeping their entries. For the rest, the earliest due time is returned, or
        /// `DateTime.MinValue` if none remain. Example at 12:00: A due 11:50, B due 12:30, C with
        /// `NotAfter` 11:00. C is deleted, A is returned, and the next time is 12:30.
        /// </summary>
        private IList<PostponedOperationQueueItem> GetItemsToExecute(out DateTime nextOperationExecutionTime)
        {
            var result = new List<PostponedOperationQueueItem>();
            var now = DateTime.Now;
            lock (syncRoot)
            {
                nextOperationExecutionTime = DateTime.MinValue;

                for (int i = queuedItems.Count - 1; i >= 0; --i)
                {
                    PostponedOperationQueueItem item = queuedItems[i];

                    if (item.NotAfter is not null && item.NotAfter < now)
                    {
                        queuedItems.RemoveAt(i);
                        DeleteQueueItem(item);
                        continue;
                    }

                    if (item.WhenToExecute <= now)
                    {
                        result.Add(item);
                        queuedItems.RemoveAt(i);
                    }
                    else if (nextOperationExecutionTime == DateTime.MinValue ||
                             item.WhenToExecute < nextOperationExecutionTime)
                    {
                        nextOperationExecutionTime = item.WhenToExecute;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Items left unrun by an aborted task go back into the list, and their entries were never
        /// removed. Executed or dropped items lose their entries. Rescheduled items are re-added
        /// and saved; they keep their ID, so the existing entry's start time is updated. If
        /// anything went back into the queue, an immediate poll recomputes the next poll time.
        /// </summary>
        private void NotifyOperationsProcessed(IList<PostponedOperationQueueItem> notExecutedItems,
                                               IList<PostponedOperationQueueItem> executedItems,
                                               IList<PostponedOperationQueueItem> postponedItems)
        {
            lock (syncRoot)
            {
                foreach (var notExecuted in notExecutedItems)
                {
                    queuedItems.Add(notExecuted);
                }

                foreach (var executed in executedItems)
                {
                    DeleteQueueItem(executed);
                }

                foreach (var postponed in postponedItems)
                {
                    queuedItems.Add(postponed);
                    SaveQueueItem(postponed);
                }
            }

            if (notExecutedItems.Count > 0 || postponedItems.Count > 0)
            {
                taskManagerClient.InitiateUnexpectedPoll(TimeSpan.Zero);
            }
        }

        /// <summary>
        /// If the item's entry exists, only its start time is rewritten. If the bind reports a
        /// missing object, a new entry is created with all attributes. Any other error, including
        /// from creation, is swallowed, so the in-memory queue carries on even when the item is not
        /// persisted.
        /// </summary>
        private void SaveQueueItem(PostponedOperationQueueItem item)
        {
            var path = CreateItemAdsPath(item);

            try
            {
                try
                {
                    var adsObject = (IADs)AdmObjectBinder.BindToObject(path);
                    adsObject.Put("adm-PostponedOperationStartTime", item.WhenToExecute.ToUniversalTime());
                    adsObject.SetInfo();
                }
                catch (COMException e)
                {
                    if (e.ErrorCode != ComHresult.FromWin32(ErrorDsNoSuchObject))
                    {
                        throw;
                    }

                    string rdn = CreateItemRdn(item);
                    var newItem = (IADs)((IADsContainer)container).Create("adm-PostponedOperation", rdn);
                    newItem.Put("adm-PostponedOperationObjectGuid", item.AdmObjectId.ToByteArray());
                    newItem.Put("adm-PostponedOperationStartTime", item.WhenToExecute.ToUniversalTime());
                    if (item.NotAfter.HasValue)
                    {
                        newItem.Put("adm-PostponedOperationNotAfter", item.NotAfter.Value.ToUniversalTime());
                    }

                    newItem.Put("adm-SerializedXmlData", SerializeOperation(item.Operation));
                    newItem.SetInfo();
                }
            }
            catch (Exception)
            {
            }
        }

        private void DeleteQueueItem(PostponedOperationQueueItem item)
        {
            var path = CreateItemAdsPath(item);
            AdsiHelper.DeleteEntryIfExist(path);
        }

        /// <summary>
        /// The holder's `operation` root and the element mapping decide which concrete type is
        /// created.
        /// </summary>
        private static IPostponedOperation DeserializeOperation(string data)
        {
            var holder = XmlSerializationHelper.DeserializeObjectByXmlSerializer<PostponeOperationXmlHolder>(data);
            return holder.Operation;
        }

        private static string SerializeOperation(IPostponedOperation operation)
        {
            // The holder's property is typed `PostponedOperation`, so an `IPostponedOperation` not
            // derived from it throws `InvalidCastException` here.
            var holder = new PostponeOperationXmlHolder { Operation = (PostponedOperation)operation };
            return XmlSerializationHelper.SerializeObjectByXmlSerializer(holder, true, true);
        }

        private AdsPath CreateItemAdsPath(PostponedOperationQueueItem item)
        {
            string rdn = CreateItemRdn(item);
            return containerPath.CreateChildPath(rdn);
        }

        /// <summary>
        /// The RDN is built from the item ID in invariant `D` format. The same item therefore
        /// always maps to the same entry, and `LoadAllOperations` can parse the ID back.
        /// </summary>
        private static string CreateItemRdn(PostponedOperationQueueItem item)
        {
            return "CN=" + item.ItemId.ToString("D", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Callers hold `syncRoot`, so only one client is created and registered.
        /// </summary>
        private void CreateTaskManagerClient(DateTime firstPollTime)
        {
            taskManagerClient = new ExecutePostponedOperationTaskManagerClient(this, firstPollTime);
            TaskManager.Instance.RegisterClient(taskManagerClient);
        }

        /// <summary>
        /// Polled by `TaskManager`. It turns due items into a task and hands the task's results
        /// back to the queue.
        /// </summary>
        private class ExecutePostponedOperationTaskManagerClient : TaskManagerClient
        {
            private readonly PostponedOperationQueue queue;
            private readonly DateTime firstPollDateTime;

            public ExecutePostponedOperationTaskManagerClient(PostponedOperationQueue queue, DateTime firstPollDateTime)
            {
                this.queue = queue;
                this.firstPollDateTime = firstPollDateTime;
            }

            public override DateTime FirstPollDateTime
            {
                get { return firstPollDateTime; }
            }

            /// <summary>
            /// All due items go into a single task, and with none due, no task is returned. The
            /// next poll is the time until the earliest pending item, or one day when nothing is
            /// pending. For example, with the next item due 12:30 and the current time 12:00, the
            /// next poll is in 30 minutes.
            /// </summary>
            public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
            {
                var items = queue.GetItemsToExecute(out DateTime nextOperationExecutionTime);
                var tasks = items.Count == 0 ? Array.Empty<ITask>() : new ITask[] { new ExecutePostponedOperationTask(items) };

                nextPollTimeSpan = (nextOperationExecutionTime == DateTime.MinValue)
                    ? TimeSpan.FromDays(1)
                    : nextOperationExecutionTime.Subtract(DateTime.Now);

                return tasks;
            }

            /// <summary>
            /// The task is always an `ExecutePostponedOperationTask`, because this client creates
            /// no other kind.
            /// </summary>
            public override void NotifyTaskIsExecuted(ITask task)
            {
                var executeTask = (ExecutePostponedOperationTask)task;
                queue.NotifyOperationsProcessed(executeTask.NotExecutedItems, executeTask.ExecutedItems, executeTask.PostponedItems);
            }
        }

        /// <summary>
        /// Runs a batch of due items on the thread pool. It sorts each item into executed,
        /// rescheduled, or still pending if the task is aborted.
        /// </summary>
        private class ExecutePostponedOperationTask : Daldalio.Adaxes.Utils.Task
        {
            private readonly List<PostponedOperationQueueItem> notExecutedItems;
            private readonly List<PostponedOperationQueueItem> executedItems;
            private readonly List<PostponedOperationQueueItem> postponedItems;

            public ExecutePostponedOperationTask(IEnumerable<PostponedOperationQueueItem> items)
            {
                notExecutedItems = new List<PostponedOperationQueueItem>(items);
                executedItems = new List<PostponedOperationQueueItem>();
                postponedItems = new List<PostponedOperationQueueItem>();
            }

            public override TaskExecutionMode ExecutionMode
            {
                get { return TaskExecutionMode.ThreadPool; }
            }

            /// <summary>
            /// Items are handled from the end and removed once handled, so after an abort
            /// `NotExecutedItems` holds exactly the unprocessed ones. Any exception, including a
            /// missing target object, counts as executed, so the item is dropped rather than
            /// retried. When `Execute` returns false, the operation is asked for a new time. A null
            /// time drops the item. Otherwise a new item with the same ID and the already bound
            /// object is rescheduled.
            /// </summary>
            public override void Execute()
            {
                for (int i = notExecutedItems.Count - 1; i >= 0; --i)
                {
                    if (Aborted)
                    {
                        return;
                    }

                    var item = notExecutedItems[i];

                    IAdmObject admObject;
                    bool executed;
                    try
                    {
                        try
                        {
                            admObject = item.GetAdmObject();
                            executed = item.Operation.Execute(admObject);
                        }
                        catch (COMException e)
                        {
                            if (e.HResult != ComHresult.FromWin32(ErrorDsNoSuchObject))
                            {
                                throw;
                            }

                            executed = true;
                            admObject = null;
                        }
                    }
                    catch (Exception)
                    {
                        executed = true;
                        admObject = null;
                    }

                    if (executed)
                    {
                        executedItems.Add(item);
                    }
                    else
                    {
                        // `admObject` is set here, because `executed` is false only when `Execute`
                        // returned normally.
                        DateTime? time = item.Operation.CalculateExecutionTime(admObject);
                        if (time.HasValue)
                        {
                            // Keeping `ItemId` makes `SaveQueueItem` update the existing entry
                            // instead of creating a second one.
                            item = new PostponedOperationQueueItem(item.ItemId, admObject,
                                                                   time.Value, item.NotAfter, item.Operation);
                            postponedItems.Add(item);
                        }
                        else
                        {
                            executedItems.Add(item);
                        }
                    }

                    notExecutedItems.RemoveAt(i);
                }
            }

            public List<PostponedOperationQueueItem> NotExecutedItems
            {
                get { return notExecutedItems; }
            }

            public List<PostponedOperationQueueItem> ExecutedItems
            {
                get { return executedItems; }
            }

            public List<PostponedOperationQueueItem> PostponedItems
            {
                get { return postponedItems; }
            }
        }
    }
}
