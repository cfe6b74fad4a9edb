/*
 * Turns the business rules that apply to a parent command into pipeline commands, then queues or
 * runs them. GetEfficientActions walks each rule's condition blocks as an if / else-if / else
 * chain. CheckConditions resolves value references in each condition and then tests it, and the
 * actions of the chosen branch are collected together with their rule and a GUID for that branch.
 * BuildCommandsFromActions turns each collected action into a command on a cloned target,
 * optionally adds an approval-request command, and sorts the result into a sync list and an async
 * list. ExecuteCommands then queues the async chains, writes execution-log entries, and runs all
 * sync commands as one chain. A StringManager chosen by ProcessorType supplies the message
 * templates and logger ids, so the same flow serves several kinds of processor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.CommandPipeline.Actions;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.ApprovalRequests;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;
using Daldalio.Adaxes.Utils.ValueReferences;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// The only instance state is the string manager fixed at construction. Apart from it, the
    /// methods work on their arguments and on the static PipelineProcessor queue, the execution log
    /// manager and Logger.
    /// </summary>
    internal class BusinessRulesCommandProcessorHelper
    {
        /// <summary>
        /// Picked once from the processor type. It supplies the processor-specific error texts, the
        /// system-log message ids and the source column for execution-log entries.
        /// </summary>
        private readonly StringManager stringManager;

        public BusinessRulesCommandProcessorHelper(ProcessorType processorType)
        {
            // An undefined ProcessorType value makes CreateManager throw
            // ArgumentOutOfRangeException, so no helper exists without a string manager.
            stringManager = StringManager.CreateManager(processorType);
        }

        /// <summary>
        /// Builds the flat list of actions to run. The list keeps rule order, then block order
        /// within a rule, then action order within the chosen branch. For each block the main
        /// conditions are tried first. If they fail, the first matching else-if branch is taken. If
        /// none matches, the else actions are used. Each entry remembers its rule and a GUID naming
        /// the branch it came from. An empty rule sequence gives an empty list. A condition that
        /// throws aborts the whole collection through the CommandProcessingException raised by
        /// CheckConditions.
        /// </summary>
        public IList<EfficientActionInfo> GetEfficientActions(ICommand command, IEnumerable<IAdmBusinessRule> rules)
        {
            IList<EfficientActionInfo> actions = new List<EfficientActionInfo>();

            foreach (IAdmBusinessRule rule in rules)
            {
                foreach (IAdmBusinessRuleConditionedActions2 conditionedActions in rule.ConditionedActions)
                {
                    // Value references in these conditions are resolved as part of the check, so
                    // the target's current values decide the branch.
                    if (CheckConditions(rule, command,
                                        conditionedActions.Conditions,
                                        conditionedActions.ConditionsLogicalOperation))
                    {
                        // The block GUID is stored as a string. new Guid throws FormatException if
                        // it cannot be parsed.
                        Guid actionsConditionsSetGuid = new Guid(conditionedActions.GUID);

                        foreach (IAdmBusinessRuleAction action in conditionedActions.Actions)
                        {
                            actions.Add(new EfficientActionInfo(action, rule, actionsConditionsSetGuid));
                        }
                    }
                    else
                    {
                        bool actionsPerformed = false;

                        // Else-if branches are tried in configured order, and only the first one
                        // that passes contributes actions.
                        foreach (IAdmBusinessRuleConditionedActions elseIfActions in
                            conditionedActions.ElseIfConditionedActions)
                        {
                            if (CheckConditions(rule, command, elseIfActions.Conditions,
                                                elseIfActions.ConditionsLogicalOperation))
                            {
                                Guid actionsConditionsSetGuid = new Guid(elseIfActions.GUID);

                                foreach (IAdmBusinessRuleAction elseIfAction in elseIfActions.Actions)
                                {
                                    actions.Add(
                                        new EfficientActionInfo(elseIfAction, rule,
                                                                actionsConditionsSetGuid)
                                    );
                                }

                                actionsPerformed = true;
                                // Stopping here means later else-if branches are neither tested
                                // nor have their value references resolved.
                                break;
                            }
                        }

                        // The else actions run only when neither the main conditions nor any
                        // else-if branch matched.
                        if (!actionsPerformed)
                        {
                            // Guid.Empty marks "not yet computed", so the XOR below runs only when
                            // there is at least one else action.
                            Guid actionsConditionsSetGuid = Guid.Empty;

                            foreach (IAdmBusinessRuleAction elseAction in conditionedActions.ElseActions)
                            {
                                if (actionsConditionsSetGuid == Guid.Empty)
                                {
                                    // The else branch has no GUID of its own here, so one is
                                    // derived from the block GUID and the rule GUID. For the same
                                    // pair it is always the same value. If both GUIDs were equal,
                                    // the XOR would be Guid.Empty and would simply be recomputed,
                                    // to the same value, for each action.
                                    actionsConditionsSetGuid = XorGuids(conditionedActions.GUID, rule.GUID);
                                }
                                actions.Add(new EfficientActionInfo(elseAction, rule, actionsConditionsSetGuid));
                            }
                        }
                    }
                }
            }

            return actions;
        }

        /// <summary>
        /// Converts the collected actions into commands against the parent command and fills the
        /// two output lists, which are appended to and not cleared. An action that configures
        /// approvers is replaced by a request-approval action that targets the parent command. An
        /// action marked ApprovalRequired gets a second command that asks approval for the action's
        /// own command. The execution option decides the list: sync, async, or neither list for any
        /// other value.
        /// </summary>
        internal void BuildCommandsFromActions(string processorName, ICommand parentCommand,
                                               IList<EfficientActionInfo> actions,
                                               IList<RuleProcessorCommandInfo> syncCommands,
                                               IList<RuleProcessorCommandInfo> asyncCommands)
        {
            foreach (EfficientActionInfo efficientActionInfo in actions)
            {
                // GetAction returns the underlying action. From here on `action` may be swapped
                // for a generated approval request.
                IAdmAction action = efficientActionInfo.BusinessRuleAction.GetAction();
                bool requestApprovalCommandGenerated = false;

                // Actions carrying approver information are not run as they are. They become a
                // request to approve the parent command, and any custom description is kept.
                if (action is IAdmApprovalRequestInfoAction nonGenericRequestApprovalAction)
                {
                    string customDescription = null;
                    if (action is IAdmAction2 actionWithCustomDescription)
                    {
                        customDescription = actionWithCustomDescription.CustomDescription;
                    }

                    action = CreateRequestApprovalAction(parentCommand,
                                                         nonGenericRequestApprovalAction.ApproversInfo,
                                                         customDescription);
                    // This flag reaches only sync entries, through IsCommandApprovalRequest.
                    // AddCommandExecutionEntry uses it to show the send-for-approval text when no
                    // custom description exists.
                    requestApprovalCommandGenerated = true;
                }

                ICommand executeActionCommand;
                try
                {
                    // ActionToCommand resolves value references against the parent's target and
                    // builds the command on a clone of it.
                    executeActionCommand =
                        ActionToCommand(action, efficientActionInfo.BusinessRule,
                                        parentCommand.TargetObject,
                                        parentCommand.TargetObject.ObjectInfo.ClientContext, parentCommand);
                } catch (COMException ex)
                {
                    // Only the COM error whose HRESULT comes from Win32 code 8240 is tolerated. It
                    // is logged to the system log and as a warning in the parent's execution log,
                    // and continue skips the action. Any other COMException is rethrown, which
                    // ends the loop with earlier commands already in the lists.
                    if (ex.ErrorCode == ComHresult.FromWin32(8240))
                    {
                        string ruleName = ObjectNameHelper.GetConfigObjectNameForErrorMessage(efficientActionInfo.BusinessRule);
                        string actionDescription = action.GetOperationName(parentCommand.TargetObject,
                                                                          ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);

                        // The formatted text goes to the execution log. The system log gets the
                        // message id and the same two arguments instead.
                        string logMessage = stringManager.BuildExecuteActionNoSuchObjectError(ruleName, actionDescription);

                        Logger.Log(stringManager.ExecuteActionNoSuchObjectErrorMessageId, new object[] {ruleName, actionDescription},
                                   new LogMessageOptions {Exception = ex}, sender: null
                        );

                        // The source column of this warning is the processor name passed in by the
                        // caller.
                        AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(0,
                                                                            MessageType.Warning, logMessage,
                                                                            processorName);

                        parentCommand.ExecutionLog.Add(logEntry);

                        continue;
                    }
                    // A bare throw keeps the original stack trace.
                    throw;
                }

                // start filling direct approval command
                ICommand directApprovalCommand = null;
                // For approval-required actions, the approval request is bound to
                // executeActionCommand, not to the parent. That links the request to exactly the
                // command that will run. No custom description is passed.
                if (efficientActionInfo.BusinessRuleAction.ApprovalRequired)
                {
                    IAdmAction approvalAction =
                        CreateRequestApprovalAction(executeActionCommand,
                                                    efficientActionInfo.BusinessRuleAction.GetApproversInfo(),
                                                    null);

                    // The approval command is built on the execute command's cloned target, and
                    // ActionToCommand clones it again.
                    directApprovalCommand =
                        ActionToCommand(approvalAction, efficientActionInfo.BusinessRule,
                                        executeActionCommand.TargetObject,
                                        executeActionCommand.TargetObject.ObjectInfo.ClientContext, parentCommand);
                }

                // Sync entries carry the approval-request flag. Async entries below use the plain
                // constructor, so their flag keeps its default.
                if (efficientActionInfo.BusinessRuleAction.ExecutionOptions == ADM_ACTIONEXECUTIONOPTIONS_ENUM.ADM_ACTIONEXECUTIONOPTIONS_SYNC)
                {
                    RuleProcessorCommandInfo commandInfo = new RuleProcessorCommandInfo(executeActionCommand, directApprovalCommand,
                                                                       efficientActionInfo.BusinessRule,
                                                                       efficientActionInfo.ActionsConditionsSetGuid)
                                                           {
                                                               IsCommandApprovalRequest = requestApprovalCommandGenerated
                                                           };
                    syncCommands.Add(commandInfo);
                }
                else if (efficientActionInfo.BusinessRuleAction.ExecutionOptions == ADM_ACTIONEXECUTIONOPTIONS_ENUM.ADM_ACTIONEXECUTIONOPTIONS_ASYNC)
                {
                    RuleProcessorCommandInfo commandInfo = new RuleProcessorCommandInfo(executeActionCommand, directApprovalCommand,
                                                                       efficientActionInfo.BusinessRule,
                                                                       efficientActionInfo.ActionsConditionsSetGuid);
                    asyncCommands.Add(commandInfo);
                }
            }
        }

        /// <summary>
        /// Call this after BuildCommandsFromActions has filled both lists. Async commands are
        /// queued first and then logged; they do not change the parent's State here. Sync commands
        /// are logged and registered first, then run as one chain. If that chain fails, the parent
        /// takes the state of the last command processed. Either list may be empty, in which case
        /// its part is skipped.
        /// </summary>
        internal void ExecuteCommands(ICommand parentCommand, Guid processorId, AdmExecutionLogEntry topExecutionLogEntry, IList<RuleProcessorCommandInfo> asyncCommands, IList<RuleProcessorCommandInfo> syncCommands)
        {
            if (asyncCommands.Count > 0)
            {
                EnqueueAsyncCommands(processorId, asyncCommands, parentCommand);
                AddAsyncCommandsStartInfoToExecutionLog(asyncCommands, topExecutionLogEntry,
                                                        parentCommand.TargetObject);
            }

            if (syncCommands.Count > 0)
            {
                // Sync commands and their approval requests are registered with their log entries
                // before the chain runs.
                AddSyncCommandsInfoToExecutionLog(syncCommands, parentCommand, topExecutionLogEntry,
                                                  parentCommand.TargetObject);
                ExecuteChainResult executionResult = ExecuteSyncCommands(processorId, syncCommands, parentCommand);
                if (!executionResult.Succeeded)
                {
                    // Only failure changes the parent's State. On success it is left as it was.
                    parentCommand.State = executionResult.LastProcessedCommand.State;
                }
            }
        }

        /// <summary>
        /// Adds one information entry for a command under parentEntry and returns it so callers can
        /// nest further sub-entries. The description is chosen in this order: the action's custom
        /// description; if that is empty, the send-for-approval text for generated approval
        /// requests; otherwise the action's operation name. The source comes from the string
        /// manager: the rule name for business rules, an empty string for the other processors.
        /// </summary>
        internal AdmExecutionLogEntry AddCommandExecutionEntry(RuleProcessorCommandInfo command, AdmExecutionLogEntry parentEntry,
                                                               IAdmTop parentCommandTarget)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            string commandDescription;
            try
            {
                // The cast to IAdmAction2 can throw if the action does not implement it. The catch
                // below then turns that into the "not available" description.
                commandDescription = ((IAdmAction2)command.Command.Action).CustomDescription;
                if (string.IsNullOrEmpty(commandDescription))
                {
                    if (command.IsCommandApprovalRequest)
                    {
                        commandDescription = Strings.ExecutionLogSendForApproval;
                    }
                    else
                    {
                        commandDescription =
                            command.Command.Action.GetOperationName(command.Command.TargetObject,
                                                                    ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE |
                                                     ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);
                    }
                }
            } catch (Exception ex)
            {
                // Any failure while describing the command is logged under id 2999 and does not
                // stop logging of the rest.
                Logger.Log(2999, new LogMessageOptions {Exception = ex});
                commandDescription = Strings.NotAvailable;
            }

            string commandSource = stringManager.GetSourceForCommandExecutionEntry(command);
            AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(0, MessageType.Information, commandDescription, commandSource);
            parentEntry.SubEntries.Add(logEntry);

            return logEntry;
        }

        /// <summary>
        /// Builds a request-approval action for commandToApprove, using that command's client
        /// context and pipelined setting. It is called both for approver-carrying actions, with the
        /// parent as the command, and for approval-required actions, with the generated command.
        /// ApprovalCommandID stores the Id of the approved command as bytes, which is what ties the
        /// request to that command.
        /// </summary>
        internal static IAdmAction CreateRequestApprovalAction(ICommand commandToApprove,
                                                               IAdmRequestApproversInfo approversInfo, string customDescription)
        {
            RequestApprovalAction request =
                new RequestApprovalAction(commandToApprove.TargetObject.ObjectInfo.ClientContext,
                                          commandToApprove.TargetObject.Pipelined)
                {
                    CustomDescription = customDescription
                };

            // Clearing before copying leaves only the approvers from approversInfo, whatever the
            // new action started with.
            request.ApproversInfo.Clear();
            request.ApproversInfo.AddApproversFrom(approversInfo);
            // For "create" operations, approvers related to the target object are also cached,
            // using the target and the action of the command being approved.
            if (commandToApprove.Action.IsOperationOfType(commandToApprove.TargetObject, "create"))
            {
                ((IAdmRequestApproversInfo2)request.ApproversInfo).CacheTargetObjectRelatedApprovers(
                                      commandToApprove.TargetObject, commandToApprove.Action);
            }

            // The description of the operation to approve is taken from commandToApprove after the
            // approvers have been set.
            RequestApprovalAction.UpdateDescriptionOfOperationToApprove(request, commandToApprove);
            request.ApprovalCommandID = commandToApprove.Id.ToByteArray();

            return request;
        }

        /// <summary>
        /// Factory for the value retriever used in every action and condition resolution. Each call
        /// returns a fresh retriever over the parent command, with the ActionOnlyPropertyValue
        /// option. Subclasses can override it to change where referenced property values come from.
        /// </summary>
        protected virtual CommandPropertyValueRetriever CreatePropertyValueRetriever(ICommand parentCommand)
        {
            return new CommandPropertyValueRetriever(parentCommand, CreatePropertyValueRetrieverOptions.ActionOnlyPropertyValue);
        }

        /// <summary>
        /// Flattens all sync commands into one chain, each approval request placed right before the
        /// command it approves. For example, A without approval and B with request Bq give the
        /// chain [A, Bq, B]. The result of ExecuteChain tells the caller whether the chain
        /// succeeded and which command was processed last.
        /// </summary>
        private static ExecuteChainResult ExecuteSyncCommands(Guid processorId,
                                                              IEnumerable<RuleProcessorCommandInfo> commands,
                                                              ICommand parentCommand)
        {
            List<ICommand> commandChain = new List<ICommand>();
            foreach (RuleProcessorCommandInfo commandInfo in commands)
            {
                if (commandInfo.ApprovalRequest != null)
                {
                    commandChain.Add(commandInfo.ApprovalRequest);
                }
                commandChain.Add(commandInfo.Command);
            }
            return PipelineProcessor.CommandQueue.ExecuteChain(commandChain, parentCommand, processorId);
        }

        /// <summary>
        /// Unlike the sync path, each async command is queued as its own chain: [approval request,
        /// command], or just [command]. Async commands are therefore not chained to one another.
        /// parentCommand is passed in two argument positions.
        /// </summary>
        private static void EnqueueAsyncCommands(Guid processorId, IEnumerable<RuleProcessorCommandInfo> commands,
                                                 ICommand parentCommand)
        {
            foreach (RuleProcessorCommandInfo commandInfo in commands)
            {
                List<ICommand> commandChain = new List<ICommand>();
                if (commandInfo.ApprovalRequest != null)
                {
                    commandChain.Add(commandInfo.ApprovalRequest);
                }
                commandChain.Add(commandInfo.Command);
                PipelineProcessor.CommandQueue.EnqueueChain(commandChain, parentCommand, parentCommand, processorId);
            }
        }

        /// <summary>
        /// Writes one entry per async command under the parent entry. If the command has an
        /// approval request, a nested "sending for approval" entry is added whose source is the
        /// rule name. Then a warning sub-entry says the operation was started asynchronously. The
        /// approval request and the command are each registered as async commands together with
        /// their rule.
        /// </summary>
        private void AddAsyncCommandsStartInfoToExecutionLog(IEnumerable<RuleProcessorCommandInfo> asyncCommands, AdmExecutionLogEntry parentExecutionLogEntry,
                                                             IAdmTop parentCommandTarget)
        {
            foreach (RuleProcessorCommandInfo commandInfo in asyncCommands)
            {
                // filling approval request logging
                AdmExecutionLogEntry commandExecutionEntry =
                    AddCommandExecutionEntry(commandInfo, parentExecutionLogEntry, parentCommandTarget);
                if (commandInfo.ApprovalRequest != null)
                {
                    string ruleName = ObjectNameHelper.GetConfigObjectNameForErrorMessage(commandInfo.Rule);
                    AdmExecutionLogEntry approvalRequestEntry = new AdmExecutionLogEntry(0, MessageType.Information,
                                                                  Strings.ExecutionLogSendForApproval, ruleName);
                    commandExecutionEntry.SubEntries.Add(approvalRequestEntry);

                    PipelineProcessor.ExecutionLogManager.RegisterAsyncCommand(commandInfo.ApprovalRequest,
                                                                               commandInfo.Rule);
                }

                // The warning uses the fixed code shown and an empty source. It is the last
                // sub-entry added for the command.
                commandExecutionEntry.SubEntries.Add(new AdmExecutionLogEntry(-2147483638,
                                                                              MessageType.Warning,
                                                                              Strings.
                                                                                  ExecutionLogAsyncOperationStartedMessage,
                                                                              string.Empty));

                PipelineProcessor.ExecutionLogManager.RegisterAsyncCommand(commandInfo.Command, commandInfo.Rule);
            }
        }

        /// <summary>
        /// Writes one entry per sync command and registers the command with that entry. An approval
        /// request gets a nested entry under its command's entry and is registered with that nested
        /// entry. So the log nests the approval under the command even though the chain runs the
        /// approval first.
        /// </summary>
        private void AddSyncCommandsInfoToExecutionLog(IEnumerable<RuleProcessorCommandInfo> syncCommands, ICommand parentCommand,
                                                       AdmExecutionLogEntry parentExecutionLogEntry, IAdmTop parentCommandTarget)
        {
            foreach (RuleProcessorCommandInfo commandInfo in syncCommands)
            {
                AdmExecutionLogEntry commandExecutionEntry =
                    AddCommandExecutionEntry(commandInfo, parentExecutionLogEntry, parentCommandTarget);

                PipelineProcessor.ExecutionLogManager.RegisterSyncCommand(commandInfo.Command, parentCommand,
                                                                          commandExecutionEntry);
                if (commandInfo.ApprovalRequest != null)
                {
                    string ruleName = ObjectNameHelper.GetConfigObjectNameForErrorMessage(commandInfo.Rule);
                    AdmExecutionLogEntry approvalRequestEntry = new AdmExecutionLogEntry(0, MessageType.Information,
                                                                  Strings.ExecutionLogSendForApproval, ruleName);
                    commandExecutionEntry.SubEntries.Add(approvalRequestEntry);

                    PipelineProcessor.ExecutionLogManager.RegisterSyncCommand(commandInfo.ApprovalRequest, parentCommand,
                                                                              approvalRequestEntry);
                }
            }
        }

        /// <summary>
        /// Turns one action into a command. It sets IgnoreAlreadyDoneErrors on the action object
        /// itself and requires the action to implement ICommandAction, throwing
        /// InvalidCastException otherwise. The target is cloned through ICloneable, so each command
        /// gets its own object from Clone rather than the shared target instance. Value references
        /// are resolved against the parent command's target before ToCommand, so the command is
        /// built from resolved values. Any resolution warnings become error entries in the new
        /// command's execution log and system-log entries.
        /// </summary>
        private ICommand ActionToCommand(IAdmAction action, IAdmBusinessRule rule, IAdmTop targetObject,
                                         ClientContext clientContext, ICommand parentCommand)
        {
            action.IgnoreAlreadyDoneErrors = true;

            ICommandAction commandAction = action as ICommandAction;
            if (commandAction == null)
            {
                throw new InvalidCastException(string.Format(CultureInfo.CurrentCulture,
                                                             Strings.ErrorInvalidCastTemplate, action.GetType(),
                                                             typeof(ICommandAction)));
            }

            // The ICloneable cast throws InvalidCastException if the target does not implement it.
            IAdmObject targetObjectCopy = (IAdmObject)(((ICloneable)targetObject).Clone());

            // Resolution uses parentCommand.TargetObject, not the targetObject parameter. For
            // approval commands the two differ.
            ResolveActionValueReferences(action, rule, parentCommand.TargetObject, parentCommand, out string[] warnings);

            ICommand command = commandAction.ToCommand(targetObjectCopy, CommandSender.Service, clientContext);

            if (!warnings.IsNullOrEmpty())
            {
                // A missing rule is shown as "not available" in the logged warnings.
                string ruleName = rule == null ? Strings.NotAvailable : ObjectNameHelper.GetConfigObjectNameForErrorMessage(rule);
                foreach (string warning in warnings)
                {
                    command.ExecutionLog.Add(new AdmExecutionLogEntry(1, MessageType.Error, warning, null));
                    Logger.Log(stringManager.ResolveValueRefsWarningMessageId, ruleName, warning, (LogMessageOptions)null);
                }
            }

            return command;
        }

        /// <summary>
        /// Fills in value references held by the action and reports problems through warnings.
        /// warnings stays null if the action holds no value references. A failure inside resolution
        /// is logged to the system log, with the rule name and operation name, and is turned into a
        /// single warning built from the exception message, so the action is still converted.
        /// </summary>
        private void ResolveActionValueReferences(IAdmAction action, IAdmBusinessRule rule, IAdmTop targetObject,
                                                  ICommand parentCommand, out string[] warnings)
        {
            // The out parameter must be set before the early return below.
            warnings = null;

            if (!(action is IValueReferenceHolder wrapper))
            {
                return;
            }

            try
            {
                CommandPropertyValueRetriever valueRetriever = CreatePropertyValueRetriever(parentCommand);
                wrapper.ResolveContainedValueReferences(targetObject, valueRetriever, out warnings);
            } catch (Exception ex)
            {
                string ruleName = rule == null ? Strings.NotAvailable : ObjectNameHelper.GetConfigObjectNameForErrorMessage(rule);
                string actionDescription = action.GetOperationName(targetObject,
                                                                   ADM_ACTIONNAMEFORMAT_ENUM.ADM_ACTIONNAMEFORMAT_NONE);

                Logger.Log(stringManager.ProcessActionValRefsLoggerErrorMessageId, new object[] {ruleName, actionDescription},
                           new LogMessageOptions {Exception = ex}, sender: null
                );

                string warning = string.Format(CultureInfo.CurrentCulture,
                                               Strings.ErrorProcessActionValRefsExecLogTemplate, ex.Message);
                warnings = new[] {warning};
            }
        }

        /// <summary>
        /// Condition counterpart of ResolveActionValueReferences. Its warnings go straight into the
        /// parent command's execution log, with the rule name as source, instead of being returned.
        /// When resolution throws, the system-log entry describes the condition using the formatted
        /// target name, or "not available" when there is no target. The warning is built from the
        /// exception object itself, not only its message.
        /// </summary>
        private void ResolveConditionValueReferences(IConditionTest condition, IAdmBusinessRule rule, IAdmTop targetObject,
                                                     ICommand parentCommand)
        {
            IValueReferenceHolder wrapper = condition as IValueReferenceHolder;
            if (wrapper == null)
            {
                return;
            }

            string[] warnings;
            try
            {
                CommandPropertyValueRetriever valueRetriever = CreatePropertyValueRetriever(parentCommand);
                wrapper.ResolveContainedValueReferences(targetObject, valueRetriever, out warnings);
            } catch (Exception ex)
            {
                string ruleName = rule == null ? Strings.NotAvailable : ObjectNameHelper.GetConfigObjectNameForErrorMessage(rule);
                string objectName;
                if (targetObject != null)
                {
                    objectName =
                        ObjectNameHelper.GetObjectName(targetObject,
                                ObjectNameFormattingOptions.SurroundWithEnclosingSymbols | ObjectNameFormattingOptions.None |
                                ObjectNameFormattingOptions.UseObjectTypeName | ObjectNameFormattingOptions.IncludeParentPath);
                }
                else
                {
                    objectName = Strings.NotAvailable;
                }

                // In this catch the condition is cast to IAdmCondition to get its description.
                string conditionDescription = ((IAdmCondition)condition).GetDescription(objectName);

                Logger.Log(stringManager.ProcessConditionValRefsLoggerErrorMessageId, new object[] {ruleName, conditionDescription},
                           new LogMessageOptions {Exception = ex}, sender: null
                )
                ;

                string warning = string.Format(CultureInfo.CurrentCulture,
                                               Strings.ErrorProcessActionValRefsExecLogTemplate, ex);
                warnings = new[] {warning};
            }

            // Empty or null warnings add nothing to either log.
            if (warnings != null && warnings.Length > 0)
            {
                string ruleName = rule == null ? Strings.NotAvailable : ObjectNameHelper.GetConfigObjectNameForErrorMessage(rule);
                foreach (string warning in warnings)
                {
                    // Entries use code 1 and the Error type, the same as action warnings in
                    // ActionToCommand.
                    parentCommand.ExecutionLog.Add(new AdmExecutionLogEntry(1, MessageType.Error, warning, ruleName));
                    Logger.Log(stringManager.ResolveValueRefsWarningMessageId, ruleName, warning, (LogMessageOptions)null);
                }
            }
        }

        /// <summary>
        /// Evaluates a condition collection against the command, short-circuiting. With AND, the
        /// first false returns false. With OR, the first true returns true, and each false sets the
        /// result to false until a later true. For example, OR over [false, true] gives false, then
        /// true with a break, so true. OR over [false, false] gives false. An empty collection
        /// gives true for either operator, and any other operator value also leaves true. Each
        /// condition's value references are resolved just before its test, so conditions skipped by
        /// the short circuit are never resolved.
        /// </summary>
        private bool CheckConditions(IAdmBusinessRule rule, ICommand command, IAdmCollection conditions, ADM_LOGICALOPERATION_ENUM logicalOperator)
        {
            bool result = true;
            foreach (IAdmBusinessRuleCondition ruleCondition in conditions)
            {
                // Every condition object must implement IConditionTest; otherwise this cast throws
                // InvalidCastException.
                IConditionTest condition = (IConditionTest)ruleCondition.GetCondition();

                ResolveConditionValueReferences(condition, rule, command.TargetObject, command);
                bool conditionResult;
                try
                {
                    // Test receives the whole command, not just the target, so conditions can
                    // inspect the operation as well.
                    conditionResult = condition.Test(command);
                } catch (Exception ex)
                {
                    string conditionDescription;
                    IAdmCondition adsiCondition = condition as IAdmCondition;
                    if (adsiCondition != null)
                    {
                        conditionDescription = string.Format(CultureInfo.CurrentCulture
                                                             , Strings.ConditionDescriptionTemplate
                                                             , adsiCondition.GetDescription((string)null));
                    }
                    else
                    {
                        conditionDescription = Strings.NotAvailable;
                    }

                    // A failing test is rethrown as CommandProcessingException, with the
                    // processor-specific message and the original as inner exception. This stops
                    // GetEfficientActions.
                    string ruleName = ObjectNameHelper.GetConfigObjectNameForErrorMessage(rule);
                    throw new CommandProcessingException(
                        stringManager.BuildFailedToCheckConditionError(conditionDescription, ruleName), ex);
                }

                if (conditionResult)
                {
                    if (logicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
                    {
                        result = true;
                        break;
                    }

                    // ADM_LOGICALOPERATION_AND is allowed for next iteration
                }
                else
                {
                    if (logicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND)
                    {
                        result = false;
                        break;
                    }

                    if (logicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// XORs the 16 bytes of two GUID strings and returns the result as a GUID. For example,
        /// bytes 0x0F and 0xF0 give 0xFF. The result does not depend on argument order and is the
        /// same for the same pair, so the derived else-branch id is stable. Equal inputs give
        /// Guid.Empty. An unparsable string throws FormatException.
        /// </summary>
        private static Guid XorGuids(string guid1, string guid2)
        {
            byte[] bytesGuid1 = new Guid(guid1).ToByteArray();
            byte[] bytesGuid2 = new Guid(guid2).ToByteArray();
            byte[] bytesResult = new byte[bytesGuid1.Length];
            for (int i = 0; i < bytesGuid1.Length; ++i)
            {
                bytesResult[i] = (byte)(bytesGuid1[i] ^ bytesGuid2[i]);
            }

            return new Guid(bytesResult);
        }

        /// <summary>
        /// Record of one selected action: the configured action, its rule, and the GUID of the
        /// branch that chose it. The setters are private, so the values are fixed in the
        /// constructor.
        /// </summary>
        internal class EfficientActionInfo
        {
            private IAdmBusinessRuleAction action;
            private IAdmBusinessRule rule;
            /// <summary>
            /// Holds the block GUID, the else-if GUID, or the XOR-derived id for else actions. It
            /// is handed on to RuleProcessorCommandInfo.
            /// </summary>
            private Guid actionsConditionsSetGuid;

            public EfficientActionInfo(IAdmBusinessRuleAction action, IAdmBusinessRule rule, Guid actionsConditionsSetGuid)
            {
                BusinessRuleAction = action;
                BusinessRule = rule;
                ActionsConditionsSetGuid = actionsConditionsSetGuid;
            }

            public IAdmBusinessRuleAction BusinessRuleAction
            {
                get
                {
                    return action;
                }
                private set
                {
                    action = value;
                }
            }

            public IAdmBusinessRule BusinessRule
            {
                get
                {
                    return rule;
                }
                private set
                {
                    rule = value;
                }
            }

            public Guid ActionsConditionsSetGuid
            {
                get
                {
                    return actionsConditionsSetGuid;
                }
                private set
                {
                    actionsConditionsSetGuid = value;
                }
            }
        }

        /// <summary>
        /// Chooses which StringManager subclass supplies messages. Each value maps to one subclass
        /// in CreateManager.
        /// </summary>
        internal enum ProcessorType
        {
            BusinessRulesProcessor,
            CustomCommandsProcessor,
            ScheduledTasksProcessor
        }

        /// <summary>
        /// Per-processor source of message texts, system-log message ids and execution-log source
        /// strings. The helper calls only its members, so the three processor kinds differ only in
        /// wording, ids and sources.
        /// </summary>
        abstract class StringManager
        {
            /// <summary>
            /// Every enum member has a case. Any other value throws ArgumentOutOfRangeException.
            /// </summary>
            public static StringManager CreateManager(ProcessorType processorType)
            {
                switch (processorType)
                {
                    case ProcessorType.BusinessRulesProcessor:
                        return new BusinessRuleStringManager();
                    case ProcessorType.CustomCommandsProcessor:
                        return new CustomCommandStringManager();
                    case ProcessorType.ScheduledTasksProcessor:
                        return new ScheduledTaskStringManager();
                    default:
                        throw new ArgumentOutOfRangeException(nameof(processorType));
                }
            }

            public abstract string BuildFailedToCheckConditionError(string conditionDescription, string subjectName);

            public abstract string BuildExecuteActionNoSuchObjectError(string subjectName, string actionDescription);

            public abstract string BuildResolveValueRefsWarning(string subjectName, string warning);

            public abstract string BuildProcessActionValRefsLoggerError(string subjectName, string actionDescription);

            public abstract string BuildProcessConditionValRefsLoggerError(string subjectName, string conditionDescription);

            /// <summary>
            /// These ids are passed to Logger.Log together with argument arrays that fill the
            /// message, for example the rule name and the action description.
            /// </summary>
            public abstract int ExecuteActionNoSuchObjectErrorMessageId { get; }
            public abstract int ProcessActionValRefsLoggerErrorMessageId { get; }
            public abstract int ProcessConditionValRefsLoggerErrorMessageId { get; }
            public abstract int ResolveValueRefsWarningMessageId { get; }

            /// <summary>
            /// Text for the source column of a command's execution-log entry.
            /// </summary>
            public abstract string GetSourceForCommandExecutionEntry(RuleProcessorCommandInfo commandInfo);
        }

        /// <summary>
        /// Business rules: messages name the business rule, and entry sources show the rule name.
        /// </summary>
        class BusinessRuleStringManager : StringManager
        {
            public override string BuildFailedToCheckConditionError(string conditionDescription, string subjectName)
            {
                // Argument order is the condition description, then the rule name. It must match
                // the placeholders of the template.
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorFailedToCheckBusinessRuleConditionTemplate,
                                     conditionDescription, subjectName);
            }

            public override string BuildExecuteActionNoSuchObjectError(string subjectName, string actionDescription)
            {
                // Argument order here is the rule name first, then the action description, the
                // reverse of the condition message.
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorCantExecuteBusinessRuleActionNoSuchObjectTemplate,
                                     subjectName, actionDescription);
            }

            public override string BuildResolveValueRefsWarning(string subjectName, string warning)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.WarningResolveValueRefsInRuleActionTemplate,
                                     subjectName, warning);
            }

            public override string BuildProcessActionValRefsLoggerError(string subjectName, string actionDescription)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorProcessActionValRefsLoggerTemplate,
                                     subjectName, actionDescription);
            }

            public override string BuildProcessConditionValRefsLoggerError(string subjectName, string conditionDescription)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorProcessConditionValRefsLoggerTemplate,
                                     subjectName, conditionDescription);
            }

            public override int ExecuteActionNoSuchObjectErrorMessageId
            {
                get
                {
                    return LogMessagesService.ErrorCantExecuteBusinessRuleActionNoSuchObject;
                }
            }

            public override int ProcessActionValRefsLoggerErrorMessageId
            {
                get
                {
                    return LogMessagesService.ErrorProcessActionValRefsLogger;
                }
            }

            public override int ProcessConditionValRefsLoggerErrorMessageId
            {
                get
                {
                    return LogMessagesService.ErrorProcessConditionValRefsLogger;
                }
            }

            public override int ResolveValueRefsWarningMessageId
            {
                get
                {
                    return LogMessagesService.WarningResolveValueRefsInRuleAction;
                }
            }

            /// <summary>
            /// An empty or null rule name becomes the "not available" text, so the source column is
            /// never blank for business rules.
            /// </summary>
            public override string GetSourceForCommandExecutionEntry(RuleProcessorCommandInfo commandInfo)
            {
                string ruleName = ObjectNameHelper.GetConfigObjectNameForErrorMessage(commandInfo.Rule);
                if (string.IsNullOrEmpty(ruleName))
                {
                    ruleName = Strings.NotAvailable;
                }

                return ruleName;
            }
        }

        /// <summary>
        /// Custom commands: custom-command templates and log ids, and no source text on
        /// execution-log entries.
        /// </summary>
        class CustomCommandStringManager : StringManager
        {
            public override string BuildFailedToCheckConditionError(string conditionDescription, string subjectName)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorFailedToCheckCustomCommandConditionTemplate,
                                     conditionDescription, subjectName);
            }

            public override string BuildExecuteActionNoSuchObjectError(string subjectName, string actionDescription)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorCantExecuteCustomCommandActionNoSuchObjectTemplate,
                                     subjectName, actionDescription);
            }

            public override string BuildResolveValueRefsWarning(string subjectName, string warning)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.WarningResolveValueRefsInCmdActionTemplate,
                                     subjectName, warning);
            }

            public override string BuildProcessActionValRefsLoggerError(string subjectName, string actionDescription)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorProcessCustomCommandActionValRefsLoggerTemplate,
                                     subjectName, actionDescription);
            }

            public override string BuildProcessConditionValRefsLoggerError(string subjectName, string conditionDescription)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorProcessCustomCommandConditionValRefsLoggerTemplate,
                                     subjectName, conditionDescription);
            }

            public override int ExecuteActionNoSuchObjectErrorMessageId
            {
                get
                {
                    return LogMessagesService.ErrorCantExecuteCustomCommandActionNoSuchObject;
                }
            }

            public override int ProcessActionValRefsLoggerErrorMessageId
            {
                get
                {
                    return LogMessagesService.ErrorProcessCustomCommandActionValRefsLogger;
                }
            }

            public override int ProcessConditionValRefsLoggerErrorMessageId
            {
                get
                {
                    return LogMessagesService.ErrorProcessCustomCommandConditionValRefsLogger;
                }
            }

            public override int ResolveValueRefsWarningMessageId
            {
                get
                {
                    return LogMessagesService.WarningResolveValueRefsInCmdAction;
                }
            }

            public override string GetSourceForCommandExecutionEntry(RuleProcessorCommandInfo commandInfo)
            {
                // Execution-log entries from custom commands get an empty source.
                return string.Empty;
            }
        }

        /// <summary>
        /// Scheduled tasks: scheduled-task templates and log ids, and no source text on
        /// execution-log entries.
        /// </summary>
        class ScheduledTaskStringManager : StringManager
        {
            public override string BuildFailedToCheckConditionError(string conditionDescription, string subjectName)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorFailedToCheckScheduledTaskConditionTemplate,
                                     conditionDescription, subjectName);
            }

            public override string BuildExecuteActionNoSuchObjectError(string subjectName, string actionDescription)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorCantExecuteScheduledTaskActionNoSuchObjectTemplate,
                                     subjectName, actionDescription);
            }

            public override string BuildResolveValueRefsWarning(string subjectName, string warning)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.WarningResolveValueRefsInScheduledTaskTemplate,
                                     subjectName, warning);
            }

            public override string BuildProcessActionValRefsLoggerError(string subjectName, string actionDescription)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorProcessScheduledTaskActionValRefsLoggerTemplate,
                                     subjectName, actionDescription);
            }

            public override string BuildProcessConditionValRefsLoggerError(string subjectName, string conditionDescription)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Strings.ErrorProcessScheduledTaskConditionValRefsLoggerTemplate,
                                     subjectName, conditionDescription);
            }

            public override int ExecuteActionNoSuchObjectErrorMessageId
            {
                get
                {
                    return LogMessagesService.ErrorCantExecuteScheduledTaskActionNoSuchObject;
                }
            }

            public override int ProcessActionValRefsLoggerErrorMessageId
            {
                get
                {
                    return LogMessagesService.ErrorProcessScheduledTaskActionValRefsLogger;
                }
            }

            public override int ProcessConditionValRefsLoggerErrorMessageId
            {
                get
                {
                    return LogMessagesService.ErrorProcessScheduledTaskConditionValRefsLogger;
                }
            }

            public override int ResolveValueRefsWarningMessageId
            {
                get
                {
                    return LogMessagesService.WarningResolveValueRefsInScheduledTask;
                }
            }

            public override string GetSourceForCommandExecutionEntry(RuleProcessorCommandInfo commandInfo)
            {
                // Like custom commands, scheduled-task entries get an empty source.
                return string.Empty;
            }
        }
    }
}
