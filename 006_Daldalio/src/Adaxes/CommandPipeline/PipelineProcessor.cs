/*
 * Runs directory commands through an ordered chain of command processors. Each command is passed
 * forward through the processors' Preprocess calls, executed once if no processor failed or
 * suspended it, then passed backward through Postprocess calls. Startup initializes the processors
 * and binds or creates the pipeline container in the backend. On first start it also restores a
 * backed-up command queue, then records and compares the processor order and re-runs recovered
 * commands. Shutdown waits for in-flight commands, shuts the processors down and backs the queue
 * up to files. The processor list, command queue, execution log manager and work-item counter are
 * shared static state that Startup sets and every command reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

namespace Daldalio.Adaxes.CommandPipeline {
	using System.Runtime.CompilerServices;

	/// <summary>
	/// Static, so one pipeline serves the whole process; Startup must run before any command is
	/// processed, or ProcessCommandImpl writes an error into the command's log and throws.
	/// </summary>
	public static class PipelineProcessor {
		/// <summary>
		/// Set true by Startup only after the queue and log manager exist, and cleared by Shutdown;
		/// repeated Startup or Shutdown calls return early on this flag, and ProcessCommandImpl
		/// refuses commands while it is false.
		/// </summary>
		private static bool initialized = false;

        /// <summary>
        /// The order of this list is the pipeline order: Preprocess runs first to last and
        /// Postprocess last to first, so the logging processor is the first to see a command and
        /// the last to finish with it. The ids in this order are stored in the pipeline container
        /// and compared on each start.
        /// </summary>
        private static IReadOnlyList<ICommandProcessor> processors = new ICommandProcessor[] {
            new Logging.LoggingCommandProcessor(),
            new AccessControl.AccessControlCommandProcessor(),
            new PropertyPatterns.PropertyPatternsCommandProcessor(),
            new BusinessRules.BusinessRulesCommandProcessor(),
            new CustomCommands.CustomCommandsCommandProcessor(),
            new ScheduledTasks.ScheduledTasksCommandProcessor(),
            new ApprovalRequests.ApprovalRequestsCommandProcessor()
        };

		
		/// <summary>
		/// The setter replaces the whole chain; Startup initializes whatever list is set here and
		/// compares its order with the stored one, so it has to be set before Startup runs.
		/// </summary>
		internal static IReadOnlyList<ICommandProcessor> Processors {
			get { return processors; }
			set { processors = value; }
		}

        /// <summary>
        /// Relative names: the pipeline container is bound or created under the local partition's
        /// root container, and the execution log manager gets its name together with the command
        /// queue's container.
        /// </summary>
        internal const string PipelineProcessorContainerRdn = "CN=Pipeline Processor";
        internal const string ExecutionLogManagerContainerRdn = "CN=Execution Log Manager";
        private const string CommandQueueRelPath = "CommandQueue";
        /// <summary>
        /// A Win32 code that is converted with ComHresult.FromWin32 before comparison with COM
        /// error codes; InitContainer and HandleCommandProcessingException treat it as the
        /// no-such-object case.
        /// </summary>
        private const int ErrorDsNoSuchObject = 8240;

        private static CommandQueue commandQueue;
        private static ExecutionLogManager executionLogManager;
        
        /// <summary>
        /// Counts commands currently inside ProcessCommandImpl; Shutdown blocks on it until it
        /// drops to zero.
        /// </summary>
        private static WorkItemSyncCounter workItemCounter;
        /// <summary>
        /// Set by Shutdown before it waits; while it is true, only commands the command queue
        /// already holds are let into the pipeline, so queued work can finish while new commands
        /// are refused.
        /// </summary>
        private static bool shutdown = false;

        /// <summary>
        /// Built lazily by ServiceClientContext and guarded by the lock object below.
        /// </summary>
        private static ClientContext serviceClientContext;
        private static object serviceClientContextSyncRoot = new object();

        /// <summary>
        /// Raised by Shutdown after the processors are shut down but before the queue and execution
        /// log manager are disposed.
        /// </summary>
        public static event EventHandler ShuttingDown;


		#region Event handling registration related methods / event sending

		/// <summary>
		/// CommandEntered fires when a command enters, before its state becomes processing;
		/// PreCommandQuit, CommandQuit and PostCommandQuit fire in that order from the finally
		/// block of ProcessCommandImpl, so they run even when processing threw.
		/// </summary>
		public static event EventHandler<CommandEventArgs> CommandEntered;
		public static event EventHandler<CommandEventArgs> PreCommandQuit;
		public static event EventHandler<CommandEventArgs> CommandQuit;
		public static event EventHandler<CommandEventArgs> PostCommandQuit;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnCommandEvent(EventHandler<CommandEventArgs> handler, ICommand command) {
			EventHandler<CommandEventArgs> tempHandler = handler;
            if (tempHandler != null) {
				CommandEventArgs eventArgs = new CommandEventArgs(command);

				// Each delegate in the invocation list is called on its own rather than invoking
				// the multicast delegate once, so a handler that throws is logged and the handlers
				// after it still run; no handler exception reaches the pipeline.
				Delegate[] handlers = tempHandler.GetInvocationList();
				foreach (Delegate d in handlers) {
					try {
						((EventHandler<CommandEventArgs>)d)(null, eventArgs);
					} catch (Exception e) {
						HandleSendEventException(e, d);
					}
				}
			}
		}

		/// <summary>
		/// Raised through FireCommandInsertedEvent with the new command and the command it was
		/// inserted after.
		/// </summary>
		public static event EventHandler<CommandInsertedEventArgs> NewCommandInserted;

        /// <summary>
        /// Raised by ProcessCommand before the state check; because handler exceptions are caught
        /// and logged here, a handler can stop processing only by setting the command to a failed
        /// state, which makes ProcessCommand skip ProcessCommandImpl.
        /// </summary>
        internal static event EventHandler<CommandEventArgs> SanctionProcessCommand;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FireCommandInsertedEvent(ICommand newCommand, ICommand insertedAfterCommand) {
            OnCommandInserted(new CommandInsertedEventArgs(newCommand, insertedAfterCommand));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnCommandInserted(CommandInsertedEventArgs args) {
			// Copying the event field into a local means that a subscriber removed on another
			// thread after the null check can't leave a null delegate to be called.
			EventHandler<CommandInsertedEventArgs> tempHandler = NewCommandInserted;
            if (tempHandler != null) {
				Delegate[] handlers = tempHandler.GetInvocationList();
				foreach (Delegate d in handlers) {
					try {
						((EventHandler<CommandInsertedEventArgs>)d)(null, args);
					} catch (Exception e) {
						HandleSendEventException(e, d);
					}
				}
			}
		}


        /// <summary>
        /// Raised as the last step of Startup, after recovered commands have run and the queue
        /// revision has been checked.
        /// </summary>
        internal static event EventHandler PipelineProcessorInitialized;


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnShuttingDown() {
            FireEvent(ShuttingDown, EventArgs.Empty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnPipelineProcessorInitialized() {
            FireEvent(PipelineProcessorInitialized, EventArgs.Empty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void FireEvent(EventHandler handler, EventArgs args) {
            EventHandler tempHandler = handler;
            if (tempHandler != null) {
				Delegate[] handlers = tempHandler.GetInvocationList();
				foreach (Delegate d in handlers) {
					try {
						((EventHandler)d)(null, args);
					} catch (Exception e) {
						HandleSendEventException(e, d);
					}
				}
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private static void HandleSendEventException(Exception e, Delegate d) {
            // The same log message is written for every event sent from this region, naming the
            // handler method and its declaring type, with the exception attached.
            Logger.Log(LogMessagesService.ErrorCommandQuitHandlerThrownExceptionTemplate, d.Method, d.Method.DeclaringType, new LogMessageOptions { Exception = e });
        }

		#endregion

		/// <summary>
		/// Builds, once per process, a client context for the Local Service SID with an access
		/// token from the access token factory, the backend server and the local time zone. The
		/// first null check skips the lock after creation; the second check, under the lock, keeps
		/// two threads that both saw null from building it twice.
		/// </summary>
		internal static ClientContext ServiceClientContext {
			get {
				if (serviceClientContext == null) {
					lock (serviceClientContextSyncRoot) {
						if (serviceClientContext == null) {
							Sid localSid = new Sid(System.Security.Principal.WellKnownSidType.LocalServiceSid, null);
							ClientContext accessToken = new ClientContext(localSid.ToString(),
								Daldalio.Adaxes.AccessControl.AccessTokenFactory.Instance.GetAccessToken(localSid),
								BackendInfo.Instance.Server,
								default(ADS_AUTHENTICATION_ENUM),
								TimeZoneInfo.Local);

							// The barrier keeps the new context's writes from being reordered
							// after the reference is published, so a thread reading the field
							// without the lock never sees a half-built object.
							Thread.MemoryBarrier();
							serviceClientContext = accessToken;
						}
					}
				}
				return serviceClientContext;
			}
		}

		internal static CommandQueue CommandQueue {
            get { return commandQueue; }
        }

        internal static ExecutionLogManager ExecutionLogManager {
            get { return executionLogManager; }
        }

        internal static WorkItemSyncCounter WorkItemCounter {
            get { return workItemCounter; }
        }

        /// <summary>
        /// A count guarded by its own monitor; Increment and Decrement both pulse all waiters so
        /// that WaitAllItems re-checks after every change.
        /// </summary>
        internal sealed class WorkItemSyncCounter {
            private int counter;

            public void Increment() {
                lock (this) {
                    ++counter;
                    Monitor.PulseAll(this);
                }
            }

            public void Decrement() {
                lock (this) {
                    --counter;
                    Monitor.PulseAll(this);
                }
            }

            public void WaitAllItems() {
                lock (this) {
                    // The loop is needed because Monitor.Wait also returns on pulses from
                    // Increment; it only exits once the count reads zero while the lock is held.
                    while (counter != 0) {
                        Monitor.Wait(this);
                    }
                }
            }

            /// <summary>
            /// Busy means the load level is strictly above 0.7. For example, with 1000 maximum
            /// worker threads, 701 counted items give 0.701 and are busy, while 700 give exactly
            /// 0.7 and are not.
            /// </summary>
            public bool IsBusy() {
                return GetLoadLevel() > 0.7f;
            }

            /// <summary>
            /// Polls by sleeping the calling thread; returns at once when the load is already at or
            /// below the threshold.
            /// </summary>
            public void WaitIfBusy(int sleepMilliseconds) {
                while (IsBusy()) {
                    Thread.Sleep(sleepMilliseconds);
                }
            }

            /// <summary>
            /// Load is the counted pipeline items divided by the thread pool's maximum worker
            /// threads; completion-port threads are read but not used.
            /// </summary>
            private float GetLoadLevel() {
                int maxWorkThreads, maxCompletionPortThreads;
                ThreadPool.GetMaxThreads(out maxWorkThreads, out maxCompletionPortThreads);

                int workItems;
                lock (this) {
                    workItems = this.counter;
                }

                // Counts above the maximum clamp to 1.0; for example, 1200 items against 1000
                // threads gives 1.0, not 1.2.
                bool overflow = (workItems > maxWorkThreads);

                return overflow ? 1.0f : (float)workItems / maxWorkThreads;
            }
        }

        /// <summary>
        /// The steps run in a fixed order: processors are initialized first, so a newly created
        /// container can store their order. On first start the queue is restored from backup before
        /// the CommandQueue is built over the container. The processor order is checked once the
        /// queue exists, and recovered commands run only after the initialized flag is set, because
        /// ProcessCommandImpl rejects commands before that.
        /// </summary>
        internal static void Startup(InitializationContext initContext) {
            if (initialized) {
                return;
            }

            // A fresh counter each start, so nothing counted by an earlier run carries over.
            workItemCounter = new WorkItemSyncCounter();

            // initializing processors ...

            try {
                // If any Init throws, ShutdownProcessors calls Shutdown on every processor in the
                // list, including any whose Init never ran, and the error is wrapped in an
                // InitializationException.
                foreach (ICommandProcessor processor in processors) {
                    processor.Init(initContext);
                }
            } catch (Exception e) {
                if (processors != null) {
                    ShutdownProcessors();
                }
                throw new InitializationException(Strings.ErrorFailedToInitPipelineProcessors, e);
            }

            // initializing pipeline processor container ...

            IAdmObject pipelineContainer;
            try {
                // Binds to the pipeline container, creating it on the no-such-object error, and
                // wraps any failure as a command pipeline initialization error.
                pipelineContainer = InitContainer(PipelineProcessorContainerRdn);
            } catch (Exception e) {
                throw new InitializationException(Strings.ErrorFailedToInitCommandPipeline, e);
            }
            // The same backend object is used as IAdmObject for attribute reads and writes and as
            // IADsContainer for the command queue.
            IADsContainer container = (IADsContainer)pipelineContainer;

            // Only on first start is the queue restored from the backup files; a failure aborts
            // Startup with a message naming the file the helper returned and every candidate path.
            if (initContext.IsFirstStart) {
                var queueBackupHelper = CreateCommandQueueBackupHelper();
                string backupFilePath = null;
                try {
                    bool restored = queueBackupHelper.LoadCommandQueue(out backupFilePath);
                    if (restored) {
                        Logger.Log(LogMessagesService.InfoPendingOperationHaveBeenRestored);
                    }
                } catch (Exception e) {
                    // Quotes each candidate and separates them with a comma and space; for
                    // example, two paths p1 and p2 give 'p1', 'p2', and an empty list gives an
                    // empty string.
                    StringBuilder backupPaths = new StringBuilder();
                    for (int i = 0; i < queueBackupHelper.BackupFiles.Count; i++) {
                        string path = queueBackupHelper.BackupFiles[i];
                        backupPaths.AppendFormat(CultureInfo.CurrentCulture, @"'{0}'", path);
                        if (i != queueBackupHelper.BackupFiles.Count - 1) {
                            backupPaths.Append(", ");
                        }
                    }

                    throw new InitializationException(
                        string.Format(CultureInfo.CurrentCulture, Strings.ErrorRestorePendingOperationsTemplate, backupFilePath, backupPaths),
                        e);
                }
            }

            // initializing command queue ...

            try {
                // The queue is built over the pipeline container after any restore, and its
                // failure stops Startup.
                commandQueue = new CommandQueue(container);
            } catch (Exception e) {
                throw new InitializationException(Strings.ErrorFailedToInitCommandQueue, e);
            }

            // correcting commands state if processors list has changed ...

            bool processorsStateChanged;

            try {
                // True when the stored processor order differs from the current list or can't be
                // read; HandleProcessorsStateChange then overwrites the stored order with the
                // current one.
                processorsStateChanged = VerifyProcessorsStateChange(pipelineContainer);
            } catch (Exception e) {
                throw new InitializationException(Strings.ErrorFailedCheckLastProcessorsConfiguration, e);
            }

            try {
                if (processorsStateChanged) {
                    HandleProcessorsStateChange(pipelineContainer);
                }
            } catch (Exception e) {
                throw new InitializationException(Strings.ErrorFailedToHandleProcessorsConfigChange, e);
            }
            
            // re-running commands ...

            IList<ICommand> commandsToExec = null;
            // A failure to recover is only logged; Startup then continues with nothing to re-run.
            try {
                commandsToExec = commandQueue.RecoverCommands();
            } catch (Exception e) {
                commandsToExec = null;
                Logger.Log(LogMessagesService.ErrorFailedToRecoverCommandQueueCommands, new LogMessageOptions() { Exception = e });
            }
            // Created after the queue because it takes the queue's container.
            executionLogManager = new ExecutionLogManager(ExecutionLogManagerContainerRdn, commandQueue.Container);

            shutdown = false;

			// Must be set before ExecuteRecoveredCommands, since recovered commands re-enter
			// ProcessCommandImpl, which throws while the flag is false.
			initialized = true;

			if (commandsToExec != null) {
                try {
                    // Errors from re-running recovered commands are logged and do not fail
                    // Startup.
                    commandQueue.ExecuteRecoveredCommands(commandsToExec);
                } catch (Exception e) {
                    Logger.Log(LogMessagesService.ErrorFailedToExecuteRecoveredQueueCommands, new LogMessageOptions() { Exception = e });
                }
            }

			commandQueue.CheckRevision();

            OnPipelineProcessorInitialized();
        }

        /// <summary>
        /// Builds a backup helper for the backend's command queue container and fills its
        /// BackupFiles list with ldif paths. Each path sits in a subfolder named by the
        /// configuration set's immutable id in "D" format, under either the temp application-data
        /// directory or the common application-data directory. The temp-based path is always added
        /// first.
        /// </summary>
        private static CommandQueueBackupHelper CreateCommandQueueBackupHelper() {
            string ntdsBackendDnsHostName = BackendInfo.Instance.NtdsBasicInfo.DnsHostName;
            int ntdsBackendPortNumber = BackendInfo.Instance.NtdsBasicInfo.PortNumber;
            string commandQueueContainerDN = BackendInfo.GetContainerPath(CommandQueueRelPath).DN;
            var queueBackupHelper = new CommandQueueBackupHelper(ntdsBackendDnsHostName, ntdsBackendPortNumber, commandQueueContainerDN);
            string serverId = BackendInfo.Instance.ConfigurationSetImmutableId.ToString("D", CultureInfo.CurrentCulture);

            string appDataTempDir = AdaxesEnvironment.GetTempApplicationDataDirectory(true);
            string appDataBackupDirPath = Path.Combine(appDataTempDir, @"AdaxesCommandQueueBackup");
            string appDataDir = AdaxesEnvironment.GetCommonApplicationDataDirectory();
            string adaxesBackupDirPath = Path.Combine(appDataDir, @"AdaxesCommandQueueBackup");
            bool backupDirInProgramdataExisted = System.IO.Directory.Exists(appDataBackupDirPath);
            bool backupDirInAdaxesDataExisted = System.IO.Directory.Exists(adaxesBackupDirPath);
            // When either backup directory already exists, the per-id subfolders are created if
            // needed. The common-directory path is added only if creating its folder succeeds, so
            // the list may hold a single path.
            if (backupDirInProgramdataExisted || backupDirInAdaxesDataExisted) {
                appDataBackupDirPath = Path.Combine(appDataBackupDirPath, serverId);
                if (!System.IO.Directory.Exists(appDataBackupDirPath)) {
                    System.IO.Directory.CreateDirectory(appDataBackupDirPath);
                }
                string appDataBackupFilePath = Path.Combine(appDataBackupDirPath, @"AdaxesCommandQueueBackup.ldif");
                queueBackupHelper.BackupFiles.Add(appDataBackupFilePath);
                adaxesBackupDirPath = Path.Combine(adaxesBackupDirPath, serverId);
                try {
                    if (!System.IO.Directory.Exists(adaxesBackupDirPath)) {
                        System.IO.Directory.CreateDirectory(adaxesBackupDirPath);
                    }
                    string adaxesBackupFilePath = Path.Combine(adaxesBackupDirPath, @"AdaxesCommandQueueBackup.ldif");
                    queueBackupHelper.BackupFiles.Add(adaxesBackupFilePath);
                } catch (Exception) {
                }
            } else {
                // When neither backup directory exists yet, a backup file left directly in each
                // base directory is moved into the new per-id subfolder.
                appDataBackupDirPath = Path.Combine(appDataBackupDirPath, serverId);
                System.IO.Directory.CreateDirectory(appDataBackupDirPath);
                string appDataBackupFilePath = Path.Combine(appDataBackupDirPath, @"AdaxesCommandQueueBackup.ldif");
                string obsoleteAppDataBackupFilePath = Path.Combine(appDataTempDir, @"AdaxesCommandQueueBackup.ldif");
                try {
                    if (File.Exists(obsoleteAppDataBackupFilePath)) {
                        // If the move fails, for example because File.Move finds a file already at
                        // the destination, the old location is listed instead, so its contents can
                        // still be loaded or overwritten.
                        File.Move(obsoleteAppDataBackupFilePath, appDataBackupFilePath);
                    }
                    queueBackupHelper.BackupFiles.Add(appDataBackupFilePath);
                } catch (Exception) {
                    queueBackupHelper.BackupFiles.Add(obsoleteAppDataBackupFilePath);
                }

                adaxesBackupDirPath = Path.Combine(adaxesBackupDirPath, serverId);
                string adaxesBackupFilePath = Path.Combine(adaxesBackupDirPath, @"AdaxesCommandQueueBackup.ldif");
                string strOldFilePath = Path.Combine(appDataDir, @"AdaxesCommandQueueBackup.ldif");
                try {
                    System.IO.Directory.CreateDirectory(adaxesBackupDirPath);
                    if (File.Exists(strOldFilePath)) {
                        File.Move(strOldFilePath, adaxesBackupFilePath);
                    }
                    queueBackupHelper.BackupFiles.Add(adaxesBackupFilePath);
                } catch (Exception) {
                    // As with the temp directory, a failed folder creation or move keeps the old
                    // file path in the list.
                    queueBackupHelper.BackupFiles.Add(strOldFilePath);
                }
            }
            return queueBackupHelper;
        }

        /// <summary>
        /// Binds to the named child of the local partition's root container. On a no-such-object
        /// COM error it creates an adm-PipelineProcessor object with that name and the current
        /// processor order, while other COM errors are wrapped with the container name. Exceptions
        /// of other types from binding propagate to Startup, which wraps them.
        /// </summary>
        private static IAdmObject InitContainer(string containerRdn) {
            if (string.IsNullOrEmpty(containerRdn)) {
                throw new InitializationException(Strings.ErrorEmptyPipelineContainerName);
            }

            BackendInfo backendInfo = BackendInfo.Instance;
            AdsPath containerAdsPath = backendInfo.LocalPartition.RootContainerPath.CreateChildPath(containerRdn);

            IAdmObject container;

            try {
                container = AdmObjectBinder.BindToObject(containerAdsPath);
            } catch (COMException e) {
                string formattedContainerName = FormattedMessageUtils.EncloseConfigObjectName(containerRdn);

                // ErrorCode holds an HRESULT, so the Win32 code is converted before comparison.
                if (e.ErrorCode != ComHresult.FromWin32(ErrorDsNoSuchObject)) {
                    throw new InitializationException(ExceptionHelper.FormatMessage(Strings.ErrorFailedToCheckContainerExistanceTemplate, formattedContainerName), e);
                }

                try {
                    container = (IAdmObject)((IADsContainer)AdmObjectBinder.BindToObject(backendInfo.LocalPartition.RootContainerPath, null)).Create("adm-PipelineProcessor", containerRdn);
                    // A new container is stamped with the current order, so the order check in
                    // Startup finds no change on the start that creates it.
                    container.Put("adm-LastProcessorsOrder", CreateCurrentProcessorsOrder());
                    container.SetInfo();
                } catch (Exception createException) {
                    throw new InitializationException(ExceptionHelper.FormatMessage(Strings.ErrorFailedToUpdatePipelineContainerTemplate, formattedContainerName), createException);
                }
			}

            return container;
        }

        /// <summary>
        /// The steps run in this order: refuse new commands, wait for in-flight ones, shut the
        /// processors down, raise ShuttingDown, dispose the queue and execution log manager, shut
        /// down the action history, and back the queue up last. A backup failure is logged, not
        /// thrown.
        /// </summary>
        internal static void Shutdown() {
            if (!initialized) {
                return;
            }

            // Set before waiting, so commands that are not already in the queue are refused while
            // in-flight ones drain; queued commands are still admitted and counted.
            shutdown = true;
            
            WorkItemCounter.WaitAllItems();

            ShutdownProcessors();

            OnShuttingDown();

            initialized = false;
            processors = null;

            commandQueue.Dispose();
            // Disposing the log manager and queue here means any later ProcessCommandImpl call is
            // stopped by the initialized flag, which was cleared above.
            executionLogManager.Dispose();

            Daldalio.Adaxes.BusinessRules.CommandPipelineActionHistory.Instance.Shutdown();

            try {
                var queueBackupHelper = CreateCommandQueueBackupHelper();
                queueBackupHelper.SaveCommandQueue();
                Logger.Log(LogMessagesService.InfoPendingOperationHaveBeenBackedUp);
            } catch (Exception e) {
                Logger.Log(LogMessagesService.ErrorBackupPendingOperations, new LogMessageOptions() { Exception = e });
            }
        }

        /// <summary>
        /// Calls Shutdown on each processor in pipeline order and then clears the list. An
        /// exception from one processor propagates at once, leaving later processors not shut down
        /// and the list still set.
        /// </summary>
        private static void ShutdownProcessors() {
            foreach (ICommandProcessor processor in processors) {
                processor.Shutdown();
            }
            processors = null;
        }

        /// <summary>
        /// Runs the command without converting a failed outcome into an exception.
        /// </summary>
        public static void ProcessCommand(ICommand command) {
            ProcessCommand(command, false);
        }

        /// <summary>
        /// Sends SanctionProcessCommand, runs the pipeline unless the command is already failed,
        /// and, when asked, maps the final state to a return or an exception. A completed command
        /// returns. A suspended or failed command also returns if it was already executed, since
        /// only post-processing was affected. Otherwise suspension throws E_PENDING and failure
        /// throws the first error entry's message and HRESULT, with any other state giving
        /// InvalidOperationException.
        /// </summary>
        public static void ProcessCommand(ICommand command, bool throwExceptionIfFailed) {
            if (command == null) {
                throw new ArgumentNullException("command");
            }

            OnCommandEvent(SanctionProcessCommand, command);

            // A command failed by a sanction handler skips the pipeline; a completed command still
            // goes in and is rejected there with an ArgumentException.
            if (command.State != OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE &&
                command.State != OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE) {
                ProcessCommandImpl(command, Guid.Empty);
            }

            if (throwExceptionIfFailed) {
                if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED) {
                    return;
                }
                if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED) {
                    if (command.ExecutionStage == CommandExecutionStage.Executed) {
                        return;
                    }
                    throw new DirectoryComException(Strings.OperationProcessingSuspendedMsg, ComHresult.E_PENDING);
                }
                if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE ||
                    command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE) {
                    if (command.ExecutionStage == CommandExecutionStage.Executed) {
                        return;
                    }
                    var firstErrorEntry = command.ExecutionLog.FirstErrorEntry;

                    // in some cases processor declined command but didn't expained it in executionlog
                    if (firstErrorEntry == null) {
                        // Falls back to a generic E_FAIL exception when a processor declined the
                        // command without writing an error entry.
                        throw new ComExceptionBuilder(ComHresult.E_FAIL, null).CreateException();
                    }

                    throw new DirectoryComException(firstErrorEntry.Message, firstErrorEntry.HResult);
                }
                throw new InvalidOperationException();
            }
        }

		/// <summary>
		/// Resumes a queued command from the processor id the queue stored for it, with Guid.Empty
		/// or EndOfPipelinedId accepted as well.
		/// </summary>
		internal static void ProcessCommandFromQueue(ICommand command, Guid startingProcessorId) {
            ProcessCommandImpl(command, startingProcessorId);
        }

		/// <summary>
		/// Marks the position past either end of the chain; GetNextProcessorId and
		/// GetPreviousProcessorId return it when there is no neighbour, and ProcessCommandImpl
		/// accepts it as a starting id.
		/// </summary>
		internal static readonly Guid EndOfPipelinedId = new Guid("{93A58EE9-8236-4608-97ED-544FFF8A7A76}");

        private class ProcessorIterator : ListIterator<ICommandProcessor> {
            public ProcessorIterator(IReadOnlyList<ICommandProcessor> processors) : base(processors) {
            }

            /// <summary>
            /// Positions the iterator at the first processor with the given id; returns false,
            /// leaving the position unchanged by this method, when no processor has it.
            /// </summary>
            public bool MoveTo(Guid processorId) {
                for ( int i = 0; i < Container.Count; i++ ) {
                    if (Container[i].Id == processorId) {
                        return MoveTo(i);
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Checks that the pipeline is running and the command is in a startable state, then places
        /// a processor iterator. A command not yet executed walks forward through Preprocess, is
        /// executed if nothing stopped it, then walks backward through Postprocess. A command
        /// already executed only walks backward.
        /// </summary>
        private static void ProcessCommandImpl(ICommand command, Guid startingProcessorId) {
            if (command == null) {
                throw new ArgumentNullException("command");
            }

            if (!initialized) {
                InvalidOperationException e = new InvalidOperationException(Strings.ErrorPipelineProcessorNotInitialized);
                command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.E_UNEXPECTED, MessageType.Error, e.ToString(), Strings.PipelineProcessorName));
                throw new CommandProcessingException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorCommandFailedToProcessTemplate, command), e);
            }
            // During shutdown only commands already held by the queue may enter; others get an
            // error entry and a ShutdownException.
            if (shutdown && !CommandQueue.Contains(command.Id)) {
                ShutdownException e = new ShutdownException(Strings.ErrorApplicationServiceIsBeingShutdown);
                command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.E_UNEXPECTED, MessageType.Error, e.ToString(), Strings.PipelineProcessorName));
                throw e;
            }

            // Finished commands are rejected, and the reason is also written into the command's
            // own execution log so it can be seen there.
            if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED ||
                command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE ||
                command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE) {
                string stateStr = string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecLogCommandStateIsIncorrectTemplate, command.State);
                command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.E_INVALIDARG, MessageType.Error, stateStr, Strings.PipelineProcessorName));
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorCommandStateIsIncorrectTemplate, command, command.State));
            }

            #region inserting the command into a starting processor position in the pipeline

            PerformanceCounters.IncrementCounter(PerformanceCounters.CommandsWentThroughPipeline);
            PerformanceCounters.IncrementCounter(PerformanceCounters.CommandsWentThroughPipelinePerSecond);

            // Any stage other than NotExecuted, including BeingExecuted, means the command only
            // gets post-processing.
            bool postProcessing = (command.ExecutionStage != CommandExecutionStage.NotExecuted);

            ProcessorIterator processorIter = new ProcessorIterator(processors);

            // For a command not yet executed, End() is used with this id so the forward loop has
            // no processors left and execution follows directly; for a command in post-processing,
            // Begin() is used.
            if (startingProcessorId == EndOfPipelinedId) {
                if (!postProcessing) {
                    processorIter.End();
                } else {
                    processorIter.Begin();
                }
            } else if (startingProcessorId != Guid.Empty) {
                if (!processorIter.MoveTo(startingProcessorId)) {
                    string stateStr = string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecLogStartingPipelineProcessorNotRegisteredTemplate, startingProcessorId);
                    command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.E_INVALIDARG, MessageType.Error, stateStr, Strings.PipelineProcessorName));
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorStartingPipelineProcessorNotRegisteredTemplate, command, startingProcessorId));
                }
                // Steps back one place so the forward loop's first MoveNext lands on the stored
                // processor again, or forward one place so the backward loop's first MovePrevious
                // does. For example, with processors L, A, P and a command suspended by A in
                // Preprocess, the stored id is P; MoveTo(P), then MovePrevious, then the loop's
                // MoveNext makes P the first to run.
                if (!postProcessing) {
                    processorIter.MovePrevious();
                } else {
                    processorIter.MoveNext();
                }
            } else {
                // With no starting id, an executed command starts past the end, so every
                // processor's Postprocess runs, last to first.
                if (postProcessing) {
                    processorIter.End();
                }
            }

            #endregion

            // Subscribed to CommandExecuting during pre- and post-processing so that any attempt
            // by a processor to execute the command throws. The delegate is kept in a local so
            // each -= removes the same instance that += added.
            EventHandler<CommandEventArgs> commandProcessingDenyingHandler = DenyCommandExecutionHandler;
            try {
                try {
                    try {
                        // Increment sits inside the try, so the finally block's Decrement always
                        // pairs with it.
                        WorkItemCounter.Increment();

                        command.IsInPipeline = true;
						OnCommandEvent(CommandEntered, command);

                        command.State = OPERATION_STATE_ENUM.OPERATION_STATE_PROCESSING;

                        command.CommandExecuting += commandProcessingDenyingHandler;

                        if (!postProcessing) {
                            while (processorIter.MoveNext()) {

                                // The state before each processor, used to react only when this
                                // processor newly suspended the command.
                                OPERATION_STATE_ENUM oldState = command.State;
                                try {
                                    processorIter.Current.Preprocess(command);
                                } catch (Exception e) {
                                    HandleCommandProcessingException(e, command, processorIter.Current);
                                }

                                // Reverts a waiting, completed or ready state to processing, and
                                // reverts any execution stage change, because a preprocessor may
                                // do neither.
                                CorrectCommandAfterProcessing(command, processorIter.Current, CommandExecutionStage.NotExecuted);

                                if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED && oldState != OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED) {
                                    HandleCommandSuspension(command, processorIter.Current);
                                }

                                // Failure or suspension ends the forward pass; Execute is then
                                // skipped, and the backward pass starts from the current iterator
                                // position.
                                if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE ||
                                    command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE ||
                                   command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED) {
                                    break;
                                }
                            }
                            if (!(command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE ||
                                command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE ||
                               command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED)) {
                                try {
                                    // The deny handler is removed only around Execute and added
                                    // back in finally, so post-processing is guarded again even if
                                    // Execute throws.
                                    command.CommandExecuting -= commandProcessingDenyingHandler;

                                    command.ExecutionStage = CommandExecutionStage.BeingExecuted;
                                    command.Execute();
                                    // A failed execution resets the stage to NotExecuted, so
                                    // ProcessCommand reports the error instead of treating the
                                    // command as executed.
                                    if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE ||
                                        command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE) {
                                        command.ExecutionStage = CommandExecutionStage.NotExecuted;
                                    } else {
                                        command.ExecutionStage = CommandExecutionStage.Executed;
                                    }
                                } finally {
                                    command.CommandExecuting += commandProcessingDenyingHandler;
                                }
                            }
                        }

                        while (processorIter.MovePrevious()) {
                            // Postprocess may not change the execution stage; the snapshot is the
                            // stage restored afterward.
                            CommandExecutionStage oldCommandExecStage = command.ExecutionStage;

                            OPERATION_STATE_ENUM oldState = command.State;
                            try {
                                processorIter.Current.Postprocess(command);
                            } catch (Exception e) {
                                HandleCommandProcessingException(e, command, processorIter.Current);
                            }

                            if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED && oldState != OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED) {
                                HandleCommandSuspension(command, processorIter.Current);
                            }

                            // Postprocess may move a command into failure but may not lift one:
                            // leaving a failed or suspended state is logged and reverted. For
                            // example, FAILED_CAN_CONTINUE changed to PROCESSING is set back to
                            // FAILED_CAN_CONTINUE.
                            if ((oldState == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE && command.State != OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE) ||
                                (oldState == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE && command.State != OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE) ||
                                (oldState == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED && command.State != OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED)) {
                                Logger.Log(LogMessagesService.WarningProcessorSetIncorrectCommandState, new object[] { processorIter.Current.Name, command.State, command, oldState });
                                command.State = oldState;
                            }

                            CorrectCommandAfterProcessing(command, processorIter.Current, oldCommandExecStage);
                        }
                        // A command still processing after both passes has succeeded.
                        if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_PROCESSING) {
                            command.State = OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED;
                        }
                    } catch (DelayCommandException e) {
                        command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.S_OK, MessageType.Information, e.Message, null));
                        if (command.State == OPERATION_STATE_ENUM.OPERATION_STATE_PROCESSING) {
                            command.State = OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED;
                        }
                        throw;
                    } catch (Exception e) {
                        command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
                        Logger.Log(LogMessagesService.ErrorUnhandledExceptionThrownWhileProcessingCommand, new LogMessageOptions() { Exception = e });
                        string message = string.Format(CultureInfo.CurrentCulture, Strings.ExecutionLogErrorUnhandledExceptionThrownWhileProcessingCommandTemplate, e);
                        command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.E_UNEXPECTED, MessageType.Error, message, Strings.PipelineProcessorName));
                    }
                } finally {
                    // PreCommandQuit still sees IsInPipeline as true, while CommandQuit and
                    // PostCommandQuit see it as false; PostCommandQuit fires last, after the
                    // counter and action-history cleanup.
                    OnCommandEvent(PreCommandQuit, command);

                    command.IsInPipeline = false;

                    OnCommandEvent(CommandQuit, command);

                    WorkItemCounter.Decrement();

                    command.CommandExecuting -= commandProcessingDenyingHandler;

                    Daldalio.Adaxes.BusinessRules.CommandPipelineActionHistory.Instance.RemoveCommandById(command.Id);

                    OnCommandEvent(PostCommandQuit, command);
                }
            } catch ( DelayCommandException e ) {
                // The delayed command is a new clone handed to the delayed command manager; the
                // original stays completed.
                ICommand newCommand = command.Clone(CloneCommandOptions.CloneAsNew);
                CommandQueue.DelayedCommandManager.DelayCommand(newCommand, e.Delay);
            }
        }

        /// <summary>
        /// Puts back what a processor is not allowed to change: waiting, completed and ready states
        /// become processing, and the stage returns to the expected one, each with a logged
        /// warning.
        /// </summary>
        private static void CorrectCommandAfterProcessing(ICommand command, ICommandProcessor processor, CommandExecutionStage expectedExecStage) {
            if ( command.State == OPERATION_STATE_ENUM.OPERATION_STATE_WAITING ||
                 command.State == OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED ||
                 command.State == OPERATION_STATE_ENUM.OPERATION_STATE_READY) {

                Logger.Log(LogMessagesService.WarningProcessorSetIncorrectCommandState, new object[] { processor.Name, command.State, command, OPERATION_STATE_ENUM.OPERATION_STATE_PROCESSING });
                command.State = OPERATION_STATE_ENUM.OPERATION_STATE_PROCESSING;
            }

            if (command.ExecutionStage != expectedExecStage) {
                Logger.Log(LogMessagesService.WarningProcessorSetIncorrectExecutionStage, new object[] { processor.Name, command.ExecutionStage, command, expectedExecStage });
                command.ExecutionStage = expectedExecStage;
            }
        }

        /// <summary>
        /// Marks the command as failed with continuation unless it is already failed with no
        /// continuation. When the error is no-such-object and the target object is gone, only an
        /// execution-log entry with that error is written; otherwise the exception is also written
        /// to the service log and summarized in the command's log.
        /// </summary>
        private static void HandleCommandProcessingException(Exception e, ICommand command, ICommandProcessor processor) {
            if (command.State != OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE) {
                command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE;
            }

            COMException e1 = e as COMException;
            if (e1 != null && e1.ErrorCode == ComHresult.FromWin32(ErrorDsNoSuchObject) && !AdsiHelper.IsAlive(command.TargetObject)) {
                command.ExecutionLog.Add(new AdmExecutionLogEntry(e1.ErrorCode, MessageType.Error, e1.Message, Strings.PipelineProcessorName));
                return;
            }

            Logger.Log(LogMessagesService.ErrorCommandProcessorThrewException, processor.Name, command, new LogMessageOptions() { Exception = e });

            string message = FormattedMessageUtils.Format(new CommandProcessingException(string.Format(CultureInfo.CurrentCulture, Strings.ErrorExecLogCmmandProcessorThrewExceptionTemplate, processor.Name), e), FormattedMessageContent.PrimaryAndFirstInner);
            command.ExecutionLog.Add(new AdmExecutionLogEntry(ComHresult.E_FAIL, MessageType.Error, message, processor.Name));
        }

        /// <summary>
        /// Records where a suspended queued command should resume: the next processor if it was
        /// suspended before execution, the previous one if after. For example, with L, A, P,
        /// suspension by P in Preprocess stores EndOfPipelinedId, and suspension by A in
        /// Postprocess stores L.
        /// </summary>
        private static void HandleCommandSuspension(ICommand command, ICommandProcessor processor) {
            Guid nextId = (command.ExecutionStage == CommandExecutionStage.NotExecuted) ? GetNextProcessorId(processor.Id) : GetPreviousProcessorId(processor.Id);
            if ( CommandQueue.Contains(command.Id) ) {
                CommandQueue.SetStartingProcessorId(command.Id, nextId);
            }
        }

        /// <summary>
        /// Throws for an unknown id and returns EndOfPipelinedId for the last processor.
        /// </summary>
        public static Guid GetNextProcessorId(Guid processorId) {
            ProcessorIterator processorIter = new ProcessorIterator(processors);
            if (!processorIter.MoveTo(processorId)) {
                throw new ArgumentException(Strings.ErrorCommandProcessorIdNotFound, "processorId");
            }
            if (processorIter.MoveNext()) {
                return processorIter.Current.Id;
            }
            return EndOfPipelinedId;
        }

        /// <summary>
        /// Throws for an unknown id and returns EndOfPipelinedId for the first processor.
        /// </summary>
        public static Guid GetPreviousProcessorId(Guid processorId) {
            ProcessorIterator processorIter = new ProcessorIterator(processors);
            if (!processorIter.MoveTo(processorId)) {
                throw new ArgumentException(Strings.ErrorCommandProcessorIdNotFound, "processorId");
            }
            if (processorIter.MovePrevious()) {
                return processorIter.Current.Id;
            }
            return EndOfPipelinedId;
        }

        /// <summary>
        /// Returns true on any difference between the stored order and the current list: a value
        /// count other than one, a null string, a different number of ids, an id that won't parse,
        /// or an id out of place. It returns false only when every position matches.
        /// </summary>
        private static bool VerifyProcessorsStateChange(IAdmTop container) {
            object[] processorOrder = container.GetEx("adm-LastProcessorsOrder") as object[];

            if (processorOrder.Length != 1) {
                Logger.Log(LogMessagesService.WarningInvalidLastProcessorsOrderAttribute, FormattedMessageUtils.EnclosePropertyName("adm-LastProcessorsOrder", false));
                return true;
            }
            
            string order = (string)processorOrder[0];
            if (order == null) {
                return true;
            }

            // The stored string is split on commas; for example, three ids give three parts, which
            // are compared by position with the processor list.
            string[] ids = order.Split(',');
            if (ids.Length != processors.Count) {
                return true;
            }

            for (int i = 0; i < ids.Length; i++) {
                Guid id;
                try {
                    id = new Guid(ids[i]);
                } catch (FormatException) {
                    return true;
                } catch (OverflowException) {
                    return true;
                }

                if (processors[i].Id != id) {
                    return true;
                }
            }

            return false;
        }

        private static void HandleProcessorsStateChange(IAdmTop container) {
            try {
                // Only the stored order is rewritten here; a write failure stops Startup.
                container.Put("adm-LastProcessorsOrder", CreateCurrentProcessorsOrder());
                container.SetInfo();
            } catch (Exception writeException) {
                throw new InitializationException(Strings.ErrorFailedToUpdateLastProcessorsConfig, writeException);
            }
        }

        /// <summary>
        /// Joins the processor ids with a comma and a space in pipeline order, so three processors
        /// give "id1, id2, id3"; it throws once the list has been cleared by a shutdown.
        /// </summary>
        private static string CreateCurrentProcessorsOrder() {
            if (processors == null) {
                throw new InvalidOperationException();
            }

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < processors.Count; i++) {
                sb.Append(processors[i].Id);
                if (i != processors.Count - 1) {
                    sb.Append(", ");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Thrown from CommandExecuting whenever a command is executed while a processor is
        /// handling it.
        /// </summary>
        private static void DenyCommandExecutionHandler(object sender, CommandEventArgs args) {
            throw new InvalidOperationException(Strings.ErrorCommandCanNotBeExecInCmdProcessor);
        }

        /// <summary>
        /// Moves the queued command chain into the given container, then writes an execution-log
        /// patch for the same command ids under that container.
        /// </summary>
        public static void MoveCommandsToContainer(ICommand lastProcessedCommand, IList<Guid> commandIds, IAdmContainer container) {
            CommandQueue.MoveCommandChainFromCommandQueue(lastProcessedCommand, commandIds, container);
            ExecutionLogManager.CreatePatch(commandIds, PipelineProcessor.ExecutionLogManagerContainerRdn, (IAdmObject)container);
        }

        /// <summary>
        /// Reverses MoveCommandsToContainer: the chain goes back into the queue, and the
        /// execution-log patch is applied and then deleted.
        /// </summary>
        public static void MoveCommandsFromContainer(IAdmObject container) {
            CommandQueue.MoveCommandChainToCommandQueue((IAdmContainer)container);
            ExecutionLogManager.ApplyAndDeletePatch(PipelineProcessor.ExecutionLogManagerContainerRdn, container);
        }
    }
}
