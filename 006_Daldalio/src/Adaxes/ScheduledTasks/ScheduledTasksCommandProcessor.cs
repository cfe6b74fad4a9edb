/*
 * A command pipeline processor that runs a scheduled task's actions when a command is the
 * "scheduled task" operation. Init ensures the ScheduledTasks container exists and is registered,
 * calls the helper that fixes inappropriately stopped tasks, and registers the scheduled tasks
 * task manager client until the service shuts down. Shutdown unregisters the container. For a
 * matching command, Preprocess finds the task by ID and refuses it if it is disabled. The shared
 * business-rules helper turns the task into commands; the processor then logs them, updates the
 * history that guards against cyclical execution, and executes them. Postprocess does nothing.
 */
using System;
using System.Globalization;
using CORE=Daldalio.Adaxes.Adsi;
using PIPE = Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Management;
using System.Collections.Generic;
using backend = Daldalio.Adaxes.Backend;

namespace Daldalio.Adaxes.ScheduledTasks
{
	/// <summary>
	/// Processor for scheduled tasks
	/// </summary>
	public class ScheduledTasksCommandProcessor : ICommandProcessor
	{
		public Guid Id
		{
			get
			{
				// This fixed GUID identifies the processor and is passed to the helper when the
				// commands are executed.
				return processorId;
			}
		}

		public string Name
		{
			get
			{
				return Strings.CommandProcessorNameScheduledTasks;
			}
		}

		public void Init(InitializationContext context)
		{
			// The container is set up first because the stopped-task fix and the task manager
			// client both search under its path.
			InitTopContainer();
			FixInappropriatelyStoppedTasks();
			TaskManager.Instance.RegisterClient(ScheduledTasksTaskManagerClient.Instance);
			// The client is unregistered on the service shutdown event, not in Shutdown, which
			// only unregisters the container.
			Initializer.ServiceShuttingDown += (_, _) =>
			{
				TaskManager.Instance.UnregisterClient(ScheduledTasksTaskManagerClient.Instance);
			};
		}

		public void Shutdown()
		{
			backend::WellKnownContainerManager.UnregisterWellKnownContainer("ScheduledTasks");
		}

		public void Preprocess(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			// Only the "scheduled task" operation is handled; every other command passes through
			// untouched.
			if (((Interop.Adsi.IAdmAction)command.Action).IsOperationOfType(
				(Interop.Adsi.IAdmTop)command.TargetObject,
				"scheduled task"))
			{
				ProcessScheduledTask(command);
			}
		}

		public void Postprocess(ICommand command)
		{
		}

		/// <summary>
		/// This repairs adm-ScheduledTask objects under the container at startup, before the client
		/// is registered for timed runs.
		/// </summary>
		private static void FixInappropriatelyStoppedTasks()
		{
			AdmScheduledTaskHelper.FixInappropriatelyStoppedTasks(
				BackendInfo.GetContainerPath("ScheduledTasks"),
				"adm-ScheduledTask");
		}

		private static void InitTopContainer()
		{
			try
			{
				backend::WellKnownContainerManager.EnsureExistsAndRegistered(
					BackendInfo.GetContainerPath("ScheduledTasks"),
					"container", BackendStrings.BackendContainerDescriptionScheduledTasks,
					"ScheduledTasks");
			}
			catch (Exception e)
			{
				// Any failure to create or register the container is wrapped in an
				// InitializationException that names the container.
				throw new InitializationException(String.Format(CultureInfo.CurrentCulture,
					Strings.ErrorFailedToCreateContainerTemplate,
					FormattedMessageUtils.EncloseConfigObjectName("CN=Scheduled Tasks")),
					e);
			}
		}

		private void ProcessScheduledTask(ICommand command)
		{
			if (command == null)
			{
				throw new ArgumentNullException("command");
			}

			if (command.TargetObject == null)
			{
				throw new InvalidOperationException(
					Strings.ErrorNotEnoughInfoToLocateScheduledTask);
			}

			Interop.Adsi.ScheduledTasks.IAdmScheduledTaskAction action =
				command.Action as Interop.Adsi.ScheduledTasks.IAdmScheduledTaskAction;
			if(action == null)
			{
				throw new InvalidOperationException(String.Format(
					CultureInfo.CurrentCulture,
					Strings.ErrorScheduledTaskActionNotImplExpectedInterfaceTemplate,
					typeof(Interop.Adsi.ScheduledTasks.IAdmScheduledTaskAction)));
			}

			AdmSearchResult task;
			try
			{
				// If the lookup throws InvalidOperationException, the command gets a
				// no-such-object error entry in its log and is stopped instead of throwing.
				task = ScheduledTaskQueries.FindTaskById(action.ScheduledTaskId);
			}
			catch (InvalidOperationException e)
			{
				command.ExecutionLog.Add(new AdmExecutionLogEntry(
					Interop.ComHresult.FromWin32(8240 //ERROR_DS_NO_SUCH_OBJECT
						),
					MessageType.Error, e.Message, string.Empty));
				// This state stops the command from continuing in the pipeline.
				command.State = Interop.OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
				return;
			}

			Interop.Adsi.ScheduledTasks.IAdmScheduledTask scheduledTask = (Interop.Adsi
				.ScheduledTasks.IAdmScheduledTask)AdmObjectBinder.BindToObject(task, null, false);
			// A disabled task throws instead of being logged, unlike the task-not-found case
			// above.
			if (((Interop.Adsi.BusinessRules.IAdmBusinessRule)scheduledTask).Disabled)
			{
				throw new InvalidOperationException(
					String.Format(CultureInfo.CurrentCulture,
						Strings.ErrorExecuteDisabledTaskTemplate, scheduledTask.TaskName));
			}

			IList<BusinessRulesCommandProcessorHelper.EfficientActionInfo> efficientActions;
			try
			{
				LinkedList<Interop.Adsi.BusinessRules.IAdmBusinessRule> actionsIterator = new
					LinkedList<Interop.Adsi.BusinessRules.IAdmBusinessRule>();
				// The task is passed as a one-item sequence because GetEfficientActions takes a
				// list of business rules.
				actionsIterator.AddFirst((Interop.Adsi.BusinessRules.IAdmBusinessRule)scheduledTask);
				efficientActions = helper.GetEfficientActions(command, actionsIterator);
			}
			catch (Exception e)
			{
				throw new CommandProcessingException(
					Strings.ErrorFailedToGetEfficientScheduledTaskActions, e);
			}

			IList<RuleProcessorCommandInfo> actionCommands =
				new List<RuleProcessorCommandInfo>();
			IList<RuleProcessorCommandInfo> fspCommands =
				new List<RuleProcessorCommandInfo>();
			// Each action lands in one of the two lists, actionCommands or fspCommands; both are
			// used below.
			helper.BuildCommandsFromActions(Name, command, efficientActions, actionCommands, fspCommands);

			// With nothing to run, only an informational entry is logged and the command goes on.
			if (fspCommands.Count == 0 && actionCommands.Count == 0)
			{
				AddNoActionsExecutedEntryToExecutionLog(command, scheduledTask);
				return;
			}

			// Add execution log entry about triggered rule to main command
			AdmExecutionLogEntry mainRuleExecutionLogEntry =
				AddTriggeredActionsInfoToExecutionLog(command, scheduledTask,
					actionCommands.Count + fspCommands.Count);

			// History is updated before execution so that commands which would trigger the same
			// task again are handled as cyclical.
			CommandPipelineActionHistory.Instance
				.UpdateCommandHistoryAndPreventCyclicalExecution(command,
					mainRuleExecutionLogEntry, helper, actionCommands, fspCommands);

			// The commands run under the main log entry, so their results are nested beneath it.
			helper.ExecuteCommands(command, processorId, mainRuleExecutionLogEntry,
				fspCommands,
				actionCommands);
		}


		private static AdmExecutionLogEntry AddTriggeredActionsInfoToExecutionLog(
			ICommand command, Interop.Adsi.ScheduledTasks.IAdmScheduledTask scheduledTask,
			int actionCount)
		{
			string logMessage;
			// One action uses the singular message. Any other count is put into the template, so 3
			// actions give a message containing 3.
			if (actionCount == 1)
			{
				logMessage = Strings.ExecutionLogScheduledTaskTriggeredSingleAction;
			}
			else
			{
				logMessage = String.Format(CultureInfo.CurrentCulture,
					Strings.ExecutionLogScheduledTaskTriggeredMultiActionsTemplate,
					actionCount);
			}

			// The entry has code 0 and carries the task name, and it is returned so child entries
			// can be attached to it.
			AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(
				0, MessageType.Information, logMessage,
				scheduledTask.TaskName);
			command.ExecutionLog.Add(logEntry);
			return logEntry;
		}

		private static void AddNoActionsExecutedEntryToExecutionLog(ICommand command, Interop.Adsi.ScheduledTasks.IAdmScheduledTask scheduledTask)
		{
			string logMessage = Strings.ExecutionLogScheduledTaskNoActionsExecuted;

			AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(
				0, MessageType.Information, logMessage,
				scheduledTask.TaskName);
			command.ExecutionLog.Add(logEntry);
		}



		readonly Guid processorId = new Guid("{BB71934A-A26D-4DFE-9493-AE6F537C3F33}");

		/// <summary>
		/// The shared helper is created in its scheduled-tasks mode and is used for every command
		/// this processor handles.
		/// </summary>
		private readonly BusinessRulesCommandProcessorHelper helper =
			new BusinessRulesCommandProcessorHelper(
				BusinessRulesCommandProcessorHelper.ProcessorType.ScheduledTasksProcessor);
	}

}
