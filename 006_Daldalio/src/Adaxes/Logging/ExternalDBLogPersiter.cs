/*
 * Copies log records from the local log database to an external database on a background worker
 * thread, and keeps that worker matched to the service log's current database settings. A one-shot
 * timer, rearmed after each run, and the mediator's database-type-changed event both call
 * CheckCurrentExternalDBInfo. That method stops the worker when logging is local and replaces it
 * when the type, main database or credential changes. Each worker gets a SavingThreadContext
 * holding its providers and communication status, and registers in a shared RunningThreadsCounter.
 * After signalling workers to stop, Dispose uses that counter to wait a bounded time for them to
 * exit.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading;

namespace Daldalio.Adaxes.Logging
{
    internal sealed class ExternalDBLogPersiter
        : IDisposable
    {

        #region Constants

        /// <summary>
        /// Delay between checks of the external database settings; the timer is rearmed with this
        /// value after every check.
        /// </summary>
        private static readonly TimeSpan CheckTimerPeriodDefaultValue = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Upper bound on how long Dispose waits for workers to exit.
        /// </summary>
        private static readonly TimeSpan WaitRunningThreadsTimeout = TimeSpan.FromMinutes(1);

        #endregion

        #region Instance Fields

        private IExternalDBProviderFactory externalDbProviderFactory;
        private ILocalDBAccessProvider localDBAccessProvider;
        private ILogEventMediator logEventMediator;
        private Utils.IMailerFactory mailerFactory;

        private TimeSpan checkTimerPeriod;
        /// <summary>
        /// Set to null under checkTimerSyncRoot by Dispose; the callback tests it under the same
        /// lock before rearming, so it never rearms a disposed timer.
        /// </summary>
        private Timer checkTimer;
        private readonly object checkTimerSyncRoot = new object();

        /// <summary>
        /// The current worker, if any; replaced or cleared only under savingThreadSyncRoot.
        /// </summary>
        private ExternalDBLogSavingThread savingThread;
        private readonly object savingThreadSyncRoot = new object();
        /// <summary>
        /// Shared with every worker through its context, including aborted workers that are no
        /// longer referenced, so Dispose also waits for those.
        /// </summary>
        private readonly RunningThreadsCounter runningThreadsCounter;

        /// <summary>
        /// 0 while live and 1 once Dispose has started; set with Interlocked.Exchange and read with
        /// VolatileRead.
        /// </summary>
        private int disposed;
        private TimeSpan flushToDBInterval;

        #endregion

        #region Public Methods

        /// <summary>
        /// Uses the process-wide singletons and converts the configured flush interval from
        /// milliseconds, so a setting of 30000 becomes 30 seconds.
        /// </summary>
        public ExternalDBLogPersiter()
            : this(
            ExternalDBProviderFactory.Instance,
            DBAccessProviderFactory.Instance.LocalDBProvider,
            LogEventMediator.Instance,
            Utils.MailerFactory.Instance,
            CheckTimerPeriodDefaultValue,
            TimeSpan.FromMilliseconds(LoggingConfig.Current.FlushToDBIntervalMsec))
        {
        }

        public ExternalDBLogPersiter(
            IExternalDBProviderFactory externalDbProviderFactory,
            ILocalDBAccessProvider localDBAccessProvider,
            ILogEventMediator logEventMediator,
            Utils.IMailerFactory mailerFactory,
            TimeSpan checkTimerPeriod,
            TimeSpan flushToDBInterval)
        {
            this.externalDbProviderFactory = externalDbProviderFactory;
            this.localDBAccessProvider = localDBAccessProvider;
            this.checkTimerPeriod = checkTimerPeriod;
            this.flushToDBInterval = flushToDBInterval;
            this.logEventMediator = logEventMediator;
            this.mailerFactory = mailerFactory;
            // Subscribed before the timer starts, so an event-triggered check can run at the same
            // time as a timer-triggered one; the locks in CheckCurrentExternalDBInfo cover that.
            this.logEventMediator.LogDatabaseTypeChanged += new EventHandler(LogEventMediatorLogDatabaseTypeChanged);

            this.runningThreadsCounter = new RunningThreadsCounter();
            // A due time of zero with a period of zero fires once, at once; CheckTimerCallback
            // rearms it after each run, so timer checks never overlap one another.
            this.checkTimer = new Timer(CheckTimerCallback, null, TimeSpan.Zero, TimeSpan.Zero);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Binding, credential lookup and database loading run outside the lock; only comparing and
        /// replacing the worker is locked, so a concurrent check or Dispose always sees one
        /// consistent worker.
        /// </summary>
        private void CheckCurrentExternalDBInfo()
        {
            // Loads only the three attributes that decide which database is used and how to reach
            // it.
            Adsi.IAdmObject admServiceLog = Adsi.AdmObjectBinder.BindToObject(
                        LoggingConfig.Current.ServiceLogPath,
                        attributesToLoad: new string[] { "adm-ServiceLogDBType", "adm-ServiceLogDBInfo", "adm-ServiceLogDBAdditionalInfo" }
            );
            Interop.Adsi.Logging.ADM_LOGDATABASETYPE_ENUM databaseType = ((Interop.Adsi.Logging.IAdmServiceLog2)admServiceLog).DatabaseType;

            if (databaseType == Interop.Adsi.Logging.ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL)
            {
                // With local logging, copying to an external database stops, and no new worker is
                // created.
                this.EnsureCurrentThreadAborded();
                return;
            }

            NetworkCredential credential = ExternalDBCredentialManager.Instance.GetCredential();

            IExternalDBProvider externalDBProvider = externalDbProviderFactory.CreateProvider(databaseType, credential);
            ExternalDatabase mainDatabase = externalDBProvider.LoadDatabaseInfo(admServiceLog);

            lock (savingThreadSyncRoot)
            {
                // Once Dispose has begun, no worker is started, even by a check that began
                // earlier.
                if (!this.Disposed)
                {
                    if (savingThread != null)
                    {
                        // A change of type, main database or credential ends the current worker;
                        // EnsureCurrentThreadAborded sets savingThread to null, so the block below
                        // builds a replacement.
                        if (savingThread.Context.ExternalDBProvider.DatabaseType != externalDBProvider.DatabaseType ||
                            !savingThread.Context.MainDatabase.Equals(mainDatabase) ||
                            !AreCredentialEqual(savingThread.Context.ExternalDBProvider.Credential, externalDBProvider.Credential))
                        {
                            this.EnsureCurrentThreadAborded();
                        }
                    }

                    // A worker whose thread has ended on its own, for example after an
                    // InvalidDatabaseTypeException, is replaced here as well.
                    if (savingThread == null || savingThread.ThreadState == ThreadState.Stopped)
                    {
                        SavingThreadContext threadContext = new SavingThreadContext(
                            admServiceLog,
                            externalDBProvider,
                            mainDatabase,
                            this.localDBAccessProvider,
                            this.logEventMediator,
                            this.mailerFactory,
                            this.runningThreadsCounter,
                            this.flushToDBInterval);

                        this.savingThread = new ExternalDBLogSavingThread(threadContext);
                    }
                }
            }
        }

        /// <summary>
        /// Only flags the worker to stop and drops the reference, without waiting for its thread.
        /// The lock is re-entrant, so calling this while CheckCurrentExternalDBInfo holds it is
        /// fine.
        /// </summary>
        private void EnsureCurrentThreadAborded()
        {
            lock (savingThreadSyncRoot)
            {
                if (savingThread != null)
                {
                    savingThread.Abort();
                    savingThread = null;
                }
            }
        }

        #region Event handling methods

        /// <summary>
        /// Exceptions from the check are logged, and the finally block still rearms the timer, so
        /// one failed check does not end the periodic checks.
        /// </summary>
        private void CheckTimerCallback(object state)
        {
            try
            {
                try
                {
                    CheckCurrentExternalDBInfo();
                }
                finally
                {
                    lock (checkTimerSyncRoot)
                    {
                        if (checkTimer != null)
                        {
                            // Rearmed as one-shot again, with the next run after checkTimerPeriod.
                            checkTimer.Change(this.checkTimerPeriod, TimeSpan.Zero);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(MessageType.Error, e);
            }
        }

        /// <summary>
        /// Unlike the timer callback, this handler does not catch exceptions from the check.
        /// </summary>
        private void LogEventMediatorLogDatabaseTypeChanged(object sender, EventArgs eventArgs)
        {
            this.CheckCurrentExternalDBInfo();
        }

        #endregion

        #region Instance Properties

        private bool Disposed
        {
            get
            {
                return Thread.VolatileRead(ref disposed) != 0;
            }
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Two null credentials are equal, and a single null is not. Otherwise user name and
        /// password must match exactly and case-sensitively; the domain is not compared.
        /// </summary>
        private static bool AreCredentialEqual(NetworkCredential x, NetworkCredential y)
        {
            if (x == null || y == null)
            {
                return x == null && y == null;
            }

            return StringComparer.Ordinal.Equals(x.UserName, y.UserName) && StringComparer.Ordinal.Equals(x.Password, y.Password);
        }

        #endregion

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Exchange lets only the first of several concurrent Dispose calls do the work.
            if (Interlocked.Exchange(ref disposed, 1) != 0)
            {
                return;
            }

            // Unsubscribed first so no new event-triggered check begins; a check already running
            // sees Disposed and does not start a worker.
            this.logEventMediator.LogDatabaseTypeChanged -= new EventHandler(LogEventMediatorLogDatabaseTypeChanged);
            lock (checkTimerSyncRoot)
            {
                bool signaled = false;
                ManualResetEvent disposeEvent = new ManualResetEvent(false);
                try
                {
                    // Timer.Dispose(WaitHandle) signals the event once queued callbacks are done;
                    // the wait is capped at 2000 ms.
                    this.checkTimer.Dispose(disposeEvent);
                    signaled = disposeEvent.WaitOne(2000);
                }
                finally
                {
                    // The event is disposed only if it was signaled, since an unsignaled event may
                    // still be signaled later by the timer.
                    if (signaled)
                    {
                        disposeEvent.Dispose();
                    }
                }

                // if signaled, disposeEvent has been disposed
                this.checkTimer = null;
            }
            // Signals the current worker to stop only after the timer can no longer start a new
            // one.
            this.EnsureCurrentThreadAborded();
            // Waits once, for up to a minute, for every counted worker, including earlier aborted
            // ones.
            this.runningThreadsCounter.WaitAllFinish(WaitRunningThreadsTimeout);
        }

        #endregion

        #region Nested Types

        #region ExternalDBLogSavingThread

        /// <summary>
        /// Runs one dedicated lowest-priority thread. It first sets a success status, updates the
        /// replication group info and ensures the database structure exists. It then loops: save
        /// records, report success, and sleep for the flush interval, until Abort sets the flag and
        /// wakes it.
        /// </summary>
        private class ExternalDBLogSavingThread
        {
            #region Instance Fields

            private SavingThreadContext context;
            private Thread workerThread;
            /// <summary>
            /// Set only by Abort, under syncRoot; tested by the main loop, before each wait and
            /// after each record handled.
            /// </summary>
            private bool aborted;
            private readonly object syncRoot = new object();

            #endregion

            #region Public Methods

            public ExternalDBLogSavingThread(SavingThreadContext context)
            {
                this.context = context;
                // Counted before the thread starts, so Dispose cannot miss a worker that exists
                // but has not run yet; Work decrements in its finally block.
                this.context.RunningThreadsCounter.Increment();
                this.workerThread = new Thread(Work);
                this.workerThread.Priority = ThreadPriority.Lowest;
                this.workerThread.Start();
            }

            #endregion

            #region Instance Properties

            public ThreadState ThreadState
            {
                get
                {
                    return workerThread.ThreadState;
                }
            }

            public SavingThreadContext Context
            {
                get
                {
                    return context;
                }
            }

            #endregion

            #region Instance Methods

            public void Abort()
            {
                lock (syncRoot)
                {
                    aborted = true;
                    // Wakes the worker if it is inside Monitor.Wait, so it exits without waiting
                    // out the rest of the flush interval.
                    Monitor.PulseAll(syncRoot);
                }
            }

            private void Work()
            {
                try
                {
                    context.UpdateCommunicationStatus(Interop.Adsi.Logging.ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS);

                    try
                    {
                        // An InvalidDatabaseTypeException ends the worker at any stage; other
                        // failures in this step and the next are logged, and the worker goes on to
                        // the main loop.
                        context.ExternalDBProvider.UpdateReplicationGroupInfo(context.AdmServiceLog);
                    }
                    catch (InvalidDatabaseTypeException)
                    {
                        // just exit
                        return;
                    }
                    catch (Exception e)
                    {
                        Logger.Log(MessageType.Error, Resources.LoggingStrings.ErrorUpdateReplicationGroupInfo, e);
                    }

                    try
                    {
                        context.ExternalDBProvider.EnsureDatabaseStructureCreated(context.AdmServiceLog);
                    }
                    catch (InvalidDatabaseTypeException)
                    {
                        // just exit
                        return;
                    }
                    catch (Exception ee)
                    {
                        Logger.Log(MessageType.Error, Resources.LoggingStrings.ErrorEnsureDBStructureIsCorrect, ee);
                    }

                    // this is main working loop
                    while (!aborted)
                    {
                        try
                        {
                            SaveRecords();
                            // Reported after each successful pass; this raises the status event
                            // even when the status was already success.
                            context.UpdateCommunicationStatus(Interop.Adsi.Logging.ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS);
                        }
                        catch (InvalidDatabaseTypeException)
                        {
                            // just exit
                            return;
                        }
                        catch (Exception saveException)
                        {
                            HandleSaveRecordsException(saveException);
                        }

                        lock (syncRoot)
                        {
                            // Checked again under the lock so that an Abort between the loop test
                            // and the wait is not missed; Abort pulses under the same lock.
                            if (!aborted)
                            {
                                Monitor.Wait(syncRoot, context.FlushToDBInterval);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Log(MessageType.Error, e);
                }
                finally
                {
                    // Runs on every exit, including the early returns: it releases the count
                    // Dispose waits on and reports the local database status.
                    context.RunningThreadsCounter.Decrement();
                    context.UpdateCommunicationStatusToLocalDB();
                }
            }

            /// <summary>
            /// Copies local records newer than the external database's last record for this
            /// computer. Records from up to one second before that time are read again and skipped
            /// if they already exist. Example: with the last record at 10:00:05, the local query
            /// starts at 10:00:04. A record completed at 10:00:05.5 is checked with
            /// DoesRecordExist, and one at 10:00:06 is inserted directly.
            /// </summary>
            private void SaveRecords()
            {
                TimeSpan maximumTimeinaccuracy = TimeSpan.FromSeconds(1);
                String thisComputerDns = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;

                IExternalDBAccessProvider externalDBAccessProvider = context.GetNearestDBAccessProvider();

                DateTime lastWrittenDateTime = externalDBAccessProvider.GetLastRecordDateTime(thisComputerDns);
                DateTime getBegginingDateTime = lastWrittenDateTime;
                // MinValue means nothing has been written for this computer yet; subtracting a
                // second from it would throw, so every local record is read from MinValue.
                if (getBegginingDateTime != DateTime.MinValue)
                {
                    // one may not get records that were saved since then, so subtract value of max. time inaccuracy
                    getBegginingDateTime = getBegginingDateTime.Subtract(maximumTimeinaccuracy);
                }

                foreach (AdmLogRecord record in context.LocalDBAccessProvider.GetRecordsAddedAfter(getBegginingDateTime))
                {
                    // The existence query is made only for records inside the one-second overlap,
                    // so later records cost a single insert each.
                    if (lastWrittenDateTime != DateTime.MinValue &&
                        lastWrittenDateTime.Add(maximumTimeinaccuracy) > record.CompletionTime &&
                        externalDBAccessProvider.DoesRecordExist(record.OperationId))
                    {
                        // record may be dublicated, let's check it
                        continue;
                    }

                    try
                    {
                        externalDBAccessProvider.Insert(record);
                    }
                    catch (ExternalDatabaseException)
                    {
                        bool recordSaved;
                        try
                        {
                            recordSaved = externalDBAccessProvider.DoesRecordExist(record.OperationId);
                        }
                        catch (ExternalDatabaseException)
                        {
                            recordSaved = false;
                        }

                        if (!recordSaved)
                        {
                            throw;
                        }
                    }

                    // Checking after each record lets Abort stop a long copy between records
                    // instead of only at the end.
                    lock (syncRoot)
                    {
                        if (aborted)
                        {
                            return;
                        }
                    }
                }
            }

            /// <summary>
            /// Logging and email happen only on the change from success to error, so an outage that
            /// lasts is reported once, until a successful pass resets the status.
            /// </summary>
            private void HandleSaveRecordsException(Exception exception)
            {
                if (context.UpdateCommunicationStatus(Interop.Adsi.Logging.ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_ERROR)
                    == Interop.Adsi.Logging.ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS)
                {
                    Logger.Log(MessageType.Error, Resources.LoggingStrings.ErrorSaveLogRecordsExternalDB, exception);
                    ReportErrorViaEmail(exception);
                }
            }

            private void ReportErrorViaEmail(Exception exception)
            {
                // Reloads the two reporting attributes from the directory before reading them, so
                // changes made since the service log was bound are seen.
                Interop.Adsi.Logging.IAdmServiceLog2 log = (Interop.Adsi.Logging.IAdmServiceLog2)context.AdmServiceLog;
                ((Interop.Adsi.IADs)log).GetInfoEx(new Object[] { "adm-ServiceLogErrorReportingEnabled", "adm-ServiceLogErrorReportingEmails" }, 0);

                if (!log.ErrorReportingEnabled)
                {
                    return;
                }

                String recipients = log.ErrorReportingEmails;
                if (String.IsNullOrEmpty(recipients))
                {
                    return;
                }

                Utils.IMailer mailer = context.MailerFactory.Create();
                // Recipients are separated by semicolons; each gets its own message, and a failed
                // send is logged without stopping the others.
                String[] recipientsTokens = recipients.Split(';');

                String subject = Resources.LoggingStrings.LogExternalDBErrorReportSubj;
                String body = String.Format(
                    CultureInfo.CurrentCulture,
                    Resources.LoggingStrings.LogExternalDBErrorReportTextTemplate,
                    AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName,
                    exception
                );

                foreach (String recipient in recipientsTokens)
                {
                    try
                    {
                        mailer.Send(recipient, subject, body);
                    }
                    catch (Exception e)
                    {
                        String message = String.Format(CultureInfo.CurrentCulture, Resources.LoggingStrings.ErrorSendLogErrorReportTemplate, recipient);
                        Logger.Log(MessageType.Error, message, e);
                    }
                }
            }

            #endregion
        }

        #endregion
        #region RunningThreadsCounter

        /// <summary>
        /// Counts live workers. Decrement pulses waiters when the count reaches zero, which lets
        /// WaitAllFinish return early.
        /// </summary>
        private class RunningThreadsCounter
        {
            #region Instance Fields

            private int counter;

            #endregion

            #region Public Methods

            public void Increment()
            {
                lock (this)
                {
                    ++counter;
                }
            }

            public void Decrement()
            {
                lock (this)
                {
                    --counter;
                    if (counter == 0)
                    {
                        Monitor.PulseAll(this);
                    }
                }
            }

            public void WaitAllFinish(TimeSpan timeout)
            {
                lock (this)
                {
                    if (counter == 0)
                    {
                        return;
                    }
                    // Waits once, up to the timeout, and returns whether it was woken at zero or
                    // timed out; the caller gets no indication which.
                    Monitor.Wait(this, timeout);
                }
            }

            #endregion
        }

        #endregion
        #region SavingThreadContext

        /// <summary>
        /// Data shared by one worker and its owner: fixed providers and settings, plus a
        /// communication status and the last loaded database list, each guarded by its own lock.
        /// </summary>
        private class SavingThreadContext
        {
            #region Instance Fields

            private readonly IExternalDBProvider externalDBProvider;
            private readonly ExternalDatabase mainDatabase;
            private readonly ILocalDBAccessProvider localDBAccessProvider;
            private readonly ILogEventMediator logEventMediator;
            private readonly Utils.IMailerFactory mailerFactory;
            private readonly RunningThreadsCounter runningThreadsCounter;
            private readonly TimeSpan flushToDBInterval;
            private readonly Adsi.IAdmObject admServiceLog;

            private readonly object communicationStatusInfoSyncRoot = new object();
            private CommunicationStatusInfo communicationStatusInfo;

            private readonly object lastKnownDatabasesSyncRoot = new object();
            /// <summary>
            /// Null until the first successful load; kept as the fallback when a later load fails.
            /// </summary>
            private ExternalDatabaseQualitySortedCollection lastKnownDatabases;

            #endregion

            #region Public Methods

            public SavingThreadContext(
                Adsi.IAdmObject admServiceLog,
                IExternalDBProvider externalDBProvider,
                ExternalDatabase mainDatabase,
                ILocalDBAccessProvider localDBAccessProvider,
                ILogEventMediator logEventMediator,
                Utils.IMailerFactory mailerFactory,
                RunningThreadsCounter runningThreadsCounter,
                TimeSpan flushToDBInterval)
            {
                this.admServiceLog = admServiceLog;
                this.externalDBProvider = externalDBProvider;
                this.mainDatabase = mainDatabase;
                this.localDBAccessProvider = localDBAccessProvider;
                this.logEventMediator = logEventMediator;
                this.mailerFactory = mailerFactory;
                this.runningThreadsCounter = runningThreadsCounter;
                this.flushToDBInterval = flushToDBInterval;
                // A new worker starts with a success status for its main database.
                this.communicationStatusInfo = new CommunicationStatusInfo(this.mainDatabase, Interop.Adsi.Logging.ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS);
            }

            #endregion

            #region Instance Properties

            public Adsi.IAdmObject AdmServiceLog
            {
                get
                {
                    return admServiceLog;
                }
            }

            public IExternalDBProvider ExternalDBProvider
            {
                get
                {
                    return this.externalDBProvider;
                }
            }

            public ExternalDatabase MainDatabase
            {
                get
                {
                    return this.mainDatabase;
                }
            }

            public ILocalDBAccessProvider LocalDBAccessProvider
            {
                get
                {
                    return this.localDBAccessProvider;
                }
            }

            public Utils.IMailerFactory MailerFactory
            {
                get
                {
                    return mailerFactory;
                }
            }

            public RunningThreadsCounter RunningThreadsCounter
            {
                get
                {
                    return this.runningThreadsCounter;
                }
            }

            public TimeSpan FlushToDBInterval
            {
                get
                {
                    return this.flushToDBInterval;
                }
            }

            #endregion

            #region Instance Methods

            /// <summary>
            /// Passes the previous list to LoadAllDatabases. If loading throws while a previous
            /// list exists, that list is reused; only a failure before any successful load
            /// propagates.
            /// </summary>
            public IExternalDBAccessProvider GetNearestDBAccessProvider()
            {
                ExternalDatabaseQualitySortedCollection databases;
                lock (lastKnownDatabasesSyncRoot)
                {
                    databases = lastKnownDatabases;
                }

                try
                {
                    databases = externalDBProvider.LoadAllDatabases(admServiceLog, databases);
                }
                catch (Exception)
                {
                    if (databases == null)
                    {
                        throw;
                    }
                }

                lock (lastKnownDatabasesSyncRoot)
                {
                    lastKnownDatabases = databases;
                }

                return databases.GetNearestAvailableDatabaseProvider();
            }

            /// <summary>
            /// Replaces the status object only when the status changes, and raises the event on
            /// every call with the current one. It returns the previous status, which
            /// HandleSaveRecordsException uses to detect the change from success to error.
            /// </summary>
            public Interop.Adsi.Logging.ADM_COMUNICATIONSTATUS_ENUM UpdateCommunicationStatus(Interop.Adsi.Logging.ADM_COMUNICATIONSTATUS_ENUM newStatus)
            {
                CommunicationStatusInfo currentStatusInfo;
                Interop.Adsi.Logging.ADM_COMUNICATIONSTATUS_ENUM oldstatus;
                lock (communicationStatusInfoSyncRoot)
                {
                    oldstatus = communicationStatusInfo.Status;
                    if (oldstatus != newStatus)
                    {
                        communicationStatusInfo = new CommunicationStatusInfo(mainDatabase, newStatus);
                    }
                    currentStatusInfo = communicationStatusInfo;
                }

                this.logEventMediator.RaiseCommunicationStatusUpdated(currentStatusInfo);
                return oldstatus;
            }

            public void UpdateCommunicationStatusToLocalDB()
            {
                this.logEventMediator.RaiseCommunicationStatusUpdated(CommunicationStatusInfo.LocalDBStatusInfo);
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
