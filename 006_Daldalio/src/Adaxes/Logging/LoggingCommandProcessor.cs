/*
 * Records executed directory commands into a local database log and can forward the same records
 * to a syslog server. Preprocess and Postprocess fill commandsInfoMap, keyed by command id, under
 * processCommandSyncRoot. A low-priority SavingThread wakes every five seconds and moves completed
 * entries out of the map. It filters them by excluded object types, holds configuration-object
 * changes in a buffer, inserts the resulting records and sends them to syslog. Settings come from
 * the ServiceLog container, reloaded by a 20-second one-shot timer that re-arms itself and by a
 * change event, and a 15-minute timer purges records older than the hold time. Init must succeed
 * before commands are processed, and Shutdown stops the timers and the thread before doing one
 * final full flush.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Timers;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Logging.Syslog;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Security;
using Daldalio.Adaxes.Utils.SystemLog;

using Timer = System.Timers.Timer;

namespace Daldalio.Adaxes.Logging
{
    /// <summary>
    /// Command processor that collects each command's start and completion and persists completed
    /// ones in batches rather than per command.
    /// </summary>
    public sealed class LoggingCommandProcessor : ICommandProcessor, IDisposable
    {
        /// <summary>
        /// Retention in days written into a newly created ServiceLog container; UpdateSettings
        /// turns the stored hold time into a cutoff date.
        /// </summary>
        internal const int DefaultLogHoldDays = 30;

        /// <summary>
        /// Maximum wait of the SavingThread between flushes; Init passes it as 5000 milliseconds.
        /// </summary>
        internal static readonly TimeSpan FlushToDbInterval = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Both timers have AutoReset off and are re-enabled at the end of their handlers, so each
        /// interval counts from the end of the previous run and runs never overlap.
        /// </summary>
        private readonly TimeSpan updateSettingsInterval = TimeSpan.FromSeconds(20);
        private readonly TimeSpan updateDbInterval = TimeSpan.FromMinutes(15);

        private readonly Guid id = new Guid("{7D034FD4-A784-4f2a-8242-58632142E6BE}");

        // This sync root is used to protect log records from commandsInfoMap().
        private readonly object processCommandSyncRoot = new object();
        // This sync root is used to protect all calculated fields.
        private readonly object settingSyncRoot = new object();
        /// <summary>
        /// Serializes the settings timer handler against Shutdown, so Shutdown cannot dispose the
        /// timer while a handler is still using it.
        /// </summary>
        private readonly object updateSettingTimerSyncRoot = new object();
        private readonly object cleanDbTimerSyncRoot = new object();

        // all fields below are protected by settingSyncRoot
        private readonly HashSet<string> excludedActionTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Compared case-insensitively; each flush copies it so filtering runs outside
        /// settingSyncRoot.
        /// </summary>
        private readonly HashSet<string> excludedObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // end

        private readonly IDictionary<Guid, LoggedCommandInfo> commandsInfoMap = new Dictionary<Guid, LoggedCommandInfo>();

        // Contains Guids of commands that are submitted with Submit method of CommandBatch.
        // They will be logged when this batch is flushed, so there is no need to keep information as the command is executed.
        // This HashSet is protected by processCommandSyncRoot.
        private readonly HashSet<Guid> commandsToIgnore = new HashSet<Guid>();
        /// <summary>
        /// TryAdd absorbs configuration-object modifications instead of logging them at once;
        /// FlushModifications releases them, either the expired ones or all of them.
        /// </summary>
        private readonly ConfigurationObjectModificationBuffer configObjModificationBuffer = new ConfigurationObjectModificationBuffer();

        /// <summary>
        /// Set only at the end of a successful Init and cleared inside processCommandSyncRoot
        /// during Shutdown, after which Preprocess and Postprocess throw.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Once set, the timer handlers return without work and stop re-arming their timers.
        /// </summary>
        private bool shuttingDown;
        private Timer cleanDbTimer;
        private Timer updateSettingsTimer;

        // all fields below are protected by settingSyncRoot
        private bool enabled;
        /// <summary>
        /// Absolute cutoff recomputed on every settings refresh, so it moves forward with the
        /// clock; CleanDatabase removes records older than it.
        /// </summary>
        private DateTime thresholdDate;
        /// <summary>
        /// Null means the CultureInfo property falls back to DefaultCulture.
        /// </summary>
        private CultureInfo cultureInfo;
        /// <summary>
        /// Null turns syslog forwarding off entirely.
        /// </summary>
        private SyslogParameters syslogParams;

        /// <summary>
        /// Endpoint of the last failed syslog send; lets a failure be reported once per endpoint
        /// until a successful send clears it.
        /// </summary>
        private SyslogEndpoint lastErrorSyslogEndpoint;

        private SavingThread savingThread;
        private bool disposed;
        private ExternalDbLogPersister externalDbLogPersister;

        public Guid Id
        {
            get { return id; }
        }

        public string Name
        {
            get { return LoggingStrings.CommandProcessorNameLogging; }
        }

        /// <summary>
        /// Setup order matters: the container must exist before the settings are read, and the
        /// timers and thread start only after the database write check passes.
        /// </summary>
        public void Init(InitializationContext context)
        {
            if (initialized)
                throw new InvalidOperationException(Strings.ErrorObjectInitialized);

            try
            {
                // Creates or migrates the ServiceLog container and registers it; BindToServiceLog
                // depends on it existing.
                InitContainer(context);
                // After an upgrade, stores the initial culture on the container so log text is
                // formatted in that culture.
                if (context.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes2022))
                    SetInitialCulture(context);

                // Initialize the Singleton
                ExternalDbCredentialManager.Instance.Startup(context);
                LogCommunicationInfoProvider.Init();

                var localDbProvider = DbAccessProviderFactory.Instance.LocalDbProvider;
                // Throws if the database is not writable, which the catch below turns into an
                // InitializationException.
                localDbProvider.CanWriteToDatabase(); // check that we can write into the DB

                updateSettingsTimer = new Timer(updateSettingsInterval.TotalMilliseconds);
                updateSettingsTimer.Elapsed += UpdateSettingsTimer_Elapsed;
                updateSettingsTimer.AutoReset = false;
                // Settings are loaded synchronously before the timer is enabled, so the first
                // command already sees them; a failure here aborts Init.
                UpdateSettings();
                updateSettingsTimer.Enabled = true;

                cleanDbTimer = new Timer(updateDbInterval.TotalMilliseconds);
                cleanDbTimer.Elapsed += CleanDbTimer_Elapsed;
                cleanDbTimer.AutoReset = false;
                // The first cleanup runs only after 15 minutes, not at startup.
                cleanDbTimer.Enabled = true;

                // The constructor starts the thread immediately, so flushing begins before
                // initialized is set.
                savingThread = new SavingThread(this, (int)FlushToDbInterval.TotalMilliseconds);

				externalDbLogPersister = new ExternalDbLogPersister();                

                initialized = true;
            }
            catch (Exception exception)
            {
                // Any failure, including a COM or database error, is wrapped; the events below are
                // then never subscribed.
                throw new InitializationException(LoggingStrings.ErrorFailedToInitLoggingProcessor, exception);
            }

            // Subscribed only after successful setup, so commands are tracked only by an
            // initialized processor.
            PipelineProcessor.CommandEntered += PipelineProcessor_CommandEntered;
            PipelineProcessor.CommandQuit += PipelineProcessor_CommandQuit;
            AdmServiceLog.SettingsChanged += AdmServiceLog_SettingsChanged;
        }

        /// <summary>
        /// Safe to call more than once: the initialized check returns early after the first
        /// completed shutdown.
        /// </summary>
        public void Shutdown()
        {
            if (!initialized)
                return;

            // Set before taking the timer locks, so a handler that enters after the stop sees the
            // flag and does not re-enable a disposed timer.
            shuttingDown = true;
            PipelineProcessor.CommandEntered -= PipelineProcessor_CommandEntered;
            PipelineProcessor.CommandQuit -= PipelineProcessor_CommandQuit;

            lock (cleanDbTimerSyncRoot)
            {
                cleanDbTimer.Stop();
                cleanDbTimer.Dispose();
                cleanDbTimer = null;
            }
            
            lock (updateSettingTimerSyncRoot)
            {
                updateSettingsTimer.Stop();
                updateSettingsTimer.Dispose();
                updateSettingsTimer = null;
            }
            
            // Stop only signals the thread; the polling loop waits until it has fully ended so its
            // last flush cannot overlap the final flush below.
            savingThread.Stop();

            while (savingThread.ThreadState != ThreadState.Stopped)
            {
                Thread.Sleep(300);
            }

			externalDbLogPersister.Dispose();

            // Shutdown the Singleton
            ExternalDbCredentialManager.Instance.Shutdown();

            lock (processCommandSyncRoot)
            {
                // Passes SaveAllConfigurationObjectModifications so buffered configuration changes
                // are written even if not yet expired; initialized is cleared in the same lock so
                // no command slips in afterwards.
                SaveLogRecordsToDb(SaveLogRecordsOptions.SaveAllConfigurationObjectModifications);
                initialized = false;
            }

            LogCommunicationInfoProvider.Cleanup();

            // Undoes the registration made at the end of InitContainer.
            WellKnownContainerManager.UnregisterWellKnownContainer("ServiceLog");
        }

        /// <summary>
        /// Captures the command when it starts. It does nothing when logging is off, when the
        /// action type is excluded, for batch commands in commandsToIgnore, or for an id already
        /// tracked, in which case the first entry wins.
        /// </summary>
        public void Preprocess(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            if (!enabled)
                return;

            lock (processCommandSyncRoot)
            {
                if (!initialized)
                    throw new InvalidOperationException(LoggingStrings.ErrorLoggingProcessorNotInitialized);

                if (!NeedToLog(command))
                    return;

                if (commandsToIgnore.Contains(command.Id))
                    return;

                if (commandsInfoMap.ContainsKey(command.Id))
                    return;

                // The culture is fixed per command at this point, so a later culture change does
                // not affect commands already started.
                commandsInfoMap.Add(command.Id, new LoggedCommandInfo(command, CultureInfo));
            }
        }

        /// <summary>
        /// Marks a tracked command completed; only completed entries are picked up by the flush.
        /// </summary>
        public void Postprocess(ICommand command)
        {
            if (command == null)
                throw new ArgumentNullException("command");

            if (!enabled)
                return;

            lock (processCommandSyncRoot)
            {
                if (!initialized)
                    throw new InvalidOperationException(LoggingStrings.ErrorLoggingProcessorNotInitialized);

                if (!NeedToLog(command))
                    return;

                if (commandsToIgnore.Contains(command.Id))
                    return;

                LoggedCommandInfo loggedCommandInfo;
                // A command that had no Preprocess entry, for example because logging was enabled
                // while it ran, is still recorded from its completion alone.
                if (!commandsInfoMap.TryGetValue(command.Id, out loggedCommandInfo))
                {
                    loggedCommandInfo = new LoggedCommandInfo(command, CultureInfo);
                    commandsInfoMap.Add(command.Id, loggedCommandInfo);
                }
                loggedCommandInfo.MarkAsCompleted(command);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns the configured culture, or DefaultCulture when none is set.
        /// </summary>
        internal CultureInfo CultureInfo
        {
            get
            {
                lock (settingSyncRoot)
                {
                    return cultureInfo ?? DefaultCulture;
                }
            }
        }

        /// <summary>
        /// Uses the process-wide default thread culture when one is set, otherwise the installed UI
        /// culture.
        /// </summary>
        internal static CultureInfo DefaultCulture
        {
            get
            {
                return CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.InstalledUICulture;
            }
        }

        private DateTime ThresholdDate
        {
            get
            {
                lock (settingSyncRoot)
                {
                    return thresholdDate;
                }
            }
        }

        private SyslogParameters SyslogParams
        {
            get
            {
                lock (settingSyncRoot)
                {
                    return syslogParams;
                }
            }
        }

        /// <summary>
        /// Flushes everything including all buffered configuration modifications; the called
        /// overload takes processCommandSyncRoot itself.
        /// </summary>
        internal void ForceSaveLogRecordsToDb()
        {
            SaveLogRecordsToDb(SaveLogRecordsOptions.SaveAllConfigurationObjectModifications);
        }

        /// <summary>
        /// Reloads settings immediately on the caller's thread instead of waiting for the timer.
        /// </summary>
        internal void ForceUpdateSettings()
        {
            UpdateSettings();
        }

        /// <summary>
        /// Runs Shutdown at most once through Dispose; there is no finalizer, so disposing is
        /// always true here.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                Shutdown();
            }

            disposed = true;
        }

        /// <summary>
        /// Binds with the listed attributes requested so UpdateSettings can read each of them from
        /// the bound object.
        /// </summary>
        private static IAdmServiceLog BindToServiceLog()
        {
            return (IAdmServiceLog)AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath("ServiceLog"), null, false, new[] {
                "adm-Enabled",
                "adm-LogHoldTime",
                "adm-ExcludedActionTypes",
                "adm-ExcludedTargetObjectTypes",
                "adm-ServiceLogSyslogEnabled",
                "adm-ServiceLogSyslogServer",
                "adm-ServiceLogSyslogMessageSizeLimit",
                "adm-ServiceLogSyslogMessageEncoding",
                "adm-ServiceLogSyslogMessageFacility",
                "adm-ServiceLogSyslogMessageSeverity",
                "adm-ServiceLogSyslogMessageTag",
                "adm-CultureName" });
        }

        /// <summary>
        /// Deletes rows older than the cutoff, converted to UTC for the database; with a 30-day
        /// hold set at a given local time, anything older than that time minus 30 days is removed.
        /// </summary>
        private void CleanDatabase()
        {
            var localDbProvider = DbAccessProviderFactory.Instance.LocalDbProvider;
            localDbProvider.Remove(ThresholdDate.ToUniversalTime());
        }

        /// <summary>
        /// Ensures the ServiceLog container exists: it binds, and only on a not-found attribute
        /// error does it copy the container from the root location or create a new one, then
        /// registers it.
        /// </summary>
        private static void InitContainer(InitializationContext context)
        {
            var containerPath = BackendInfo.GetContainerPath("ServiceLog");
            IAdmServiceLog obj;
            try
            {
                // bind to our object to check that it exists
                obj = (IAdmServiceLog)AdmObjectBinder.BindToObject(containerPath, null, false, null);
            }
            catch (COMException ex)
            {
                // Any other COM error propagates, which makes Init fail.
                const int ERROR_DS_NO_ATTRIBUTE_OR_VALUE = 8240;
                if (ex.ErrorCode != ComHresult.FromWin32(ERROR_DS_NO_ATTRIBUTE_OR_VALUE))
                    throw;

                // The attribute-not-exist exception. Create our object since it doesn't exist yet.
                try
                {
                    var parent = (IADsContainer)AdmObjectBinder.BindToParent(containerPath, null, false, null);
                    bool wasWellKnownContainer = false;
                    // Trying to copy the object under the old path first
                    AdsPath wellKnownItemPath = BackendInfo.Instance.LocalPartition.RootContainerPath.CreateChildPath("CN=ServiceLog");
                    if (AdsiHelper.DoesObjectExist(wellKnownItemPath))
                    {
                        obj = (IAdmServiceLog)parent.CopyHere(wellKnownItemPath.ToString(), null);
                        wasWellKnownContainer = true;
                    }
                    else
                    {                        
                        // A new container gets logging on, the default hold time and the
                        // configured default excluded operation types.
                        obj = (IAdmServiceLog)parent.Create("adm-ServiceLog", "CN=ServiceLog");
                        obj.Enabled = true;
                        obj.LogHoldTime = DefaultLogHoldDays;
                        obj.ExcludedActionTypes = LoggingConfig.Current.ExcludedOperationTypes;
                        ((IADs)obj).Put("description", BackendStrings.BackendContainerDescriptionLogging);
                    }

                    // Applied on both paths, so a copied container's culture is overwritten with
                    // the initial culture.
                    obj.CultureName = GetInitialCulture(context);
                    ((IADs)obj).SetInfo();

                    if (wasWellKnownContainer)
                    {
                        try
                        {
                            // The old object is deleted only after SetInfo has committed the copy;
                            // if deletion fails, both copies remain.
                            AdsiHelper.DeleteEntryIfExist(wellKnownItemPath);
                        }
                        catch (COMException)
                        {
                            // We are moving it, so in case the delete fails, we don't care
                        }
                    }
                }
                catch (COMException createException)
                {
                    throw new InitializationException(ExceptionHelper.FormatMessage(Strings.ErrorFailedToCreateContainerTemplate, FormattedMessageUtils.EncloseConfigObjectName("CN=ServiceLog")), createException);
                }
            }

            // Registration happens on every path that reaches here, whether the container was
            // found, copied or created.
            WellKnownContainerManager.RegisterWellKnownContainer(new WellKnownContainerInfo((IAdmObject)obj, "ServiceLog"));
        }

        /// <summary>
        /// Returns false when any operation type of the command's action is excluded, comparing
        /// case-insensitively; for example types a and b with B excluded give false. A null action
        /// or null type list logs the command.
        /// </summary>
        private bool NeedToLog(ICommand command)
        {
            var types = (string[])((IAdmAction)command.Action)?.GetOperationTypes((IAdmTop)command.TargetObject);
            if (types != null)
            {
                lock (settingSyncRoot)
                {
                    if (excludedActionTypes.Count > 0)
                    {
                        foreach (var actionType in types)
                        {
                            if (excludedActionTypes.Contains(actionType))
                                return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Takes completed entries out of the map and leaves unfinished ones for a later flush.
        /// </summary>
        private void SaveLogRecordsToDb(SaveLogRecordsOptions options)
        {
            var commandsInfoList = new List<LoggedCommandInfo>();
            try
            {
                lock (processCommandSyncRoot)
                {
                    if (commandsInfoMap.Count > 0)
                    {
                        // Ids are collected first and removed afterwards, because removing from
                        // the dictionary while enumerating its keys would throw.
                        var commandIdList = new List<Guid>(commandsInfoMap.Count);
                        foreach (var commandId in commandsInfoMap.Keys)
                        {
                            var commandInfo = commandsInfoMap[commandId];
                            if (!commandInfo.IsCompleted)
                                continue;
                            commandsInfoList.Add(commandInfo);
                            commandIdList.Add(commandId);
                        }
                        foreach (var commandId in commandIdList)
                        {
                            commandsInfoMap.Remove(commandId);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are logged, and whatever was collected before the error is still saved
                // below.
                Logger.Log(1702, new LogMessageOptions { Exception = exception });
            }

            SaveLogRecordsToDb(commandsInfoList, options);
        }

        /// <summary>
        /// Filters, buffers, writes and forwards one batch of completed commands.
        /// </summary>
        private void SaveLogRecordsToDb(List<LoggedCommandInfo> commandInfoList, SaveLogRecordsOptions options)
        {
            HashSet<string> commandsToIgnore;
            lock (settingSyncRoot)
            {
                // Snapshot of the excluded object types taken under the settings lock so the
                // database work below runs without holding it.
                commandsToIgnore = new HashSet<string>(excludedObjectTypes, StringComparer.OrdinalIgnoreCase);
            }

            // Use caching as there might be many commands for one single target object.
            var loggingEnabledInfo = new Dictionary<Guid, bool>();
            var logRecords = new List<AdmLogRecord>();
            foreach (var commandInfo in commandInfoList)
            {
                try
                {
                    bool objectLoggingEnabled;
                    if (!loggingEnabledInfo.TryGetValue(commandInfo.TargetObjectGuid, out objectLoggingEnabled))
                    {
                        objectLoggingEnabled = commandInfo.IsLoggingEnabledForObject(commandsToIgnore);
                        loggingEnabledInfo.Add(commandInfo.TargetObjectGuid, objectLoggingEnabled);
                    }
                    if (!objectLoggingEnabled)
                    {
                        continue;
                    }
                    // A configuration-object modification accepted by the buffer is not written
                    // now; it returns later through FlushModifications.
                    if (configObjModificationBuffer.TryAdd(commandInfo))
                    {
                        continue;
                    }

                    logRecords.Add(commandInfo.CreateLogRecord());
                }
                catch (Exception exception)
                {
                    // A failing command is logged and skipped; the rest of the batch continues.
                    Logger.Log(1701, commandInfo.CommandDescription, new LogMessageOptions { Exception = exception });
                }
            }

            // With None only expired buffered modifications are released; with
            // SaveAllConfigurationObjectModifications all of them are.
            var flushOnlyExpired = (options & SaveLogRecordsOptions.SaveAllConfigurationObjectModifications) == 0;
            var buffered = configObjModificationBuffer.FlushModifications(flushOnlyExpired);
            logRecords.AddRange(buffered);

            if (logRecords.Count > 0)
            {
                // The database insert swallows its own errors, so syslog forwarding runs even when
                // the insert failed.
                SaveLogRecordsToDb(logRecords);

                var syslogParameters = SyslogParams;
                if (syslogParameters != null)
                {
                    SendSyslog(logRecords, syslogParameters);
                }
            }
        }

        /// <summary>
        /// Inserts the whole batch in one call; failures go through Logger because the service log
        /// database cannot record them.
        /// </summary>
        private static void SaveLogRecordsToDb(IList<AdmLogRecord> logRecords)
        {
            try
            {
                var localDbProvider = DbAccessProviderFactory.Instance.LocalDbProvider;
                ((IDBAccessProvider)localDbProvider).Insert(logRecords);
            }
            catch (Exception exception)
            {
                // Write into the system log instead of the Service Log.
                Logger.Log(1703, new LogMessageOptions { Exception = exception });
            }
        }

        /// <summary>
        /// Uses one client connection for the whole batch, released by the using block even if a
        /// send throws.
        /// </summary>
        private void SendSyslog(IList<AdmLogRecord> logRecords, SyslogParameters parameters)
        {
            try
            {
                // Open connection before sending any message and close it when we leave the method
                var syslogClient = new SyslogClient(parameters.ClientParameters);
                using (syslogClient)
                {
                    foreach (var logRecord in logRecords)
                    {
                        // A configured severity overrides the one derived from each record's
                        // state.
                        var severity = parameters.Severity ?? GetLogRecordSeverity(logRecord);
                        // Uses the initiator's name, or its SID when the name is empty.
                        var sourceName = !string.IsNullOrEmpty(logRecord.Initiator.Name) ? logRecord.Initiator.Name : logRecord.Initiator.Sid;
                        var operationResult = GetOperationResult(logRecord);

                        // Message body is source, description and result joined by pipes,
                        // formatted with the invariant culture.
                        var message = string.Format(CultureInfo.InvariantCulture, "{0}|{1}|{2}", sourceName, logRecord.Description, operationResult);
                        var syslogMessage = new SyslogMessage(
                            parameters.Facility, severity, logRecord.StartTime, parameters.Hostname, parameters.Tag, message);
                        syslogClient.Send(syslogMessage);
                    }
                }

                // A fully successful batch clears the error marker, so the next failure is
                // reported again.
                Interlocked.Exchange(ref lastErrorSyslogEndpoint, null);
            }
            catch (Exception exception)
            {
                // Exchange returns the previous endpoint: the first failure replaces null and is
                // logged, while repeated failures to the same endpoint are not; a failure on a
                // different endpoint is logged again.
                if (!Equals(Interlocked.Exchange(ref lastErrorSyslogEndpoint, parameters.ClientParameters.RemoteEndpoint), parameters.ClientParameters.RemoteEndpoint))
                {
                    Logger.Log(1709, parameters.ClientParameters.RemoteEndpoint, new LogMessageOptions { Exception = exception });
                }
            }
        }

        /// <summary>
        /// Both failed states map to Error; every other state maps to Information.
        /// </summary>
        private static int GetLogRecordSeverity(AdmLogRecord logRecord)
        {
            switch (logRecord.State)
            {
                case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE:
                case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE:
                    return SyslogSeverities.Error;
                default:
                    return SyslogSeverities.Information;
            }
        }

        /// <summary>
        /// Turns the record state into result text; for failures it prefers the first error message
        /// from the execution log.
        /// </summary>
        private static string GetOperationResult(AdmLogRecord logRecord)
        {
            switch (logRecord.State)
            {
                case OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED:
                    return LoggingStrings.Pending;

                case OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED:
                    return LoggingStrings.Success;

                case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE:
                case OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE:
                    try
                    {
                        var logEntry = logRecord.GetExecutionLog().FirstErrorEntry;
                        if (logEntry != null)
                            return logEntry.Message;
                    }
                    catch (Exception)
                    {
                        // GetExecutionLog may throw an exception. Ignore it as we will return Error below.
                    }
                    return LoggingStrings.Error;
            }
            // Reached for any state not listed above.
            return Strings.NotAvailable;
        }

        /// <summary>
        /// Reads every setting into locals first, then swaps them in under settingSyncRoot, so
        /// readers never see a half-updated set.
        /// </summary>
        private void UpdateSettings()
        {
            var serviceLog = BindToServiceLog();
            var enabled = serviceLog.Enabled;
            // Computed from local time now, for example a hold time of 30 gives the current moment
            // minus 30 days.
            var thresholdDate = DateTime.Now.AddDays(-serviceLog.LogHoldTime);
            string[] excludedActionTypes = null;
            try
            {
                excludedActionTypes = AdsiConvert.ToArray<string>(serviceLog.ExcludedActionTypes);
            }
            catch (COMException exception)
            {
                // This error code leaves the list null, which the swap below treats as no
                // exclusions; any other COM error propagates.
                const int notFound = unchecked((int)0x8000500D);
                if (exception.ErrorCode != notFound)
                    throw;
            }

            string[] excludedObjectTypes = null;
            try
            {
                excludedObjectTypes = AdsiConvert.ToArray<string>(serviceLog.ExcludedTargetObjectTypes);
            }
            catch (COMException exception)
            {
                const int notFound = unchecked((int)0x8000500D);
                if (exception.ErrorCode != notFound)
                    throw;
            }

            IADsPropertyList propertyList = (IADsPropertyList)serviceLog;

            SyslogParameters syslogParams = null;
            // Load returns null when no server is configured, which also leaves syslog off.
            if (serviceLog.SyslogOutputEnabled)
            {
                syslogParams = SyslogParameters.Load(propertyList);
            }

            CultureInfo cultureInfo = null;
            var cultureName = AdsiHelper.GetAttributeValue<string>(propertyList, "adm-CultureName", null);
            // An empty name selects DefaultCulture. An unchanged name leaves the local null so the
            // current culture is kept. An invalid name is logged and the current culture is also
            // kept.
            if (string.IsNullOrEmpty(cultureName))
            {
                cultureInfo = DefaultCulture;
            }
            else if (this.cultureInfo == null || this.cultureInfo.Name != cultureName)
            {
                try
                {
                    cultureInfo = new CultureInfo(cultureName);
                }
                catch (Exception exception)
                {
                    Logger.Log(1710, new LogMessageOptions { Exception = exception });
                }
            }

            lock (settingSyncRoot)
            {
                this.enabled = enabled;
                this.thresholdDate = thresholdDate;

                // Cleared before refilling so entries removed from the configuration stop
                // applying.
                this.excludedActionTypes.Clear();
                if (excludedActionTypes != null)
                    this.excludedActionTypes.UnionWith(excludedActionTypes);

                this.excludedObjectTypes.Clear();
                if (excludedObjectTypes != null)
                    this.excludedObjectTypes.UnionWith(excludedObjectTypes);

                this.syslogParams = syslogParams;

                // Null here means keep the existing culture.
                this.cultureInfo = cultureInfo ?? this.cultureInfo;
            }
        }

        /// <summary>
        /// Writes the initial culture onto the container; nothing is written when the name is
        /// empty.
        /// </summary>
        private static void SetInitialCulture(InitializationContext context)
        {
            string culture = GetInitialCulture(context);
            if (culture.IsNullOrEmpty())
                return;
            
            var serviceLog = (IAdmServiceLog)AdmObjectBinder.BindToObject(BackendInfo.GetContainerPath("ServiceLog"), null, false, null);
            serviceLog.CultureName = culture;
            ((IADs)serviceLog).SetInfo();
		}

        /// <summary>
        /// Uses the context's initialization culture, or the installed UI culture when the context
        /// or its culture is null.
        /// </summary>
        private static string GetInitialCulture(InitializationContext context)
        {
            if (context?.InitializationCulture == null)
            {
                return CultureInfo.InstalledUICulture.Name;
            }

            return context.InitializationCulture.Name;
        }

        /// <summary>
        /// Reloads settings and re-arms the one-shot timer in finally, so a failed reload is logged
        /// and retried on the next interval.
        /// </summary>
        private void UpdateSettingsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (updateSettingTimerSyncRoot)
            {
                try
                {
                    if (shuttingDown)
                        return;

                    UpdateSettings();
                }
                catch (Exception exception)
                {
                    Logger.Log(1711, new LogMessageOptions { Exception = exception });
                }
                finally
                {
                    if (!shuttingDown)
                    {
                        updateSettingsTimer.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Same re-arming pattern for the database cleanup timer.
        /// </summary>
        private void CleanDbTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (cleanDbTimerSyncRoot)
            {
                try
                {
                    if (shuttingDown)
                        return;

                    CleanDatabase();
                }
                catch (Exception exception)
                {
                    Logger.Log(1712, new LogMessageOptions { Exception = exception });
                }
                finally
                {
                    if (!shuttingDown)
                    {
                        cleanDbTimer.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Commands entering at the Executed stage are added to the ignore set, and Preprocess and
        /// Postprocess skip those ids.
        /// </summary>
        private void PipelineProcessor_CommandEntered(object sender, CommandEventArgs e)
        {
            if (e.Command.ExecutionStage != CommandExecutionStage.Executed)
                return;

            lock (processCommandSyncRoot)
            {
                commandsToIgnore.Add(e.Command.Id);
            }
        }

        /// <summary>
        /// Removes the id when the command leaves, so the set does not grow; removing an absent id
        /// does nothing.
        /// </summary>
        private void PipelineProcessor_CommandQuit(object sender, CommandEventArgs e)
        {
            lock (processCommandSyncRoot)
            {
                commandsToIgnore.Remove(e.Command.Id);
            }
        }

        /// <summary>
        /// Runs on the event's thread, outside the timer lock, so it can overlap a timer-driven
        /// reload.
        /// </summary>
        private void AdmServiceLog_SettingsChanged(object sender, EventArgs e)
        {
            UpdateSettings();
        }

        /// <summary>
        /// Background flusher that calls SaveLogRecordsToDb with None on each wake-up until Stop is
        /// called.
        /// </summary>
        private class SavingThread
        {
            private readonly Thread thread;
            private readonly LoggingCommandProcessor log;
            private readonly int flushInterval;
            private bool interrupted;

            private readonly object syncRoot = new object();

            public SavingThread(LoggingCommandProcessor log, int flushInterval)
            {
                this.log = log;
                this.flushInterval = flushInterval;
                // A lowest-priority thread left as a foreground thread by default, which Shutdown
                // stops and waits for.
                thread = new Thread(Run) { Priority = ThreadPriority.Lowest };
                thread.Start();
            }

            public ThreadState ThreadState
            {
                get { return thread.ThreadState; }
            }

            private void Run()
            {
                while (!interrupted)
                {
                    lock (syncRoot)
                    {
                        // Wait releases syncRoot and returns after the interval or earlier when
                        // Stop pulses it.
                        Monitor.Wait(syncRoot, flushInterval);
                    }

                    // Checked again after waking so Stop does not trigger an extra flush here;
                    // Shutdown performs the final one.
                    if (interrupted)
                        return;

                    log.SaveLogRecordsToDb(SaveLogRecordsOptions.None);
                }
            }

            /// <summary>
            /// Sets the flag and pulses under the same lock; if Run is not waiting at that moment,
            /// its loop check sees the flag instead.
            /// </summary>
            public void Stop()
            {
                lock (syncRoot)
                {
                    interrupted = true;
                    Monitor.Pulse(syncRoot);
                }
            }
        }

        /// <summary>
        /// Immutable set of syslog settings that a flush reads as a single object.
        /// </summary>
        private class SyslogParameters
        {
            private readonly SyslogClientParameters clientParameters;

            private readonly int facility;
            private readonly int? severity;
            private readonly string hostname;
            private readonly string tag;

            private SyslogParameters(SyslogClientParameters clientParameters, int facility, int? severity, string hostname, string tag)
            {
                this.clientParameters = clientParameters;
                this.facility = facility;
                this.severity = severity;
                this.hostname = hostname;
                this.tag = tag;
            }

            public SyslogClientParameters ClientParameters
            {
                get { return clientParameters; }
            }

            public int Facility
            {
                get { return facility; }
            }

            public int? Severity
            {
                get { return severity; }
            }

            public string Hostname
            {
                get { return hostname; }
            }

            public string Tag
            {
                get { return tag; }
            }

            /// <summary>
            /// Returns null when no server is configured. Only the first server is used, a missing
            /// size limit reads as 0, a missing encoding means UTF-8 and a missing facility means
            /// user. An unknown encoding name makes GetEncoding throw, which fails the settings
            /// reload.
            /// </summary>
            public static SyslogParameters Load(IADsPropertyList serviceLogPropertyList)
            {
                string[] servers = AdsiHelper.GetAttributeValues<string>(serviceLogPropertyList, "adm-ServiceLogSyslogServer");
                if (servers == null || servers.Length == 0)
                    return null;

                int sizeLimit = AdsiHelper.GetAttributeValue<int>(serviceLogPropertyList, "adm-ServiceLogSyslogMessageSizeLimit", 0);
                string encodingName = AdsiHelper.GetAttributeValue<string>(serviceLogPropertyList, "adm-ServiceLogSyslogMessageEncoding", null);
                Encoding encoding = string.IsNullOrEmpty(encodingName) ? Encoding.UTF8 : Encoding.GetEncoding(encodingName);
                var clientParams = new SyslogClientParameters(SyslogEndpoint.Parse(servers[0]), sizeLimit, encoding);

                int facility = AdsiHelper.GetAttributeValue<int>(serviceLogPropertyList, "adm-ServiceLogSyslogMessageFacility", SyslogFacilities.User);
                // Null severity means each record's state decides it in SendSyslog.
                int? severity = AdsiHelper.GetAttributeValue<int?>(serviceLogPropertyList, "adm-ServiceLogSyslogMessageSeverity", null);

                string hostname = Environment.MachineName;
                string tag = AdsiHelper.GetAttributeValue<string>(serviceLogPropertyList, "adm-ServiceLogSyslogMessageTag", null);

                return new SyslogParameters(clientParams, facility, severity, hostname, tag);
            }
        }

        /// <summary>
        /// Bit flags tested with a mask in SaveLogRecordsToDb; None gives the periodic flush and
        /// the other value gives a full flush.
        /// </summary>
        [Flags]
        private enum SaveLogRecordsOptions
        {
            None = 0,
            SaveAllConfigurationObjectModifications = 1 << 0
        }
    }
}
