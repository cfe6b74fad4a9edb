/*
 * Keeps pipeline commands as adm-EnqueuedCommand objects in a "CN=Command Queue" directory
 * container, keeps the ones this process handles in an in-memory cache, and runs them on
 * thread-pool threads. Commands form chains through a stored expected-command GUID: each waits for
 * the command it names, and a parent command waits for the last of its children, while
 * ExecuteChain blocks its caller on a trigger until that chain ends. The queue subscribes to each
 * cached command's state and stage events and to the pipeline's quit event. It writes changes back
 * to the directory and, when a command quits, starts, releases or removes the commands waiting for
 * it. After a restart, RecoverCommands rebuilds the cache and normalises stored states, and
 * ExecuteRecoveredCommands then runs whatever is READY. Where both locks are held, lock(this) is
 * taken before the lock on the cache.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Management.Automation;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.ApprovalRequests;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Convert=System.Convert;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.CommandPipeline
{
	/// <summary>
	/// Represents a persistent command queue.
	/// </summary>
	public class CommandQueue : IDisposable
	{
		#region Private fields

		/// <summary>
		/// RDN of the child container, beneath the queue container, that InitDelayedCommandManager
		/// binds to or creates for the DelayedCommandManager.
		/// </summary>
		private const string delayedCommandContainerRdn = "CN=Delayed Commands";

		/// <summary>
		/// Source of the random first back-off delay in StartExecuteCommandThreadSafe; the seed is
		/// the current millisecond, a value from 0 to 999.
		/// </summary>
		private readonly Random random = new Random(DateTime.Now.Millisecond);
		/// <summary>
		/// The queue's directory container. It is read under lock(this), and every search first
		/// copies its path under that lock so the search itself runs without holding it.
		/// </summary>
		private IAdmObject container;
		private bool disposed;
		/// <summary>
		/// Triggers of callers blocked in ExecuteChain, keyed by parent command id; the quit
		/// handling looks here to release them.
		/// </summary>
		private readonly ExecuteChainSyncMap syncMap;
		/// <summary>
		/// Handler delegates are built once in the constructor, so every subscribe and unsubscribe
		/// in this class uses the same instances.
		/// </summary>
		private readonly EventHandler<CommandEventArgs> changeCommandStateHandler;
		private readonly EventHandler<CommandEventArgs> changeCommandExecutionStageHandler;
		private readonly EventHandler<CommandEventArgs> commandQuitHandler;
		/// <summary>
		/// In-memory cache of the commands the queue tracks, keyed by id and guarded by a lock on
		/// itself. Search results hand back these same instances, so state changes made through
		/// them reach the subscribed handlers. SortedList.Add throws on a duplicate id.
		/// </summary>
		private readonly SortedList<Guid, ICommand> enqueuedCommands;
		private DelayedCommandManager delayedCommandManager;
		
		#endregion

		#region Constructors and destructor

		#region internal CommandQueue(IADsContainer)

		/// <summary>
		/// Initializes a new instance of <see cref="CommandQueue"/> with the
		/// provided parameters.
		/// </summary>
		/// <param name="parentContainer">Container for initialized instance of
		/// <see cref="CommandQueue"/>. Shouldn't be <b>null</b>.</param>
		internal CommandQueue(IADsContainer parentContainer)
		{
			if (parentContainer == null)
			{
				throw new ArgumentNullException("parentContainer");
			}

			// The cache and chain map exist before the container is bound.
			// InitDelayedCommandManager must run after InitContainer because it builds its
			// container beneath the queue container.
			syncMap = new ExecuteChainSyncMap();
			enqueuedCommands = new SortedList<Guid, ICommand>();
			InitContainer("CN=Command Queue", parentContainer);
			InitDelayedCommandManager();

			changeCommandStateHandler = new EventHandler<CommandEventArgs>(CommandStateChangedHandler);
			changeCommandExecutionStageHandler = new EventHandler<CommandEventArgs>(CommandExecutionStageChangedHandler);
			commandQuitHandler = new EventHandler<CommandEventArgs>(CommandQuitHandler);
			// Only the pipeline's quit event is hooked here, and it is hooked last, once the
			// container and cache exist; Dispose removes it. State and stage events are hooked per
			// command by Enqueue, MoveCommandChainToCommandQueue and RecoverCommands.
			PipelineProcessor.CommandQuit += commandQuitHandler;
		}
		
		#endregion

		#endregion

		#region Public properties
		
		#region IsEmpty

		/// <summary>
		/// Returns a value indicating whether the queue is empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				AdsPath containerPath;
				lock (this)
				{
					containerPath = container.ObjectInfo.Path;
				}

				// Queries the directory, not the cache, for at most one direct adm-EnqueuedCommand
				// child and loads no attributes, so stored commands this process never cached also
				// count. An empty container makes MoveNext return false, and IsEmpty is then true.
				IEnumerator<AdmSearchResult> e =
					DirectorySearcherBuilder.Default(containerPath)
						.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
						.SizeLimit(1)
						.DoNotLoadProperties()
						.Criteria(new Criteria().AddType("adm-EnqueuedCommand"))
						.Build().GetEnumerator();
				try
				{
					return !e.MoveNext();
				}
				finally
				{
					if (e != null)
						e.Dispose();
				}
			}
		}

		#endregion
		#region DelayedCommandManager

		/// <summary>
		/// Gets the <see cref="DelayedCommandManager"/> for this queue.
		/// </summary>
		internal DelayedCommandManager DelayedCommandManager
		{
			get { return delayedCommandManager; }
		}

		#endregion
		#region Container

		/// <summary>
		/// Gets the container that stores the ADSI object for this queue.
		/// </summary>
		internal IAdmObject Container
		{
			// Returns the container under the same lock that guards it.
			get { lock (this) { return container; } }
		}

		#endregion

		#endregion

		#region Public methods

		#region Enqueue(ICommand [,Guid [,Guid [,Guid]]])

		/// <summary>
		/// Adds the command to the queue and sets its execution stage to
		/// <see cref="CommandExecutionStage.WaitingForExecute"/>.
		/// </summary>
		/// <param name="command">The command to be added to the queue. Cannot be <b>null</b>.</param>
		public void Enqueue(ICommand command)
		{
			// Guid.Empty for any identifier means the matching attribute is not written at all.
			Enqueue(command, Guid.Empty, Guid.Empty, Guid.Empty);
		}

		/// <summary>
		/// Adds the command to the queue and sets its execution stage to
		/// <see cref="CommandExecutionStage.WaitingForExecute"/>. 
		/// The command needs to wait for another command to finish before execution.
		/// </summary>
		/// <param name="command">The command to be added to the queue. Cannot be <b>null</b>.</param>
		/// <param name="expectedCommandId">The identifier of the command that expected command
		/// is waiting for. Cannot be <b>null</b>.</param>
		public void Enqueue(ICommand command, Guid expectedCommandId)
		{
			Enqueue(command, expectedCommandId, Guid.Empty, Guid.Empty);
		}

		/// <summary>
		/// Adds the command to the queue and sets its execution stage to
		/// <see cref="CommandExecutionStage.WaitingForExecute"/>. 
		/// </summary>
		/// <param name="command">The command to be added to the queue. Cannot be <b>null</b>.</param>
		/// <param name="expectedCommandId">The identifier of the command that expected command
		/// is waiting for. Cannot be <b>null</b>.</param>
		/// <param name="commandProcessorId">The identifier of the <see cref="ICommandProcessor"/>
		/// that expected command is waiting for. Cannot be <b>null</b>.</param>
		public void Enqueue(ICommand command, Guid expectedCommandId, Guid commandProcessorId)
		{
			Enqueue(command, expectedCommandId, commandProcessorId, Guid.Empty);
		}

		/// <summary>
		/// Adds the command to the queue and sets its execution stage to
		/// <see cref="CommandExecutionStage.WaitingForExecute"/>. 
		/// </summary>
		/// <param name="command">The command to be added to the queue. Cannot be <b>null</b>.</param>
		/// <param name="expectedCommandId">The identifier of the command that expected command
		/// is waiting for. Cannot be <b>null</b>.</param>
		/// <param name="commandProcessorId">The identifier of the <see cref="ICommandProcessor"/>
		/// that expected command is waiting for. Cannot be <b>null</b>.</param>
		/// <param name="parentCommandId">The identifier of the parent command.</param>
		public void Enqueue(ICommand command, Guid expectedCommandId, Guid commandProcessorId, Guid parentCommandId)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			lock (this)
			{
				// The object is named cn=<command id> by BuildCommandRdn, so the name is unique
				// per id; it exists only in memory until SetInfo.
				IAdmObject commandObject = (IAdmObject)
					((IADsContainer)container).Create("adm-EnqueuedCommand", BuildCommandRdn(command.Id));

				// The whole command is stored as serialized bytes. State and stage are also kept
				// as integer attributes, which searches filter on and which BuildCommand uses to
				// override the serialized values.
				commandObject.Put("adm-SerializedData", SerializeCommand(command));
				commandObject.Put("adm-CommandGuid", command.Id.ToByteArray());
				commandObject.Put("adm-CommandState", (int)command.State);
				commandObject.Put("adm-ExecutionStage", (int)command.ExecutionStage);
				if (commandProcessorId != Guid.Empty)
				{
					commandObject.Put("adm-StartingProcessorGuid", commandProcessorId.ToByteArray());
				}
				if (expectedCommandId != Guid.Empty)
				{
					commandObject.Put("adm-ExpectedCommandGuid", expectedCommandId.ToByteArray());
				}
				if (parentCommandId != Guid.Empty)
				{
					commandObject.Put("adm-ParentCommandGuid", parentCommandId.ToByteArray());
				}
                
                // Once subscribed, this instance's later State and ExecutionStage changes are
                // written to its object by the handlers, as long as its id stays cached.
                SubscribeQueueToCommandEvents(command);
               
                lock (enqueuedCommands)
                {
                    // SetInfo and the cache add run under the cache lock together, so Contains
                    // cannot report the command before its object has been committed.
                    commandObject.SetInfo();
                    enqueuedCommands.Add(command.Id, command);
                }
			}
		}
		#endregion

		#region Insert

		/// <summary>
		/// Inserts the command in the queue so that it executes right before the command
		///  with the specified identifier all that waiting for it;   
		/// and sets its execution stage to <see cref="CommandExecutionStage.WaitingForExecute"/>.
		/// </summary>
		/// <param name="command">The command to be inserted to the queue. Cannot be <b>null</b>.</param>
		/// <param name="insertAfterCommandId">A command before which the inserted command will be
		/// executed.</param>
		/// <param name="parentCommandId">The identifier of the parent command.</param>
		public void Insert(ICommand command, Guid insertAfterCommandId, Guid parentCommandId)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			lock (this)
			{
				// Waiting commands are read before the new command is enqueued; the new one also
				// waits for insertAfterCommandId and would otherwise be re-pointed at itself.
				// Example: with B waiting for A, inserting X after A leaves X waiting for A and B
				// waiting for X, so the order becomes A, X, B.
				IList<ICommand> commandsToUpdate = GetWaitingCommands(insertAfterCommandId);

				Enqueue(command, insertAfterCommandId, Guid.Empty, parentCommandId);

				foreach (ICommand waitingCommand in commandsToUpdate)
				{
					// SetExpectedCommandId also marks each re-pointed command WAITING, both in the
					// directory and in memory.
					SetExpectedCommandId(waitingCommand, command.Id);
				}
			}
		}

		#endregion

		#region Dequeue(ICommand)

		/// <summary>
		/// Removes the command from the queue.
		/// </summary>
		/// <param name="command">The command to to remove from the queue. Cannot be <b>null</b>.</param>
		public void Dequeue(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			lock (this)
			{
			    // Unsubscribing first stops the handlers from writing to an object that is about
			    // to be deleted.
			    UnsubscribeQueueFromCommandEvents(command);
                // The directory delete and the cache removal share the cache lock, so Contains
                // turns false only together with the deletion.
                lock (enqueuedCommands)
                {
                    ((IADsContainer)container).Delete("adm-EnqueuedCommand", BuildCommandRdn(command.Id));
                    enqueuedCommands.Remove(command.Id);
                }
			}
		}

		#endregion

		#region ExecuteChain(IList<ICommand>, ICommand, Guid)

		/// <summary>
		/// Enqueues commands from the list and executes the first one. 
		/// When all commands in the list are processed, the parent command is processed also.
		/// </summary>
		/// <param name="commands">The commands to be processed. Cannot be <b>null</b>.</param>
		/// <param name="parentCommand">The parent command, that will be processed
		/// after all commands from the list. Cannot be <b>null</b>.</param>
		/// <param name="commandProcessorId">The identifier of the <see cref="ICommandProcessor"/>
		/// that started this chain.</param>
		/// <returns><see cref="ExecuteChainResult.Succeeded"/> is <b>true</b>
		/// if all commands in the chain succeeded;
		/// <b>false</b> if one of the commands failed. Result also includes command,
		/// that failed or was canceled.</returns>
		public ExecuteChainResult ExecuteChain(IList<ICommand> commands, ICommand parentCommand, Guid commandProcessorId)
		{
			if (commands == null)
			{
				throw new ArgumentNullException("commands");
			}
			if (parentCommand == null)
			{
				throw new ArgumentNullException("parentCommand");
			}
			// The parent must not be one of the chained commands, and the chain needs at least one
			// command. Either case, like a null entry, raises a bare ArgumentException.
			if (commands.IndexOf(parentCommand) != -1 || commands.Count == 0)
			{
				throw new ArgumentException();
			}

			if (Enumerable.Any(commands, command => command == null))
			{
				throw new ArgumentException();
			}
            	                
            // A parent already in the queue only has its starting processor id updated. Otherwise
            // it is enqueued with that processor id and no expected command.
            if (Contains(parentCommand.Id))
            {
                SetStartingProcessorId(parentCommand.Id, commandProcessorId);
            }
            else
            {
			    Enqueue(parentCommand, Guid.Empty, commandProcessorId);
            }

		    Guid expectedCommand = Guid.Empty;
			int i;
			// Builds a linear chain: the first command has no expected command, each later one
			// waits for the one before it, and all share the parent. Example: for [C1, C2, C3] and
			// parent P, C2 waits for C1 and C3 waits for C2.
			for (i = 0; i < commands.Count; i++)
			{
				ICommand command = commands[i];
				// The first command is stored as SUSPENDED and the rest as WAITING, because
				// Enqueue writes the current State into adm-CommandState.
				command.State = (i == 0 ? OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED : OPERATION_STATE_ENUM.OPERATION_STATE_WAITING);
				Enqueue(command, expectedCommand, Guid.Empty, parentCommand.Id);
				expectedCommand = command.Id;
			}
			// The first command is set READY only after it has been enqueued, so the change is
			// made on a cached, subscribed instance.
			commands[0].State = OPERATION_STATE_ENUM.OPERATION_STATE_READY;

			// The parent waits for the last chained command (P for C3 in the example) and is
			// marked WAITING. It is never started here; ProcessWaitingCommands finds its trigger
			// when C3 finishes.
			SetExpectedCommandId(parentCommand, commands[commands.Count - 1].Id);
			ExecuteChainResult chainResult;
			using (CommandProcessingTrigger trigger = new CommandProcessingTrigger())
			{
				// The trigger is registered before the first command starts, so even a chain that
				// ends at once finds it. Because it wraps a manual-reset event, a Resume that
				// arrives before Suspend still releases the wait.
				syncMap.Add(parentCommand.Id, trigger);
				StartExecuteCommandThread(commands[0], Guid.Empty);
				// Blocks the calling thread, with no timeout, until ProcessWaitingCommands resumes
				// the trigger with success or ProcessIndirectlyAffectedCommands resumes it with
				// failure and the command that ended the chain.
				trigger.Suspend();

                chainResult = trigger.Result;
                
				// On success the parent moves to PROCESSING. On failure it takes the state of the
				// command that stopped the chain, for example FAILED_NO_CONTINUE.
				if (chainResult.Succeeded)
				{
					parentCommand.State = OPERATION_STATE_ENUM.OPERATION_STATE_PROCESSING;
				}
                else if (chainResult.LastProcessedCommand != null)
                {
                    parentCommand.State = chainResult.LastProcessedCommand.State;
                }
                
                chainResult = trigger.Result;
			}
		    return chainResult;
		}

		#endregion

		#region EnqueueChain(IList<ICommand>, ICommand, ICommand, Guid)

		/// <summary>
		/// Enqueues commands from the list, so they will be executed after the command with
		/// commpleted state.
		/// </summary>
		/// <param name="commands">The commands to be processed. Cannot be <b>null</b>.</param>
		/// <param name="parentCommand">The parent command, that will be processed
		/// after all commands from the list. Cannot be <b>null</b>.</param>
		/// <param name="expectedCommand">The command you want to wait for. Cannot be <b>null</b>.</param>
		/// <param name="parentCommandProcessorId">The identifier of the <see cref="ICommandProcessor"/>
		/// that started the parent command.</param>
		/// <exception cref="InvalidOperationException">If command is being executed or already executed.</exception>
		/// <exception cref="ArgumentException">If expectedCommand.State is wrong.</exception>
		public void EnqueueChain(IList<ICommand> commands, ICommand parentCommand, ICommand expectedCommand, Guid parentCommandProcessorId)
		{
			if (commands == null)
			{
				throw new ArgumentNullException("commands");
			}
			if (parentCommand == null)
			{
				throw new ArgumentNullException("parentCommand");
			}
			if (expectedCommand == null)
			{
				throw new ArgumentNullException("expectedCommand");
			}
			// An expected command that has already completed or is itself waiting is refused with
			// InvalidOperationException.
			if (expectedCommand.State == OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED || 
				expectedCommand.State == OPERATION_STATE_ENUM.OPERATION_STATE_WAITING)
			{
				throw new InvalidOperationException();
			}
			if (commands.IndexOf(parentCommand) != -1 || commands.Count == 0)
			{
				throw new ArgumentException();
			}
			foreach (ICommand command in commands)
			{
				if (command == null)
				{
					throw new ArgumentException();
				}
			}

			// An expected command that is not yet queued is accepted only in PROCESSING, SUSPENDED
			// or one of the two FAILED states, and is then enqueued on its own with no links.
			if (!Contains(expectedCommand.Id))
			{
				if (expectedCommand.State != OPERATION_STATE_ENUM.OPERATION_STATE_PROCESSING &&
					expectedCommand.State != OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED &&
					expectedCommand.State != OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE &&
					expectedCommand.State != OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE)
				{
					throw new ArgumentException();
				}
				Enqueue(expectedCommand);
			}
           
			if (Contains(parentCommand.Id))
			{
                SetStartingProcessorId(parentCommand.Id, parentCommandProcessorId);   
			}
			else
			{
                Enqueue(parentCommand, Guid.Empty, parentCommandProcessorId);
			}

			// Each new command is stored as WAITING; the first waits for expectedCommand and each
			// later one for its predecessor. Unlike ExecuteChain, nothing is started here and the
			// parent's expected command is left unchanged.
			Guid expectedCommandId = expectedCommand.Id;
			foreach (ICommand command in commands)
			{
				command.State = OPERATION_STATE_ENUM.OPERATION_STATE_WAITING;
				Enqueue(command, expectedCommandId, Guid.Empty, parentCommand.Id);
				expectedCommandId = command.Id;
			}
		}

		#endregion

		#region ExecuteChain helpers

		#region StartExecuteCommandThreadSafe(ICommand, Guid)

		private void StartExecuteCommandThreadSafe(ICommand command, Guid startingProcessorId)
		{
			// Starts the command at once when the pipeline's work-item counter is not busy;
			// otherwise it schedules an ExecuteCommandsTask to try again later.
			if (!PipelineProcessor.WorkItemCounter.IsBusy())
			{
				StartExecuteCommandThread(command, startingProcessorId);
			}
			else
			{
				// Wait until a ThreadPool thread become available.
				TimeSpan nextWaitTimeout = TimeSpan.FromMilliseconds(random.Next(1000, 10000));
				// The first retry fires after a random delay of 1,000 to 9,999 ms and carries
				// twice that delay for its own next wait. Example: a 3 s draw gives retries after
				// 3, 6, 12, 24 and 48 s, then every 60 s while the counter stays busy.
				ExecuteCommandsTask task = new ExecuteCommandsTask(command, startingProcessorId, this, nextWaitTimeout + nextWaitTimeout);
				TaskManager.Instance.ExecuteTaskAsync(task, nextWaitTimeout);
			}
		}

		#endregion

		#region StartExecuteCommandThread(ICommand, Guid)

		private void StartExecuteCommandThread(ICommand command, Guid startingProcessorId)
		{
			try
			{
				// The counter is raised before queuing and lowered in the work item's finally, so
				// it counts items that are queued or running. If QueueUserWorkItem itself throws,
				// the catch lowers it and rethrows.
				PipelineProcessor.WorkItemCounter.Increment();
				ThreadPool.QueueUserWorkItem(
					delegate(object obj)
						{
							try
							{
								// The command and the processor id travel in one object array
								// because the callback takes a single state argument.
								object[] args = (object[]) obj;
								ICommand cmd = (ICommand) args[0];
								// Thread culture is a windows thread property, so even if on a DB side thread created by a pool 
								// is different from the initial DB thread, culture would be kept *****per http thread*****
								// So need to set culture each time, when creating new thread in the pool
								Thread.CurrentThread.CurrentCulture = cmd.CurrentCulture;
								// The UI culture is also taken from the command's CurrentCulture,
								// not from a separate UI culture.
								Thread.CurrentThread.CurrentUICulture = cmd.CurrentCulture;
								ExecuteCommandCore(cmd, (Guid) args[1]);
							}
							finally
							{
								PipelineProcessor.WorkItemCounter.Decrement();
							}
						}, new object[] {command, startingProcessorId});
			}
			catch (Exception)
			{
				PipelineProcessor.WorkItemCounter.Decrement();
				throw;
			}
		}
        #endregion

		#region ExecuteCommandCore(ICommand, Guid)

		private void ExecuteCommandCore(ICommand command, Guid startingProcessorId)
		{
			try
			{
				PipelineProcessor.ProcessCommandFromQueue(command, startingProcessorId);
			}
			catch (Exception e)
			{
				// Any exception from processing is logged and marks the command
				// FAILED_NO_CONTINUE. That state makes the next call dequeue all its dependants
				// and release any ExecuteChain caller waiting on its chain.
				Logger.Log(2108, new LogMessageOptions { Exception = e });
				command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
				
				// A second failure is only logged, because an exception escaping a thread-pool
				// work item ends the process.
				try
				{
					ProcessIndirectlyAffectedCommands(command, command);
				}
				catch (Exception criticalException)
				{
					Logger.Log(2999, new LogMessageOptions { Exception = criticalException });
				}
			}
		}
		#endregion

		#endregion

		#region ResumeCommand(Guid) and ResumeCommand(ICommand)

		/// <summary>
		/// Continues execution of command with specified id.
		/// </summary>
		/// <param name="commandId">ID of command to continue execution.</param>
		public void ResumeCommand(Guid commandId)
		{
			// GetCommand reads the cache first and otherwise rebuilds the command from its
			// directory object; a rebuilt instance is neither cached nor subscribed.
			ResumeCommand(GetCommand(commandId));
		}

        /// <summary>
        /// Continues execution of command.
        /// </summary>
        /// <param name="command">Command to continue execution.</param>
		public void ResumeCommand(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}
			// Only a SUSPENDED command can be resumed; any other state raises ArgumentException,
			// with the id, state and command in the message.
			if (command.State != OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED)
			{
				throw new ArgumentException(
					string.Format(CultureInfo.CurrentCulture,
						Strings.ErrorCantResumeNotSuspendedCommandTemplate, command.Id, command.State, command));
			}

			// Starts at once, without the busy check in StartExecuteCommandThreadSafe, and passes
			// the processor id stored on the command's object.
			StartExecuteCommandThread(command, GetStartingProcessorId(command.Id));
		}

		#endregion

		#region Contains(Guid)

		/// <summary>
		/// Returns <b>true</b> if the command is in the queue;
		/// otherwise, <b>false</b>.
		/// </summary>
		/// <param name="id">The identifier of a command to search for. Cannot be <b>null</b>.</param>
		/// <returns><b>true</b> if the command is in the queue;
		/// otherwise, <b>false</b>.</returns>
		public bool Contains(Guid id)
		{
			// Checks only the in-memory cache, so a command that is stored in the directory but
			// not cached reports false.
			lock (enqueuedCommands)
			{
				return enqueuedCommands.ContainsKey(id);
			}
		}

		#endregion

		#region GetCommandFromCache(Guid)

		/// <summary>
		/// Returns a command with the specified id from a queue cache or <b>null</b> if
		/// such command is not found in a cache.
		/// </summary>
		/// <param name="id">The identifier of the command to get from the queue cache. Cannot be <b>null</b>.</param>
		/// <returns>A command with the specified id or <b>null</b> otherwise.</returns>
		public ICommand GetCommandFromCache(Guid id)
		{
			// Reads from the in-memory cache only, under its lock, and never touches the
			// directory.
			lock (enqueuedCommands)
			{
				ICommand result;
				if (!enqueuedCommands.TryGetValue(id, out result))
				{
					return null;
				}
				return result;
			}
		}

		#endregion

		#region GetAllCommands()

		/// <summary>
		/// Returns all commands into the queue.
		/// </summary>
		/// <returns>A collection of the queued commands.</returns>
		public IList<ICommand> GetAllCommands()
		{
			// Returns cached instances where they exist and builds the rest from the directory.
			return GetCommands(new Criteria().AddType("adm-EnqueuedCommand"));
		}

		#endregion

		#region ChangeExecutionStage(CommandExecutionStage)

		internal void ChangeExecutionStage(Guid commandId, CommandExecutionStage stage)
		{
			// Binds to the object by path without loading attributes and overwrites only
			// adm-ExecutionStage.
			IADs commandObject = FindCommandObject(commandId, null);
			commandObject.Put("adm-ExecutionStage", (int)stage);
			commandObject.SetInfo();
		}
		#endregion

		#region internal methods

		#region GetWaitingCommands(Guid)

		internal IList<ICommand> GetWaitingCommands(Guid commandId)
		{
			// Finds queued objects whose adm-ExpectedCommandGuid equals commandId, that is, the
			// direct followers in a chain; commands further down the chain are not included.
			return GetCommands(Criteria.Create(
				 "adm-ExpectedCommandGuid", new[] { commandId }, "adm-EnqueuedCommand"));
		}
		#endregion

		#region GetCommand(Guid)

		internal ICommand GetCommand(Guid commandId)
		{
			ICommand result = GetCommandFromCache(commandId);
			if (result != null)
			{
				return result;
			}
			// On a cache miss, loads the four stored attributes and builds a fresh instance, which
			// is not added to the cache.
			return BuildCommand(FindCommandObject(commandId, commandPropertyNames));
		}

		#endregion

		#region static GetCommand(AdsPath, Guid)

		internal static ICommand GetCommand(AdsPath containerPath, Guid commandId)
		{
			// Static form that works for any container path and never consults a cache.
			return BuildCommand(FindCommandObject(containerPath, commandId, commandPropertyNames));
		}
		#endregion

		#region GetExpectedCommandId(Guid)

		internal Guid GetExpectedCommandId(Guid commandId)
		{
			return GetSingleValuedGuidProperty(commandId, "adm-ExpectedCommandGuid");
		}
		#endregion

		#region SetExpectedCommandId(Guid, Guid)

		internal void SetExpectedCommandId(ICommand command, Guid expectedCommandId)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			IAdmTop commandObject = FindCommandObject(command.Id, null);
			// A non-empty id also stores WAITING. Guid.Empty leaves the stored state alone, so
			// callers that clear the link, such as PrepareCommandsWaitingForCompleted, set the
			// state themselves first.
			if (expectedCommandId != Guid.Empty)
			{
				commandObject.Put("adm-CommandState", (int)OPERATION_STATE_ENUM.OPERATION_STATE_WAITING);
			}
			commandObject.Put("adm-ExpectedCommandGuid", expectedCommandId.ToByteArray());
			commandObject.SetInfo();

			// The in-memory state changes only after SetInfo has succeeded.
			if (expectedCommandId != Guid.Empty)
			{
				command.State = OPERATION_STATE_ENUM.OPERATION_STATE_WAITING;
			}
		}
		#endregion

		#region SetStartingProcessorId(Guid, Guid)

		internal void SetStartingProcessorId(Guid commandId, Guid startingProcessorId)
		{
			// Binds without loading attributes and overwrites only the starting processor id; the
			// object must already exist.
			IADs commandObject = FindCommandObject(commandId, null);
			commandObject.Put("adm-StartingProcessorGuid", startingProcessorId.ToByteArray());
			commandObject.SetInfo();
		}
		#endregion

		#region GetStartingProcessorId(Guid)

		internal Guid GetStartingProcessorId(Guid commandId)
		{
			// Reads the processor id stored when the command was enqueued or re-pointed;
			// Guid.Empty when none is stored.
			return GetSingleValuedGuidProperty(commandId, "adm-StartingProcessorGuid");
		}
		#endregion

		#region GetParentCommandId(Guid)

		internal Guid GetParentCommandId(Guid commandId)
		{
			// Reads the parent id written by Enqueue's parentCommandId; Guid.Empty when none is
			// stored.
			return GetSingleValuedGuidProperty(commandId, "adm-ParentCommandGuid");
		}
		#endregion

		#region UpdateCommand(ICommand)

		internal void UpdateCommand(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			IAdmTop commandObject = FindCommandObject(command.Id, null);
			UpdateCommand(command, commandObject);
		}
		#endregion
		#region UpdateCommand(AdsPath, ICommand)

		internal static void UpdateCommand(AdsPath containerPath, ICommand command)
		{
			if (containerPath == null)
			{
				throw new ArgumentNullException("containerPath");
			}
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			IAdmTop commandObject = FindCommandObject(containerPath, command.Id, null);
			UpdateCommand(command, commandObject);
		}
		#endregion
		#region private UpdateCommand(ICommand, IAdmTop)

		private static void UpdateCommand(ICommand command, IAdmTop commandObject)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			// Rewrites only adm-SerializedData. adm-CommandState and adm-ExecutionStage are
			// maintained separately by the state and stage handlers, Enqueue and
			// SetExpectedCommandId.
			commandObject.Put("adm-SerializedData", SerializeCommand(command));
			commandObject.SetInfo();
		}
		#endregion

		#region RecoverCommands()

		/// <summary>
		/// Recovers commands in intermediate stages to allow processing them after shutdown.
		/// </summary>
		/// <returns>Collection of commands to be processed.</returns>
		internal IList<ICommand> RecoverCommands()
		{
			// Order matters: commands are cached and subscribed first, so every later step finds
			// the same instances through GetCommands. Next, failed commands and their dependants
			// are removed, then commands left mid-execution, then finished commands release their
			// followers, and finally interrupted PROCESSING commands lose their children and
			// become READY.
			IList<ICommand> commands = GetAllCommands();
			AddCommandsToCache(commands);
			SubscribeToCommands(commands);
			DequeueCommandsWaitingForFailed();
			CancelIncompletelyExecutedCommands();
			PrepareCommandsWaitingForCompleted();
			PrepareToRestartProcessingCommands();
			// The result is every command now stored as READY, found again by its adm-CommandState
			// value.
			return GetCommands(OPERATION_STATE_ENUM.OPERATION_STATE_READY);
		}
		#endregion

		#region ExecuteRecoveredCommands(IList<ICommand>)

		/// <summary>
		/// Executes commands recovered by <see cref="RecoverCommands"/>.
		/// </summary>
		/// <param name="recoveredCommands">Commands to be executed.</param>
		internal void ExecuteRecoveredCommands(IList<ICommand> recoveredCommands)
		{
			int counter = 0;
			foreach (ICommand command in recoveredCommands)
			{
				// Each command goes through the busy check, so starts beyond what the work-item
				// counter allows are retried later with back-off.
				StartExecuteCommandThreadSafe(command, GetStartingProcessorId(command.Id));
				counter++;
				// Let a running commands to finish. Those commands could create new base objects that
				// will finish recovery for I'Queue and I'Logs.
				if (counter % 50 == 0)
				{
					// Every 50th start, for example after the 50th and the 100th, the loop yields
					// for 1 ms.
					Thread.Sleep(1);
				}
			}
		}
		#endregion

		#region CheckRevision()

		/// <summary>
		/// Checks command override for compatibility and updates <c>revision</c> attribute.
		/// </summary>
		public void CheckRevision()
		{
			IAdmObject queueObject = Container;
			// A missing revision attribute reads as 0. ApplyRevision2Changes runs only below
			// revision 2, and the attribute is raised to 2 only when it returns true, so a failed
			// pass is retried on the next call.
			if (AdsiHelper.GetAttributeValue(queueObject, "revision", 0) < 2 && ApplyRevision2Changes())
			{
				queueObject.Put("revision", 2);
				// SetInfoEx with this single name commits only the revision attribute.
				queueObject.SetInfoEx(new[] {"revision"});
			}
		}

		#endregion

		#region Shutdown()

		/// <summary>
		/// Unsubscribes and removes from cache all commands in queue.
		/// </summary>
		internal void Shutdown()
		{
			// Directory objects stay in place; only subscriptions and cache entries are dropped,
			// so RecoverCommands can pick the commands up again.
			IList<ICommand> commands = GetAllCommands();
			UnsubscribeFromCommands(commands);
			RemoveCommandsFromCache(commands);
		}
		#endregion

		#region GetWaitingCommandChain(Guid)

		internal IList<Guid> GetWaitingCommandChain(Guid commandId)
		{
			// Depth-first preorder over followers: the id itself, then each follower's whole
			// chain. Example: if B and D wait for A and C waits for B, the result is A, B, C, D,
			// with B and D in the order the search returns them.
			List<Guid> chain = new List<Guid>();
			chain.Add(commandId);
			foreach (ICommand waitingCommand in GetWaitingCommands(commandId))
			{
				Guid waitingCommandId = waitingCommand.Id;
				IList<Guid> waitingCommandChain = GetWaitingCommandChain(waitingCommandId);
				chain.AddRange(waitingCommandChain);
			}
			return chain;
		}
		#endregion

        #region MoveCommandChainFromCommandQueue(ICommand, IList<Guid>, IAdmContainer)

        /// <summary>
        /// Moves commands from this command queue to another container.
        /// </summary>
        /// <param name="commandIds">List of command GUIDS to move. Cannot be <b>null</b>.</param>
        /// <param name="containerToMove">Container to move commands to. Cannot be <b>null</b>.</param>
        internal void MoveCommandChainFromCommandQueue(ICommand lastProcessedCommand, IList<Guid> commandIds, IAdmContainer containerToMove)
        {
            lock (this)
            {
                // Each object is looked up by id in the directory. Ids without an object produce
                // nothing here but are still removed from the cache below.
                foreach (IAdmObject commandObject in GetWaitingCommandObjects(commandIds))
                {
                    Guid? commandId = AdsiHelper.GetGuidAttributeValue(commandObject, "adm-CommandGuid");
                    ICommand command;
                    // A cached command's serialized data is rewritten first, so the copy carries
                    // its latest in-memory form.
                    if (enqueuedCommands.TryGetValue(commandId.Value, out command))
                    {                                                                                                                            
                        //update command object state
                        UpdateCommand(command, commandObject);
                    }

                    ((IADs)((IADsContainer)containerToMove).CopyHere(commandObject.ADsPath, null)).SetInfo();
                    // The copy is committed in the target container before the source object and
                    // its subtree are deleted.
                    commandObject.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                }

                // Cache entries are removed and unsubscribed only after every object has been
                // moved.
                foreach (Guid id in commandIds)
                {
                    lock (enqueuedCommands)
                    {
                        ICommand command;
                        if (enqueuedCommands.TryGetValue(id, out command))
                        {
                            UnsubscribeQueueFromCommandEvents(command);
                            enqueuedCommands.Remove(id);
                        }
                    }
                }
            }
        }

        #endregion

        #region MoveCommandChainToCommandQueue(IAdmContainer)

        /// <summary>
        /// Moves commands from another container to this command queue.
        /// </summary>
        /// <param name="commandContainer">Command container to move from.</param>
        internal void MoveCommandChainToCommandQueue(IAdmContainer commandContainer)
        {
            lock (this)
            {
                IAdmContainer commandQueueContainer = (IAdmContainer)container;
                IADsContainer otherContainerWithFilter = ((IADsContainer)commandContainer);
                // The filter makes enumeration of the source container return only
                // adm-EnqueuedCommand objects; it stays set on that container object.
                otherContainerWithFilter.Filter = new object[] { "adm-EnqueuedCommand" };
                foreach (IAdmObject commandObject in (IADsContainer)commandContainer)
                {
                    ((IADs)((IADsContainer)commandQueueContainer).CopyHere(commandObject.ADsPath, null)).SetInfo();

                    // The command is built from the source object before that object is deleted;
                    // Add throws if the id is already cached.
                    ICommand command = BuildCommand(commandObject);
                    lock (enqueuedCommands)
                    {
                        enqueuedCommands.Add(command.Id, command);
                    }
                    SubscribeQueueToCommandEvents(command);
                    commandObject.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                }
            }
        }
        #endregion
	
	    #region GetWaitingCommandObjects()
        /// <summary>
        /// Gets an IAdmObject collection of commands with specified GUIDs.
        /// </summary>
        /// <param name="commandIDs">Command GUIDs</param>
        /// <returns>IAdmObject collection of commands.</returns>
        private IList<IAdmObject> GetWaitingCommandObjects(IList<Guid> commandIDs)
        {
            AdsPath containerPath;
            lock (this)
            {
                containerPath = container.ObjectInfo.Path;
            }

            // Searches only direct children for adm-EnqueuedCommand objects matching the given
            // ids, loading just adm-CommandGuid.
            DirectorySearcher waitingCommandsSearch = DirectorySearcherBuilder.Default(containerPath)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                .DoNotCacheResults()
                .AddPropertiesToLoad("adm-CommandGuid")
                .Criteria(Criteria.Create(
                    "adm-CommandGuid", commandIDs, "adm-EnqueuedCommand"))
                .Build();
            
            List<IAdmObject> waitingCommands = new List<IAdmObject>();
            foreach (AdmSearchResult result in waitingCommandsSearch)
            {
                // Each hit is bound as a full object so that it can be copied and deleted.
                IAdmObject obj = AdmObjectBinder.BindToObject(result);
                waitingCommands.Add(obj);
            }

            return waitingCommands;
        }
	    #endregion
	
	    #region SubscribeToCommands(IList<ICommand> commands)

		private void SubscribeToCommands(IList<ICommand> commands)
		{
			foreach (ICommand command in commands)
			{
				SubscribeQueueToCommandEvents(command);
			}
		}
		#endregion

		#region UnsubscribeFromCommands(IList<ICommand> commands)
		private void UnsubscribeFromCommands(IList<ICommand> commands)
		{
			foreach (ICommand command in commands)
			{
				UnsubscribeQueueFromCommandEvents(command);
			}
		}
		#endregion

		#region AddCommandsToCache(IList<ICommand> commands)

		private void AddCommandsToCache(IList<ICommand> commands)
		{
			foreach (ICommand command in commands)
			{
				lock (enqueuedCommands)
				{
					// SortedList.Add throws on an id that is already cached, so recovery needs an
					// empty cache.
					enqueuedCommands.Add(command.Id, command);
				}
			}
		}
		#endregion

		#region RemoveCommandsFromCache(IList<ICommand> commands)

		private void RemoveCommandsFromCache(IList<ICommand> commands)
		{
			foreach (ICommand command in commands)
			{
				lock (enqueuedCommands)
				{
					enqueuedCommands.Remove(command.Id);
				}
			}
		}
		#endregion

		#region PrepareToRestartProcessingCommands()

		private void PrepareToRestartProcessingCommands()
		{
			foreach (ICommand command in GetCommands(OPERATION_STATE_ENUM.OPERATION_STATE_PROCESSING))
			{
				// Prepare for rerun. Remove child commands that was, of cause, not completed.
				DequeueChildCommands(command.Id);
				command.State = OPERATION_STATE_ENUM.OPERATION_STATE_READY;
			}
		}

		private void DequeueChildCommands(Guid parentCommandId)
		{
			foreach (ICommand child in GetChildCommands(parentCommandId))
			{
				// Removes the whole subtree recursively, dequeuing grandchildren before the child
				// that created them.
				DequeueChildCommands(child.Id);
				Dequeue(child);
			}
		}
		#endregion

		#region PrepareCommandsWaitingForCompleted()

		private void PrepareCommandsWaitingForCompleted()
		{
			// Completed and FAILED_CAN_CONTINUE commands are handled alike: each direct follower
			// becomes READY with its link cleared, and the finished command is dequeued.
			IList<ICommand> commands = GetCommands(OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED);
		    IList<ICommand> quitCommands = GetCommands(OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE);

            List<ICommand> allCommands = new List<ICommand>(commands.Count + quitCommands.Count);
            allCommands.AddRange(commands);
            allCommands.AddRange(quitCommands);

			foreach (ICommand command in allCommands)
			{
				foreach (ICommand waitingCommand in GetWaitingCommands(command.Id))
				{
					// The state goes to READY before the link is cleared, because
					// SetExpectedCommandId with Guid.Empty leaves the stored state untouched.
					waitingCommand.State = OPERATION_STATE_ENUM.OPERATION_STATE_READY;
					SetExpectedCommandId(waitingCommand, Guid.Empty);
				}

				Dequeue(command);
			}
		}
		#endregion

		#region DequeueCommandsWaitingForFailed()

		private void DequeueCommandsWaitingForFailed()
		{
			foreach (ICommand command in GetCommands(OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE))
			{
				// A FAILED_NO_CONTINUE command takes out of the queue every command that waits on
				// it, directly or through others, and then leaves itself.
				DequeueCommandsWaitingForCommand(command.Id);
				Dequeue(command);
			}
		}
		#endregion

		#region CancelIncompletelyExecutedCommands()

		private void CancelIncompletelyExecutedCommands()
		{
			// Commands stored at the BeingExecuted stage were cut off mid-run. They are not rerun
			// but dequeued together with all their dependants, and each one is logged.
			foreach (ICommand command in GetCommands(CommandExecutionStage.BeingExecuted))
			{
				DequeueCommandsWaitingForCommand(command.Id);
				Dequeue(command);
				Logger.Log(2106, command);
			}
		}
		#endregion

		#region DequeueCommandsWaitingForCommand(Guid)

		private void DequeueCommandsWaitingForCommand(Guid expectedCommandId)
		{
			// Removes dependants deepest first, so each command's followers are dequeued before
			// the command itself.
			foreach (ICommand waitingCommand in GetWaitingCommands(expectedCommandId))
			{
				DequeueCommandsWaitingForCommand(waitingCommand.Id);
				Dequeue(waitingCommand);
			}
		}
		#endregion

		#endregion

		#endregion

		#region Private methods

		#region InitContainer(string, IADsContainer)

		private void InitContainer(string containerRdn, IADsContainer parentContainer)
		{
			try
			{
				// The queue container is the named child of the pipelined form of the parent; the
				// bind doubles as the existence check.
				AdsPath containerPath =
					AdsiHelper.GetPipelined<IAdmObject>((IAdmObject) parentContainer, false)
						.ObjectInfo.Path.CreateChildPath(containerRdn);
				container = AdmObjectBinder.BindToObject(containerPath);
			}
			catch (COMException e)
			{
				string containerRdnName = FormattedMessageUtils.EncloseConfigObjectName(containerRdn);
				// Only a no-such-object error leads to creating the container. A failure to create
				// it, or any other COM error, becomes an InitializationException.
				if (e.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
				{
					try
					{
						container = (IAdmObject) parentContainer.Create("container", containerRdn);
						container.SetInfo();
					}
					catch (Exception exc)
					{
						// An exception thrown inside this catch is not caught by the following
						// catch (Exception), so it leaves with the create-failure message.
						throw new InitializationException(
							String.Format(CultureInfo.CurrentCulture,
								Strings.ErrorFailedToCreateCommandQueueContainerTemplate, containerRdnName), exc);
					}
				}
				else
				{
					throw new InitializationException(
						String.Format(CultureInfo.CurrentCulture,
							Strings.ErrorFailedToCheckContainerExistanceTemplate, containerRdnName), e);
				}
			}
			catch (Exception e)
			{
				// Non-COM failures while binding get the same could-not-check message as other COM
				// errors.
				string containerRdnName = FormattedMessageUtils.EncloseConfigObjectName(containerRdn);
				throw new InitializationException(
					String.Format(CultureInfo.CurrentCulture,
						Strings.ErrorFailedToCheckContainerExistanceTemplate, containerRdnName), e);
			}

			if (container == null)
			{
				throw new InvalidOperationException();
			}

            IADsContainer containerForFilter = (IADsContainer)container;
            // Filter limits enumeration of the container to adm-EnqueuedCommand children. Hints
            // lists the command attributes plus the three link GUIDs as the properties to load
            // with them.
            containerForFilter.Filter = new object[] { "adm-EnqueuedCommand" };

		    containerForFilter.Hints = AdsiHelper.MergeAttributeNames(commandPropertyNames, 
		        new[] { "adm-ParentCommandGuid", "adm-StartingProcessorGuid", "adm-ExpectedCommandGuid" });
		}
		#endregion

		#region InitDelayedCommandManager()

		private void InitDelayedCommandManager()
		{
			IAdmObject containerForDelayedCommands;
			try
			{
				// Same bind-or-create pattern as InitContainer, one level below the queue
				// container, so container must already be set.
				AdsPath containerForDelayedCommandsPath =
					container.ObjectInfo.Path.CreateChildPath(delayedCommandContainerRdn);
				containerForDelayedCommands = AdmObjectBinder.BindToObject(containerForDelayedCommandsPath);
			}
			catch (COMException e)
			{
				string containerRdnName = FormattedMessageUtils.EncloseConfigObjectName(delayedCommandContainerRdn);
				if (e.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
				{
					IADsContainer containerAsIADsContainer = (IADsContainer)container;
					try
					{
						containerForDelayedCommands = (IAdmObject)containerAsIADsContainer.Create("container", delayedCommandContainerRdn);
						containerForDelayedCommands.SetInfo();
					}
					catch (Exception exc)
					{
						throw new InitializationException(
							String.Format(CultureInfo.CurrentCulture,
								Strings.ErrorFailedToCreateCommandQueueContainerTemplate, containerRdnName), exc);
					}
				}
				else
				{
					throw new InitializationException(
						String.Format(CultureInfo.CurrentCulture,
							Strings.ErrorFailedToCheckContainerExistanceTemplate, containerRdnName), e);
				}
			}
			catch (Exception e)
			{
				string containerRdnName = FormattedMessageUtils.EncloseConfigObjectName(delayedCommandContainerRdn);
				throw new InitializationException(
					String.Format(CultureInfo.CurrentCulture,
						Strings.ErrorFailedToCheckContainerExistanceTemplate, containerRdnName), e);
			}

			// The manager receives the bound or newly created container and is disposed together
			// with the queue.
			delayedCommandManager = new DelayedCommandManager(containerForDelayedCommands);
		}
		#endregion

		#region ChangeState(Guid, OPERATION_STATE_ENUM)

		private void ChangeState(Guid commandId, OPERATION_STATE_ENUM state)
		{
			IADs commandObject = FindCommandObject(commandId, null);
			// Overwrites only the integer state attribute that state searches filter on.
			commandObject.Put("adm-CommandState", (int)state);
			commandObject.SetInfo();
		}
		#endregion

		#region GetChildCommands(Guid)

		private IList<ICommand> GetChildCommands(Guid parentCommandId)
		{
			// Children are found by adm-ParentCommandGuid, the value Enqueue stores from
			// parentCommandId.
			return GetCommands(Criteria.Create(
				"adm-ParentCommandGuid", new[] { parentCommandId }, "adm-EnqueuedCommand"));
		}
		#endregion

		#region GetCommands(OPERATION_STATE_ENUM)

		private IList<ICommand> GetCommands(OPERATION_STATE_ENUM commandState)
		{
			// The state is matched as its integer value, the form in which Enqueue and ChangeState
			// store it.
			return GetCommands(Criteria.Create(
				"adm-CommandState", new[] { (int)commandState }, "adm-EnqueuedCommand"));
		}
		#endregion

		#region GetCommands(CommandExecutionStage)

		private IList<ICommand> GetCommands(CommandExecutionStage executingStage)
		{
			return GetCommands(Criteria.Create(
				"adm-ExecutionStage", new[] { (int)executingStage }, "adm-EnqueuedCommand"));
		}
		#endregion

		#region GetCommmands(Criteria)

		private IList<ICommand> GetCommands(Criteria criteria)
		{
			AdsPath containerPath;
			lock (this)
			{
				containerPath = container.ObjectInfo.Path;
			}

			// Only adm-CommandGuid is loaded, which is enough for a cache lookup; full attributes
			// are fetched only on a miss.
			DirectorySearcher search = DirectorySearcherBuilder.Default(containerPath)
				.Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
				.DoNotCacheResults()
				.AddPropertiesToLoad("adm-CommandGuid")
				.Criteria(criteria).Build();

			List<ICommand> commands = new List<ICommand>();
			foreach (AdmSearchResult result in search)
			{
				if (result.Properties.Contains("adm-CommandGuid"))
				{
					byte[] idBytes = (byte[])result.Properties["adm-CommandGuid"].Values[0];
					// A cached instance is preferred, so callers change the same object the queue
					// is subscribed to.
					ICommand cachedCommand = GetCommandFromCache(new Guid(idBytes));
					if (cachedCommand != null)
					{
						commands.Add(cachedCommand);
						continue;
					}
				}
				// A miss is rebuilt from the directory and returned without being cached or
				// subscribed. A result without adm-CommandGuid is always rebuilt.
				IAdmObject commandObject = AdmObjectBinder.BindToObject(result);
				commandObject.GetInfoEx(AdsiHelper.MergeAttributeNames(commandPropertyNames, new[] { "objectClass", "objectGuid" }), 0);
				commands.Add(BuildCommand(commandObject));
			}
			return commands;
		}
		#endregion

		#region SubscribeQueueToCommandEvents(ICommand)

		private void SubscribeQueueToCommandEvents(ICommand command)
		{
			// C# events keep duplicate handlers, so subscribing the same command twice attaches
			// each handler twice.
			command.StateChanged += changeCommandStateHandler;
			command.ExecutionStageChanged += changeCommandExecutionStageHandler;
		}
		#endregion

		#region UnsibscribeQueueFromCommandEvents

		private void UnsubscribeQueueFromCommandEvents(ICommand command)
		{
			// Removes the same delegate instances that SubscribeQueueToCommandEvents added.
			command.StateChanged -= changeCommandStateHandler;
			command.ExecutionStageChanged -= changeCommandExecutionStageHandler;
		}
		#endregion

		#region static BuildCommandRdn(Guid)

		private static string BuildCommandRdn(Guid commandId)
		{
			// Produces "cn=" followed by the id in the GUID's default hyphenated text form. The
			// invariant culture keeps it independent of thread culture, and DeserializeCommand can
			// read the id back from the DN.
			return String.Format(CultureInfo.InvariantCulture, "{0}={1}", "cn", commandId);
		}
		#endregion

		#region FindCommandObject(Guid, string[])

		private IAdmObject FindCommandObject(Guid commandId, string[] propertiesToLoad)
		{
			AdsPath containerPath;
			lock (this)
			{
				containerPath = container.ObjectInfo.Path;
			}
			return FindCommandObject(containerPath, commandId, propertiesToLoad);
		}
		#endregion

		#region static FindCommandObject(AdsPath, Guid, string[])

		private static IAdmObject FindCommandObject(AdsPath containerPath, Guid commandId, string[] propertiesToLoad)
		{
			// Binds directly to cn=<id> under the container instead of searching; a null list
			// means no attributes are preloaded.
			return AdmObjectBinder.BindToObject(containerPath.CreateChildPath(BuildCommandRdn(commandId)), null, false, propertiesToLoad);
		}
		#endregion

		#region static BuildCommand(IAdmObject)

		private static ICommand BuildCommand(IAdmObject obj)
		{
			object[] commandData = ((IADs) obj).GetEx("adm-SerializedData") as object[];
			// Each of the three attributes must hold exactly one value, or
			// InvalidOperationException is thrown; the casts below also expect byte[] and int
			// values.
			if (commandData.Length != 1)
			{
				throw new InvalidOperationException();
			}

			object[] commandStateData = ((IADs) obj).GetEx("adm-CommandState") as object[];
			if (commandStateData.Length != 1)
			{
				throw new InvalidOperationException();
			}

			object[] commandExecutionStageData = ((IADs) obj).GetEx("adm-ExecutionStage") as object[];
			if (commandExecutionStageData.Length != 1)
			{
				throw new InvalidOperationException();
			}
			
			// State and stage from their own attributes replace whatever the serialized data held,
			// after each integer is checked to be a defined enum value.
			ICommand result = DeserializeCommand((byte[])commandData[0], obj);
			int state = (int)commandStateData[0];
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(OPERATION_STATE_ENUM), state);
			result.State = (OPERATION_STATE_ENUM)state;
			
			int executionStage = (int)commandExecutionStageData[0];
			ExceptionHelper.ThrowIfValueNotInEnum(typeof(CommandExecutionStage), executionStage);
			result.ExecutionStage = (CommandExecutionStage)executionStage;
			return result;
		}

		#endregion

		#region GetSingleValuedGuidProperty(Guid, string)

		private Guid GetSingleValuedGuidProperty(Guid commandId, string propName)
		{
			IAdmObject commandObj = FindCommandObject(commandId, new[] {propName});

			try
			{
				// The attribute must hold exactly one value, and a value that is not a byte array
				// yields Guid.Empty.
				object[] guid = ((IADs) commandObj).GetEx(propName) as object[];
				if (guid.Length != 1)
				{
					throw new InvalidOperationException();
				}
				byte[] bytes = guid[0] as byte[];
				return bytes != null ? new Guid(bytes) : Guid.Empty;
			}
			catch (COMException e)
			{
				// A COM error with exactly this code yields Guid.Empty instead of an exception;
				// any other COM error is rethrown.
				if (e.ErrorCode != unchecked((int)0x8000500D))
				{
					throw;
				}
				return Guid.Empty;
			}
		}
		#endregion

		#region ApplyRevision2Changes()

		private bool ApplyRevision2Changes()
		{
			try
			{
				// Suspended commands whose action requests approval, but whose id no unprocessed
				// approval request lists in adm-WaitingCommandGuid, are removed together with
				// their dependants.
				IList<ICommand> suspendedCommands = GetCommands(OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED);

				// Retrieve only "adm-WaitingCommandGuid" from not processed approval requests.
				IEnumerable<AdmSearchResult> notProcessedRequests =
					ApprovalRequestsCommandProcessor.GetNotProcessedRequests(new[] { "adm-WaitingCommandGuid" });

				// Collects the command ids that already have an unprocessed request; results
				// without a value are skipped.
				HashSet<Guid> commandsAlreadyHavingRequest = new HashSet<Guid>();
				foreach (AdmSearchResult result in notProcessedRequests)
				{
					Guid? commandGuid = result.GetGuidValue("adm-WaitingCommandGuid");
					if (commandGuid != null)
					{
						commandsAlreadyHavingRequest.Add(commandGuid.Value);
					}
				}

				int deleted = 0;
				foreach (ICommand command in suspendedCommands)
				{
					if (command.Action is IAdmRequestApprovalAction)
					{
						if (!commandsAlreadyHavingRequest.Contains(command.Id))
						{
							DequeueCommandsWaitingForCommand(command.Id);
							Dequeue(command);
							deleted++;
						}
					}
				}

				if (deleted > 0)
				{
					// The number of removed commands is logged only when it is nonzero.
					Logger.Log(2602, deleted);
				}

				return true;
			}
			catch (Exception e)
			{
				// Any failure is logged and returns false, so CheckRevision leaves the revision
				// unchanged.
				Logger.Log(2603, new LogMessageOptions {Exception = e});
				return false;
			}
		}
		#endregion
		#region CommandStateChangedHandler(object, CommandEventArgs)

		private void CommandStateChangedHandler(object sender, CommandEventArgs args)
		{
			ICommand command = args.Command;
			try
			{
				// lock(this) puts this write in order with Enqueue and Dequeue on the same queue;
				// commands no longer cached are not written.
				lock (this)
				{
					if (Contains(command.Id))
					{
						ChangeState(command.Id, command.State);
					}
				}
			}
			catch (COMException e)
			{
				// An object deleted between the cache check and the write raises no-such-object,
				// which is ignored; other COM errors propagate to the code that changed the state.
				if (e.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
				{
					return;
				}
				throw;
			}
		}
		#endregion

		#region CommandExecutionStageChangedHandler(object, CommandEventArgs)

		private void CommandExecutionStageChangedHandler(object sender, CommandEventArgs args)
		{
			ICommand command = args.Command;
			try
			{
				// Same locking and cache check as the state handler, applied to the execution
				// stage.
				lock (this)
				{
					if (Contains(command.Id))
					{
						ChangeExecutionStage(command.Id, command.ExecutionStage);
					}
				}
			}
			catch (COMException e)
			{
				if (e.ErrorCode == ComHresult.FromWin32(ComHresult.ERROR_DS_NO_SUCH_OBJECT))
				{
					return;
				}
				throw;
			}
		}
		#endregion

		#region CommandQuitHandler(object, CommandEventArgs)

		private void CommandQuitHandler(object sender, CommandEventArgs args)
		{
			if (!Contains(args.Command.Id))
			{
				// Commands aren't registered in a queue when upgrading
				return;
			}

			// Usually this happens when command runs by creating approval request and quits
			// so the actual approval request command is waiting for creation command.
			// So to finish this chain we need to return this command to suspended state, and
			// recover to process partially executed stage.
			if (NeedToProcessCommandAsSuspended(args.Command))
			{
				// The expected and parent ids are read before Dequeue deletes the object that
				// holds them.
				Guid expectedCommandId = GetExpectedCommandId(args.Command.Id);
                Guid parentCommandId = GetParentCommandId(args.Command.Id);
                // The command is dequeued before its clone is enqueued with the same expected and
                // parent links, EndOfPipelinedId as the starting processor and SUSPENDED state.
                // The stage is written after Enqueue because ChangeExecutionStage needs the object
                // to exist. The quitting command is still FAILED_CAN_CONTINUE, so the call below
                // only releases chain triggers.
                Dequeue(args.Command);
			    ICommand suspendingCommand = args.Command.Clone(CloneCommandOptions.None);
			    suspendingCommand.State = OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED;
			    Enqueue(suspendingCommand, expectedCommandId, PipelineProcessor.EndOfPipelinedId, parentCommandId);
				ChangeExecutionStage(suspendingCommand.Id, CommandExecutionStage.Executed);

				// Lets finish this chain.
				ProcessIndirectlyAffectedCommands(args.Command, args.Command);
				return;
			}

			if (args.Command.State == OPERATION_STATE_ENUM.OPERATION_STATE_SUSPENDED)
			{
				// Sync command state change.
				UpdateCommand(args.Command);

				// Estimate command chain now as it overrides suspended state.
				ProcessIndirectlyAffectedCommands(args.Command, args.Command);
				return;
			}

			// A FAILED_NO_CONTINUE command, its dependants and the chain parent are dequeued, and
			// any ExecuteChain caller is released with failure.
			if (args.Command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE)
			{
				ProcessIndirectlyAffectedCommands(args.Command, args.Command);
				return;
			}

			// Completed and FAILED_CAN_CONTINUE commands let their followers run; other states
			// need nothing here.
			if (args.Command.State == OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED ||
				args.Command.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE)
			{
				ProcessWaitingCommands(args.Command);
				return;
			}
		}
		#endregion

		#region ProcessIndirectlyAffectedCommands(ICommand, ICommand)

		private void ProcessIndirectlyAffectedCommands(ICommand command, ICommand lastProcessedCommand)
		{
			// Followers are handled first, recursively, so with a failed command the deepest
			// dependants are dequeued first and the command itself last. Example: for chain C1,
			// C2, C3 with parent P waiting for C3, a C1 failure dequeues P, C3, C2, C1 in that
			// order and resumes P's trigger with C1.
			foreach (ICommand waitingCommand in GetWaitingCommands(command.Id))
			{
				ProcessIndirectlyAffectedCommands(waitingCommand, lastProcessedCommand);
			}
			// Only FAILED_NO_CONTINUE removes commands. For SUSPENDED or FAILED_CAN_CONTINUE the
			// chain stays queued and only triggers are released.
			if (lastProcessedCommand.State == OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE)
			{
				Dequeue(command);
			}
			if (syncMap.Contains(command.Id))
			{
				// Each released trigger reports failure with lastProcessedCommand, whose state
				// ExecuteChain copies to the parent.
				syncMap.Remove(command.Id).Resume(new ExecuteChainResult(false, lastProcessedCommand));
			}
		}
		#endregion

		#region ProcessWaitingCommands(ICommand)

		private void ProcessWaitingCommands(ICommand lastProcessedCommand)
		{
			IList<ICommand> waitingCommands = GetWaitingCommands(lastProcessedCommand.Id);
			
			foreach (ICommand command in waitingCommands)
			{
				// This will prevent changing Expected commands when current command goes to QUIT state.
				command.State = OPERATION_STATE_ENUM.OPERATION_STATE_READY;
			}

			// The finished command leaves the queue before any follower starts.
			Dequeue(lastProcessedCommand);

			foreach (ICommand command in waitingCommands)
			{
				// A follower with a trigger is a parent blocked in ExecuteChain and is resumed
				// with success instead of being started. Other followers start with back-off,
				// using their stored starting processor id.
				if (syncMap.Contains(command.Id))
				{
					syncMap.Remove(command.Id).Resume(new ExecuteChainResult(true, null));
				}
				else
				{
					StartExecuteCommandThreadSafe(command, GetStartingProcessorId(command.Id));
				}
			}
		}
		#endregion

		#region NeedToProcessCommandAsSuspended(ICommand)

		private bool NeedToProcessCommandAsSuspended(ICommand command)
		{
			// Create approval request command.
			if (command.State != OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_CAN_CONTINUE)
			{
				return false;
			}
			// Only a FAILED_CAN_CONTINUE command that waits for another command still in the cache
			// is re-queued as suspended.
			Guid expectedCommandId = GetExpectedCommandId(command.Id);
			if (expectedCommandId == Guid.Empty)
			{
				// Nothing to do here.
				return false;
			}

			// Is suspended processed via approval requests.
			return Contains(expectedCommandId);
		}
		#endregion

		#region SerializeCommand(ICommand)

		private static byte[] SerializeCommand(ICommand command)
		{
			try
			{
				// Any serialization failure becomes a SerializationException that keeps the
				// original as its inner exception.
				return XmlSerializationHelper.SerializeObject(command);
			}
			catch (Exception e)
			{
				throw new SerializationException(Strings.ErrorSerializingCommand, e);
			}
		}
		#endregion

		#region DeserializeCommand(byte[], IAdmObject)

		private static ICommand DeserializeCommand(byte[] data, IAdmObject sourceObject)
		{
			try
			{
				return (ICommand) XmlSerializationHelper.DeserializeObject(data);
			}
			catch (Exception e)
			{
				Guid commandId;
				try
				{
					// On bad data the id comes from adm-CommandGuid, or, if that fails, from the
					// value of the first part of the DN's leaf, which BuildCommandRdn wrote as the
					// id.
					commandId = new Guid((byte[]) sourceObject.Get("adm-CommandGuid"));
				}
				catch (Exception)
				{
					DN dn = new DN(sourceObject.ObjectInfo.Path.DN);
					commandId = new Guid(dn.Leaf.Parts[0].Value);
				}
				// Instead of throwing, returns a command whose action carries the exception, the
				// raw bytes and the service client context, keeping the id and source object.
				ReportCommandSerializationErrorAction reportErrorAction =
					new ReportCommandSerializationErrorAction(e, data, PipelineProcessor.ServiceClientContext, false);
				return new Command(
					commandId, reportErrorAction,
					sourceObject,
					CommandSender.Service, PipelineProcessor.ServiceClientContext);
			}
		}
		#endregion

		#endregion
		
		#region Names of properties to load

		/// <summary>
		/// The attributes that BuildCommand reads, loaded whenever a command object is fetched in
		/// full.
		/// </summary>
		private static readonly string[] commandPropertyNames = new[]
				{
					"adm-SerializedData" ,
					"adm-CommandGuid",
					"adm-ExecutionStage",
					"adm-CommandState",
				};
		#endregion
        #region Synchronization of command chains.

	    /// <summary>
	    /// One-shot handoff between an ExecuteChain caller and the thread that ends its chain. A
	    /// manual-reset event, created unsignaled, stays signaled once set, so Suspend returns even
	    /// when Resume ran first.
	    /// </summary>
	    private sealed class CommandProcessingTrigger : IDisposable
	    {
            
			public void Dispose()
			{
				Dispose(true);
                GC.SuppressFinalize(this);
			}

			public ExecuteChainResult Result
			{
                get
                {
                    if (resetEvent == null)
                    {
                        throw new ObjectDisposedException("CommandProcessingTrigger");
                    }
	                return result;
                }
			}

			public void Suspend()
			{
                if (resetEvent == null)
                {
                    throw new ObjectDisposedException("CommandProcessingTrigger");
                }
                resetEvent.WaitOne();
			}

            public void Resume(ExecuteChainResult chainResult)
            {
                if (resetEvent == null)
                {
                    throw new ObjectDisposedException("CommandProcessingTrigger");
                }
                // The result is stored before Set, so the woken thread reads it after Suspend
                // returns.
                result = chainResult;
                resetEvent.Set();
            }

			private void Dispose(bool disposing)
			{
                // Dispose closes and nulls the event. Later Suspend, Resume or Result calls throw
                // ObjectDisposedException, and a second Dispose does nothing.
                if (resetEvent == null)
                {
                    return;
                }
                if (disposing)
                {
                    resetEvent.Close();
                    resetEvent = null;
                }
			}
		    private ManualResetEvent resetEvent = new ManualResetEvent(false);
		    private ExecuteChainResult result;
	    }

	    /// <summary>
	    /// Thread-safe map from parent command id to trigger; each operation locks the dictionary.
	    /// </summary>
	    private class ExecuteChainSyncMap
	    {
	        private readonly Dictionary<Guid, CommandProcessingTrigger> map =
	            new Dictionary<Guid, CommandProcessingTrigger>();

	        public void Add(Guid commandId, CommandProcessingTrigger trigger)
	        {
		        lock(map)
		        {
			        // Dictionary.Add throws on a duplicate id, so only one ExecuteChain can wait
			        // per parent command at a time.
			        map.Add(commandId, trigger);
		        }
	        }

	        public CommandProcessingTrigger Remove(Guid commandId)
	        {
		        lock(map)
		        {
			        // The indexer throws KeyNotFoundException for an unknown id, so callers check
			        // Contains first.
			        CommandProcessingTrigger result = map[commandId];
			        map.Remove(commandId);
			        return result;
		        }
	        }

	        public bool Contains(Guid commandId)
	        {
		        lock(map)
		        {
			        return map.ContainsKey(commandId);
		        }
	        }
	    }

	    #endregion

        #region ExecuteCommandsTask
        
        private class ExecuteCommandsTask : Task
		{
			private const string taskName = "CommandQueue.ExecuteCommandsTask";
			/// <summary>
			/// Upper bound for the doubled retry delay.
			/// </summary>
			private static readonly TimeSpan maxWaitTimeout = TimeSpan.FromMinutes(1);

			private readonly ICommand command;
			private readonly Guid startingProcessorId;
			private readonly CommandQueue commandQueue;
			private readonly TimeSpan nextWaitTimeout;

			public ExecuteCommandsTask(ICommand command, Guid startingProcessorId, CommandQueue commandQueue, TimeSpan nextWaitTimeout)
			{
				this.command = command;
				this.startingProcessorId = startingProcessorId;
				this.commandQueue = commandQueue;
				this.nextWaitTimeout = nextWaitTimeout;
			}

			public override TaskExecutionMode ExecutionMode
			{
				// ThreadPool mode runs the retry on a pool thread.
				get { return TaskExecutionMode.ThreadPool; }
			}

			public override void Execute()
			{
				// Same busy check as StartExecuteCommandThreadSafe. When still busy, the next task
				// receives twice this task's stored delay, capped at one minute, and is scheduled
				// after this task's stored delay.
				if (!PipelineProcessor.WorkItemCounter.IsBusy())
				{
					commandQueue.StartExecuteCommandThread(command, startingProcessorId);
				}
				else
				{
					TimeSpan nextTimeout = nextWaitTimeout + nextWaitTimeout;
					if (nextTimeout > maxWaitTimeout)
					{
						nextTimeout = maxWaitTimeout;
					}
					ExecuteCommandsTask task = new ExecuteCommandsTask(command, startingProcessorId, commandQueue, nextTimeout);
					TaskManager.Instance.ExecuteTaskAsync(task, nextWaitTimeout);
				}
			}

			public override string ToString()
			{
				// A fixed name, the same for every instance.
				return taskName;
			}
		}
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Frees memory and disposes object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees memory and disposes object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // CommandQuit is reached through the type, so removing the handler stops quit
                    // events from reaching a disposed queue and keeps the event from holding it.
                    PipelineProcessor.CommandQuit -= commandQuitHandler;
                    delayedCommandManager.Dispose();
                }
            }
            // disposed is set on every path, so managed cleanup runs at most once.
            disposed = true;
        }

        /// <summary>
        /// Disposes an instance of <see cref="CommandQueue"/>
        /// when not disposed otherwise.
        /// </summary>
        ~CommandQueue()
        {
            // The finalizer passes false, so the event and the delayed command manager are not
            // touched.
            Dispose(false);
        }
        #endregion
    }
}
