/*
 * Tracks commands in the pipeline's command queue so that each command's execution log reaches the
 * right place. A synchronous command's log is copied into the sub-entries of an entry in its
 * parent command's log, and an asynchronous command's outcome is written as one service log
 * message when it quits. Two dictionaries keyed by command id hold the registrations. The
 * constructor fills them from a stored object, then subscribes to three static PipelineProcessor
 * events, and Dispose unsubscribes and writes them back. The insertion handler passes a sync
 * registration on to commands inserted after a registered one, the pre-quit handler copies logs up
 * the parent chain, and the post-quit handler drops a registration once its command has left the
 * queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop;
using Daldalio.Serialization.Formatters.Binary;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.CommandPipeline
{
    /// <summary>
    ///  hse class implements an execution log manager. The log manager:
    /// Registers synchronously executed commands and updates these commands execution logs to make
    ///  entries containing sub-entries belonging to the command.
    /// Registers asynchronously executed commands and writes (updates) messages to the Admin Service
    ///  log.
    /// </summary>
    /// <remarks>
    /// You must call the <see cref="ExecutionLogManager.RegisterSyncCommand(ICommand,ICommand,AdmExecutionLogEntry)"/>
    ///  or <see cref="ExecutionLogManager.RegisterAsyncCommand"/> method every time you insert a new command into the
    ///  <see cref="CommandQueue"/>.
    /// This class is NOT designed to be inherited.
    /// </remarks>
    public sealed class ExecutionLogManager : IDisposable
    {
        /// <summary>
        /// RDN of the child object under mangerParentContainer that holds the binary-serialized
        /// state. The state is read from it in the constructor and written back in Dispose.
        /// </summary>
        private readonly string managerStorageObjectRdn;
        private readonly IAdmObject mangerParentContainer;
        /// <summary>
        /// Keyed by the id of a synchronous command. The value holds the parent command's id and
        /// the parent's log entry whose SubEntries receive this command's log. The dictionary is
        /// also its own lock object, and Dictionary.Add throws on an id that is already present.
        /// </summary>
        private readonly Dictionary<Guid, SyncCommandExecutionInfo> syncCommandInfos;
        /// <summary>
        /// Keyed by the id of an asynchronous command and holding the display name of the object
        /// that triggered it. The entry is removed once its message has been logged. This
        /// dictionary is also its own lock object.
        /// </summary>
        private readonly Dictionary<Guid, AsyncCommandExecutionInfo> asyncCommandInfos;

        /// <summary>
        /// Instantiates an <see cref="ExecutionLogManager"/> object.
        /// </summary>
        /// <param name="storageObjectRdn">RDN of the storage object which is used for restoring log manager's and
        /// commands' state when the log manager will be constructed.
        /// </param>
        /// <param name="parentContainer">Parent container of the storage object.</param>
        /// <remarks>
        /// This constructor registers the log manager as a command queue and pipeline processor handler.
        /// The <see cref="Dispose"/> method must be invoked to unregister the handler.
        /// </remarks>
        public ExecutionLogManager(string storageObjectRdn, IAdmObject parentContainer)
        {
            this.managerStorageObjectRdn = storageObjectRdn;
            this.mangerParentContainer = parentContainer;
            syncCommandInfos = new Dictionary<Guid, SyncCommandExecutionInfo>();
            asyncCommandInfos = new Dictionary<Guid, AsyncCommandExecutionInfo>();

            // Restoring runs before the event subscriptions, so saved registrations are present
            // before any handler can fire. It uses the binary format and keeps the object, because
            // Dispose rewrites the same object. If the object does not exist, GetStorageObject
            // creates one holding an empty state.
            RestoreState(managerStorageObjectRdn, mangerParentContainer, false, false);

            // The events are static, so these subscriptions keep this instance reachable until
            // Dispose removes them.
            PipelineProcessor.NewCommandInserted += OnNewCommandInserted;
            PipelineProcessor.PreCommandQuit += OnCommandQuit;
            PipelineProcessor.PostCommandQuit += OnPostCommandQuit;
        }

        /// <summary>
        /// If you create an instance of the class you must invoke this method after finishing using the object.
        /// </summary>
        public void Dispose()
        {
            PipelineProcessor.NewCommandInserted -= OnNewCommandInserted;
            PipelineProcessor.PreCommandQuit -= OnCommandQuit;
            PipelineProcessor.PostCommandQuit -= OnPostCommandQuit;

            // State is saved after the handlers are detached, so pipeline events no longer change
            // the registrations while they are being copied.
            StoreState(BuildState(), managerStorageObjectRdn, mangerParentContainer, false);
        }

        /// <summary>
        /// Creates a patch, which consists of registered commands with ids specified in 
        /// collection <paramref name="commandIds"/>. The patch is stored in admin config database inside object
        /// <paramref name="parentContainer"/> with RDN <paramref name="patchStorageObjectRdn"/>. Patch must be
        /// deleted when it is successfully applied by calling <see cref="ApplyAndDeletePatch"/> method.
        /// </summary>
        /// <param name="commandIds">Collection of ids of registered commands any new changes made to commands with 
        /// those id will be discarded.</param>
        /// <param name="patchStorageObjectRdn">RDN of AdmObject where the patch will be stored. <seealso cref="ApplyAndDeletePatch"/>.</param>
        /// <param name="patchParentContainer">Parent container for object <paramref name="patchStorageObjectRdn"/> where this patch will be stored. <seealso cref="ApplyAndDeletePatch"/>.</param>
        public void CreatePatch(IList<Guid> commandIds, string patchStorageObjectRdn, IAdmObject patchParentContainer)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(commandIds, "commandIds");
            ExceptionHelper.ThrowIfNullOrEmpty(patchStorageObjectRdn, "patchStorageObjectRdn");
            ExceptionHelper.ThrowIfNull(patchParentContainer, "patchParentContainer");

            // BuildStateForPatch also removes the chosen ids from the live dictionaries, so from
            // here on those commands are tracked only in the patch. Ids that are not registered
            // are skipped without error. The patch is written in XML form.
            ExecutionLogManagerState state = BuildStateForPatch(commandIds);
            ExecutionLogManagerStatePersister.StoreManagerState(state, patchStorageObjectRdn, patchParentContainer, true);
        }

        /// <summary>
        /// Applies previously created patch. <seealso cref="CreatePatch"/>.
        /// </summary>
        /// <param name="patchStorageObjectRdn">RDN of object where patch data is stored.</param>
        /// <param name="patchParentContainer">Parent container of object <paramref name="patchStorageObjectRdn"/> where patch data is stored.</param>
        public void ApplyAndDeletePatch(string patchStorageObjectRdn, IAdmObject patchParentContainer)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(patchStorageObjectRdn, "patchStorageObjectRdn");
            ExceptionHelper.ThrowIfNull(patchParentContainer, "patchParentContainer");

            // The patch is read as XML and its object is deleted after reading. Its records are
            // added to the current dictionaries, so an id that is already registered makes
            // Dictionary.Add throw.
            RestoreState(patchStorageObjectRdn, patchParentContainer, true, true);
        }

        /// <summary>
        /// Registers a synchronously executed command.
        /// </summary>
        /// <param name="command">A command to register.</param>
        /// <param name="parentCommand">A command's parent command (the command during execution of which the command was inserted
        /// into the queue).</param>
        /// <param name="logEntryToUpdate">An execution log entry (<see cref="AdmExecutionLogEntry"/>) of the <paramref name="parentCommand"/>
        /// command to update.</param>
        public void RegisterSyncCommand(ICommand command, ICommand parentCommand, AdmExecutionLogEntry logEntryToUpdate)
        {
            ExceptionHelper.ThrowIfNull(command, "command");
            ExceptionHelper.ThrowIfNull(parentCommand, "parentCommand");
            ExceptionHelper.ThrowIfNull(logEntryToUpdate, "logEntryToUpdate");

            // Example: parent P, while executing, inserts command C and passes its log entry E.
            // Then syncCommandInfos[C.Id] becomes (P.Id, E), and when C quits, C's ExecutionLog is
            // merged into E.SubEntries.
            SyncCommandExecutionInfo executionInfo =
                new SyncCommandExecutionInfo(parentCommand.Id, logEntryToUpdate);
            lock (syncCommandInfos)
            {
                // Registering the same command id twice throws ArgumentException from
                // Dictionary.Add.
                syncCommandInfos.Add(command.Id, executionInfo);
            }
        }

        /// <summary>
        /// Registers an asynchronously executed command.
        /// </summary>
        /// <param name="command">A command to register.</param>
        /// <param name="triggeredBy">An <see cref="IAdmTop"/> object which triggered the asynchronous command.</param>
        /// <remarks>
        /// Asynchronous commands (those which belong to a business rule with <b>After Event</b> run type) are executed in a 
        /// separate thread and he execution log manager writes a message to the Admin Service log when such command 
        /// finishes its execution. <paramref name="triggeredBy"/> is a name of the object which was updated and invocation 
        /// of the business rule caused the command insertion into the queue.
        /// </remarks>
        public void RegisterAsyncCommand(ICommand command, IAdmTop triggeredBy)
        {
            ExceptionHelper.ThrowIfNull(command, "command");
            ExceptionHelper.ThrowIfNull(triggeredBy, "triggeredBy");

            // The name is resolved at registration time because only this string is kept for the
            // async command. It is later persisted as BusinessRuleName and reported when the
            // command quits.
            string triggeredByName = ObjectNameHelper.GetConfigObjectNameForErrorMessage((IADs)triggeredBy);
            // A null or empty name is replaced by the not-available text, so the log message
            // always has a value here.
            if (String.IsNullOrEmpty(triggeredByName))
            {
                triggeredByName = Strings.NotAvailable;
            }

            lock (asyncCommandInfos)
            {
                AsyncCommandExecutionInfo executionInfo = new AsyncCommandExecutionInfo(triggeredByName);
                asyncCommandInfos.Add(command.Id, executionInfo);
            }
        }

        /// <summary>
        /// Copies both dictionaries into storage records, each under its own lock. Only the log
        /// entry's Id is kept, because RestoreState finds the live entry again by searching the
        /// parent command's log for that id.
        /// </summary>
        private ExecutionLogManagerState BuildState()
        {
            List<SyncCommandStorageData> syncCommandsStorageData = new List<SyncCommandStorageData>();

            lock (syncCommandInfos)
            {
                foreach (KeyValuePair<Guid, SyncCommandExecutionInfo> pair in syncCommandInfos)
                {
                    Guid commandId = pair.Key;
                    SyncCommandExecutionInfo executionInfo = pair.Value;
                    SyncCommandStorageData tempStorageData = new SyncCommandStorageData(
                        commandId,
                        executionInfo.ParentCommandId,
                        executionInfo.LogEntryToUpdate.Id);
                    syncCommandsStorageData.Add(tempStorageData);
                }
            }

            List<AsyncCommandStorageData> asyncCommandsStorageData = new List<AsyncCommandStorageData>();

            lock (asyncCommandInfos)
            {
                foreach (KeyValuePair<Guid, AsyncCommandExecutionInfo> pair in asyncCommandInfos)
                {
                    Guid commandId = pair.Key;
                    AsyncCommandExecutionInfo executionInfo = pair.Value;
                    AsyncCommandStorageData tempStorageData = new AsyncCommandStorageData(commandId, executionInfo.TriggeredBy);
                    asyncCommandsStorageData.Add(tempStorageData);
                }
            }

            return new ExecutionLogManagerState(
                syncCommandsStorageData,
                asyncCommandsStorageData);
        }

        /// <summary>
        /// Moves the listed registrations out of the live dictionaries into a state object. Each id
        /// is looked up in the sync dictionary first, and only if it is not found there in the
        /// async one. The locks are taken per id rather than for the whole loop.
        /// </summary>
        private ExecutionLogManagerState BuildStateForPatch(IList<Guid> commandIds)
        {
            List<SyncCommandStorageData> syncCommandsStorageData = new List<SyncCommandStorageData>();
            List<AsyncCommandStorageData> asyncCommandsStorageData = new List<AsyncCommandStorageData>();

            foreach (Guid commandId in commandIds)
            {
                lock (syncCommandInfos)
                {
                    if (syncCommandInfos.TryGetValue(commandId, out SyncCommandExecutionInfo executionInfo))
                    {
                        SyncCommandStorageData tempStorageData = new SyncCommandStorageData(
                            commandId,
                            executionInfo.ParentCommandId,
                            executionInfo.LogEntryToUpdate.Id);
                        syncCommandsStorageData.Add(tempStorageData);

                        // After removal the pipeline handlers no longer update this command's log,
                        // so changes to it are kept only through the patch.
                        syncCommandInfos.Remove(commandId);
                        // An id found among sync commands is not looked up among async ones.
                        continue;
                    }
                }

                lock (asyncCommandInfos)
                {
                    if (asyncCommandInfos.TryGetValue(commandId, out AsyncCommandExecutionInfo executionInfo))
                    {
                        AsyncCommandStorageData tempStorageData = new AsyncCommandStorageData(commandId, executionInfo.TriggeredBy);
                        asyncCommandsStorageData.Add(tempStorageData);

                        asyncCommandInfos.Remove(commandId);
                    }
                }
            }

            return new ExecutionLogManagerState(syncCommandsStorageData, asyncCommandsStorageData);
        }

        private static void StoreState(ExecutionLogManagerState state, string storageObjectRdn, IAdmObject parentContainer, bool needUseXml)
        {
            ExecutionLogManagerStatePersister.StoreManagerState(state, storageObjectRdn, parentContainer, needUseXml);
        }

        /// <summary>
        /// Rebuilds registrations from stored records. A sync record is kept only if the command
        /// and its parent are both still in the queue and the stored entry id is still found in the
        /// parent's log. An async record only needs the command to still exist.
        /// </summary>
        private void RestoreState(string storageObjectRdn, IAdmObject parentContainer, bool removeAfterRestore, bool needUseXml)
        {
            ExecutionLogManagerState state = ExecutionLogManagerStatePersister.RestoreManagerState(
                storageObjectRdn, parentContainer, removeAfterRestore, needUseXml);

            lock (syncCommandInfos)
            {
                foreach (SyncCommandStorageData data in state.SyncCommandsStorageData)
                {
                    try
                    {
                        // The returned command is discarded; the call serves only as an existence
                        // check.
                        PipelineProcessor.CommandQueue.GetCommand(data.CommandId);
                    }
                    catch (COMException comException)
                    {
                        // Only the "no such object" HRESULT built from the Win32 code is taken to
                        // mean the command has left the queue. That record is skipped, and any
                        // other COM error is rethrown.
                        if (comException.ErrorCode == ComHresult.FromWin32((int)ErrorCode.ERROR_DS_NO_SUCH_OBJECT))
                        {
                            continue;
                        }

                        throw;
                    }

                    ICommand parentCommand;
                    try
                    {
                        // The parent is fetched, not just checked, because its log is searched
                        // next.
                        parentCommand = PipelineProcessor.CommandQueue.GetCommand(data.ParentCommandId);
                    }
                    catch (COMException comException)
                    {
                        if (comException.ErrorCode == ComHresult.FromWin32((int)ErrorCode.ERROR_DS_NO_SUCH_OBJECT))
                        {
                            continue;
                        }

                        throw;
                    }

                    // Resolves the stored entry id to a live entry object. If no entry in the
                    // parent's log tree has that id, the record is silently dropped.
                    AdmExecutionLogEntry entryToUpdate = FindExecutionLogEntry(parentCommand, data.LogEntryIdToUpdate);
                    if (entryToUpdate != null)
                    {
                        SyncCommandExecutionInfo executionInfo = new SyncCommandExecutionInfo(
                            data.ParentCommandId,
                            entryToUpdate);

                        syncCommandInfos.Add(data.CommandId, executionInfo);
                    }
                }
            }
            
            lock (asyncCommandInfos)
            {
                foreach (AsyncCommandStorageData data in state.AsyncCommandsStorageData)
                {
                    try
                    {
                        // Async records need only the command itself to exist; the stored name is
                        // reused as is.
                        PipelineProcessor.CommandQueue.GetCommand(data.CommandId);
                    }
                    catch (COMException comException)
                    {
                        if (comException.ErrorCode == ComHresult.FromWin32((int)ErrorCode.ERROR_DS_NO_SUCH_OBJECT))
                        {
                            continue;
                        }

                        throw;
                    }

                    AsyncCommandExecutionInfo executionInfo = new AsyncCommandExecutionInfo(data.BusinessRuleName);
                    asyncCommandInfos.Add(data.CommandId, executionInfo);
                }
            }
        }

        /// <summary>
        /// Depth-first search that checks each top-level entry and then all of its descendants
        /// before moving to the next sibling, returning the first match or null. Example: a log
        /// [A[B, C], D] searched for C visits A, B, C and stops without reaching D.
        /// </summary>
        private static AdmExecutionLogEntry FindExecutionLogEntry(ICommand commandToUpdate, Guid logEntryIdToUpdate)
        {
            foreach (AdmExecutionLogEntry executionLogEntry in commandToUpdate.ExecutionLog)
            {
                if (executionLogEntry.Id == logEntryIdToUpdate)
                {
                    return executionLogEntry;
                }

                AdmExecutionLogEntry entryFoundInSubentries = FindExecutionLogEntry(executionLogEntry, logEntryIdToUpdate);
                if (entryFoundInSubentries != null)
                {
                    return entryFoundInSubentries;
                }
            }

            return null;
        }

        /// <summary>
        /// Same depth-first search applied to a sub-entry collection, recursing into each entry's
        /// own SubEntries.
        /// </summary>
        private static AdmExecutionLogEntry FindExecutionLogEntry(AdmExecutionLogEntry parentEntry, Guid logEntryIdToUpdate)
        {
            foreach (AdmExecutionLogEntry executionLogEntry in parentEntry.SubEntries)
            {
                if (executionLogEntry.Id == logEntryIdToUpdate)
                {
                    return executionLogEntry;
                }

                AdmExecutionLogEntry entryFoundInSubentries = FindExecutionLogEntry(executionLogEntry, logEntryIdToUpdate);
                if (entryFoundInSubentries != null)
                {
                    return entryFoundInSubentries;
                }
            }

            return null;
        }

        /// <summary>
        /// A command inserted after a registered sync command inherits that command's parent id and
        /// log entry, so its log lands in the same entry. Example: C is registered as (P, E) and D
        /// is inserted after C, so D is registered as (P, E).
        /// </summary>
        private void OnNewCommandInserted(object sender, CommandInsertedEventArgs args)
        {
            ExceptionHelper.ThrowIfNull(args, "args");

            // Insertions without an anchor command, or with a null new command, are ignored.
            if (args.NewCommand == null || args.InsertedAfterCommand == null)
            {
                return;
            }

            lock (syncCommandInfos)
            {
                // If the anchor command has no sync registration, nothing is recorded for the new
                // command.
                if (!syncCommandInfos.TryGetValue(args.InsertedAfterCommand.Id, out SyncCommandExecutionInfo syncCommandInfo))
                {
                    return;
                }

                Guid newCommandId = args.NewCommand.Id;
                SyncCommandExecutionInfo newCommandInfo = new SyncCommandExecutionInfo(
                    syncCommandInfo.ParentCommandId, syncCommandInfo.LogEntryToUpdate);

                // Throws if the new command's id is already registered.
                syncCommandInfos.Add(newCommandId, newCommandInfo);
            }
        }

        /// <summary>
        /// A command registered as async is handled only as async. The async lookup's lock is
        /// released before processing, because ProcessAsyncCommandQuit takes that lock again to
        /// remove the entry.
        /// </summary>
        private void OnCommandQuit(object sender, CommandEventArgs args)
        {
            ICommand command = args.Command;

            bool isAsyncCommand;
            AsyncCommandExecutionInfo asyncCommandInfo;
            lock (asyncCommandInfos)
            {
                isAsyncCommand = asyncCommandInfos.TryGetValue(command.Id, out asyncCommandInfo);
            }

            if (isAsyncCommand)
            {
                ProcessAsyncCommandQuit(command, asyncCommandInfo);
                return;
            }

            // Sync processing runs while this lock is held. ProcessSyncCommandQuit and the helpers
            // it calls lock the same object again, which works because Monitor locks are reentrant
            // on the same thread.
            lock (syncCommandInfos)
            {
                if (syncCommandInfos.TryGetValue(command.Id, out SyncCommandExecutionInfo syncCommandInfo))
                {
                    ProcessSyncCommandQuit(command, syncCommandInfo);
                }
            }
        }

        /// <summary>
        /// Runs after the pre-quit processing. The registration is dropped only if the command is
        /// no longer in the queue, so a command still queued, for example one that is suspended,
        /// keeps its registration for a later quit.
        /// </summary>
        private void OnPostCommandQuit(object sender, CommandEventArgs args)
        {
            ICommand command = args.Command;

            lock (syncCommandInfos)
            {
                if (syncCommandInfos.ContainsKey(command.Id))
                {
                    // ProcessSyncPostCommandQuit takes no lock of its own and depends on the lock
                    // held here.
                    ProcessSyncPostCommandQuit(command);
                }
            }
        }

        /// <summary>
        /// Maps the command state to a result text. Completed means success, suspended means
        /// suspended, and waiting or failed-no-continue means failed. Any other state is formatted
        /// into the unexpected-state template with its value.
        /// </summary>
        private void ProcessAsyncCommandQuit(ICommand command, AsyncCommandExecutionInfo executionInfo)
        {
            string commandResultMessage;
            if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED)
            {
                commandResultMessage = Strings.AsyncCommandExecutedLogSuccessfullyPerformed;
            }
            else if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED)
            {
                commandResultMessage = Strings.AsyncCommandExecutedLogSuspended;
            }
            else if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_WAITING
                || command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE)
            {
                commandResultMessage = Strings.AsyncCommandExecutedLogFailed;
            }
            else
            {
                commandResultMessage = String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.AsyncCommandExecutedLogUnexpectedCommandStateTemplate,
                    command.State);
            }

            // The client name falls back in steps: the not-available text when there is no client
            // context, the SID string when the access token has no user object, and otherwise the
            // user's formatted name.
            string clientName;
            if (command.ClientContext == null)
            {
                clientName = Strings.NotAvailable;
            }
            else
            {
                IAdmObject clientUser = command.ClientContext.AccessToken.GetUser();
                if (clientUser == null)
                {
                    clientName = command.ClientContext.AccessToken.UserSid.ToString();
                }
                else
                {
                    clientName = ObjectNameHelper.GetObjectNameForErrorMessage((IADs)clientUser);
                }
            }

            string executionLog = command.ExecutionLog.ToString();

            // The values are passed positionally to the message template, so reordering the array
            // changes which value fills which placeholder.
            Logger.Log(
                LogMessagesService.AsyncCommandExecutedLogMsgTemplate,
                new object[]
                    {
                        commandResultMessage,
                        command,
                        command.Id,
                        executionInfo.TriggeredBy,
                        clientName,
                        executionLog
                    },
                null,
                this);

            // The registration is removed only after the message is logged, so a later quit of the
            // same id is not reported again.
            lock (asyncCommandInfos)
            {
                asyncCommandInfos.Remove(command.Id);
            }
        }

        /// <summary>
        /// Merges the command's log into its parent's entry. The parent chain and waiting commands
        /// are updated only when the command failed with no continuation, or when it is an
        /// approval-request action suspended for approval. Example: C has parent P, and P has
        /// parent Q; if C fails, the commands waiting on C are merged and removed, then P is merged
        /// and removed along with its waiting commands, then Q, stopping at the first unregistered
        /// id.
        /// </summary>
        private void ProcessSyncCommandQuit(ICommand command, SyncCommandExecutionInfo syncCommandExecutionInfo)
        {
            lock (syncCommandInfos)
            {
                UpdateSyncCommandLog(command, syncCommandExecutionInfo);

                // False only for an approval request that is suspended. In that case the
                // registrations up the chain are kept, so a later quit of the same command still
                // finds them.
                bool needRemoveParentCommand = !(command.Action is IAdmApprovalRequestInfoAction
                    && command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED);
                bool needUpdateSyncParentCommands = command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE
                    || !needRemoveParentCommand;

                
                if (needUpdateSyncParentCommands)
                {
                    UpdateWaitingCommands(command, needRemoveParentCommand);
                    
                    Guid parentCommandId = syncCommandExecutionInfo.ParentCommandId;
                    // Climbs the chain through registered parents only. It stops at the first
                    // parent id with no sync registration, such as a top-level command that was
                    // never registered.
                    while (syncCommandInfos.TryGetValue(parentCommandId, out SyncCommandExecutionInfo parentCommandExecutionInfo))
                    {
                        // The parent must still be in the queue. Unlike RestoreState, no COM error
                        // is caught here.
                        ICommand parentCommand = PipelineProcessor.CommandQueue.GetCommand(
                            parentCommandId);

                        UpdateSyncCommandLog(parentCommand, parentCommandExecutionInfo);

                        if (needRemoveParentCommand)
                        {
                            syncCommandInfos.Remove(parentCommand.Id);
                        }

                        UpdateWaitingCommands(parentCommand, needRemoveParentCommand);
                        
                        parentCommandId = parentCommandExecutionInfo.ParentCommandId;
                    }                    
                }
            }
        }

        /// <summary>
        /// Called with syncCommandInfos already locked. It removes the registration once the queue
        /// no longer contains the command.
        /// </summary>
        private void ProcessSyncPostCommandQuit(ICommand command)
        {
            if (!PipelineProcessor.CommandQueue.Contains(command.Id))
            {
                syncCommandInfos.Remove(command.Id);
            }
        }
        
        /// <summary>
        /// Updates log for all sync commands, waiting for <paramref name="command"/> to complete.
        /// This is necessary for suspended/failed commands by which other commands are dependent.
        /// If command has failed, dependent commands are also marked as failed, and if not - the 
        /// original failure reason is saved.
        /// <see cref="ProcessSyncCommandQuit"/>.
        /// </summary>
        /// <param name="needToRemoveCommand">Indicates whether waiting commands should be removed
        /// (or not) from the sync command infos collection. Set to <c>false</c> if command was suspended
        /// due to awaiting approval.</param>
        private void UpdateWaitingCommands(ICommand command, bool needToRemoveCommand)
        {
            //due to known bug in COMStubs, the property value returned by Adaxes.dll
            // is cached, and this might cause an exception about the collection modification
            IList<ICommand> waitingCommands = PipelineProcessor.CommandQueue.GetWaitingCommands(command.Id);
            // Returns early on both a null and an empty list.
            if (waitingCommands.IsNullOrEmpty())
            {
                return;
            }

            lock (syncCommandInfos)
            {
                for (int i = 0; i < waitingCommands.Count; i++)
                {
                    ICommand waitingCommand = waitingCommands[i];
                    // Only waiting commands that have their own sync registration are merged; the
                    // others are left untouched.
                    if (syncCommandInfos.TryGetValue(waitingCommand.Id, out SyncCommandExecutionInfo commandExecutionInfo))
                    {
                        UpdateSyncCommandLog(waitingCommand, commandExecutionInfo);
                        if (needToRemoveCommand)
                        {
                            syncCommandInfos.Remove(waitingCommand.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges the command's current log into the sub-entries of its recorded entry. A null
        /// entry does nothing.
        /// </summary>
        private static void UpdateSyncCommandLog(ICommand command, SyncCommandExecutionInfo syncCommandExecutionInfo)
        {
            AdmExecutionLogEntry entryToUpdate = syncCommandExecutionInfo.LogEntryToUpdate;
            if (entryToUpdate != null)
            {
                //fix for possibly collection modification by COMStubs
                CopyExecutionLog(command.ExecutionLog, entryToUpdate.SubEntries);
            }
        }

        /// <summary>
        /// Merges source into target by entry id. A target entry whose id appears in source is
        /// replaced in place by the source entry, target-only entries stay where they are, and
        /// unmatched source entries are appended in source order. Example: target [X, A'] and
        /// source [A, B] give [X, A, B]. An empty source leaves target unchanged.
        /// </summary>
        private static void CopyExecutionLog(IAdmExecutionLogEntryCollection sourceCollection, IAdmExecutionLogEntryCollection targetCollection)
        {
            if (sourceCollection.Count == 0)
            {
                return;
            }

            //fix for possible log entries done by AccessTokenAdmin and replaced by dereferenced ones
            Dictionary<Guid, AdmExecutionLogEntry> sourceCollectionByID = new Dictionary<Guid, AdmExecutionLogEntry>();
            foreach (AdmExecutionLogEntry entry in sourceCollection)
            {
                // Duplicate ids within the source collection make Dictionary.Add throw.
                sourceCollectionByID.Add(entry.Id, entry);
            }

            // Records which source entries already took a target position, so they are not
            // appended a second time below.
            HashSet<Guid> alreadyProcessedEntryIds = new HashSet<Guid>();
            List<AdmExecutionLogEntry> orderedItemsInTargetCollection = new List<AdmExecutionLogEntry>();
            foreach (AdmExecutionLogEntry entry in targetCollection)
            {
                if (sourceCollectionByID.TryGetValue(entry.Id, out AdmExecutionLogEntry sourceEntry))
                {
                    orderedItemsInTargetCollection.Add(sourceEntry);
                    alreadyProcessedEntryIds.Add(entry.Id);
                }
                else
                {
                    orderedItemsInTargetCollection.Add(entry);
                }
            }

            // The target is cleared and refilled rather than edited in place, which keeps the
            // original target order while swapping in the source versions.
            targetCollection.Clear();

            foreach (AdmExecutionLogEntry entry in orderedItemsInTargetCollection)
            {
                targetCollection.Add(entry);
            }

            // Source entries with no counterpart in the target are appended after the existing
            // ones.
            foreach (AdmExecutionLogEntry sourceEntry in sourceCollection)
            {
                if (!alreadyProcessedEntryIds.Contains(sourceEntry.Id))
                {
                    targetCollection.Add(sourceEntry);
                }
            }
        }

        /// <summary>
        /// Immutable pair of parent command id and the parent's log entry that receives this
        /// command's log.
        /// </summary>
        private class SyncCommandExecutionInfo
        {
            private readonly Guid parentCommandId;
            private readonly AdmExecutionLogEntry logEntryToUpdate;

            public SyncCommandExecutionInfo(Guid parentCommandId, AdmExecutionLogEntry logEntryToUpdate)
            {
                this.parentCommandId = parentCommandId;
                this.logEntryToUpdate = logEntryToUpdate;
            }

            public Guid ParentCommandId
            {
                get
                {
                    return parentCommandId;
                }
            }

            public AdmExecutionLogEntry LogEntryToUpdate
            {
                get
                {
                    return logEntryToUpdate;
                }
            }
        }

        /// <summary>
        /// Immutable holder for the triggering object's display name used in the async log message.
        /// </summary>
        private class AsyncCommandExecutionInfo
        {
            private readonly string triggeredBy;

            public AsyncCommandExecutionInfo(string triggeredBy)
            {
                this.triggeredBy = triggeredBy;
            }

            public string TriggeredBy
            {
                get
                {
                    return triggeredBy;
                }
            }
        }

        /// <summary>
        /// Saves and loads the manager state as a byte array in one attribute of a child object
        /// under a given container. The child object is created on first use.
        /// </summary>
        private static class ExecutionLogManagerStatePersister
        {
            /// <summary>
            /// Attribute that holds the serialized bytes and class name used when the storage
            /// object is created.
            /// </summary>
            private const string SerializedDataAttribute = "adm-SerializedData";
            private const string StorageObjectClassName = "adm-SerializedObject";

            public static void StoreManagerState(ExecutionLogManagerState state, string storageObjectRdn,
                IAdmObject parentContainer, bool needUseXml)
            {
                // Serialized before binding, so a serialization failure leaves the storage object
                // untouched.
                byte[] serializedState = SerializeState(state, needUseXml);

                IADs storageObject =
                    (IADs)GetStorageObject(storageObjectRdn, parentContainer, needUseXml);
                // In ADSI, Put only stages the value in the property cache, and SetInfo commits it
                // to the directory.
                storageObject.Put(SerializedDataAttribute, serializedState);
                storageObject.SetInfo();
            }

            public static ExecutionLogManagerState RestoreManagerState(
                string storageObjectRdn,
                IAdmObject parentContainer,
                bool removeAfterRestore,
                bool needUseXml)
            {
                IAdmObject storageObject =
                    GetStorageObject(storageObjectRdn, parentContainer, needUseXml);
                
                // Null means the attribute has no value, and the method then returns null.
                byte[] serializedState = AdsiHelper.GetAttributeValue<byte[]>(
                    storageObject, SerializedDataAttribute, null, false);

                if (serializedState == null)
                {
                    return null;
                }

                // Deletion happens only after deserializing succeeded, so a failure leaves the
                // stored object in place.
                ExecutionLogManagerState state = DeserializeState(serializedState, needUseXml);
                if (removeAfterRestore)
                {
                    ((IADsDeleteOps)storageObject).DeleteObject((ADM_DELETEOBJECTFLAGS_ENUM)2);
                }

                return state;
            }


            /// <summary>
            /// Binds to the child at the parent's path plus the RDN. A "no such object" error
            /// creates the child, and any other failure is wrapped in InitializationException. An
            /// exception thrown by CreateStorageObject inside the catch block is not caught by the
            /// catch clause that follows, so it propagates unchanged.
            /// </summary>
            private static IAdmObject GetStorageObject(string storageObjectRdn, IAdmObject parentContainer, bool needUseXml)
            {
                try
                {
                    // The parent's path is taken from its pipelined form, and the child path is
                    // built from it.
                    AdsPath parentPath = AdsiHelper.GetPipelined(parentContainer, false).ObjectInfo.Path;

                    return AdmObjectBinder.BindToObject(parentPath.CreateChildPath(storageObjectRdn), null, false);
                }
                catch (COMException comException)
                {
                    if (comException.ErrorCode == ComHresult.FromWin32((int)ErrorCode.ERROR_DS_NO_SUCH_OBJECT))
                    {
                        return CreateStorageObject(storageObjectRdn, parentContainer, needUseXml);
                    }

                    string storageObjectName = FormattedMessageUtils.EncloseConfigObjectName(storageObjectRdn);

                    throw new InitializationException(String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorFailedToCheckContainerExistanceTemplate,
                        storageObjectName), comException);
                }
                catch (Exception ex)
                {
                    string storageObjectName = FormattedMessageUtils.EncloseConfigObjectName(storageObjectRdn);

                    throw new InitializationException(String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorFailedToCheckContainerExistanceTemplate,
                        storageObjectName), ex);
                }
            }

            /// <summary>
            /// Creates the child object with the storage class and RDN, writes an empty state in
            /// the requested format and commits it. Restoring from a freshly created object
            /// therefore yields no registrations. Any failure is wrapped in
            /// InitializationException.
            /// </summary>
            private static IAdmObject CreateStorageObject(
                string storageObjectRdn, IAdmObject parentContainer, bool needUseXml)
            {
                try
                {
                    IAdmObject newObject =
                        (IAdmObject)((IADsContainer)parentContainer).Create(
                            StorageObjectClassName, storageObjectRdn);

                    byte[] serializedState = SerializeState(
                        new ExecutionLogManagerState(
                        new List<SyncCommandStorageData>(), new List<AsyncCommandStorageData>()), needUseXml);

                    ((IADs)newObject).Put(SerializedDataAttribute, serializedState);

                    ((IADs)newObject).SetInfo();

                    return newObject;
                }
                catch (Exception ex)
                {
                    string storageObjectName = FormattedMessageUtils.EncloseConfigObjectName(storageObjectRdn);

                    throw new InitializationException(String.Format(System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorFailedToCreateCommandQueueContainerTemplate,
                        storageObjectName), ex);
                }
            }

            /// <summary>
            /// The XML form is the serializer's text encoded as UTF-8; otherwise the binary
            /// serializer is used. The same flag must be used when reading, because the two formats
            /// are not interchangeable.
            /// </summary>
            private static byte[] SerializeState(ExecutionLogManagerState state, bool needUseXml)
            {
                if (needUseXml)
                {
                    string xml = XmlSerializationHelper.SerializeObjectByXmlSerializer(state, true, true);
                    return System.Text.Encoding.UTF8.GetBytes(xml);
                }

                return BinarySerializer.Serialize(state);
            }

            /// <summary>
            /// Inverse of SerializeState. The needUseXml value must match the one used when the
            /// data was stored.
            /// </summary>
            private static ExecutionLogManagerState DeserializeState(byte[] rawData, bool needUseXml)
            {
                if (needUseXml)
                {
                    string xml = System.Text.Encoding.UTF8.GetString(rawData);
                    return XmlSerializationHelper.DeserializeObjectByXmlSerializer<ExecutionLogManagerState>(xml);
                }

                return BinarySerializer.Deserialize<ExecutionLogManagerState>(rawData);
            }
        }

        /// <summary>
        /// Persisted form of both registration lists, readable by XmlSerializer and by the binary
        /// formatter. The parameterless constructor starts with empty lists and is the one
        /// XmlSerializer uses.
        /// </summary>
        [Serializable]
        [XmlRoot("executionLogManagerState", Namespace = "http://daldalio.com/adaxes")]
        public class ExecutionLogManagerState
        {
            private List<SyncCommandStorageData> syncCommandsStorageData;
            private List<AsyncCommandStorageData> asyncCommandsStorageData;


            public ExecutionLogManagerState()
            {
                this.syncCommandsStorageData = new List<SyncCommandStorageData>();
                this.asyncCommandsStorageData = new List<AsyncCommandStorageData>();
            }

            /// <summary>
            /// The lists are stored as given, not copied.
            /// </summary>
            public ExecutionLogManagerState(List<SyncCommandStorageData> syncCommandsStorageData,
                List<AsyncCommandStorageData> asyncCommandsStorageData)
            {
                this.syncCommandsStorageData = syncCommandsStorageData;
                this.asyncCommandsStorageData = asyncCommandsStorageData;
            }

            /// <summary>
            /// With XmlElement on a list, each item is written as a repeated element directly under
            /// the root, with no wrapping element.
            /// </summary>
            [XmlElement("syncCommandStorageData")]
            public List<SyncCommandStorageData> SyncCommandsStorageData
            {
                get
                {
                    return syncCommandsStorageData;
                }
                set
                {
                    syncCommandsStorageData = value;
                }
            }

            [XmlElement("asyncCommandStorageData")]
            public List<AsyncCommandStorageData> AsyncCommandsStorageData
            {
                get
                {
                    return asyncCommandsStorageData;
                }
                set
                {
                    asyncCommandsStorageData = value;
                }
            }
        }

        /// <summary>
        /// Stored form of a sync registration. The log entry is kept by id and resolved again by
        /// RestoreState.
        /// </summary>
        [Serializable]
        public class SyncCommandStorageData
        {
            private Guid commandId;
            private Guid parentCommandId;
            private Guid logEntryIdToUpdate;

            //for xml serialization
            public SyncCommandStorageData()
            {

            }

            public SyncCommandStorageData(Guid commandId, Guid parentCommandId, Guid logEntryIdToUpdate)
            {
                this.commandId = commandId;
                this.parentCommandId = parentCommandId;
                this.logEntryIdToUpdate = logEntryIdToUpdate;
            }

            /// <summary>
            /// Guids are written as XML attributes in their string form.
            /// </summary>
            [XmlAttribute("commandId")]
            public Guid CommandId
            {
                get
                {
                    return commandId;
                }
                set
                {
                    commandId = value;
                }
            }

            [XmlAttribute("parentCommandId")]
            public Guid ParentCommandId
            {
                get
                {
                    return parentCommandId;
                }
                set
                {
                    parentCommandId = value;
                }
            }

            [XmlAttribute("logEntryIdToUpdate")]
            public Guid LogEntryIdToUpdate
            {
                get
                {
                    return logEntryIdToUpdate;
                }
                set
                {
                    logEntryIdToUpdate = value;
                }
            }
        }

        /// <summary>
        /// Stored form of an async registration. BusinessRuleName carries the triggering object's
        /// name taken from RegisterAsyncCommand.
        /// </summary>
        [Serializable]
        public class AsyncCommandStorageData
        {
            private Guid commandId;
            private string businessRuleName;

            //for xml serialization
            public AsyncCommandStorageData()
            {

            }

            public AsyncCommandStorageData(Guid commandId, string businessRuleName)
            {
                this.commandId = commandId;
                this.businessRuleName = businessRuleName;
            }

            [XmlAttribute("commandId")]
            public Guid CommandId
            {
                get
                {
                    return commandId;
                }
                set
                {
                    commandId = value;
                }
            }

            [XmlAttribute("businessRuleName")]
            public string BusinessRuleName
            {
                get
                {
                    return businessRuleName;
                }
                set
                {
                    businessRuleName = value;
                }
            }
        }

        /// <summary>
        /// Wraps BinaryFormatter for byte-array round trips. Serialize returns null for a null
        /// input.
        /// </summary>
        private static class BinarySerializer
        {
            public static byte[] Serialize(object obj)
            {
                if (obj == null)
                {
                    return null;
                }

                using (MemoryStream stream = new MemoryStream())
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    serializer.Serialize(stream, obj);
                    return stream.ToArray();
                }
            }

            public static T Deserialize<T>(byte[] data)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    BinaryFormatter deserializer = new BinaryFormatter();
                    // The bytes are written into the stream first, which leaves its position at
                    // the end.
                    stream.Write(data, 0, data.Length);
                    // The stream is rewound so that Deserialize reads from the first byte.
                    stream.Seek(0, SeekOrigin.Begin);

                    return (T)deserializer.Deserialize(stream);
                }
            }
        }
    }
}
