/*
 * Runs mailbox moves between Exchange mailbox databases on a small pool of worker threads and
 * keeps a per-owner record of each move's progress. CreateMoveMailboxRequest stores a job item
 * under the owner's object GUID and queues it. A worker thread then dequeues it and calls Execute,
 * which drives the supplied executor and records status and timestamps with atomic operations.
 * GetMoveMailboxRequestInfo and DeleteMoveMailboxRequestInfo read or drop that record under the
 * manager's lock, while a one-shot timer, re-armed after each run, drops finished records once
 * they pass the configured lifetime. The shared instance is created lazily and disposed when the
 * service signals shutdown, which stops the timer and drains the pool.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Adsi.Utils;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    internal sealed class LegacyMoveMailboxRequestManager : IDisposable
    {
        private static readonly object instanceSyncRoot = new object();
        private static LegacyMoveMailboxRequestManager instance;

        private readonly object syncRoot = new object();
        /// <summary>
        /// Keyed by the owner's object GUID, so each owner has at most one request record, whether
        /// queued, running or finished; every access is guarded by syncRoot.
        /// </summary>
        private Dictionary<Guid, MoveMailboxRequestJobItem> jobItems =
            new Dictionary<Guid, MoveMailboxRequestJobItem>();
        /// <summary>
        /// The timer is started as a one-shot timer, and cleanupTimerPeriod is reused to re-arm it
        /// after each run, so cleanup runs never overlap.
        /// </summary>
        private Timer cleanupTimer;
        private TimeSpan cleanupTimerPeriod;
        /// <summary>
        /// How long a finished record stays before cleanup removes it; the shared instance uses one
        /// hour.
        /// </summary>
        private TimeSpan completedRequestLifitime;
        private bool disposed;
        private MoveMailboxThreadPool workerThreadPool;

        public LegacyMoveMailboxRequestManager(TimeSpan cleanupTimerPeriod, TimeSpan completedRequestLifitime)
        {
            this.cleanupTimerPeriod = cleanupTimerPeriod;
            this.completedRequestLifitime = completedRequestLifitime;

            // Due after one period with an infinite period, so it fires only once;
            // CleanupTimerCallback re-arms it in its finally block.
            cleanupTimer = new Timer(CleanupTimerCallback, null, cleanupTimerPeriod,
                TimeSpan.FromMilliseconds(Timeout.Infinite));
            workerThreadPool = new MoveMailboxThreadPool();
        }

        public static LegacyMoveMailboxRequestManager Instance
        {
            get
            {
                // Double-checked locking: the unlocked check avoids taking instanceSyncRoot once
                // the instance exists.
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                        {
                            LegacyMoveMailboxRequestManager temp =
                                new LegacyMoveMailboxRequestManager(TimeSpan.FromHours(1), TimeSpan.FromHours(1));
                            // The barrier keeps the constructor's writes from becoming visible
                            // after the reference is published, so a thread that passes the outer
                            // check without the lock never gets a partly built object.
                            Thread.MemoryBarrier();
                            instance = temp;

                            // Subscribed only in the branch that creates the instance, so the
                            // handler is attached once.
                            Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
                        }
                    }
                }

                return instance;
            }
        }

        public void Dispose()
        {
            // Disposal takes the same lock as the request methods and the timer callback, so it
            // can't interleave with their dictionary access; the callback checks disposed under
            // this lock.
            lock (syncRoot)
            {
                if (!disposed)
                {
                    // Setting the timer to null here relies on CleanupTimerCallback returning on
                    // disposed before it touches cleanupTimer.
                    cleanupTimer.Dispose();
                    cleanupTimer = null;
                    disposed = true;
                    // Pool disposal waits until queued and running jobs finish, and because this
                    // runs under syncRoot, other manager calls wait on the lock until then.
                    workerThreadPool.Dispose();
                }
            }
        }

        public void CreateMoveMailboxRequest(IAdmObject mailboxOwner, ExchangeMailboxDatabase sourceDatabase,
            ExchangeMailboxDatabase targetDatabase, int badItemLimit, ILegacyMoveMailboxRequestExecutor executor)
        {
            // Requests are keyed by GUID, so an owner with an empty GUID is rejected with a COM
            // error before anything is stored; lookups for such an owner then report no request.
            if (mailboxOwner.ObjectInfo.ObjectGuid == Guid.Empty)
            {
                throw new ComExceptionBuilder(unchecked((int)0x80005004), null).CreateException();
            }

            Guid mailboxOwnerGuid = mailboxOwner.ObjectInfo.ObjectGuid;
            lock (syncRoot)
            {
                ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(LegacyMoveMailboxRequestManager));

                MoveMailboxRequestJobItem existingRequestJobItem;
                // If the obj has an existing request, check its status before proceeding
                if (jobItems.TryGetValue(mailboxOwnerGuid, out existingRequestJobItem))
                {
                    // A queued or running request blocks a new one with an error, while a
                    // completed or failed one is discarded and replaced by the new request.
                    if (!existingRequestJobItem.Completed)
                    {
                        throw new DirectoryComException(Adaxes.Resources.AdsiStrings.ErrorMailboxIsBeingMoved, ComHresult.FromWin32(8245));
                    }
                    jobItems.Remove(mailboxOwnerGuid);
                }

                // Create a new move mailbox request object
                MoveMailboxRequestJobItem jobItem = new MoveMailboxRequestJobItem(AdsiHelper.CloneAdmObject(mailboxOwner),
                    sourceDatabase, targetDatabase, badItemLimit, executor);
                // Adding to the dictionary before enqueueing, inside the same lock, means no
                // worker can run the job before GetMoveMailboxRequestInfo can see it. The job
                // keeps the object returned by AdsiHelper.CloneAdmObject rather than the caller's
                // reference.
                jobItems.Add(mailboxOwnerGuid, jobItem);

                // Add it to the thread pool and wait until some worker thread takes it for processing
                workerThreadPool.EnqueueItem(jobItem);
            }
        }

        public AdmMoveExchangeMailboxRequestInfo GetMoveMailboxRequestInfo(IAdmObject mailboxOwner)
        {
            Guid mailboxOwnerGuid = mailboxOwner.ObjectInfo.ObjectGuid;

            AdmMoveExchangeMailboxRequestInfo requestInfo;
            lock (syncRoot)
            {
                ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(LegacyMoveMailboxRequestManager));

                MoveMailboxRequestJobItem jobItem;
                // The record of the latest request is returned even after it finished, until it is
                // deleted or cleaned up; with no record the status is NONE.
                if (jobItems.TryGetValue(mailboxOwnerGuid, out jobItem))
                {
                    requestInfo = jobItem.GetRequestInfo();
                }
                else
                {
                    requestInfo = new AdmMoveExchangeMailboxRequestInfo(false, false);
                    requestInfo.Status = ADM_MOVEMAILBOXREQUESTSTATUS_ENUM.ADM_MOVEMAILBOXREQUESTSTATUS_NONE;
                }
            }

            return requestInfo;
        }

        public void DeleteMoveMailboxRequestInfo(IAdmObject mailboxOwner)
        {
            Guid mailboxOwnerGuid = mailboxOwner.ObjectInfo.ObjectGuid;
            lock (syncRoot)
            {
                ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(LegacyMoveMailboxRequestManager));

                MoveMailboxRequestJobItem jobItem;
                if (!jobItems.TryGetValue(mailboxOwnerGuid, out jobItem))
                {
                    // Nothing to do
                    return;
                }

                // Only finished records (completed, completed with warning or failed) can be
                // deleted; a queued or running one raises the same Win32 code as a duplicate
                // create.
                if (!jobItem.Completed)
                {
                    throw new ComExceptionBuilder(ComHresult.FromWin32(8245), null).CreateException();
                }

                jobItems.Remove(mailboxOwnerGuid);
            }
        }

        private void CleanupTimerCallback(object state)
        {
            lock (syncRoot)
            {
                // After Dispose the timer is disposed and null, so returning here, before the try,
                // also skips the Change call in the finally block.
                if (disposed)
                {
                    return;
                }

                try
                {
                    // Keys are collected first and removed in a second pass because a Dictionary
                    // can't be modified while it is being enumerated.
                    List<Guid> itemsToDelete = new List<Guid>();
                    foreach (KeyValuePair<Guid, MoveMailboxRequestJobItem> pair in jobItems)
                    {
                        DateTime completionTimestamp = pair.Value.CompletionTimestamp;
                        // CompletionTimestamp returns MinValue until the finally block of Execute
                        // has run.
                        if (completionTimestamp == DateTime.MinValue)
                        {
                            // Not completed yet
                            continue;
                        }

                        // Example with the one-hour lifetime: a move finished at 10:00 is kept by
                        // a run at 10:30, since 11:00 is later, and removed by a run at 11:05.
                        if (completionTimestamp.Add(completedRequestLifitime) > DateTime.Now)
                        {
                            // Completed recently
                            continue;
                        }

                        itemsToDelete.Add(pair.Key);
                    }

                    foreach (Guid guid in itemsToDelete)
                    {
                        jobItems.Remove(guid);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged rather than rethrown because this runs on a timer
                    // thread, where no caller would observe the exception.
                    BackgroundThreadException bgEx =
                        new BackgroundThreadException(Adaxes.Resources.AdsiStrings.ErrorCleanupMoveMailboxRequests, ex);
                    Logger.Log(MessageType.Error, bgEx);
                }
                finally
                {
                    // Re-armed in finally so cleanup keeps running after a failed pass; the next
                    // run starts one period after this one ends.
                    cleanupTimer.Change(cleanupTimerPeriod, TimeSpan.FromMilliseconds(Timeout.Infinite));
                }
            }
        }

        private static void Initializer_ServiceShuttingDown(object sender, EventArgs eventArgs)
        {
            // Instance is already set when this handler runs, since the handler is attached only
            // after the instance is published.
            Instance.Dispose();
        }

        /// <summary>
        /// One move request: fixed inputs set at construction, plus status, error and timestamps
        /// written by a worker thread in Execute and read concurrently by GetRequestInfo and the
        /// manager.
        /// </summary>
        private class MoveMailboxRequestJobItem
        {
            private readonly IAdmObject mailboxOwner;
            private readonly ExchangeMailboxDatabase sourceDatabase;
            private readonly ExchangeMailboxDatabase targetDatabase;
            private readonly int badItemLimit;
            private readonly ILegacyMoveMailboxRequestExecutor executor;
            /// <summary>
            /// Holds an ADM_MOVEMAILBOXREQUESTSTATUS_ENUM value as an int so that
            /// Interlocked.Exchange and Thread.VolatileRead can be used on it.
            /// </summary>
            private int status;
            private Exception exception;
            /// <summary>
            /// Captured once when the request is created, and null if reading it failed.
            /// </summary>
            private readonly IAdmExchangeMailboxUsageInfo mailboxUsageInfo;

            private readonly DateTime queuedTimestamp;
            /// <summary>
            /// Timestamps are stored as file-time longs, with 0 meaning not yet set, so Interlocked
            /// can read and write them atomically even where a plain 64-bit write isn't atomic.
            /// </summary>
            private long startTimestamp;
            private long completionTimestamp;
            private long lastUpdateTimestamp;

            public MoveMailboxRequestJobItem(IAdmObject mailboxOwner, ExchangeMailboxDatabase sourceDatabase,
                ExchangeMailboxDatabase targetDatabase, int badItemLimit, ILegacyMoveMailboxRequestExecutor executor)
            {
                this.mailboxOwner = mailboxOwner;
                this.sourceDatabase = sourceDatabase;
                this.targetDatabase = targetDatabase;
                this.badItemLimit = badItemLimit;
                this.executor = executor;
                Status = ADM_MOVEMAILBOXREQUESTSTATUS_ENUM.ADM_MOVEMAILBOXREQUESTSTATUS_QUEUED;
                queuedTimestamp = DateTime.Now;
                LastUpdateTimestamp = DateTime.Now;
                // Read on the creating thread while the request is only queued, so the reported
                // size and item count describe the mailbox before the move.
                mailboxUsageInfo = GetMailboxUsageInfo(this.mailboxOwner);
            }

            /// <summary>
            /// Called by a worker thread. The status goes from queued to in progress, then to
            /// completed or failed, with the matching timestamps set along the way.
            /// </summary>
            public void Execute()
            {
                try
                {
                    Status = ADM_MOVEMAILBOXREQUESTSTATUS_ENUM.ADM_MOVEMAILBOXREQUESTSTATUS_INPROGRESS;
                    StartTimestamp = DateTime.Now;
                    LastUpdateTimestamp = DateTime.Now;

                    // The executor gets a fresh clone rather than the object stored in the job.
                    executor.MoveMailbox(AdsiHelper.CloneAdmObject(mailboxOwner), targetDatabase, badItemLimit);
                    // The status becomes completed before the finally block sets
                    // CompletionTimestamp, so a reader in between sees a finished status with no
                    // completion time, and GetRequestInfo then measures durations up to now.
                    Status = ADM_MOVEMAILBOXREQUESTSTATUS_ENUM.ADM_MOVEMAILBOXREQUESTSTATUS_COMPLETED;
                }
                catch (Exception ex)
                {
                    // The exception is kept in the job instead of propagating, so the worker loop
                    // carries on; GetRequestInfo exposes only its message.
                    Interlocked.Exchange(ref exception, ex);
                    Status = ADM_MOVEMAILBOXREQUESTSTATUS_ENUM.ADM_MOVEMAILBOXREQUESTSTATUS_FAILED;
                }
                finally
                {
                    CompletionTimestamp = DateTime.Now;
                    LastUpdateTimestamp = DateTime.Now;
                }
            }

            private static IAdmExchangeMailboxUsageInfo GetMailboxUsageInfo(IAdmObject admObject)
            {
                try
                {
                    // Any failure, including a failed cast when the object lacks these interfaces,
                    // yields null, so a request can still be created.
                    return ((IAdmExchangeMailboxParameters)((IAdmExchangeMailParametersOps)admObject).GetMailParameters())
                        .UsageInfo;
                }
                catch (Exception)
                {
                    return null;
                }
            }

            /// <summary>
            /// Failed counts as completed: it ends the request, frees the owner for a new one and
            /// lets the record be deleted or cleaned up.
            /// </summary>
            private static bool IsStatusCompleted(ADM_MOVEMAILBOXREQUESTSTATUS_ENUM status)
            {
                return status == ADM_MOVEMAILBOXREQUESTSTATUS_ENUM.ADM_MOVEMAILBOXREQUESTSTATUS_COMPLETED
                    || status == ADM_MOVEMAILBOXREQUESTSTATUS_ENUM.ADM_MOVEMAILBOXREQUESTSTATUS_COMPLETEDWITHWARNING
                    || status == ADM_MOVEMAILBOXREQUESTSTATUS_ENUM.ADM_MOVEMAILBOXREQUESTSTATUS_FAILED;
            }

            public bool Completed => IsStatusCompleted(Status);

            public DateTime CompletionTimestamp
            {
                get
                {
                    long value = Interlocked.Read(ref completionTimestamp);
                    if (value == 0)
                    {
                        return DateTime.MinValue;
                    }

                    return DateTime.FromFileTime(value);
                }
                set
                {
                    // ToFileTime converts local time to UTC file time and FromFileTime converts it
                    // back, so round trips yield local DateTime values.
                    long ft = value.ToFileTime();
                    Interlocked.Exchange(ref completionTimestamp, ft);
                }
            }

            private ADM_MOVEMAILBOXREQUESTSTATUS_ENUM Status
            {
                get
                {
                    return (ADM_MOVEMAILBOXREQUESTSTATUS_ENUM)Thread.VolatileRead(ref status);
                }
                set
                {
                    Interlocked.Exchange(ref status, (int)value);
                }
            }

            private DateTime StartTimestamp
            {
                get
                {
                    long value = Interlocked.Read(ref startTimestamp);
                    if (value == 0)
                    {
                        return DateTime.MinValue;
                    }

                    return DateTime.FromFileTime(value);
                }
                set
                {
                    long ft = value.ToFileTime();
                    Interlocked.Exchange(ref startTimestamp, ft);
                }
            }

            private DateTime LastUpdateTimestamp
            {
                get
                {
                    long value = Interlocked.Read(ref lastUpdateTimestamp);
                    if (value == 0)
                    {
                        return DateTime.MinValue;
                    }

                    return DateTime.FromFileTime(value);
                }
                set
                {
                    long ft = value.ToFileTime();
                    Interlocked.Exchange(ref lastUpdateTimestamp, ft);
                }
            }

            public AdmMoveExchangeMailboxRequestInfo GetRequestInfo()
            {
                AdmMoveExchangeMailboxRequestInfo requestInfo;
                // Status is read once into a copy so that the completed flag and the reported
                // status agree even if the worker changes the status meanwhile.
                ADM_MOVEMAILBOXREQUESTSTATUS_ENUM copy = Status;
                if (IsStatusCompleted(copy))
                {
                    requestInfo = new AdmMoveExchangeMailboxRequestInfo(false, true);
                }
                else
                {
                    requestInfo = new AdmMoveExchangeMailboxRequestInfo(false, false);
                }

                requestInfo.Status = copy;
                // CompareExchange with null for both values is an atomic read that never changes
                // the field.
                Exception copyEx = Interlocked.CompareExchange(ref exception, null, null);
                if (copyEx != null)
                {
                    requestInfo.FailureMessage = copyEx.Message;
                }

                requestInfo.SourceVersion = sourceDatabase.Server.SerialNumber;
                requestInfo.SourceDatabase = sourceDatabase.Name;
                requestInfo.SourceServer = sourceDatabase.Server.Name;
                requestInfo.TargetVersion = targetDatabase.Server.SerialNumber;
                requestInfo.TargetDatabase = targetDatabase.Name;
                requestInfo.TargetServer = targetDatabase.Server.Name;

                requestInfo.QueuedTimestamp = queuedTimestamp;
                requestInfo.StartTimestamp = StartTimestamp;
                requestInfo.LastUpdateTimestamp = LastUpdateTimestamp;
                requestInfo.CompletionTimestamp = CompletionTimestamp;

                // Example: queued at 10:00:00, started at 10:00:05 and completed at 10:02:05 gives
                // 5 s queued, 120 s in progress and 125 s overall. While the request is still
                // queued, queued and overall time run up to now and in-progress time is 0.
                if (requestInfo.StartTimestamp != DateTime.MinValue)
                {
                    // The cast to int drops fractional seconds.
                    requestInfo.TotalQueuedDurationSec = (int)requestInfo.StartTimestamp.Subtract(requestInfo.QueuedTimestamp).TotalSeconds;
                }
                else
                {
                    requestInfo.TotalQueuedDurationSec = (int)DateTime.Now.Subtract(requestInfo.QueuedTimestamp).TotalSeconds;
                }

                if (requestInfo.CompletionTimestamp != DateTime.MinValue)
                {
                    requestInfo.TotalInProgressDurationSec = (int)requestInfo.CompletionTimestamp.Subtract(requestInfo.StartTimestamp).TotalSeconds;
                    requestInfo.OverallDurationSec = (int)requestInfo.CompletionTimestamp.Subtract(requestInfo.QueuedTimestamp).TotalSeconds;
                }
                else
                {
                    requestInfo.TotalInProgressDurationSec = requestInfo.StartTimestamp != DateTime.MinValue
                        ? (int)DateTime.Now.Subtract(requestInfo.StartTimestamp).TotalSeconds
                        : 0;
                    requestInfo.OverallDurationSec = (int)DateTime.Now.Subtract(requestInfo.QueuedTimestamp).TotalSeconds;
                }

                // Size and item count are left unset when the usage info could not be read.
                if (mailboxUsageInfo != null)
                {
                    requestInfo.TotalMailboxSize = mailboxUsageInfo.Size;
                    requestInfo.TotalMailboxItemCount = new AdsLargeInteger(mailboxUsageInfo.TotalItemCount);
                }

                // Always -1, because this path gives no progress figure.
                requestInfo.PercentComplete = -1;

                return requestInfo;
            }
        }

        private sealed class MoveMailboxThreadPool : IDisposable
        {
            /// <summary>
            /// At most three moves run at once, and further requests wait in the queue.
            /// </summary>
            private const int MaxThreadCount = 3;

            private readonly object syncRoot = new object();
            private Queue<MoveMailboxRequestJobItem> queue = new Queue<MoveMailboxRequestJobItem>();
            /// <summary>
            /// Counts workers started and not yet exited; it changes only under syncRoot.
            /// </summary>
            private int runningThreadCount;
            private bool disposed;

            public void Dispose()
            {
                lock (syncRoot)
                {
                    // Setting disposed makes idle workers exit, but a worker that finds work still
                    // dequeues it, so the loop below waits until the queue is drained and every
                    // worker has left.
                    disposed = true;
                    Monitor.PulseAll(syncRoot);
                    while (runningThreadCount > 0 || queue.Count > 0)
                    {
                        // The one-second timeout re-checks the counts even if an exiting worker's
                        // Pulse wakes another waiter instead of this one.
                        Monitor.Wait(syncRoot, TimeSpan.FromSeconds(1));
                    }
                }
            }

            public void EnqueueItem(MoveMailboxRequestJobItem item)
            {
                lock (syncRoot)
                {
                    ExceptionHelper.ThrowIfObjectDisposed(disposed, typeof(MoveMailboxThreadPool));
                    queue.Enqueue(item);
                    // Wakes one idle worker waiting in ThreadMainMethod, which may dequeue the
                    // item before a new thread is considered.
                    Monitor.Pulse(syncRoot);
                    if (runningThreadCount == MaxThreadCount)
                    {
                        // no need to start a new thread
                        return;
                    }
                }

                // By launching the thread outside the lock, we ensure that in pessimistic scenario request
                // will be taken for processing by an existing thread. At the same time, it will be executed
                // immediately in optimistic scenario (the thread is created fast)
                Thread.Sleep(1);

                lock (syncRoot)
                {
                    if (queue.Count == 0)
                    {
                        // The request is already taken for execution by some worker thread;
                        // there is nothing to do
                        return;
                    }

                    if (runningThreadCount == MaxThreadCount)
                    {
                        // No thread is free while no request is being processed;
                        // do nothing: this situation will be handled eventually
                        return;
                    }

                    // Start another thread to execute the request
                    Thread thread = new Thread(ThreadMainMethod);
                    // Later threads get shorter idle lifetimes: with 0, 1 or 2 threads running,
                    // the new thread gets 30, 20 or 10 ticks, and each tick is an empty-queue wait
                    // of up to one second.
                    int ticks = (MaxThreadCount - runningThreadCount) * 10;
                    thread.Start(ticks);
                    // Counted under the lock as the thread starts, so concurrent enqueuers can't
                    // push the count past MaxThreadCount.
                    runningThreadCount++;
                }
            }

            private void ThreadMainMethod(object state)
            {
                // ticks comes from EnqueueItem; ticksLeft counts the empty-queue checks left
                // before the thread exits.
                int ticks = (int)state;
                int ticksLeft = ticks;
                while (true)
                {
                    try
                    {
                        MoveMailboxRequestJobItem item;
                        lock (syncRoot)
                        {
                            if (queue.Count == 0)
                            {
                                // Keep the thread alive for more ticks
                                ticksLeft--;

                                // Once the pool is disposed, a thread exits on its first
                                // empty-queue check regardless of ticks left.
                                if (ticksLeft <= 0 || disposed)
                                {
                                    runningThreadCount--;
                                    if (disposed)
                                    {
                                        // Lets Dispose, which waits on the same monitor, re-check
                                        // the counts.
                                        Monitor.Pulse(syncRoot);
                                    }

                                    break;
                                }
                                
                                // Wait releases the lock so enqueuers can add items; a Pulse from
                                // EnqueueItem ends it early, and that wake-up still uses up a
                                // tick.
                                Monitor.Wait(syncRoot, TimeSpan.FromSeconds(1));

                                continue;
                            }

                            item = queue.Dequeue();
                        }
                        // We have taken some item; set TTL for this thread back to the initial value
                        ticksLeft = ticks;

                        // Runs outside the lock so other workers and enqueuers aren't blocked
                        // during a move.
                        item.Execute();
                    }
                    catch (Exception ex)
                    {
                        // Execute handles its own exceptions, so this catch covers any other
                        // failure and keeps the worker looping instead of ending the thread.
                        Logger.Log(MessageType.Error, ex);
                    }
                }
            }
        }
    }
}
