/*
 * Keeps delayed pipeline commands stored as child objects of a directory container and runs each
 * one once its start time has come. The constructor reads the stored commands into an in-memory
 * map, deleting entries it cannot read, and then registers a task manager client that polls that
 * map. DelayCommand writes the directory object first, then adds the map entry, then asks for an
 * immediate poll. Each due command runs on the thread pool through PipelineProcessor. When the
 * task is reported as run, the command's object and map entry are removed, unless a
 * ShutdownException cut the run short. Polling and task completion use the map and the running set
 * under locks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Task = Daldalio.Adaxes.Utils.Task;

namespace Daldalio.Adaxes.CommandPipeline
{
    internal sealed class DelayedCommandManager : IDisposable
    {
        private class ExecuteDelayedCommandTaskManagerClient : TaskManagerClient
        {
            private readonly DelayedCommandManager manager;
            /// <summary>
            /// Ids of commands already handed out for execution but not yet reported as run.
            /// Overlapping polls skip these, so a slow command is not dispatched twice.
            /// </summary>
            private readonly HashSet<Guid> runningItems = new HashSet<Guid>();

            public ExecuteDelayedCommandTaskManagerClient(DelayedCommandManager manager)
            {
                this.manager = manager;
            }

            public override DateTime FirstPollDateTime
            {
                // The first poll happens one minute after the client is registered.
                get { return DateTime.Now.AddMinutes(1.0); }
            }

            public override IList<ITask> GetTasksForExecuting(out TimeSpan nextPollTimeSpan)
            {
                // The wait starts at one hour and is shortened to the time until the earliest
                // command that is not yet due. For example, with commands due in 10 and 90
                // minutes, the next poll comes in 10 minutes.
                nextPollTimeSpan = TimeSpan.FromHours(1);
                List<DelayedCommandInfo> nextCommands = new List<DelayedCommandInfo>();
                DateTime now = DateTime.Now;
                foreach (DelayedCommandInfo commandInfo in manager.GetDelayedCommands())
                {
                    lock (runningItems)
                    {
                        if (runningItems.Contains(commandInfo.Id))
                            continue;
                    }
                    // Both sides use local DateTime.Now, which matches how DelayedCommandInfo
                    // computes RunTime. A due command is marked as running before it is returned.
                    if (commandInfo.RunTime <= now)
                    {
                        lock (runningItems)
                            runningItems.Add(commandInfo.Id);
                        nextCommands.Add(commandInfo);
                    }
                    else
                    {
                        TimeSpan span = commandInfo.RunTime.Subtract(now);
                        if (span < nextPollTimeSpan)
                            nextPollTimeSpan = span;
                    }
                }
                // Each due command is wrapped in its own task.
                return nextCommands.ConvertAll<ITask>(delegate(DelayedCommandInfo x)
                                                   { return new ExecuteDelayedCommandTask(x); }
                    );
            }

            public override void NotifyTaskIsExecuted(ITask task)
            {
                ExecuteDelayedCommandTask executeTask = task as ExecuteDelayedCommandTask;
                if (executeTask == null)
                    return;
                // ReExecuteCommand is set only when a ShutdownException occurred. The command's
                // object and map entry then stay, so a later poll, or a reload in the constructor,
                // can run it again. Either way the id leaves the running set, which makes the
                // command eligible again.
                if (!executeTask.ReExecuteCommand)
                    // Do not restart the command if it was corrupted due to the ShutDown.
                    manager.RemoveCommand(executeTask.CommandInfo.Id);
                lock (runningItems)
                    runningItems.Remove(executeTask.CommandInfo.Id);
            }
        }

        private class ExecuteDelayedCommandTask : Task
        {
            private const string taskName = "DelayedCommandManager.ExecuteDelayedCommandTask";
            private readonly DelayedCommandInfo commandInfo;
            private bool reExecuteCommand;

            public ExecuteDelayedCommandTask(DelayedCommandInfo commandInfo)
            {
                this.commandInfo = commandInfo;
            }

            public override TaskExecutionMode ExecutionMode
            {
                get { return TaskExecutionMode.ThreadPool; }
            }

            public override void Execute()
            {
                try
                {
                    // Only ShutdownException is caught here and turned into the re-execute flag.
                    // Any other exception leaves Execute.
                    PipelineProcessor.ProcessCommandFromQueue(commandInfo.Command, PipelineProcessor.EndOfPipelinedId);
                }
                catch (ShutdownException)
                {
                    reExecuteCommand = true;
                }
            }

            public override string ToString()
            {
                return taskName;
            }

            public bool ReExecuteCommand
            {
                get { return reExecuteCommand; }
            }

            public DelayedCommandInfo CommandInfo
            {
                get { return commandInfo; }
            }
        }

        private readonly IAdmObject commandContainer;
        /// <summary>
        /// Keyed by the command's Guid, which also forms the cn of its directory object.
        /// </summary>
        private readonly Dictionary<Guid, DelayedCommandInfo> commandsMap = new Dictionary<Guid, DelayedCommandInfo>();
        private readonly ExecuteDelayedCommandTaskManagerClient executeCommandTaskManagerClient;

        public DelayedCommandManager(IAdmObject commandContainer)
        {
            this.commandContainer = commandContainer;
            // Commands are loaded before the client is registered. The first poll therefore sees
            // the stored commands, and this unlocked fill cannot race with polling.
            LoadCommands();

            executeCommandTaskManagerClient = new ExecuteDelayedCommandTaskManagerClient(this);
            TaskManager.Instance.RegisterClient(executeCommandTaskManagerClient);
        }

        public void Dispose()
        {
            // Only stops polling. Stored command objects remain in the directory.
            TaskManager.Instance.UnregisterClient(executeCommandTaskManagerClient);
        }

        public void DelayCommand(ICommand command, TimeSpan delay)
        {
            DelayedCommandInfo commandInfo = new DelayedCommandInfo(command, delay);
            // Persisted before scheduling. If serialization or the directory write fails, a
            // SerializationException is thrown and the command never reaches the map.
            SaveCommandInfo(commandInfo);
            lock (commandsMap)
                commandsMap[commandInfo.Id] = commandInfo;
            // A zero-delay poll lets the new command's run time shorten the current wait, which
            // otherwise could last up to an hour.
            executeCommandTaskManagerClient.InitiateUnexpectedPoll(TimeSpan.Zero);
        }

        private DelayedCommandInfo[] GetDelayedCommands()
        {
            // Returns a snapshot, so the poll can iterate while other threads add or remove
            // entries.
            lock (commandsMap)
                return commandsMap.Values.ToArray();
        }

        private void LoadCommands()
        {
            // A one-level search for adm-DelayedCommand children that loads exactly the attributes
            // LoadCommandInfo reads.
            AdmSearchResultCollection searchResults = DirectorySearcherBuilder.Default(commandContainer.ObjectInfo.Path)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                .AddPropertiesToLoad("objectGuid", "objectClass",
                                     "adm-SerializedData", "adm-DelayedCommandGuid", "adm-DelayedCommandStartTime")
                .Criteria(new Criteria().AddType("adm-DelayedCommand", (CriteriaItem)null))
                .Build();
            foreach (AdmSearchResult searchResult in searchResults)
            {
                DelayedCommandInfo commandInfo = LoadCommandInfo(searchResult);
                // Unreadable entries are deleted with their subtree. COM errors are ignored so
                // that one bad object does not stop the rest from loading.
                if (commandInfo == null)
                {
                    try
                    {
                        IADsDeleteOps deleteOps = (IADsDeleteOps)AdmObjectBinder.BindToObject(searchResult);
                        deleteOps.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                    }
                    continue;
                }
                commandsMap[commandInfo.Id] = commandInfo;
            }
        }

        /// <summary>
        /// Returns null when any of the three attributes is missing or the serialized data cannot
        /// be deserialized. The caller treats null as corrupt and deletes the object.
        /// </summary>
        private static DelayedCommandInfo LoadCommandInfo(AdmSearchResult searchResult)
        {
            if (!searchResult.Properties.Contains("adm-DelayedCommandGuid"))
                return null;
            Guid guid = new Guid((byte[])searchResult.Properties["adm-DelayedCommandGuid"].Value);
            if (!searchResult.Properties.Contains("adm-DelayedCommandStartTime"))
                return null;
            DateTime startTime = (DateTime)searchResult.Properties["adm-DelayedCommandStartTime"].Value;
            if (!searchResult.Properties.Contains("adm-SerializedData"))
                return null;
            byte[] commandData = (byte[])searchResult.Properties["adm-SerializedData"].Value;
            ICommand command;
            try
            {
                command = (ICommand)XmlSerializationHelper.DeserializeObject(commandData);
            }
            catch (Exception xmlException)
            {
                String commandAsBinary;
                try
                {
                    // The raw data is logged as UTF-8 text together with the deserialization
                    // exception. If decoding fails, a not-available string is logged instead.
                    commandAsBinary = System.Text.Encoding.UTF8.GetString(commandData);
                }
                catch (Exception)
                {
                    commandAsBinary = Strings.NotAvailable;
                }

                Logger.Log(2119, commandAsBinary, new LogMessageOptions { Exception = xmlException });

                return null; //...do nothing if failed to parse; log the corrupted binary XML.
            }
            // The stored Guid and start time are kept, so RemoveCommand later rebuilds the same
            // RDN and a restarted process keeps the original schedule.
            return new DelayedCommandInfo(
                guid,
                command,
                startTime
                );
        }

        /// <summary>
        /// Deletes the command's directory object, found by rebuilding its RDN from the id, and
        /// then drops the map entry.
        /// </summary>
        private void RemoveCommand(Guid id)
        {
            string restoreInfoValue = BuildCommandRdn(id);
            AdsPath commandObjectPath = commandContainer.ObjectInfo.Path.CreateChildPath(restoreInfoValue);
            try
            {
                IADsDeleteOps deleteOps = (IADsDeleteOps)AdmObjectBinder.BindToObject(commandObjectPath);
                deleteOps.DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
            }
            catch (System.Runtime.InteropServices.COMException comException)
            {
                // A COM error whose code equals Win32 8240 converted to an HRESULT is tolerated.
                // Any other error is rethrown, and the map entry is then kept.
                if (comException.ErrorCode != Interop.ComHresult.FromWin32(8240))
                    throw;
            }
            lock (commandsMap)
                commandsMap.Remove(id);
        }

        private void SaveCommandInfo(DelayedCommandInfo commandInfo)
        {
            try
            {
                String restoreInfoValue = BuildCommandRdn(commandInfo.Id);
                // Creates the child object, sets the three attributes that LoadCommandInfo
                // expects, and commits them with SetInfo. Any failure, including in serialization,
                // is rethrown as a SerializationException that names the command.
                IADs commandObject = (IADs)((IADsContainer)commandContainer).Create("adm-DelayedCommand", restoreInfoValue);
                commandObject.Put("adm-DelayedCommandGuid", commandInfo.Id.ToByteArray());
                commandObject.Put("adm-DelayedCommandStartTime", commandInfo.RunTime);
                commandObject.Put("adm-SerializedData", SerializeCommand(commandInfo.Command));
                commandObject.SetInfo();
            }
            catch (Exception exception)
            {
                throw new SerializationException(String.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorAddCommandToDelayListTemplate, commandInfo.Command), exception);
            }
        }

        private static String BuildCommandRdn(Guid id)
        {
            // Produces cn= followed by the Guid in its default hyphenated form, such as
            // cn=0f8fad5b-d9cb-469f-a165-70867728950e.
            return String.Format(CultureInfo.InvariantCulture, "{0}={1}", "cn", id);
        }

        private static byte[] SerializeCommand(ICommand command)
        {
            try
            {
                return XmlSerializationHelper.SerializeObject(command);
            }
            catch (Exception exception)
            {
                // Serialization errors are wrapped in a SerializationException with a fixed
                // message. SaveCommandInfo then wraps that again.
                throw new SerializationException(Strings.ErrorSerializingCommand, exception);
            }
        }

        private sealed class DelayedCommandInfo
        {
            private readonly Guid id;
            private readonly ICommand command;
            private readonly DateTime runTime;

            /// <summary>
            /// Used for new commands: it creates a fresh id, and the run time is absolute local
            /// time. For example, a 5-minute delay requested at 10:00 gives a RunTime of 10:05.
            /// </summary>
            public DelayedCommandInfo(ICommand command, TimeSpan delay)
            {
                id = Guid.NewGuid();
                this.command = command;
                runTime = DateTime.Now.Add(delay);
            }

            /// <summary>
            /// Used when reloading from the directory, so the id and run time match the stored
            /// object.
            /// </summary>
            public DelayedCommandInfo(Guid id, ICommand command, DateTime runTime)
            {
                this.id = id;
                this.command = command;
                this.runTime = runTime;
            }

            public Guid Id
            {
                get { return id; }
            }

            public ICommand Command
            {
                get { return command; }
            }

            public DateTime RunTime
            {
                get { return runTime; }
            }
        }
    }
}
