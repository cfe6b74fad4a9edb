/*
 * Adjusts the web interface configuration before it is served. It hides actions that are disabled
 * or incomplete, and it turns off multi-factor operations when no authenticator app is in use.
 * ModifyConfiguration only acts on configurations of the WebInterface type. It copies the
 * operations and actions into a ModifyConfigurationContext, runs the operation pass and then the
 * action pass, and writes the results back onto the configuration. ChangesTracker reports whether
 * a stored TOTP on/off snapshot still matches the service. This lets a cached modified
 * configuration be rebuilt when authenticator app usage changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Directory.AuthApps;
using Daldalio.Adaxes.Web.Core.Utils;

using WebInterfaceConfiguration = Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Web.App.Configuration
{
    /// <summary>
    /// Web interface configuration modifier which modifies operations and actions.
    /// </summary>
    public class OperationAndActionModifier : WebUIConfigurationModifier
    {
        /// <summary>
        /// The class name doubles as the modifier's Id.
        /// </summary>
        private const string Identifier = nameof(OperationAndActionModifier);

        private readonly IAdaxesServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationAndActionModifier"/> class.
        /// </summary>
        /// <param name="serviceProvider">A service provider.</param>
        public OperationAndActionModifier(IAdaxesServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        /// <inheritdoc/>
        public override string Id => Identifier;

        /// <inheritdoc/>
        public override int Priority => 101;

        /// <inheritdoc/>
        public override IDirectoryChangesTracker GetChangesTracker()
        {
            // The same kind of service lookup is used in ModifyConfiguration, so the tracker and
            // the modification see TOTP state from comparable sources.
            var service = serviceProvider.GetNearestAvailableService();

            return new ChangesTracker(service);
        }

        /// <inheritdoc/>
        public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Configurations of any other type are left untouched.
            if (configuration.Type != Models.WebApp.WebInterfaceConfiguration.WebInterfaceConfigurationType.WebInterface)
            {
                return;
            }

            // The cast is safe here because the type check above has already returned for every
            // other configuration type.
            var cfg = (WebInterfaceConfiguration)configuration;

            ModifyConfigurationContext context = new ModifyConfigurationContext(cfg, serviceProvider.GetNearestAvailableService());

            // Operations are processed before actions. Both passes read the single TOTP value that
            // the context captured when it was constructed.
            ApplyModificationsToOperations(context);
            ApplyModificationsToActions(context);

            // Operations are only replaced when SetOperation was called. The existing
            // CustomCommands are carried over unchanged.
            if (context.AreOperationsChanged)
            {
                cfg.Operations = new OperationsSettingsDto
                {
                    Operations = context.GetOperations(),
                    CustomCommands = cfg.Operations.CustomCommands
                };
            }

            // Actions are always rebuilt from the filtered lists. When the original Actions or
            // Groups array was null, the context list is also null, so the ?. keeps the result
            // null. ApprovalsSettings is carried over as is.
            cfg.Actions = new ActionsSettingsDto
            {
                Actions = context.Actions?.ToArray(),
                Groups = context.ActionGroups?.ToArray(),
                ApprovalsSettings = cfg.Actions.ApprovalsSettings
            };
        }

        private static void ApplyModificationsToOperations(ModifyConfigurationContext context)
        {
            // Disable the "Multi-Factor enrollment" operation if TOTP is not available.
            var enrollMultiFactorOp = (SimpleOperationDto)context.GetOperation(OperationType.EnrollMultiFactor);

            // The operation is changed only when it is present, currently enabled and no
            // authenticator app is in use. Otherwise the configuration's operation is left in
            // place.
            if (enrollMultiFactorOp != null && enrollMultiFactorOp.Enabled && !context.IsTotpEnabled)
            {
                // A new DTO is built rather than flipping Enabled on the one taken from the passed
                // configuration. The customization arrays are copied with ToArray, so the new DTO
                // does not share them.
                var clone = new SimpleOperationDto(enrollMultiFactorOp.Type);
                clone.Enabled = false;
                clone.ObjectTypeCustomizations = enrollMultiFactorOp.ObjectTypeCustomizations.ToArray();
                clone.GridViewCustomizations = enrollMultiFactorOp.GridViewCustomizations.ToArray();

                enrollMultiFactorOp = clone;
                // Storing the clone also sets AreOperationsChanged, which makes
                // ModifyConfiguration rebuild the operations settings.
                context.SetOperation(enrollMultiFactorOp);
            }
        }

        /// <summary>
        /// Top-level actions are filtered one by one, keeping their order. For groups, disabled
        /// groups are dropped, and enabled groups are rebuilt with only the actions that survive.
        /// For example, a group of three actions with two disabled becomes a group with one action.
        /// If all three are disabled, the group is omitted entirely.
        /// </summary>
        private static void ApplyModificationsToActions(ModifyConfigurationContext context)
        {
            if (context.OriginalActions != null)
            {
                foreach (var action in context.OriginalActions)
                {
                    var processed = ProcessAction(action, context);

                    if (processed != null)
                    {
                        // context.Actions is non-null here because the constructor allocates it
                        // whenever OriginalActions is non-null.
                        context.Actions.Add(processed);
                    }
                }
            }

            if (context.OriginalActionGroups != null)
            {
                foreach (var group in context.OriginalActionGroups)
                {
                    if (group.Enabled)
                    {
                        // The list capacity is the group's full size, which is the upper bound on
                        // how many actions survive.
                        var actions = new List<ActionDtoBase>(group.Actions.Length);

                        foreach (var action in group.Actions)
                        {
                            var processed = ProcessAction(action, context);

                            if (processed != null)
                            {
                                actions.Add(processed);
                            }
                        }

                        if (actions.Count > 0)
                        {
                            // The new group is always marked Enabled, since disabled groups never
                            // reach this point.
                            var newGroup = new ActionGroupDto
                            {
                                Enabled = true,
                                DisplayName = group.DisplayName,
                                Actions = actions.ToArray()
                            };

                            // ActionGroups is non-null because the constructor allocates it
                            // whenever OriginalActionGroups is non-null.
                            context.ActionGroups.Add(newGroup);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the same action object, or null to drop it. An action is dropped when it is
        /// disabled. It is also dropped when it is a create, modify, copy or view action with no
        /// ObjectType, a custom command with no command info or a disabled command, or a
        /// multi-factor reset while TOTP is off. Each cast relies on the action's Type matching its
        /// concrete DTO class.
        /// </summary>
        private static ActionDtoBase ProcessAction(ActionDtoBase action, ModifyConfigurationContext context)
        {
            if (!action.Enabled)
            {
                return null;
            }

            if (action.Type == ActionType.CreateObject)
            {
                CreateObjectActionDto createObjectAction = (CreateObjectActionDto)action;

                if (string.IsNullOrEmpty(createObjectAction.ObjectType))
                {
                    return null;
                }
            }

            if (action.Type == ActionType.ModifyObject)
            {
                ModifyObjectActionDto modifyObjectAction = (ModifyObjectActionDto)action;

                if (string.IsNullOrEmpty(modifyObjectAction.ObjectType))
                {
                    return null;
                }
            }

            if (action.Type == ActionType.CopyObject)
            {
                CopyObjectActionDto copyObjectAction = (CopyObjectActionDto)action;

                if (string.IsNullOrEmpty(copyObjectAction.ObjectType))
                {
                    return null;
                }
            }

            if (action.Type == ActionType.ViewObject)
            {
                ViewObjectActionDto viewObjectAction = (ViewObjectActionDto)action;

                if (string.IsNullOrEmpty(viewObjectAction.ObjectType))
                {
                    return null;
                }
            }

            if (action.Type == ActionType.CustomCommand)
            {
                CustomCommandActionDto customCommandAction = (CustomCommandActionDto)action;

                // A custom command is kept only when its CustomCommandInfo exists and is not
                // Disabled.
                if (customCommandAction.CustomCommandInfo == null || customCommandAction.CustomCommandInfo.Disabled)
                {
                    return null;
                }
            }

            if (action.Type == ActionType.ResetMultiFactorAuthentication)
            {
                // Uses the same TOTP value that drives the enrollment operation change.
                if (!context.IsTotpEnabled)
                {
                    return null;
                }
            }

            return action;
        }

        /// <summary>
        /// Represents a context of the <see cref="OperationAndActionModifier"/>.
        /// </summary>
        private class ModifyConfigurationContext
        {
            /// <summary>
            /// Set only by SetOperation, and never reset.
            /// </summary>
            private bool areOperationsChanged;

            private readonly bool totpEnabled;
            /// <summary>
            /// Operations are keyed by type, so each type has at most one entry.
            /// </summary>
            private readonly Dictionary<OperationType, OperationDtoBase> operations;
            private readonly ActionGroupDto[] originalActionGroups;
            private readonly ActionDtoBase[] originalActions;
            private readonly List<ActionGroupDto> actionGroups;
            private readonly List<ActionDtoBase> actions;

            /// <summary>
            /// Initializes a new instance of the <see cref="ModifyConfigurationContext"/> class.
            /// </summary>
            /// <param name="configuration">A configuration.</param>
            /// <param name="service">An Adaxes service.</param>
            public ModifyConfigurationContext(WebInterfaceConfiguration configuration, IAdaxesService service)
            {
                // Initialize operations
                operations = new Dictionary<OperationType, OperationDtoBase>(configuration.Operations.Operations.Length);
                foreach (var operation in configuration.Operations.Operations)
                {
                    // If two operations share a Type, the later one in the array wins.
                    operations[operation.Type] = operation;
                }

                // Initialize actions and action groups
                originalActionGroups = configuration.Actions.Groups;
                originalActions = configuration.Actions.Actions;

                // The result lists are allocated only when the matching source array exists. This
                // null pairing is what ModifyConfiguration's ?.ToArray() relies on.
                if (originalActionGroups != null)
                {
                    actionGroups = new List<ActionGroupDto>(originalActionGroups.Length);
                }

                if (originalActions != null)
                {
                    actions = new List<ActionDtoBase>(originalActions.Length);
                }

                try
                {
                    // TOTP counts as enabled when the service reports at least one used
                    // authenticator app.
                    totpEnabled = service.GetUsedAuthApps().Length != 0;
                }
                catch (NotSupportedException)
                {
                    // The product doesn't support this request.
                    totpEnabled = false;
                }
            }

            public bool AreOperationsChanged => areOperationsChanged;

            public IEnumerable<ActionGroupDto> OriginalActionGroups => originalActionGroups;

            public IEnumerable<ActionDtoBase> OriginalActions => originalActions;

            public List<ActionGroupDto> ActionGroups => actionGroups;

            public List<ActionDtoBase> Actions => actions;

            public bool IsTotpEnabled => totpEnabled;

            public bool IsOperationEnabled(OperationType operationType)
            {
                var op = GetOperation(operationType);

                if (op == null)
                {
                    return true;
                }

                return op.Enabled;
            }

            /// <summary>
            /// Returns null for an operation type that is absent from the configuration.
            /// </summary>
            public OperationDtoBase GetOperation(OperationType operationType)
            {
                if (!operations.TryGetValue(operationType, out var result))
                {
                    return null;
                }

                return result;
            }

            /// <summary>
            /// Replaces or adds the operation under its Type and marks the operations as changed.
            /// </summary>
            public void SetOperation(OperationDtoBase operation)
            {
                operations[operation.Type] = operation;
                areOperationsChanged = true;
            }

            public OperationDtoBase[] GetOperations()
            {
                // Values come back in the dictionary's enumeration order.
                return operations.Values.ToArray();
            }
        }

        /// <summary>
        /// Represents the changes tracker of the <see cref="OperationAndActionModifier"/> class.
        /// </summary>
        private class ChangesTracker : IDirectoryChangesTracker
        {
            private readonly IAdaxesService service;

            public ChangesTracker(IAdaxesService service)
            {
                this.service = service;
            }

            /// <inheritdoc/>
            public TrackDirectoryChangesResult IsUpToDate(object stateSnapshot)
            {
                // Queries the service on every call, so each check reflects the current
                // authenticator app usage.
                AuthApplication[] apps = service.GetUsedAuthApps();

                bool totpEnabled = apps.Length != 0;

                // The snapshot is the boxed bool from a previous result. A null or non-bool
                // snapshot never compares equal, so it is reported as out of date.
                if (totpEnabled.Equals(stateSnapshot))
                {
                    // In both outcomes the current TOTP flag is returned as the new snapshot to
                    // compare against next time.
                    return new TrackDirectoryChangesResult(true, totpEnabled);
                }

                return new TrackDirectoryChangesResult(false, totpEnabled);
            }
        }
    }
}
