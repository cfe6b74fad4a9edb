/*
 * Detects triggered business-rule commands that would repeat an action already taken higher up the
 * same chain of triggered commands. A singleton keeps, for each command Id, a history node that
 * links back to the node of the command that triggered it. When a command's rules yield triggered
 * commands, each one is checked against that ancestor chain. A repeat is dropped from the list and
 * logged as a warning; otherwise it is stored under its own Id, so the commands it triggers extend
 * the chain. Entries are removed by Id, or all at once on shutdown.
 */
namespace Daldalio.Adaxes.BusinessRules
{
    using System;
    using System.Collections.Generic;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.CommandPipeline;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    /// <summary>
    /// One node of a trigger chain: the target object and the actions/conditions set that produced
    /// the command, plus the node of the triggering command.
    /// </summary>
    internal class CommandHistoryItem
    {
        private readonly CommandHistoryItem parentItem;
        private readonly byte[] targetObjectGuidBytes;
        private readonly byte[] actionOriginGuidBytes;

        public CommandHistoryItem(
            CommandHistoryItem parentItem,
            IAdmTop targetObject,
            Guid actionsConditionsSetGuid)
        {
            this.parentItem = parentItem;
            // Only the object GUID is kept, as bytes, so the node holds no reference to the
            // directory object.
            this.targetObjectGuidBytes = ((IAdmObject)targetObject).ObjectInfo.ObjectGuid.ToByteArray();
            this.actionOriginGuidBytes = actionsConditionsSetGuid.ToByteArray();
        }

        public CommandHistoryItem ParentItem
        {
            get { return parentItem; }
        }

        public bool IsIdenticalAction(CommandHistoryItem obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Two nodes are the same action when both the target GUID and the origin GUID match
            // byte for byte; the parent links play no part.
            if (ByteArrayComparer.Default.Compare(this.targetObjectGuidBytes, obj.targetObjectGuidBytes) != 0
                || ByteArrayComparer.Default.Compare(this.actionOriginGuidBytes, obj.actionOriginGuidBytes) != 0)
            {
                return false;
            }

            return true;
        }
    }

    internal class CommandPipelineActionHistory
    {
        /// <summary>
        /// Keyed by command Id; every access to it here takes a lock on the dictionary itself.
        /// </summary>
        private readonly Dictionary<Guid, CommandHistoryItem> commandHistory = new Dictionary<Guid, CommandHistoryItem>();

        private CommandPipelineActionHistory()
        {
        }

        public static CommandPipelineActionHistory Instance
        {
            get { return instance; }
        }

        public int Count
        {
            get
            {
                lock (this.commandHistory)
                {
                    return this.commandHistory.Count;
                }
            }
        }

        public void RemoveCommandById(Guid commandId)
        {
            lock (this.commandHistory)
            {
                if (this.commandHistory.ContainsKey(commandId))
                {
                    this.commandHistory.Remove(commandId);
                }
            }
        }

        /// <summary>
        /// Narrows syncCommands and asyncCommands in place: commands that would repeat an ancestor
        /// action are removed from these lists and logged under topExecutionLogEntry.
        /// </summary>
        public void UpdateCommandHistoryAndPreventCyclicalExecution(
            ICommand command,
            AdmExecutionLogEntry topExecutionLogEntry,
            BusinessRulesCommandProcessorHelper helper,
            IList<RuleProcessorCommandInfo> syncCommands,
            IList<RuleProcessorCommandInfo> asyncCommands)
        {
            CommandHistoryItem rootCommandHistoryItem;
            lock (this.commandHistory)
            {
                // A node already stored for this Id becomes the root, whether it was recorded when
                // the command was triggered or kept from an earlier run, so the existing chain
                // carries over.
                if (this.commandHistory.ContainsKey(command.Id))
                {
                    // Retrieve stored history item when the command is being re-executed after edit
                    rootCommandHistoryItem = this.commandHistory[command.Id];
                }
                else
                {
                    // The top command is not in the history, add it there
                    rootCommandHistoryItem = new CommandHistoryItem(null, command.TargetObject, Guid.Empty);
                    this.commandHistory[command.Id] = rootCommandHistoryItem;
                }
            }

            // Build the history graph and remove newly triggered commands which leave it
            foreach (var commands in new IList<RuleProcessorCommandInfo>[] { syncCommands, asyncCommands })
            {
                // Iterating backwards lets RemoveAt(i) drop the current entry without shifting the
                // entries still to be visited.
                for (int i = commands.Count - 1; i >= 0; i--)
                {
                    var cmdInfo = commands[i];

                    CommandHistoryItem newItem = new CommandHistoryItem(
                        rootCommandHistoryItem, cmdInfo.Command.TargetObject, cmdInfo.ActionsConditionsSetGuid);

                    // Check if the history graph contains already this action
                    bool isRemove = false;
                    // The walk starts at the root, so a command identical to the one that
                    // triggered it is caught too. Example: A, on user U, triggers set S, which is
                    // recorded as (U,S) under B's Id. When B runs and S fires on U again, the new
                    // (U,S) node matches its parent and is dropped.
                    for (CommandHistoryItem parent = newItem.ParentItem; parent != null; parent = parent.ParentItem)
                    {
                        if (newItem.IsIdenticalAction(parent))
                        {
                            // Trying to add an identical parent - remove the new one
                            isRemove = true;
                            commands.RemoveAt(i);

                            // The dropped command still gets an execution log entry carrying the
                            // looped-command warning, so the skip shows in the log.
                            var cmdExecEntry = helper.AddCommandExecutionEntry(cmdInfo, topExecutionLogEntry, cmdInfo.Command.TargetObject);
                            var logEntry = new AdmExecutionLogEntry(
                                1, // Warning message
                                MessageType.Warning,
                                Strings.WarningExecutionLogTriggeredLoopedCommand,
                                String.Empty);
                            cmdExecEntry.SubEntries.Add(logEntry);
                            break;
                        }
                    }

                    // Add the triggered action into history graph
                    if (!isRemove)
                    {
                        lock (this.commandHistory)
                        {
                            // Storing the node under the triggered command's Id is what lets that
                            // command find it as its root when it runs.
                            this.commandHistory[cmdInfo.Command.Id] = newItem;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every entry; nodes already held elsewhere keep their parent chains.
        /// </summary>
        public void Shutdown()
        {
            lock (this.commandHistory)
            {
                this.commandHistory.Clear();
            }
        }

        private static readonly CommandPipelineActionHistory instance = new CommandPipelineActionHistory();
    }
}
