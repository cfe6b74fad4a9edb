/*
 * Handles commands that run a custom command. Init makes sure the "CustomCommands" container
 * exists and is registered, then starts preloading the custom command cache; Shutdown unregisters
 * that container. Preprocess sends only custom command operations to ProcessCustomCommand. That
 * method finds the command by id, refuses disabled commands sent by clients and validates the
 * arguments. It then passes the custom command to the shared helper as if it were a single
 * business rule, so the helper computes the actions, builds the commands, records history and runs
 * them. A failed lookup or failed argument check is logged and ends the command without throwing,
 * and Postprocess does nothing.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using COMPlusException = System.Runtime.InteropServices.COMException;

using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.CustomCommands;
using Daldalio.Adaxes.Parameters;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Utils;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Utils.ValueReferences;
using Daldalio.Adaxes.Directory;


namespace Daldalio.Adaxes.CustomCommands
{
  public class CustomCommandsCommandProcessor : ICommandProcessor
  {
    #region ICommandProcessor members
    public Guid Id
    {
      get { return processorId; }
    }

    public string Name
    {
      get { return Strings.CommandProcessorNameCustomCommands; }
    }

    public void Init(InitializationContext context)
    {
      try
      {
        // Any failure here is rethrown as InitializationException naming the Custom Commands
        // configuration object, so the cache preload below is skipped.
        WellKnownContainerManager.EnsureExistsAndRegistered(
          BackendInfo.GetContainerPath("CustomCommands"),
          "container",
          Daldalio.Adaxes.Resources.BackendStrings.BackendContainerDescriptionCustomCommands,
          "CustomCommands");
      }
      catch (Exception e)
      {
        throw new InitializationException(
          String.Format(CultureInfo.CurrentCulture, Strings.ErrorFailedToCreateContainerTemplate,
            FormattedMessageUtils.EncloseConfigObjectName("CN=Custom Commands")),
          e);
      }

      // Reached only after the container step succeeds.
      CustomCommandsCache.Instance.PreloadAsync();
    }

    public void Shutdown()
    {
      // Undoes the registration done in Init under the same "CustomCommands" key.
      WellKnownContainerManager.UnregisterWellKnownContainer("CustomCommands");
    }

    public void Preprocess(ICommand command)
    {
      if (command == null)
      {
        throw new ArgumentNullException("command");
      }

      // Other commands pass through without change, because this processor reacts only to custom
      // command operations on the target object.
      if (command.Action.IsOperationOfType(command.TargetObject, "custom command"))
      {
        // It is command to execute custom command
        ProcessCustomCommand(command);
      }
    }

    /// <summary>
    /// Custom commands need no work after execution.
    /// </summary>
    public void Postprocess(ICommand command)
    {      
    }
    #endregion


    #region ProcessCommand methods

    private void ProcessCustomCommand(ICommand command)
    {
      if (command == null)
      {
        throw new ArgumentNullException("command");
      }

      // A target object is required to locate the custom command; without it the call throws
      // before any lookup.
      if (command.TargetObject == null)
      {
        throw new InvalidOperationException(Strings.ErrorNotEnoughInfoToLocateCustomCommand);
      }

      // The action must expose the custom command id and arguments through
      // IAdmCustomCommandAction; any other action type throws.
      IAdmCustomCommandAction customCommandAction = command.Action as IAdmCustomCommandAction;
      if (customCommandAction == null)
      {
        throw new InvalidOperationException(
          string.Format(
            CultureInfo.CurrentCulture,
            Strings.ErrorCustomCommandActionNotImplExpectedInterfaceTemplate,
            typeof(IAdmCustomCommandAction)));
      }

      AdmSearchResult customCommandSearchResult;
      try
      {
        // If the lookup throws InvalidOperationException, the error is written to the execution
        // log with Win32 code 8240 and the command is marked failed-no-continue. The method then
        // returns instead of throwing.
        customCommandSearchResult = CustomCommandQueries.FindCommandById(customCommandAction.CustomCommandId, true);
      }
      catch (InvalidOperationException exc)
      {
        command.ExecutionLog.Add(
          new AdmExecutionLogEntry(
            ComHresult.FromWin32(8240),
            MessageType.Error,
            exc.Message,
            String.Empty));
        command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
        return;
      }
      // The bound object is cast directly, so a search result that does not bind to an
      // IAdmCustomCommand throws InvalidCastException.
      IAdmCustomCommand customCommand = 
        (IAdmCustomCommand)AdmObjectBinder.BindToObject(customCommandSearchResult, null, false);

      // check is command disabled or not!
      if (customCommand.Disabled && command.Sender == CommandSender.Client)
      {
        // Reached only for a disabled command sent by a client, so other senders can still run
        // disabled commands. This case throws, unlike the lookup and validation failures, which
        // are only logged.
        string errMessage = string.Format(
          System.Globalization.CultureInfo.CurrentCulture, Strings.ErrorExecuteDisabledCommandTemplate, customCommand.CommandName);
        throw new InvalidOperationException(errMessage);
      }

      IAdmCustomCommandArguments customCommandArguments = customCommandAction.Arguments;
      // Null arguments skip validation entirely.
      if (customCommandArguments != null)
      {
        try
        {
          // An exception of any type is logged with Win32 code 87, and the command is marked
          // failed-no-continue and stops.
          customCommandArguments.ValidateParameters();
        }
        catch (Exception exc)
        {
          command.ExecutionLog.Add(
            new AdmExecutionLogEntry(
              ComHresult.FromWin32(87),
              MessageType.Error,
              exc.Message,
              String.Empty));
          command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;

          return;
        }
      }

      // we simply emulate rules to reuse old code
      IList<BusinessRulesCommandProcessorHelper.EfficientActionInfo> efficientActions;
      try
      {
        // A one-item list lets the business rule helper treat the custom command as the only rule
        // to evaluate.
        LinkedList<IAdmBusinessRule> rulesList = new LinkedList<IAdmBusinessRule>();
        rulesList.AddFirst(customCommand);
        efficientActions = helper.GetEfficientActions(command, rulesList);
      }
      catch (Exception exc)
      {
        // Errors while computing actions are wrapped in CommandProcessingException and thrown.
        throw new CommandProcessingException(Strings.ErrorFailedToGetEfficientCustomCommandActions, exc);
      }

      IList<RuleProcessorCommandInfo> asyncCommandPipelineCommands = new List<RuleProcessorCommandInfo>();
      IList<RuleProcessorCommandInfo> ActiveDirectoryCommands = new List<RuleProcessorCommandInfo>();

      // The helper sorts the generated commands into two lists: commands for the asynchronous
      // pipeline and commands for Active Directory.
      helper.BuildCommandsFromActions(Name, command, efficientActions, asyncCommandPipelineCommands, ActiveDirectoryCommands);

      // When neither list has entries, an informational entry is logged and the method returns,
      // skipping both history and execution.
      if (ActiveDirectoryCommands.Count == 0 && asyncCommandPipelineCommands.Count == 0)
      {
        // If no command was generated from the triggered actions, log it
        AddNoActionsExecutedEntryToExecutionLog(command, customCommand);
        return;
      }

      // The count spans both lists; for example, 1 Active Directory command and 2 pipeline
      // commands give 3, which selects the multi-action message.
      AdmExecutionLogEntry logEntry = AddTriggeredActionsInfoToExecutionLog(command, customCommand, 
        asyncCommandPipelineCommands.Count + ActiveDirectoryCommands.Count);

      // Update command execution
      // Command history and detection of cyclical executions
      CommandPipelineActionHistory.Instance.UpdateCommandHistoryAndPreventCyclicalExecution(
        command, logEntry, helper, asyncCommandPipelineCommands, ActiveDirectoryCommands);

      // Runs after the history update, which receives the same lists and log entry, so cyclical
      // execution is checked before anything executes.
      helper.ExecuteCommands(command, processorId, logEntry, ActiveDirectoryCommands, asyncCommandPipelineCommands);
    }

    private static AdmExecutionLogEntry AddTriggeredActionsInfoToExecutionLog(
      ICommand command, IAdmCustomCommand customCommand, int actionCount)
    {
      string actionsTriggeredMessage;

      // A count of 0 never reaches here, because the caller returns earlier when both lists are
      // empty.
      if (actionCount == 1)
      {
        actionsTriggeredMessage = Strings.ExecutionLogCustomCommandTriggeredSingleAction;
      }
      else
      {
        actionsTriggeredMessage = string.Format(
          CultureInfo.CurrentCulture,
          Strings.ExecutionLogCustomCommandTriggeredMultiActionsTemplate,
          actionCount);
      }

      // An informational entry with code 0 that carries the custom command name next to the
      // message.
      AdmExecutionLogEntry logEntry =
        new AdmExecutionLogEntry(0, MessageType.Information,
          actionsTriggeredMessage, customCommand.CommandName);
      
      command.ExecutionLog.Add(logEntry);
      return logEntry;
    }

    private static void AddNoActionsExecutedEntryToExecutionLog(
      ICommand command, IAdmCustomCommand customCommand)
    {
      // Used only when the triggered actions produced no commands.
      string noActionsTriggeredMessage = Strings.ExecutionLogCustomCommandNoActionsExecuted;
      AdmExecutionLogEntry logEntry =
        new AdmExecutionLogEntry(0, MessageType.Information,
          noActionsTriggeredMessage, customCommand.CommandName);

      command.ExecutionLog.Add(logEntry);
    }
    #endregion

    /// <summary>
    /// A fixed id that the Id property returns and that is passed to ExecuteCommands.
    /// </summary>
    readonly Guid processorId = new Guid("{1FBDC01F-0133-4090-AE24-96CE582756A7}");
    /// <summary>
    /// One helper instance serves every command this processor handles.
    /// </summary>
    readonly CustomCommandProcessorHelper helper = new CustomCommandProcessorHelper();
  }
}
