/*
 * Schedules synchronization tasks so that only one of several services runs them: the owner of a
 * cross-service sync root bound from the extending objects container. On each poll the owner
 * touches the root, re-chooses a successor at most once per SetSuccessorInterval, and starts a
 * task when none is running and SyncInterval has passed since the last completed run that was not
 * aborted. Non-owners only poll, and seize the root when the owner's last access is too old. The
 * synchronizer state is loaded from a per-service JSON file at construction, handed to each new
 * task, replaced when that task finishes without abort, and saved on Dispose. A managed domain
 * status change aborts the running task, discards the state and asks for an immediate poll.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Directory.ExtendingObjects.Sync
{
    internal sealed class SyncExtendingObjectTaskManagerClient : TaskManagerClient, IDisposable
    {
        /// <summary>
        /// Computed once on first use; null when the folder cannot be prepared, and load and save
        /// then do nothing.
        /// </summary>
        private readonly static Lazy<string> synchronizerStateFilePath = new(GetSynchronizerStateFilePath);

        private readonly ICurrentDateTime currentDateTime;
        private readonly SyncExtendingObjectTaskManagerClientSettings settings;
        /// <summary>
        /// Guards activeTask, lastRunTime, synchronizerState and lastSetSuccessorTime, which the
        /// poll thread, task completion and status events all touch.
        /// </summary>
        private readonly System.Threading.Lock lockObj = new();

        private ExtendingObjectSynchronizerState synchronizerState;
        private SyncExtendingObjectTask activeTask;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first owner poll starts a run at once; the status
        /// handler resets it to force the same.
        /// </summary>
        private DateTime lastRunTime;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first owner poll picks a successor.
        /// </summary>
        private DateTime lastSetSuccessorTime;

        public SyncExtendingObjectTaskManagerClient(SyncExtendingObjectTaskManagerClientSettings settings, ICurrentDateTime currentDateTime)
        {
            this.settings = settings;
            this.currentDateTime = currentDateTime;
            this.synchronizerState = LoadSynchronizerState();

            ManagedDomainServices.StatusChanged += ManagedDomainServices_StatusChanged;
        }

        public void Dispose()
        {
            ManagedDomainServices.StatusChanged -= ManagedDomainServices_StatusChanged;
            SaveSynchronizerState(this.synchronizerState);
        }

        /// <summary>
        /// The owner polls at once; other services wait one owner-check interval first.
        /// </summary>
        public override DateTime FirstPollDateTime
        {
            get
            {
                var syncRoot = GetCrossServiceSyncRoot();

                if (syncRoot.IsCurrentServiceOwner())
                {
                    return currentDateTime.GetNow();
                }
                else
                {
                    return currentDateTime.GetNow().Add(settings.CheckOwnerInterval);
                }
            }
        }

        /// <summary>
        /// With no live owner, the successor seizes the root and runs in this same poll. Otherwise
        /// the root is seized once LastAccessTime plus a deadline has passed. That deadline is
        /// SeizeIdleSyncRootInterval when the owner is dead or this service is the successor, and
        /// twice that for other services while the owner lives. Example with a 30-minute sync
        /// interval: the successor takes over after 1h30 idle, the others after 3h. A service that
        /// seizes through the deadline starts running only on a later poll.
        /// </summary>
        public override System.Collections.Generic.IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
        {
            var now = currentDateTime.GetNow();
            var syncRoot = GetCrossServiceSyncRoot();

            if (syncRoot.IsCurrentServiceOwner())
            {
                // Called on every owner poll; non-owners measure their deadline from
                // LastAccessTime.
                syncRoot.TouchSyncRoot();

                SetSuccessorIfRequired(syncRoot, now);

                return GetTasksCore(now, out nextPollTimeSpan);
            }

            TimeSpan deadlineTimeSpan;

            if (!syncRoot.IsOwnerAlive())
            {
                if (syncRoot.IsCurrentServiceSuccessor())
                {
                    syncRoot.SeizeSyncRoot(false);

                    syncRoot.SetSuccessor(); // re-choose a successor

                    return GetTasksCore(now, out nextPollTimeSpan);
                }

                // a next service seizes a sync root sooner than a current service.
                deadlineTimeSpan = settings.SeizeIdleSyncRootInterval;
            }
            else
            {
                // live service
                deadlineTimeSpan = syncRoot.IsCurrentServiceSuccessor()
                    ? settings.SeizeIdleSyncRootInterval // successor is waiting
                    : TimeSpan.FromTicks(settings.SeizeIdleSyncRootInterval.Ticks * 2); // is a service in the given order
            }

            if (syncRoot.LastAccessTime.Add(deadlineTimeSpan) < now)
            {
                syncRoot.SeizeSyncRoot(false);

                syncRoot.SetSuccessor(); // re-choose a successor
            }

            nextPollTimeSpan = settings.CheckOwnerInterval;

            return [];
        }

        public override void NotifyTaskIsExecuted(ITask task)
        {
            lock (lockObj)
            {
                // Ignores a completion from a task that is not the current one.
                if (!ReferenceEquals(activeTask, task))
                {
                    return;
                }

                // An aborted task's state is dropped and lastRunTime is left alone, so after a
                // status change the next poll starts a fresh run from the null state.
                if (!activeTask.Aborted)
                {
                    lastRunTime = DateTime.Now;
                    synchronizerState = activeTask.State;
                }

                activeTask = null;
            }
        }

        public static SyncExtendingObjectTaskManagerClient Create()
        {
            // The parameter is cast straight to TimeSpan.
            var syncInterval = (TimeSpan)ConfigurationParameterCache.Instance.GetParameter("Misc.SyncExtendingObjectsPeriod");

            var seventhPreRelease = AdaxesServiceMonitor.GetData().Any(x => x.Version < AdaxesVersions.Adaxes20261);

            // Fallback option - if any of the services is older, double the execution frequency.
            if (seventhPreRelease)
            {
                // For example 30 minutes becomes 15, and the intervals derived below shrink with
                // it.
                syncInterval = TimeSpan.FromTicks(syncInterval.Ticks / 2);
            }

            // Owner checks run every two sync intervals, successors are re-chosen hourly, and an
            // idle root may be seized after one hour plus one sync interval.
            return new SyncExtendingObjectTaskManagerClient(new SyncExtendingObjectTaskManagerClientSettings
            {
                SyncInterval = syncInterval,
                CheckOwnerInterval = TimeSpan.FromTicks(syncInterval.Ticks * 2),
                SetSuccessorInterval = TimeSpan.FromHours(1),
                SeizeIdleSyncRootInterval = TimeSpan.FromHours(1).Add(syncInterval),
            }, CurrentDateTime.Instance);
        }

        /// <summary>
        /// Makes this service the owner regardless of the current owner's liveness.
        /// </summary>
        public static void SeizeSyncRoot()
        {
            var syncRoot = GetCrossServiceSyncRoot();

            syncRoot.SeizeSyncRoot(false);

            syncRoot.SetSuccessor(); // re-choose a successor
        }

        public static void ResetSynchronizerState()
        {
            // Only the file is removed; the in-memory state of a live client is unaffected.
            SaveSynchronizerState(null);
        }

        private static CrossServiceSyncRoot GetCrossServiceSyncRoot()
        {
            AdsPath path = BackendInfo.Instance.ExtendingObjectsContainerPath;

            // Bound fresh on every call, so each poll sees current ownership.
            var obj = AdmObjectBinder.BindToObject(path, requiredAttributes: CrossServiceSyncRoot.AllAttributes);

            return new CrossServiceSyncRoot(obj);
        }

        /// <summary>
        /// While a task is active no new one starts; an aborted one is rechecked after one second
        /// so its replacement can start soon, otherwise the next check comes after a full interval.
        /// With no active task, a run starts when due. Example: last run 10:00, interval 30
        /// minutes, now 10:20 gives no task and a next poll in 10 minutes.
        /// </summary>
        private IList<ITask> GetTasksCore(DateTime now, out TimeSpan nextPollTimeSpan)
        {
            lock (lockObj)
            {
                if (activeTask != null)
                {
                    nextPollTimeSpan = activeTask.Aborted ? TimeSpan.FromSeconds(1) : settings.SyncInterval;

                    return [];
                }

                DateTime nextRunTime = lastRunTime.Add(settings.SyncInterval);

                if (nextRunTime <= now)
                {
                    nextPollTimeSpan = settings.SyncInterval;

                    activeTask = new SyncExtendingObjectTask(synchronizerState);

                    return [activeTask];
                }

                nextPollTimeSpan = nextRunTime - now;

                return [];
            }
        }

        private void SetSuccessorIfRequired(CrossServiceSyncRoot syncRoot, DateTime now)
        {
            bool setSuccessor = false;

            lock (lockObj)
            {
                // The decision and timestamp update happen under the lock, while the directory
                // call below runs outside it.
                if (lastSetSuccessorTime.Add(settings.SetSuccessorInterval) < now)
                {
                    setSuccessor = true;
                    lastSetSuccessorTime = now;
                }
            }

            if (setSuccessor)
            {
                syncRoot.SetSuccessor();
            }
        }

        private static ExtendingObjectSynchronizerState LoadSynchronizerState()
        {
            string path = synchronizerStateFilePath.Value;
            // A missing file, as on first start or after a reset, gives a null state, like any
            // read or parse error below.
            if (path == null || !File.Exists(path))
            {
                return null;
            }

            try
            {
                using var stream = File.OpenRead(path);
                return JsonSerializer.Deserialize<ExtendingObjectSynchronizerState>(stream, JsonSerializationHelper.Options);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void SaveSynchronizerState(ExtendingObjectSynchronizerState state)
        {
            string path = synchronizerStateFilePath.Value;
            if (path == null)
            {
                return;
            }

            try
            {
                // A null state deletes the file instead of writing "null"; all I/O errors are
                // ignored.
                if (state == null)
                {
                    File.Delete(path);
                    return;
                }

                using var stream = File.Open(path, FileMode.Create, FileAccess.Write);
                JsonSerializer.Serialize(stream, state, JsonSerializationHelper.Options);
            }
            catch (Exception)
            {
            }
        }

        private static string GetSynchronizerStateFilePath()
        {
            try
            {
                string tempAppDataDir = AdaxesEnvironment.GetTempApplicationDataDirectory(true);

                string tempDir = Path.Combine(tempAppDataDir, "ExtendingObjectSync");

                System.IO.Directory.CreateDirectory(tempDir);

                string fileName = $"{BackendInfo.Instance.ServiceInstanceId}.serialized";

                // Every other file in the folder is deleted, compared case-insensitively, so only
                // this service instance's file remains; failures to delete are ignored.
                foreach (string entry in System.IO.Directory.EnumerateFiles(tempDir))
                {
                    if (!StringComparer.OrdinalIgnoreCase.Equals(Path.GetFileName(entry), fileName))
                    {
                        try
                        {
                            File.Delete(entry);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                return Path.Combine(tempDir, fileName);
            }
            catch (Exception)
            {
                // Any failure disables persistence for this process, because the Lazy caches the
                // null.
                return null;
            }
        }

        /// <summary>
        /// The running task is aborted but stays active until it reports completion, so
        /// GetTasksCore waits on it with one-second polls before starting a fresh run.
        /// </summary>
        private void ManagedDomainServices_StatusChanged(object sender, ManagedDomainStatusEventArgs e)
        {
            lock (lockObj)
            {
                activeTask?.Abort();

                lastRunTime = DateTime.MinValue;

                synchronizerState = null;
            }

            InitiateUnexpectedPoll(TimeSpan.Zero);
        }
    }
}
