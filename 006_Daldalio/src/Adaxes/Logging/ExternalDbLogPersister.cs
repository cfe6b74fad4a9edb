/*
 * Copies log records from the local log database to the configured external one on a background
 * thread, and replaces that thread when the configuration changes. A one-shot timer, re-armed
 * after each run, and the database-type-changed event both call CheckCurrentExternalDbInfo. It
 * reads the service log settings and keeps one current saving thread whose provider type, main
 * database and credential match them. Each saving thread prepares the external database, then
 * loops: copy new records, publish a communication status, and wait for the flush interval or an
 * abort. A shared counter of live worker threads lets Dispose wait for aborted threads to exit.
 */
using System;
using System.Globalization;
using System.Net;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.Logging
{
    /// <summary>
    /// Owns the timer and the current saving thread. Each is swapped under its own lock object,
    /// because the timer callback, the event handler and Dispose can run on different threads at
    /// once.
    /// </summary>
    internal sealed class ExternalDbLogPersister : IDisposable
    {
        /// <summary>
        /// Delay between the end of one configuration check and the next; the timer is re-armed
        /// with this after every callback.
        /// </summary>
        private static readonly TimeSpan checkTimerPeriodDefaultValue = TimeSpan.FromMinutes(5);
        private static readonly TimeSpan waitRunningThreadsTimeout = TimeSpan.FromMinutes(1); // we wait at most this time on feature if any thread running during dispose

        private readonly IExternalDBProviderFactory externalDbProviderFactory;
        private readonly ILocalDBAccessProvider localDbAccessProvider;
        private readonly ILogEventMediator logEventMediator;
        private readonly IMailerFactory mailerFactory;
        private readonly TimeSpan checkTimerPeriod;
        private readonly object checkTimerSyncRoot = new object();
        private readonly object savingThreadSyncRoot = new object();
        /// <summary>
        /// Set to null by Dispose under checkTimerSyncRoot, which stops the callback from re-arming
        /// it.
        /// </summary>
        private Timer checkTimer;
        /// <summary>
        /// Current saving thread, or null when the log database is local or after an abort; read
        /// and replaced only under savingThreadSyncRoot.
        /// </summary>
        private ExternalDbLogSavingThread savingThread;
        /// <summary>
        /// Shared with every saving thread this instance starts, including ones already aborted but
        /// still finishing their current step.
        /// </summary>
        private readonly RunningThreadsCounter runningThreadsCounter;
        /// <summary>
        /// 0 while live and 1 once Dispose has begun; changed only by Interlocked.Exchange, so
        /// Dispose runs its body once.
        /// </summary>
        private int disposed;
        /// <summary>
        /// How long each saving thread waits between copying rounds; passed unchanged into every
        /// SavingThreadContext.
        /// </summary>
        private readonly TimeSpan flushToDbInterval;

        /// <summary>
        /// Wires the shared singletons and the default five-minute check period.
        /// </summary>
        public ExternalDbLogPersister()
            : this(ExternalDBProviderFactory.Instance, DbAccessProviderFactory.Instance.LocalDbProvider, LogEventMediator.Instance, MailerFactory.Instance,
                   checkTimerPeriodDefaultValue, LoggingCommandProcessor.FlushToDbInterval)
        {

        }

        public ExternalDbLogPersister(IExternalDBProviderFactory externalDbProviderFactory, ILocalDBAccessProvider localDbAccessProvider, ILogEventMediator logEventMediator, IMailerFactory mailerFactory, TimeSpan checkTimerPeriod, TimeSpan flushToDbInterval)
        {
            this.externalDbProviderFactory = externalDbProviderFactory;
            this.localDbAccessProvider = localDbAccessProvider;
            this.checkTimerPeriod = checkTimerPeriod;
            this.flushToDbInterval = flushToDbInterval;
            this.logEventMediator = logEventMediator;
            this.mailerFactory = mailerFactory;

            // A change of log database type triggers an immediate check instead of waiting for the
            // next timer run.
            this.logEventMediator.LogDatabaseTypeChanged += LogEventMediatorLogDatabaseTypeChanged;

            runningThreadsCounter = new RunningThreadsCounter();
            // Due time zero runs the first check at once on a thread-pool thread. Period zero
            // makes the timer one-shot, so CheckTimerCallback re-arms it itself and runs never
            // overlap.
            checkTimer = new Timer(CheckTimerCallback, null, TimeSpan.Zero, TimeSpan.Zero);
        }

        /// <summary>
        /// Order matters: unsubscribe, stop the timer, abort the current thread, then wait for
        /// workers. A check that is already running sees Disposed inside the saving-thread lock and
        /// does not start a new thread.
        /// </summary>
        public void Dispose()
        {
            // ensures no double call
            if (Interlocked.Exchange(ref disposed, 1) != 0)
            {
                return;
            }

            // stop listening for events
            logEventMediator.LogDatabaseTypeChanged -= LogEventMediatorLogDatabaseTypeChanged;

            // wait for update timer call to complete and disable it
            lock (checkTimerSyncRoot)
            {
                bool waitSucceeded = false;
                // Timer.Dispose(WaitHandle) signals this event once any callback in progress has
                // finished; the wait is capped at 2000 ms.
                var checkTimerDisposed = new ManualResetEvent(false);
                try
                {
                    checkTimer.Dispose(checkTimerDisposed);
                    waitSucceeded = checkTimerDisposed.WaitOne(2000);
                }
                finally
                {
                    // The event is disposed only after it was signalled, since after a timeout the
                    // timer may still signal it later.
                    if (waitSucceeded)
                    {
                        checkTimerDisposed.Dispose();
                    }
                }
                // With the field null, a callback that was blocked on this lock finds nothing to
                // re-arm.
                checkTimer = null;
            }

            // stops and releases current background external db saving thread if any
            EnsureCurrentThreadAborted();

            // wait for all threads complete their work
            runningThreadsCounter.WaitAllFinish(waitRunningThreadsTimeout);
        }

        private bool Disposed
        {
            get { return Volatile.Read(ref disposed) != 0; }
        }

        /// <summary>
        /// Runs on the timer thread or on the event raiser's thread. Directory and database reads
        /// happen outside the lock; only the comparison and swap of savingThread are locked.
        /// </summary>
        private void CheckCurrentExternalDbInfo()
        {
            // Binds the service log container, requesting only the three attributes listed.
            var admServiceLog = AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath("ServiceLog"), null, false,
                                                             new[] { "adm-ServiceLogDBType", "adm-ServiceLogDBInfo", "adm-ServiceLogDBAdditionalInfo" });
            ADM_LOGDATABASETYPE_ENUM databaseType = ((IAdmServiceLog)admServiceLog).DatabaseType;
            // A local log database needs no copying, so any running saving thread is stopped and
            // nothing else is done.
            if (databaseType == ADM_LOGDATABASETYPE_ENUM.ADM_LOGDATABASETYPE_LOCAL)
            {
                EnsureCurrentThreadAborted();
                return;
            }
            // The credential is fetched on every check, so a changed password makes
            // AreCredentialEqual fail below and restarts the thread.
            var credential = ExternalDbCredentialManager.Instance.GetCredential();

            // Throws for an unsupported type; the exception propagates to the caller, and on the
            // timer path it is logged while the timer is still re-armed.
            IExternalDBProvider provider = externalDbProviderFactory.CreateProvider(databaseType, credential);
            ExternalDatabase database = provider.LoadDatabaseInfo(admServiceLog);

            lock (savingThreadSyncRoot)
            {
                // Dispose sets the flag before it aborts the thread under this same lock, so no
                // thread can be started after Dispose has cleared it.
                if (Disposed)
                {
                    return;
                }

                if (savingThread != null)
                {
                    // Any difference in provider type, main database, or user name and password
                    // means the running thread targets stale settings. It is aborted, and a new
                    // one is created below with the fresh context.
                    if (savingThread.Context.ExternalDbProvider.DatabaseType != provider.DatabaseType ||
                        !savingThread.Context.MainDatabase.Equals(database) ||
                        !AreCredentialEqual(savingThread.Context.ExternalDbProvider.Credential, provider.Credential))
                    {
                        EnsureCurrentThreadAborted();
                    }
                }
                // Also replaces a thread that has exited by itself, for example after it met
                // InvalidDatabaseTypeException.
                if (savingThread == null || savingThread.ThreadState == ThreadState.Stopped)
                {
                    var context = new SavingThreadContext(
                        admServiceLog,
                        provider,
                        database,
                        localDbAccessProvider,
                        logEventMediator,
                        mailerFactory,
                        runningThreadsCounter,
                        flushToDbInterval);
                    savingThread = new ExternalDbLogSavingThread(context);
                }
            }
        }

        /// <summary>
        /// Only signals the thread and forgets it; the thread exits at its next abort check and
        /// stays counted until then.
        /// </summary>
        private void EnsureCurrentThreadAborted()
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

        /// <summary>
        /// Whatever CheckCurrentExternalDbInfo does, the finally block re-arms the one-shot timer
        /// for the next period unless Dispose has nulled it. Exceptions are logged instead of
        /// escaping to the thread pool.
        /// </summary>
        private void CheckTimerCallback(object state)
        {
            try
            {
                try
                {
                    CheckCurrentExternalDbInfo();
                }
                finally
                {
                    lock (checkTimerSyncRoot)
                    {
                        checkTimer?.Change(checkTimerPeriod, TimeSpan.Zero);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogMessagesService.UnhandledExceptionId, new LogMessageOptions { Exception = ex });
            }
        }

        /// <summary>
        /// Checks at once on the raiser's thread; exceptions are not caught here.
        /// </summary>
        private void LogEventMediatorLogDatabaseTypeChanged(object sender, EventArgs eventArgs)
        {
            CheckCurrentExternalDbInfo();
        }

        /// <summary>
        /// Two null credentials are equal, and a null never equals a non-null. Otherwise user name
        /// and password are compared ordinally and the domain is ignored, so "Admin" and "admin"
        /// differ.
        /// </summary>
        private static bool AreCredentialEqual(NetworkCredential x, NetworkCredential y)
        {
            if (x == null || y == null)
            {
                return x == null && y == null;
            }

            return StringComparer.Ordinal.Equals(x.UserName, y.UserName) && StringComparer.Ordinal.Equals(x.Password, y.Password);
        }

        /// <summary>
        /// Wraps one dedicated worker thread that copies records for one SavingThreadContext. Abort
        /// is cooperative: it sets a flag that the loop checks under syncRoot.
        /// </summary>
        private class ExternalDbLogSavingThread
        {
            private readonly SavingThreadContext context;
            private readonly object syncRoot = new object();
            private readonly Thread workerThread;

            /// <summary>
            /// Written under syncRoot; once true it stays true.
            /// </summary>
            private bool aborted;

            public ExternalDbLogSavingThread(SavingThreadContext context)
            {
                this.context = context;
                // Counted before the thread starts, so a WaitAllFinish call right after
                // construction already sees it; Work decrements in its finally block.
                this.context.RunningThreadsCounter.Increment();
                // Runs at the lowest priority as a foreground thread.
                workerThread = new Thread(Work)
                {
                    Priority = ThreadPriority.Lowest
                };
                workerThread.Start();
            }

            public ThreadState ThreadState
            {
                get { return workerThread.ThreadState; }
            }

            public SavingThreadContext Context
            {
                get { return context; }
            }

            /// <summary>
            /// The pulse wakes a Work loop sleeping in Monitor.Wait, so it exits without waiting
            /// out the flush interval.
            /// </summary>
            public void Abort()
            {
                lock (syncRoot)
                {
                    aborted = true;
                    Monitor.PulseAll(syncRoot);
                }
            }

            /// <summary>
            /// Every exit path, including the returns on InvalidDatabaseTypeException, runs the
            /// finally block, which releases the count and publishes the local-database status.
            /// </summary>
            private void Work()
            {
                try
                {
                    // update the status first of all
                    context.UpdateCommunicationStatus(ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS);
                    // Failures of the two setup steps, other than a type switch, are logged and
                    // the loop still starts, so copying is tried even if setup failed.
                    try
                    {
                        context.ExternalDbProvider.UpdateReplicationGroupInfo(context.AdmServiceLog);
                    }
                    catch (InvalidDatabaseTypeException)
                    {
                        // log database type has been switched, it is time to quit
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LogMessagesService.ErrorUpdateReplicationGroupInfo, new LogMessageOptions { Exception = ex });
                    }
                    try
                    {
                        context.ExternalDbProvider.EnsureDatabaseStructureCreated(context.AdmServiceLog);
                    }
                    catch (InvalidDatabaseTypeException)
                    {
                        // log database type has been switched, it is time to quit
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LogMessagesService.ErrorEnsureDbStructureIsCorrect, new LogMessageOptions { Exception = ex });
                    }
                    while (!aborted)
                    {
                        try
                        {
                            SaveRecords();
                            // After an error, this switches the status back to success, so the
                            // next failure is again reported by HandleSaveRecordsException.
                            context.UpdateCommunicationStatus(ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS);
                        }
                        catch (InvalidDatabaseTypeException)
                        {
                            // log database type has been switched, it is time to quit
                            return;
                        }
                        catch (Exception ex)
                        {
                            HandleSaveRecordsException(ex);
                        }
                        // Checking aborted again under the lock covers an Abort that came after
                        // the while test. Wait then sleeps up to FlushToDbInterval unless pulsed.
                        lock (syncRoot)
                        {
                            if (aborted)
                            {
                                break;
                            }

                            Monitor.Wait(syncRoot, context.FlushToDbInterval);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(LogMessagesService.UnhandledExceptionId, new LogMessageOptions { Exception = ex });
                }
                finally
                {
                    // With the decrement first, Dispose's wait is released even if the status
                    // publish below throws.
                    context.RunningThreadsCounter.Decrement();
                    context.UpdateCommunicationStatusToLocalDb();
                }
            }

            /// <summary>
            /// Copies records newer than the last one this computer has in the external database,
            /// re-reading the last second of local records so that records sharing or near that
            /// timestamp are not lost.
            /// </summary>
            private void SaveRecords()
            {
                // Width of the overlap window.
                TimeSpan optimizeInterval = TimeSpan.FromSeconds(1.0);

                string computerName = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;
                IExternalDBAccessProvider accessProvider = context.GetNearestDbAccessProvider();
                DateTime lastLogRecordDateTime = accessProvider.GetLastRecordDateTime(computerName);
                DateTime sinceDateTime = lastLogRecordDateTime;
                // MinValue means the external database holds no records for this computer, so all
                // local records are read. Subtracting from MinValue would throw, so it is skipped.
                if (sinceDateTime != DateTime.MinValue)
                {
                    sinceDateTime = sinceDateTime.Subtract(optimizeInterval);
                }
                foreach (var admLogRecord in context.LocalDbAccessProvider.GetRecordsAddedAfter(sinceDateTime))
                {
                    // Records completed less than one second after the last external timestamp get
                    // an existence check. Example: if the last record is at 10:00:05.0, records
                    // from 10:00:04.0 on are read. One completed at 10:00:05.5 is checked by
                    // OperationId; one at 10:00:06.0 or later is inserted directly.
                    if (lastLogRecordDateTime == DateTime.MinValue ||
                        lastLogRecordDateTime.Add(optimizeInterval) <= admLogRecord.CompletionTime ||
                        !accessProvider.DoesRecordExist(admLogRecord.OperationId))
                    {
                        try
                        {
                            accessProvider.Insert(admLogRecord);
                        }
                        catch (ExternalDatabaseException)
                        {
                            bool exists;
                            try
                            {
                                exists = accessProvider.DoesRecordExist(admLogRecord.OperationId);
                            }
                            catch (ExternalDatabaseException)
                            {
                                // ignore exception because original one is more informative
                                exists = false;
                            }
                            if (!exists)
                            {
                                throw;
                            }
                        }
                        // Checked after each inserted record so an abort stops a long copy early;
                        // the remaining records are picked up by a later round.
                        lock (syncRoot)
                        {
                            if (aborted)
                            {
                                return;
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// UpdateCommunicationStatus returns the previous status, so only the first failure
            /// after a success is logged and mailed. Later consecutive failures only keep the error
            /// status published.
            /// </summary>
            private void HandleSaveRecordsException(Exception exception)
            {
                if (context.UpdateCommunicationStatus(ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_ERROR) ==
                    ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS)
                {
                    // log status has been OK before, this first error
                    Logger.Log(LogMessagesService.ErrorSaveLogRecordsExternalDb, new LogMessageOptions { Exception = exception });
                    ReportErrorViaEmail(exception);
                }
            }

            /// <summary>
            /// The error reporting settings are re-read from the directory on each report, because
            /// the bound object was loaded with only the three database attributes.
            /// </summary>
            private void ReportErrorViaEmail(Exception exception)
            {
                var logFullProps = (IAdmServiceLog)context.AdmServiceLog;
                ((IADs)logFullProps).GetInfoEx(new object[] { "adm-ServiceLogErrorReportingEnabled", "adm-ServiceLogErrorReportingEmails" }, 0);
                if (!logFullProps.ErrorReportingEnabled)
                {
                    return;
                }
                string addresses = logFullProps.ErrorReportingEmails;
                if (String.IsNullOrEmpty(addresses))
                {
                    return;
                }
                IMailer mailer = context.MailerFactory.Create();
                // Entries are not trimmed and blank ones are skipped, so "one;;two" sends two
                // messages.
                string[] mailTo = addresses.Split(';');
                string subject = LoggingStrings.LogExternalDBErrorReportSubj;
                string text = String.Format(CultureInfo.CurrentCulture, LoggingStrings.LogExternalDBErrorReportTextTemplate,
                                            AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName, exception);
                foreach (string mailAddress in mailTo)
                {
                    if (String.IsNullOrWhiteSpace(mailAddress))
                    {
                        continue;
                    }
                    // Each address is sent separately, so a failure is logged with its address and
                    // does not stop the rest.
                    try
                    {
                        mailer.Send(mailAddress, subject, text, null);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LogMessagesService.ErrorSendLogErrorReport, mailAddress, new LogMessageOptions { Exception = ex });
                    }
                }
            }
        }

        /// <summary>
        /// Counts live saving threads across all threads this persister started; Decrement pulses
        /// waiters when the count reaches zero.
        /// </summary>
        private class RunningThreadsCounter
        {
            private int counter;

            public void Increment()
            {
                lock (this)
                {
                    counter++;
                }
            }

            public void Decrement()
            {
                lock (this)
                {
                    counter--;
                    if (counter == 0)
                    {
                        Monitor.PulseAll(this);
                    }
                }
            }

            /// <summary>
            /// Waits at most once for the zero pulse and returns after the timeout without
            /// reporting whether all threads finished.
            /// </summary>
            public void WaitAllFinish(TimeSpan timeout)
            {
                lock (this)
                {
                    if (counter == 0)
                    {
                        return;
                    }
                    Monitor.Wait(this, timeout);
                }
            }
        }

        /// <summary>
        /// Fixed inputs for one saving thread, plus two mutable pieces, the published status and
        /// the cached database list, each guarded by its own lock.
        /// </summary>
        private class SavingThreadContext
        {
            private readonly IExternalDBProvider externalDbProvider;
            private readonly ExternalDatabase mainDatabase;
            private readonly ILocalDBAccessProvider localDbAccessProvider;
            private readonly object communicationStatusInfoSyncRoot = new object();
            private readonly ILogEventMediator logEventMediator;
            private readonly IMailerFactory mailerFactory;
            private readonly Object lastKnownDatabasesSyncRoot = new object();
            private readonly RunningThreadsCounter runningThreadsCounter;
            private readonly TimeSpan flushToDbInterval;
            private readonly IAdmObject admServiceLog;
            private CommunicationStatusInfo communicationStatusInfo;
            /// <summary>
            /// Null until the first successful LoadAllDatabases; afterwards it holds the last list
            /// that loaded.
            /// </summary>
            private ExternalDatabaseQualitySortedCollection lastKnownDatabases;

            public SavingThreadContext(IAdmObject admServiceLog, IExternalDBProvider externalDbProvider, ExternalDatabase mainDatabase,
                                       ILocalDBAccessProvider localDbAccessProvider, ILogEventMediator logEventMediator, IMailerFactory mailerFactory, 
                                       RunningThreadsCounter runningThreadsCounter, TimeSpan flushToDbInterval)
            {
                this.admServiceLog = admServiceLog;
                this.externalDbProvider = externalDbProvider;
                this.mainDatabase = mainDatabase;
                this.localDbAccessProvider = localDbAccessProvider;
                this.logEventMediator = logEventMediator;
                this.mailerFactory = mailerFactory;
                this.runningThreadsCounter = runningThreadsCounter;
                this.flushToDbInterval = flushToDbInterval;
                // Starts as success for the main database, matching the success status Work
                // publishes first.
                communicationStatusInfo = new CommunicationStatusInfo(this.mainDatabase, ADM_COMUNICATIONSTATUS_ENUM.ADM_COMUNICATIONSTATUS_SUCCESS);
            }

            public IAdmObject AdmServiceLog
            {
                get { return admServiceLog; }
            }

            public IExternalDBProvider ExternalDbProvider
            {
                get { return externalDbProvider; }
            }

            public ExternalDatabase MainDatabase
            {
                get { return mainDatabase; }
            }

            public ILocalDBAccessProvider LocalDbAccessProvider
            {
                get { return localDbAccessProvider; }
            }

            public IMailerFactory MailerFactory
            {
                get { return mailerFactory; }
            }

            public RunningThreadsCounter RunningThreadsCounter
            {
                get { return runningThreadsCounter; }
            }

            public TimeSpan FlushToDbInterval
            {
                get { return flushToDbInterval; }
            }

            /// <summary>
            /// Reloads the database list, passing the previous one to the provider. On failure the
            /// previous list is reused; only when there is none does the exception propagate
            /// through SaveRecords to Work.
            /// </summary>
            public IExternalDBAccessProvider GetNearestDbAccessProvider()
            {
                ExternalDatabaseQualitySortedCollection databases;

                lock (lastKnownDatabasesSyncRoot)
                {
                    databases = lastKnownDatabases;
                }
                try
                {
                    databases = externalDbProvider.LoadAllDatabases(admServiceLog, databases);
                }
                catch (Exception)
                {
                    // ignore exception and use last known list of databases;
                    if (databases == null)
                    {
                        // there is no list at all :(
                        throw;
                    }
                }
                lock (lastKnownDatabasesSyncRoot)
                {
                    lastKnownDatabases = databases;
                }
                // Picks the nearest available database from the list; the result serves one
                // SaveRecords round.
                return databases.GetNearestAvailableDatabaseProvider();
            }

            /// <summary>
            /// Changes communication status and send new status to notification receivers.
            /// </summary>
            /// <param name="newStatus">New communication status</param>
            /// <returns>Return previous communication status.</returns>
            public ADM_COMUNICATIONSTATUS_ENUM UpdateCommunicationStatus(ADM_COMUNICATIONSTATUS_ENUM newStatus)
            {
                CommunicationStatusInfo newStatusInfo;
                ADM_COMUNICATIONSTATUS_ENUM oldStatus;

                // The status object is replaced only when the status changes, so repeated
                // identical updates keep the same instance. The event is raised every time,
                // outside the lock.
                lock (communicationStatusInfoSyncRoot)
                {
                    oldStatus = communicationStatusInfo.Status;
                    if (oldStatus != newStatus)
                    {
                        communicationStatusInfo = new CommunicationStatusInfo(mainDatabase, newStatus);
                    }
                    newStatusInfo = communicationStatusInfo;
                }
                logEventMediator.RaiseCommunicationStatusUpdated(newStatusInfo);
                return oldStatus;
            }

            public void UpdateCommunicationStatusToLocalDb()
            {
                // Publishes the shared local-database status when a saving thread exits.
                logEventMediator.RaiseCommunicationStatusUpdated(CommunicationStatusInfo.LocalDBStatusInfo);
            }
        }
    }
}
