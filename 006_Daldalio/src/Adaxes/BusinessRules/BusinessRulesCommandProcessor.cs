using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using ADSI = Daldalio.Adaxes.Interop.Adsi;

namespace Daldalio.Adaxes.BusinessRules
{
    /// <summary>
    /// Represents a command processor performing execution of business rules.
    /// </summary>
    /// <remarks>
    /// <para>This class implements the <see cref="ICommandProcessor"/> interface that can be used
    /// to add support of business rules to the command processing pipeline.</para>
    /// <para>Business rules executed before an operation are processed in the
    /// <see cref="Preprocess"/> method. Business rules executed after an operation are processed
    /// in the <see cref="Postprocess"/> method for commands that were completed, cancelled or
    /// already complete.</para>
    /// </remarks>
    public class BusinessRulesCommandProcessor : ICommandProcessor
    {
        #region Private members
        /// <summary>
        /// The fixed GUID is the processor identity passed to command execution; changing it
        /// changes how this processor is identified.
        /// </summary>
        private readonly Guid processorId = new("{276E7524-E311-4bf4-B21C-F150829220F1}");

        /// <summary>
        /// The value of this property is an array of values of the adm-xxx properties that need
        /// to be loaded for business rules. It consists of the properties used to sort rules before
        /// execution, and the properties with rule data.
        /// </summary>
        private static readonly string[] propertiesToLoad =
            [..AdmBusinessRuleHelper.PropertiesForSorting, "objectClass", "adm-ConditionedActions", "adm-ActivityScopeItems"];
        /// <summary>
        /// The helper is created with the business rules processor type, which is the mode it runs
        /// in for this class.
        /// </summary>
        private readonly BusinessRulesCommandProcessorHelper
            helper = new(BusinessRulesCommandProcessorHelper.ProcessorType.BusinessRulesProcessor);
        #endregion

        #region ICommandProcessor members
        /// <summary>
        /// Gets the identifier of this command processor.
        /// </summary>
        /// <value>A <b>GUID</b> value.</value>
        public Guid Id => processorId;

        /// <summary>
        /// Gets the name of this command processor.
        /// </summary>
        /// <value>String that contains the name of a command processor.</value>
        /// <remarks>
        /// <para>The <see cref="BusinessRulesCommandProcessor.ProcessorName"/> property of
        /// <c>BusinessRulesCommandProcessor</c> uses to set the <c>Name</c> property.
        /// </para>
        /// </remarks>
        public string Name => ProcessorName;

        /// <summary>
        /// Performs the operations related to components initialization.
        /// </summary>
        /// <param name="context">The description of additional contextual information
        /// required to properly initialize a component.</param>
        public void Init(InitializationContext context)
        {
            try
            {
                // Create a predefined container for Business Rules.
                WellKnownContainerManager.EnsureExistsAndRegistered(
                    BackendInfo.GetContainerPath("BusinessRules"),
                    "container",
                    BackendStrings.BackendContainerDescriptionBusinessRules,
                    "BusinessRules");
            }
            catch (Exception ex)
            {
                // Any failure while creating or registering the container stops initialization,
                // and the original exception is kept as the inner exception.
                throw new InitializationException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Strings.ErrorFailedToCreateContainerTemplate,
                        FormattedMessageUtils.EncloseConfigObjectName("CN=Business Rules")),
                    ex);
            }
        }

        /// <summary>
        /// Performs the operations related to components shutdown.
        /// </summary>
        public void Shutdown()
        {
            // Unregisters under the same key used in Init, "BusinessRules", so the two calls must
            // use the same name.
            WellKnownContainerManager.UnregisterWellKnownContainer("BusinessRules");
        }

        /// <summary>
        /// Executes rule actions if any business rule match preprocess execution moment.
        /// </summary>
        /// <param name="command">
        /// The <see cref="ICommand"/> object that represents a command being processed.
        /// </param>
        /// <exception cref="ArgumentNullException">The <b>command</b> parameter is <b>Nothing</b>.</exception>
        public void Preprocess(ICommand command)
        {
            ExceptionHelper.ThrowIfNull(command, "command");

            ProcessCommand(command, ADSI.BusinessRules.ADM_BUSINESSRULEEXECMOMENT_ENUM.ADM_BUSINESSRULEEXECMOMENT_BEFORE);
        } // Preprocess

        /// <summary>
        /// Executes rule actions if any business rule match postprocess execution moment.
        /// </summary>
        /// <param name="command">
        /// The <see cref="ICommand"/> object that represents a command being processed.
        /// </param>
        /// <exception cref="ArgumentNullException">The <b>command</b> parameter is <b>Nothing</b>.</exception>
        public void Postprocess(ICommand command)
        {
            ExceptionHelper.ThrowIfNull(command, "command");

            // Only completed, cancelled or already complete commands are processed.
            if (command.State != OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED
                && command.State != OPERATION_STATE_ENUM.OPERATION_STATE_CANCELED
                && command.State != OPERATION_STATE_ENUM.OPERATION_STATE_COMPLETED)
            {
                return;
            }

            ProcessCommand(command, ADSI.BusinessRules.ADM_BUSINESSRULEEXECMOMENT_ENUM.ADM_BUSINESSRULEEXECMOMENT_AFTER);
        } // Postprocess

        #endregion

        #region Public members and constants
        /// <summary>
        /// Gets the name of this command processor.
        /// </summary>
        /// <value>String that contains the name of a command processor.</value>
        /// <remarks>
        /// <para>
        /// The <c>ProcessorName</c> property returns a possibly localized name for the
        /// <c>BusinessRulesCommandProcessor</c>.
        /// </para>
        /// </remarks>
        public static string ProcessorName => Strings.CommandProcessorNameBusinessRules;
        #endregion

        #region Utility methods

        /// <summary>
        /// Before touching the directory, the method returns early when there are no operation
        /// types, when any type ignores rules, when no rules match, or when no rules are in scope.
        /// Each step's failure is wrapped in CommandProcessingException with the original as the
        /// inner exception.
        /// </summary>
        private void ProcessCommand(ICommand command, ADSI.BusinessRules.ADM_BUSINESSRULEEXECMOMENT_ENUM executionMoment)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            } // if (command == null)

            // If there is no target object, we can't find rules for this command.
            if (command.TargetObject == null)
            {
                // Without a target object there is no class or scope to match against, so this is
                // an error and not a silent skip.
                throw new InvalidOperationException(Strings.ErrorBusinessRuleNotEnoughInfoToLocateBusinessRules);
            }

            // Get the operation types of the action for the target object.
            string[] operationTypes = (string[])((ADSI.IAdmAction)command.Action).GetOperationTypes((ADSI.IAdmTop)command.TargetObject);

            // No need to process such command.
            if (operationTypes.Length == 0)
            {
                return;
            } // if (operationTypes.Length == 0)

            // Don't process commands with operation types that ignore business rules.
            foreach (string opType in operationTypes)
            {
                // A single ignoring operation type makes the whole command skip rules, even if the
                // other types would match.
                if (BusinessRulesConfig.Current.IgnoredOperationTypes.Contains(opType))
                {
                    return;
                }
            }

            // step 1. Find all business rules triggered by the command
            LinkedList<ADSI.BusinessRules.IAdmBusinessRule> rules;
            try
            {
                rules = FindBusinessRules(command, executionMoment, operationTypes);
            }
            catch (Exception ex)
            {
                throw new CommandProcessingException(Strings.ErrorFailedToFindEfficientBusinessRules, ex);
            }

            // If there is no business rule that matches the command,
            // we have no actions to process. Just return.
            if (rules.Count == 0)
            {
                return;
            } // if (rules.Count == 0)

            // step 2. Remove business rules that are not in the scope
            try
            {
                // Scope filtering runs after the search, per rule and per target object, because
                // it cannot be expressed in the directory query criteria.
                RemoveOutOfTheScopeRules(command, rules);
            }
            catch (Exception ex)
            {
                throw new CommandProcessingException(Strings.ErrorFailedToRemoveOutOfTheScopeRules, ex);
            }

            // Every rule found may be out of scope, so the list is checked again before building
            // actions.
            if (rules.Count == 0)
            {
                return;
            } // if (rules.Count == 0)

            // step 3. Create a set of efficient actions with all necessary information
            IList<BusinessRulesCommandProcessorHelper.EfficientActionInfo> efficientActions;
            try
            {
                efficientActions = helper.GetEfficientActions(command, rules);
            }
            catch (Exception ex)
            {
                throw new CommandProcessingException(Strings.ErrorFailedToGetEfficientActions, ex);
            }

            // Step 4. Create commands.
            var ruleCount = CalculateRuleCount(efficientActions);
            IList<RuleProcessorCommandInfo> specialCommands = new List<RuleProcessorCommandInfo>();
            IList<RuleProcessorCommandInfo> regularCommands = new List<RuleProcessorCommandInfo>();
            helper.BuildCommandsFromActions(ProcessorName, command, efficientActions, specialCommands, regularCommands);

            // If there are no commands, we are done with the original command processing.
            if (regularCommands.Count == 0 && specialCommands.Count == 0)
            {
                // Nothing is logged and history is not touched when the actions produce no
                // commands, so no triggered message shows without a command to run.
                return;
            } // if (regularCommands.Count == 0 && specialCommands.Count == 0)

            // Step 5. Let the user know that rule(s) were matched.
            var logEntry = AddTriggeredActionsToExecutionLog(command, ruleCount);

            // Update command processor history.
            CommandPipelineActionHistory.Instance.UpdateCommandHistoryAndPreventCyclicalExecution(
                command, logEntry, helper, specialCommands, regularCommands);

            // Step 6. Execute the commands
            helper.ExecuteCommands(
                command,
                processorId,
                logEntry,
                regularCommands,
                specialCommands);
            return;
        }

        /// <summary>
        /// Several efficient actions can come from the same rule, so rules are counted by distinct
        /// object GUID. Three actions from two rules give a count of 2, not 3.
        /// </summary>
        private static int CalculateRuleCount(IEnumerable<BusinessRulesCommandProcessorHelper.EfficientActionInfo> actions)
        {
            HashSet<Guid> guidSet = [];
            foreach (var action in actions)
            {
                // The rule is cast to IAdmObject to read its GUID; the count depends on every rule
                // object supporting that interface.
                guidSet.Add(((IAdmObject)action.BusinessRule).ObjectInfo.ObjectGuid);
            }
            return guidSet.Count;
        }

        private static LinkedList<ADSI.BusinessRules.IAdmBusinessRule> FindBusinessRules(
            ICommand command,
            ADSI.BusinessRules.ADM_BUSINESSRULEEXECMOMENT_ENUM executionMoment,
            IReadOnlyCollection<string> operationTypes)
        {
            // Create a list for results.
            LinkedList<ADSI.BusinessRules.IAdmBusinessRule> resultList = [];

            // Stays null only for the early return below; every path that reaches the search
            // assigns a class.
            string targetClass = null;
            // Determine the class of the target object.
            if (command.TargetObject.ObjectInfo.Path.PathType == AdsPathType.RootDse)
            {
                // RootDSE doesn't have a class.
                targetClass = "RootDSE";
            }
            else
            {
                try
                {
                    // For a create action the target object does not exist yet, so its class comes
                    // from the requested object type and not from the directory entry.
                    if (command.Action is ADSI.IAdmCreateObjectAction create)
                    {
                        //object class for New
                        targetClass = create.ObjectType;
                    }
                    // This is also the fallback when a create action carries an empty object type,
                    // so the class is read from the target object instead.
                    if (string.IsNullOrEmpty(targetClass))
                    {
                        // class of an object
                        targetClass = ((ADSI.IADs)command.TargetObject).Class;
                    }
                }
                catch (COMException ex)
                {
                    // Only these two COM error codes mean the class cannot be determined; any
                    // other COM failure is rethrown, and non-COM exceptions pass through
                    // untouched.
                    if (ex.ErrorCode == ComHresult.FromWin32(8240) || ex.ErrorCode == unchecked((int)0x80005004))
                    {
                        // The class of the object cannot be determined.
                        return resultList;
                    }
                    throw;
                }
            }

            // Find enabled rules for the target class, one of the operation types
            // detected for the action and the execution moment.
            var criteria = new Criteria(
                new Dictionary<string, CompoundCriteriaItem>()
                {
                    ["adm-BusinessRule"] =
                        new CompoundCriteriaItem
                        {
                            LogicalOperator = LogicalOperator.And,
                            Items =
                            {
                                new CompoundCriteriaItem
                                {
                                    // A rule matches when either its primary or its additional
                                    // object type equals the target class, so one rule can cover
                                    // several classes.
                                    LogicalOperator = LogicalOperator.Or,
                                    Items =
                                    {
                                        new SimpleCriteriaItem
                                        {
                                            Property = "adm-ObjectType",
                                            Operator = "eq",
                                            Values = { targetClass },
                                        },
                                        new SimpleCriteriaItem
                                        {
                                            Property = "adm-AdditionalObjectType",
                                            Operator = "eq",
                                            Values = { targetClass },
                                        },
                                    },
                                },
                                new SimpleCriteriaItem
                                {
                                    Property = "adm-OperationType",
                                    Operator = "eq",
                                    ValueLogicalOperator = LogicalOperator.Or,
                                }
                                .AddValues(operationTypes),
                                new SimpleCriteriaItem
                                {
                                    Property = "adm-ExecutionMoment",
                                    Operator = "eq",
                                    Values = { (int)executionMoment },
                                },
                                new SimpleCriteriaItem
                                {
                                    Property = "adm-Enabled",
                                    Operator = "ne",
                                    Values = { false },
                                },
                            }
                        }
                });

            // Perform the search to find rules we need
            using var iterator = DirectorySearcherBuilder
                .Default(BackendInfo.GetContainerPath("BusinessRules"))
                .AddPropertiesToLoad(propertiesToLoad)
                .Criteria(criteria)
                .Build().ExecuteSearch();
            // Every match is fetched into an array before sorting, because ordering needs the
            // complete set and cannot be applied while streaming.
            AdmSearchResult[] results = iterator!.FetchAll();

            // Ensure the rules will be in the proper order.
            AdmBusinessRuleHelper.SortBusinessRules(results, false);
            // Rules are bound in the sorted order and appended to the end, so the linked list
            // keeps that order for scope filtering and action building.
            foreach (AdmSearchResult result in results)
            {
                // Add the found rule to the result list.
                resultList.AddLast((ADSI.BusinessRules.IAdmBusinessRule)
                    AdmObjectBinder.BindToObject(result, null, false));
            }

            return resultList;
        }

        private static void RemoveOutOfTheScopeRules(
            ICommand command,
            LinkedList<ADSI.BusinessRules.IAdmBusinessRule> rules)
        {
            // The list is pruned in place. The next node is saved before removal because a removed
            // LinkedList node no longer links to its successor.
            var current = rules.First;
            while (current != null)
            {
                var rule = current.Value;
                // Each rule decides its own scope against the target object; rules that are in
                // scope stay where they were, so the sort order is preserved.
                if (rule.IsInScope((ADSI.IAdmTop)command.TargetObject))
                {
                    current = current.Next;
                    continue;
                }
                var currentTemp = current;
                current = current.Next;
                rules.Remove(currentTemp);
            }
        }

        private AdmExecutionLogEntry AddTriggeredActionsToExecutionLog(ICommand command, int businessRuleCount)
        {
            string message;
            // A count of exactly 1 selects the singular message, which takes no argument; any
            // other count, including 0, uses the plural template.
            if (businessRuleCount == 1)
            {
                message = string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ExecutionLogBusinessRuleTriggeredSingleAction);
            }
            else
            {
                message = string.Format(
                    CultureInfo.CurrentCulture,
                    Strings.ExecutionLogBusinessRuleTriggeredSeveralActionsTemplate,
                    businessRuleCount);
            }

            // Add the entry to the execution log.
            AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(
                0,
                MessageType.Information,
                message,
                Name);

            command.ExecutionLog.Add(logEntry);

            return logEntry;
        }
        #endregion
    } // class BusinessRulesCommandProcessor
} //namespace Daldalio.Lorverio.BusinessRules
