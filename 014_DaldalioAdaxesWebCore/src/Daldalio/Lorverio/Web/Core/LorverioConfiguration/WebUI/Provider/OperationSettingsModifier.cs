/*
 * Rebuilds the management operation settings of a WebUI type configuration snapshot, leaving other
 * snapshot types unchanged. ModifyConfiguration first collects every configured object type from
 * the browsing filter and the form and view settings, and computes two Exchange flags from the
 * original operations. Then, for each operation in turn, it works out the object types the
 * operation may target. From those it rebuilds the per-object-type visibility list, keeping
 * existing display modes, and derives the grid view list from the constructor's default set,
 * filtered by operation type and overlaid with the operation's own entries. It also adjusts the
 * enabled state of the general Exchange operation. The finished operations and a copy of the
 * custom commands replace the old settings object in one assignment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Daldalio.Lorverio.Web.Core.LorverioConfiguration;
using Daldalio.Lorverio.Web.Core.LorverioConfiguration.WebUI;
using Daldalio.Lorverio.Web.Core.LorverioConfiguration.WebUI.Base;
using Daldalio.Lorverio.Web.Core.LorverioConfiguration.WebUI.Browsing;
using Daldalio.Lorverio.Web.Core.LorverioConfiguration.WebUI.Operations;
using Daldalio.Lorverio.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Lorverio.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Lorverio.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Lorverio.Web.Core.LorverioConfiguration.WebUI.Exchange;

namespace Daldalio.Lorverio.Web.Core.LorverioConfiguration.WebUI.Provider
{
    /// <summary>
    /// Adjusts operation settings in new WebUI configuration snapshot.
    /// </summary>
    public class OperationSettingsModifier : WebUIConfigurationSnapshotModifier
    {
        /// <summary>
        /// Value returned by the Id property.
        /// </summary>
        private const string id = "OperationSettingsModifier";

        /// <summary>
        /// Object types that get per-operation default display modes in
        /// CreateDefaultObjectTypeCustomization; every other type defaults to SHOW. Lookups ignore
        /// case.
        /// </summary>
        private static HashSet<string> mailboxTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "adm-LinkedMailbox",
            "adm-RoomMailbox",
            "adm-EquipmentMailbox"
        };

        /// <summary>
        /// Operation types counted by HasAtLeastOneExchangeOperation and
        /// HasAtLeastOneExchangeOperationEnabled. The general ADM_WEBUI_OPERATION_TYPE_EXCHANGE
        /// type is not a member, so its enabled state is judged against these types, not against
        /// itself.
        /// </summary>
        private static HashSet<ADM_WEBUI_OPERATION_TYPE_ENUM> exchangeOperations = new HashSet<ADM_WEBUI_OPERATION_TYPE_ENUM>
        {
            ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX,
            ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX_SEND_TO_ONLY,
            ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX_NO_MAIL_FORWARDING,
            ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_EXCHPROPS_SEND_ONLY,
            ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_EXCHPROPS_USER_SETTINGS,
            ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_EXCHPROPS_SEND_ONLY_FOR_MEMBERS,
            ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_EXCHPROPS,
            ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX_DELEGATION_PERMISSIONS,
            ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE_AZURE_HOME_FOLDER
        };

        /// <summary>
        /// One SHOW entry per usable grid view component, built once per instance and shared by
        /// every CreateGridCustomization call. That method only reads it or copies it and never
        /// adds, removes or replaces entries, so the list stays as the constructor left it.
        /// </summary>
        private List<OperationGridViewCustomization> defaultGridCustomizations;

        public OperationSettingsModifier()
        {
            // Filled from the enum's names rather than a fixed list, so each component added to
            // the enum below 256 is picked up automatically.
            defaultGridCustomizations = new List<OperationGridViewCustomization>();

            var enumType = typeof(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM);
            var enumNames = Enum.GetNames(enumType);
            for (var nameIndex = 0; nameIndex < enumNames.Length; nameIndex++)
            {
                // Each name yields one entry, so two enum names sharing one value would add that
                // value twice.
                var gridViewComponent = (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM)Enum.Parse(enumType, enumNames[nameIndex]);
                // NONE and every value of 256 or more are left out of the defaults. For example, a
                // value of 255 is kept and a value of 256 is skipped. Because the overlay in
                // CreateGridCustomization only changes components already in the base list,
                // operation entries for skipped components are dropped.
                if (gridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_NONE ||
                    (int)gridViewComponent >= 256)
                {
                    continue;
                }

                // Every default starts visible; hiding only comes from an operation's own grid
                // customizations.
                defaultGridCustomizations.Add(
                    new OperationGridViewCustomization(gridViewComponent, ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_SHOW));
            }
        }

        /// <inheritdoc />
        public override string Id => id;

        /// <inheritdoc />
        public override void ModifyConfiguration(WebUIConfigurationSnapshot configuration)
        {
            // A null snapshot is rejected before the type test, so callers get an exception rather
            // than a silent no-op.
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // Any snapshot that is not a WebUITypeConfigurationSnapshot is returned unchanged.
            var webUIConfig = configuration as WebUITypeConfigurationSnapshot;
            if (webUIConfig == null)
            {
                return;
            }

            // The custom command items are copied into a new array and later wrapped in a new
            // CustomCommandsSettings together with the old default enabled state. This is needed
            // because the whole ManagementOperationsSettings object is replaced at the end.
            CustomCommandsSettings webUICustomCommands = webUIConfig.ManagementOperationsSettings.CustomCommandsSettings;
            var customCommandItems = new CustomCommandOperationConfiguration[webUICustomCommands.Items.Count];
            webUICustomCommands.Items.CopyTo(customCommandItems, 0);

            // The original operations are only read; results go into a separate list, so every
            // per-operation step below sees the unmodified configuration.
            var webUIOperations = webUIConfig.ManagementOperationsSettings.Operations;
            IList<OperationConfiguration> resultOperations = new List<OperationConfiguration>();
            // Built once and shared by every operation in the loop below.
            IDictionary<string, PossibleObjectType> possibleObjectTypes = GetPossibleObjectTypes(webUIConfig);
            // Both Exchange flags are computed from the original enabled states before the loop.
            // This way the general Exchange operation's result does not depend on where it sits in
            // the list.
            bool hasAtLeastOneExchangeOperationEnabled = HasAtLeastOneExchangeOperationEnabled(webUIOperations);
            bool hasAtLeastOneExchangeOperation = HasAtLeastOneExchangeOperation(webUIOperations);

            // Exactly one result is added per input operation, in the same order.
            foreach (OperationConfiguration webUIOperation in webUIOperations)
            {
                // Operation types that GetAllowedObjectTypes does not handle get an empty list
                // here, which in turn gives them an empty visibility list.
                IList<string> allowedObjectTypes = GetAllowedObjectTypes(webUIOperation.OperationType, possibleObjectTypes);
                var customizations = CreateViewCustomization(webUIOperation, allowedObjectTypes);

                // Only the general Exchange operation can change state here; all others keep their
                // own Enabled value.
                var enabled = ModifyEnabledStateForOperation(webUIOperation, hasAtLeastOneExchangeOperation, hasAtLeastOneExchangeOperationEnabled);

                // Uses the shared defaults built in the constructor, which is why this method is
                // an instance method while the rest are static.
                var gridCustomizations = CreateGridCustomization(webUIOperation);

                // The Extended Exchange Properties operation is rebuilt as a new
                // EditExchangePropertiesOperationConfiguration so it can carry recipient type
                // settings trimmed to the allowed object types.
                // CreateExchangeRecipientTypeSettings casts the operation to that class, so an
                // operation of this type must be an instance of it.
                if (webUIOperation.OperationType == ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_EXCHPROPS)
                {
                    var settings = CreateExchangeRecipientTypeSettings(webUIOperation, allowedObjectTypes);

                    resultOperations.Add(
                        new EditExchangePropertiesOperationConfiguration(enabled, customizations, gridCustomizations, webUIOperation.GroupIndex, webUIOperation.OrderPriority, settings));
                }
                else
                {
                    // All other operations keep their remaining settings and only swap in the new
                    // customizations and enabled state.
                    resultOperations.Add(webUIOperation.ReplaceCustomizations(customizations, gridCustomizations, enabled));
                }
            }

            // New settings object built from the array copied at the start, keeping the previous
            // default enabled state.
            CustomCommandsSettings customCommandsSettings =
                new CustomCommandsSettings(customCommandItems, webUICustomCommands.DefaultEnabledState);
            // Replaces the snapshot's settings as a whole; the old ManagementOperationsSettings
            // object is not modified.
            webUIConfig.ManagementOperationsSettings = new ManagementOperationsSettings(resultOperations.ToArray(), customCommandsSettings);
        }

        /// <summary>
        /// Gets all configured object types in webUIConfiguration.
        /// </summary>
        /// <param name="webUIConfig">webUIConfiguration.</param>
        /// <returns>Dictionary of all configured object types in webUIConfiguration.</returns>
        private static IDictionary<string, PossibleObjectType> GetPossibleObjectTypes(WebUITypeConfigurationSnapshot webUIConfig)
        {
            // Keys ignore case, so "User" and "user" from different sources merge into one entry.
            // The browsing filter is read first and decides IsContainer. The form and view
            // settings come second and set the view flags, adding non-container entries for types
            // the filter lacked.
            IDictionary<string, PossibleObjectType> possibleObjectTypes = new Dictionary<string, PossibleObjectType>(StringComparer.OrdinalIgnoreCase);

            AddTypesFromBrowsingFilter(webUIConfig.BrowsingFilterOptionsSettings.ObjectTypes, possibleObjectTypes);
            AddTypesFromFormAndView(webUIConfig.ManagementFormsViewsSettings.ObjectTypes, possibleObjectTypes);

            return possibleObjectTypes;
        }

        /// <summary>
        /// Record all object types from browsing filter with values from configuration.
        /// </summary>
        /// <param name="objectTypesSettings">Object types from web UI configuration filter.</param>
        /// <param name="possibleObjectTypes">Dictonary of types with own structure.</param>
        private static void AddTypesFromBrowsingFilter(ReadOnlyCollection<BrowsingObjectTypeSettings> objectTypesSettings, IDictionary<string, PossibleObjectType> possibleObjectTypes)
        {
            PossibleObjectType possibleObjectType;
            foreach (var objectType in objectTypesSettings)
            {
                // A type listed twice in the browsing filter keeps one entry, and the later
                // IsContainer value wins.
                if (!possibleObjectTypes.TryGetValue(objectType.ObjectType, out possibleObjectType))
                {
                    possibleObjectTypes.Add(objectType.ObjectType, new PossibleObjectType(objectType.ObjectType, objectType.IsContainer));
                }
                else
                {
                    possibleObjectType.IsContainer = objectType.IsContainer;
                }
            }

            // domainDns is always present afterwards. It is added as a container when not
            // configured, and a configured entry keeps its own IsContainer value. This makes it a
            // candidate for the MOVE and COPY operations.
            if (!possibleObjectTypes.TryGetValue("domainDns", out possibleObjectType))
            {
                possibleObjectTypes.Add("domainDns", new PossibleObjectType("domainDns", true));
            }
        }

        /// <summary>
        /// Record all object types from form and view with values from configuration.
        /// </summary>
        /// <param name="objectTypesConfiguration">Object types from web UI configuration filter.</param>
        /// <param name="possibleObjectTypes">Dictonary of types with own structure.</param>
        private static void AddTypesFromFormAndView(ReadOnlyCollection<ObjectTypeConfiguration> objectTypesConfiguration, IDictionary<string, PossibleObjectType> possibleObjectTypes)
        {
            foreach (var objectTypesFormAndViewConfiguration in objectTypesConfiguration)
            {
                // Entries with a null or empty object type are skipped, which also keeps a null
                // key out of the dictionary.
                if (string.IsNullOrEmpty(objectTypesFormAndViewConfiguration.ObjectType))
                {
                    continue;
                }
                PossibleObjectType possibleObjectType;
                if (!possibleObjectTypes.TryGetValue(objectTypesFormAndViewConfiguration.ObjectType, out possibleObjectType))
                {
                    // A type found only in form and view settings is treated as a non-container,
                    // so COPY_OBJECT and MOVE_DIRECTORY_OBJECT never offer it.
                    possibleObjectType = new PossibleObjectType(objectTypesFormAndViewConfiguration.ObjectType, false);
                    possibleObjectTypes.Add(objectTypesFormAndViewConfiguration.ObjectType, possibleObjectType);
                }
                // Each flag is true when the matching view has at least one section. Flags are
                // overwritten, not combined, so for a duplicated type the last entry decides.
                possibleObjectType.HasCreateView = objectTypesFormAndViewConfiguration.CreateView.Sections.Count > 0;
                possibleObjectType.HasDetailsView = objectTypesFormAndViewConfiguration.DetailsView.Sections.Count > 0;
                possibleObjectType.HasModifyView = objectTypesFormAndViewConfiguration.ModifyView.Sections.Count > 0;
                possibleObjectType.HasRenameView = objectTypesFormAndViewConfiguration.RenameView.Sections.Count > 0;
            }
        }
        /// <summary>
        /// Generate list of allowed object types for each operation.
        /// </summary>
        /// <param name="operationType">Operation type.</param>
        /// <param name="possibleObjectTypes">List of all possible object types to work with.</param>
        /// <returns>List of allowed object types to the current operation type.</returns>
        private static IList<string> GetAllowedObjectTypes(ADM_WEBUI_OPERATION_TYPE_ENUM operationType, IDictionary<string, PossibleObjectType> possibleObjectTypes)
        {
            // The result comes from one of two paths. Some operation types filter the collected
            // types by a view flag or exclusion list. Others name a fixed set of types that is
            // later intersected with the collected keys. Types that match no case keep an empty
            // list; DELETE is one example.
            IList<string> allowedObjectTypes = new List<string>();
            HashSet<string> mandatoryObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Set for operation types that must also offer adm-BusinessUnit, whether or not that
            // type was configured.
            bool isNeedAddBusinessUnit = false;

            switch (operationType)
            {
                // CREATE offers only types whose create view has sections.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE:
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (possibleObjectType.HasCreateView)
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                // MODIFY offers only types whose modify view has sections.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MODIFY:
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (possibleObjectType.HasModifyView)
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                // Offers every collected type except domainDns and builtinDomain, plus
                // adm-BusinessUnit.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MODIFY_BULK:
                    isNeedAddBusinessUnit = true;
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (!StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "domainDns") &&
                            !StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "builtinDomain"))
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                // Fixed-list cases only fill mandatoryObjectTypes. The list is narrowed to
                // configured types after the switch, so a listed type that was never configured is
                // not offered.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RENAME:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EDIT_MANAGER_PROPERTY:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RENAME_MY_ACCOUNT:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MANAGER:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_TRANSFER_TO_CONTAINER:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "inetOrgPerson" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CHANGE:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "computer", "adm-WebUIMyAccount", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "computer", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET_MY_ACCOUNT:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "contact", "inetOrgPerson", "group", "adm-WebUIMyAccount", "adm-LinkedMailbox", "adm-RoomMailbox","adm-EquipmentMailbox" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SET_PASSWORD:
                    mandatoryObjectTypes.Add("computer");
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SET_PASSWORD_MY_ACCOUNT:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "contact", "inetOrgPerson", "adm-WebUIMyAccount" });
                    break;
                // Needs both a container and a details view. A type added only from form and view
                // settings is never a container, so it cannot qualify here.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MOVE_DIRECTORY_OBJECT:
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (possibleObjectType.IsContainer && possibleObjectType.HasDetailsView)
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                // Any container qualifies, with no view check, including the domainDns entry added
                // by AddTypesFromBrowsingFilter.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_COPY_OBJECT:
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (possibleObjectType.IsContainer)
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_PROJECT:
                    isNeedAddBusinessUnit = true;
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (!StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "domainDns") &&
                            !StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "builtinDomain"))
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                // Like PROJECT and MODIFY_BULK, but computer is excluded as well.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SYNCHRONIZE:
                    isNeedAddBusinessUnit = true;
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        if (!StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "computer") &&
                            !StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "domainDns") &&
                            !StringComparer.OrdinalIgnoreCase.Equals(possibleObjectType.ObjectType, "builtinDomain"))
                        {
                            allowedObjectTypes.Add(possibleObjectType.ObjectType);
                        }
                    }
                    break;
                // These three operation types offer every collected type plus adm-BusinessUnit.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MEMBER_OF:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MEMBER:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SECURITY_POLICY:
                    isNeedAddBusinessUnit = true;
                    foreach (var possibleObjectType in possibleObjectTypes.Values)
                    {
                        allowedObjectTypes.Add(possibleObjectType.ObjectType);
                    }
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_USER_ACCOUNT:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "contact", "group", "adm-WebUIMyAccount" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX_SEND_TO_ONLY:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX_NO_MAIL_FORWARDING:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_EXCHPROPS_SEND_ONLY:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "contact", "group" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_EXCHPROPS_USER_SETTINGS:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "contact" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_EXCHPROPS_SEND_ONLY_FOR_MEMBERS:
                    mandatoryObjectTypes.Add("group");
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_EXCHPROPS:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "contact", "group", "adm-LinkedMailbox", "adm-RoomMailbox", "adm-EquipmentMailbox" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX_DELEGATION_PERMISSIONS:
                    mandatoryObjectTypes.UnionWith(new[] { "user", "adm-LinkedMailbox" });
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE_AZURE_HOME_FOLDER:
                    mandatoryObjectTypes.Add("user");
                    break;
            }

            // Keeps the configured keys that appear in the fixed set. The spelling comes from the
            // configuration because Intersect yields elements of its first sequence. Example:
            // CHANGE with collected types {User, group, computer} gives {User, computer}.
            if (mandatoryObjectTypes.Count > 0)
            {
                allowedObjectTypes = possibleObjectTypes.Keys.Intersect(mandatoryObjectTypes, StringComparer.OrdinalIgnoreCase).ToList();
            }

            // The case-insensitive check stops a second adm-BusinessUnit being added when the
            // configuration already listed it under any casing.
            if (isNeedAddBusinessUnit && !allowedObjectTypes.Contains("adm-BusinessUnit", StringComparer.OrdinalIgnoreCase))
            {
                allowedObjectTypes.Add("adm-BusinessUnit");
            }
            return allowedObjectTypes;
        }

        /// <summary>
        /// Generate object type customisation by the given web UI operation configuration and list of allowed object types.
        /// </summary>
        /// <param name="webUIOperation">Old (basic) configuration.</param>
        /// <param name="allowedObjectTypes">List of allowed object types for current operation.</param>
        /// <returns>Visibility customization settings array.</returns>
        private static OperationObjectTypeCustomization[] CreateViewCustomization(OperationConfiguration webUIOperation, IList<string> allowedObjectTypes)
        {
            // The result follows the order of allowedObjectTypes. Old entries for types no longer
            // allowed are dropped, and old entries for allowed types keep their display mode.
            var oldCustomizationsList = webUIOperation.ObjectTypeVisibilityCustomizations;
            IList<OperationObjectTypeCustomization> newCustomizations = new List<OperationObjectTypeCustomization>();

            foreach (var allowedObjectType in allowedObjectTypes)
            {
                // Matching ignores case, and only the first old entry for a type is used if there
                // are duplicates.
                OperationObjectTypeCustomization operationObjectType = oldCustomizationsList.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(x.ObjectType, allowedObjectType));
                if (operationObjectType != null)
                {
                    // A new customization is built from the old entry's type and mode, so the
                    // spelling comes from the old entry rather than the allowed list.
                    newCustomizations.Add(new OperationObjectTypeCustomization(operationObjectType.ObjectType, operationObjectType.DisplayMode));
                    continue;
                }
                // Types with no old entry get a default that can depend on the operation type and
                // on the operation's user entry.
                newCustomizations.Add(CreateDefaultObjectTypeCustomization(webUIOperation, allowedObjectType));
            }

            return newCustomizations.ToArray();
        }

        /// <summary>
        /// Create default object type customization for web UI configuration migration.
        /// </summary>
        /// <param name="webUIOperation">Web UI operation configuration.</param>
        /// <param name="objectType">Object type.</param>
        /// <returns>Object type customization.</returns>
        private static OperationObjectTypeCustomization CreateDefaultObjectTypeCustomization(OperationConfiguration webUIOperation, string objectType)
        {
            // Only the three mailbox types reach the switch. For them the mode is HIDE, a copy of
            // the operation's user mode, or SHOW, depending on the operation type.
            bool shouldUseUserVisibilityCustomizations = false;
            var displayMode = ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_SHOW;

            // Every non-mailbox type defaults to SHOW regardless of operation type.
            if (!mailboxTypes.Contains(objectType))
            {
                return new OperationObjectTypeCustomization(objectType, displayMode);
            }

            switch (webUIOperation.OperationType)
            {
                // Password change and reset hide mailbox types by default.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CHANGE:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET:
                    displayMode = ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_HIDE;
                    break;

                // These operation types give mailbox types the same mode as the user type.
                // Example: MODIFY with user set to HIDE and no adm-RoomMailbox entry gives
                // adm-RoomMailbox HIDE.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_PROJECT:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MODIFY:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MEMBER_OF:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MODIFY_BULK:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MEMBER:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SYNCHRONIZE:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SECURITY_POLICY:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_EXCHPROPS:
                    shouldUseUserVisibilityCustomizations = true;
                    break;

                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET_MY_ACCOUNT:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX_SEND_TO_ONLY:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX_NO_MAIL_FORWARDING:
                    {
                        // For these three operation types, a linked mailbox follows the user mode
                        // while room and equipment mailboxes are hidden. The break inside the if
                        // leaves the switch, skipping the HIDE assignment below.
                        if (objectType.Equals("adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase))
                        {
                            shouldUseUserVisibilityCustomizations = true;
                            break;
                        }
                        displayMode = ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_HIDE;
                        break;
                    }
                // Any other operation type leaves mailbox types at SHOW.
                default:
                    break;
            }

            if (shouldUseUserVisibilityCustomizations)
            {
                // Reads the user entry from the operation's original customizations, not the list
                // being built. If there is no user entry, the mode stays SHOW.
                OperationObjectTypeCustomization userCustomization = webUIOperation.ObjectTypeVisibilityCustomizations.FirstOrDefault(x =>
                    StringComparer.OrdinalIgnoreCase.Equals(x.ObjectType, "user"));
                if (userCustomization != null)
                {
                    displayMode = userCustomization.DisplayMode;
                }
            }

            return new OperationObjectTypeCustomization(objectType, displayMode);
        }

        /// <summary>
        /// Create grid customization by the given web UI operation configuration.
        /// </summary>
        /// <param name="webUIOperation">Web UI operation configuration.</param>
        /// <returns>Array of grid visibilities.</returns>
        private OperationGridViewCustomization[] CreateGridCustomization(OperationConfiguration webUIOperation)
        {
            // Picks a base list from the shared defaults according to the operation type, then
            // overlays the operation's own display modes onto it.
            List<OperationGridViewCustomization> tempGridViewCustomizations;
            switch (webUIOperation.OperationType)
            {
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MOVE_DIRECTORY_OBJECT:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RENAME:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_COPY_OBJECT:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EDIT_MANAGER_PROPERTY:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_USER_ACCOUNT:
                    // These operation types get no grid customizations at all. The early return
                    // means their own grid entries are discarded as well.
                    return Array.Empty<OperationGridViewCustomization>();
                // MEMBER drops account membership, published certificates, directory objects and
                // licenses from the defaults.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MEMBER:
                    tempGridViewCustomizations = new List<OperationGridViewCustomization>();
                    foreach (var gridViewCustomization in defaultGridCustomizations)
                    {
                        if (gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_ACCOUNT_MEMBERSHIP ||
                            gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_PUBLISHED_CERTIFICATES ||
                            gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_DIRECTORY_OBJECTS ||
                            gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_LICENSES)
                        {
                            continue;
                        }
                        tempGridViewCustomizations.Add(gridViewCustomization);
                    }
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SECURITY_POLICY:
                    tempGridViewCustomizations = new List<OperationGridViewCustomization>();
                    foreach (var gridViewCustomization in defaultGridCustomizations)
                    {
                        if (gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_LOGON_HOURS)
                        {
                            continue;
                        }

                        tempGridViewCustomizations.Add(gridViewCustomization);
                    }
                    break;
                // DELETE drops manager and list. An own DELETE entry for either of them is
                // therefore ignored by the overlay below.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_DELETE:
                    tempGridViewCustomizations = new List<OperationGridViewCustomization>();
                    foreach (var gridViewCustomization in defaultGridCustomizations)
                    {
                        if (gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_MANAGER ||
                            gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_LIST)
                        {
                            continue;
                        }

                        tempGridViewCustomizations.Add(gridViewCustomization);
                    }
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SET_PASSWORD:
                    tempGridViewCustomizations = new List<OperationGridViewCustomization>();
                    foreach (var gridViewCustomization in defaultGridCustomizations)
                    {
                        if (gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_MANAGER ||
                            gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_LIST ||
                            gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_LICENSES)
                        {
                            continue;
                        }
                        tempGridViewCustomizations.Add(gridViewCustomization);
                    }
                    break;
                // CHANGE and RESET drop only licenses.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CHANGE:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET:
                    tempGridViewCustomizations = new List<OperationGridViewCustomization>();
                    foreach (var gridViewCustomization in defaultGridCustomizations)
                    {
                        if (gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_LICENSES)
                        {
                            continue;
                        }

                        tempGridViewCustomizations.Add(gridViewCustomization);
                    }
                    break;
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RENAME_MY_ACCOUNT:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SET_PASSWORD_MY_ACCOUNT:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_TRANSFER_TO_CONTAINER:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MANAGER:
                    tempGridViewCustomizations = new List<OperationGridViewCustomization>();
                    foreach (var gridViewCustomization in defaultGridCustomizations)
                    {
                        if (gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_LICENSES ||
                            gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_PROPERTIES)
                        {
                            continue;
                        }

                        tempGridViewCustomizations.Add(gridViewCustomization);
                    }
                    break;
                // Same filter as the my-account group above: licenses and properties are removed.
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX_SEND_TO_ONLY:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX_NO_MAIL_FORWARDING:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_EXCHPROPS_USER_SETTINGS:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_MAILBOX_DELEGATION_PERMISSIONS:
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_CREATE_AZURE_HOME_FOLDER:
                    tempGridViewCustomizations = new List<OperationGridViewCustomization>();
                    foreach (var gridViewCustomization in defaultGridCustomizations)
                    {
                        if (gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_LICENSES ||
                            gridViewCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEW_PROPERTIES)
                        {
                            continue;
                        }

                        tempGridViewCustomizations.Add(gridViewCustomization);
                    }
                    break;
                default:
                    // The shared field itself becomes the base. It is only read afterwards, either
                    // through ToArray or by copying into a new list, so the defaults are not
                    // altered.
                    tempGridViewCustomizations = defaultGridCustomizations;
                    break;
            }

            // With no own entries the base list is returned as a new array.
            if (webUIOperation.GridViewVisibilityCustomizations.Count == 0)
            {
                return tempGridViewCustomizations.ToArray();
            }

            // Overlay: each own entry replaces the display mode of the base entry with the same
            // component, and the component order of the base list is kept. Own entries for
            // components not in the base list are dropped. If a component appears twice in the own
            // list, the later entry wins.
            var visibilityCustomizationList = new List<OperationGridViewCustomization>(tempGridViewCustomizations);
            for (int i = 0; i < webUIOperation.GridViewVisibilityCustomizations.Count; i++)
            {
                for (int j = 0; j < visibilityCustomizationList.Count; j++)
                {
                    if (webUIOperation.GridViewVisibilityCustomizations[i].GridViewComponent == visibilityCustomizationList[j].GridViewComponent)
                    {

                        // Entries are replaced with new objects rather than changed in place,
                        // since the copy still shares its instances with the shared defaults.
                        visibilityCustomizationList[j] = new OperationGridViewCustomization(
                            visibilityCustomizationList[j].GridViewComponent, webUIOperation.GridViewVisibilityCustomizations[i].DisplayMode);
                    }
                }
            }
            return visibilityCustomizationList.ToArray();
        }

        /// <summary>
        /// Sets Enabled state for the operation.
        /// </summary>
        /// <param name="webUIOperation">Web UI opertion which state should be modified.</param>
        /// <param name="hasAtLeastOneExchangeOperation">Using for checking if there is at least one Exchange operation.</param>
        /// <param name="hasAtLeastOneExchangeOperationEnabled">Using to determine that condition by all Exchange Operations should be equal to global Exchange enabling.</param>
        /// <returns>New enabled state.</returns>
        private static bool ModifyEnabledStateForOperation(OperationConfiguration webUIOperation, bool hasAtLeastOneExchangeOperation, bool hasAtLeastOneExchangeOperationEnabled)
        {
            // Only the general Exchange operation is adjusted. When any member of
            // exchangeOperations exists, it stays enabled only if it was enabled and at least one
            // member is enabled. Example: Exchange enabled but every member disabled gives false.
            // With no members present, its own value is kept.
            switch (webUIOperation.OperationType)
            {
                case ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE:
                    {
                        if (hasAtLeastOneExchangeOperation)
                        {
                            return hasAtLeastOneExchangeOperationEnabled && webUIOperation.Enabled;
                        }
                        break;
                    }

                default:
                    break;
            }
            return webUIOperation.Enabled;
        }

        /// <summary>
        /// Determine if at least one Exchange operation is enabled.
        /// </summary>
        /// <param name="webUIOperations">All operations.</param>
        /// <returns>true, if at least one Exchange operation is enabled.</returns>
        private static bool HasAtLeastOneExchangeOperationEnabled(ReadOnlyCollection<OperationConfiguration> webUIOperations)
        {
            // Stops at the first enabled member of exchangeOperations; an empty list gives false.
            foreach (var operation in webUIOperations)
            {
                if (exchangeOperations.Contains(operation.OperationType) && operation.Enabled)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determine if there is at least one Exchange operation.
        /// </summary>
        /// <param name="webUIOperations">All operations.</param>
        /// <returns>true, if there is at least one Exchange operation.</returns>
        private static bool HasAtLeastOneExchangeOperation(ReadOnlyCollection<OperationConfiguration> webUIOperations)
        {
            // Stops at the first member of exchangeOperations regardless of its enabled state; an
            // empty list gives false.
            foreach (var operation in webUIOperations)
            {
                if (exchangeOperations.Contains(operation.OperationType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Migrate exchange recipient type settings for Modify Extended Exchange Properties operation.
        /// </summary>
        /// <param name="webUIOperation">Application Configuration Operation.</param>
        /// <param name="allowedObjectTypes">List of alloweb object types.</param>
        /// <returns>Array of exchange recipient type settings.</returns>
        private static ExchangePropertiesSettingsRecipientType[] CreateExchangeRecipientTypeSettings(OperationConfiguration webUIOperation, IList<string> allowedObjectTypes)
        {
            // Keeps each old recipient type setting whose object types overlap the allowed list,
            // in the original order and as the same instances. Example: allowed {user, group}
            // keeps a GROUP setting and drops a CONTACT setting.
            IList<ExchangePropertiesSettingsRecipientType> exchangeRecipientTypeSetting = new List<ExchangePropertiesSettingsRecipientType>();
            // The cast throws InvalidCastException if the operation is not an
            // EditExchangePropertiesOperationConfiguration. ModifyConfiguration calls this only
            // for the Extended Exchange Properties operation type.
            foreach (var oldRecipientTypeSetting in ((EditExchangePropertiesOperationConfiguration)webUIOperation).RecipientTypeSettings)
            {
                // Recipient types the mapping does not know give an empty set, so their settings
                // are always dropped.
                HashSet<string> recipientTypeObjectTypes = GetObjectTypesForRecipientTypes(oldRecipientTypeSetting.RecipientType);
                // IntersectWith uses the set's own comparer, so matching against the allowed names
                // ignores case.
                recipientTypeObjectTypes.IntersectWith(allowedObjectTypes);
                if (recipientTypeObjectTypes.Count > 0)
                {
                    exchangeRecipientTypeSetting.Add(oldRecipientTypeSetting);
                }
            }
            return exchangeRecipientTypeSetting.ToArray();
        }

        /// <summary>
        /// Get appropriate object types for given recipient types.
        /// </summary>
        /// <param name="recipientType">Recipient type.</param>
        /// <returns>List of relatied object types.</returns>
        private static HashSet<string> GetObjectTypesForRecipientTypes(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
        {
            // A new set is returned on every call, so the caller's IntersectWith changes nothing
            // shared. The comparer ignores case to match the other lookups.
            HashSet<string> objectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            switch (recipientType)
            {
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_USER:
                    objectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "adm-LinkedMailbox" });
                    break;

                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_IINETORGPERSON:
                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_WEB_UI_MY_ACCOUNT:
                    objectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount" });
                    break;

                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_CONTACT:
                    objectTypes.Add("contact");
                    break;

                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_GROUP:
                    objectTypes.Add("group");
                    break;

                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_USER_CONTACT:
                    objectTypes.UnionWith(new[] { "user", "inetOrgPerson", "adm-WebUIMyAccount", "contact" });
                    break;

                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ROOM_MAILBOX:
                    objectTypes.Add("adm-RoomMailbox");
                    break;

                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_EQUIPMENT_MAILBOX:
                    objectTypes.Add("adm-EquipmentMailbox");
                    break;

                case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_LINKED_MAILBOX:
                    objectTypes.Add("adm-LinkedMailbox");
                    break;

                default:
                    break;
            }
            return objectTypes;
        }

        /// <summary>
        /// Mutable record for one collected object type, shared by reference through the dictionary
        /// so both Add methods can update the same instance. IsContainer comes from the browsing
        /// filter and the view flags come from the form and view settings.
        /// </summary>
        private class PossibleObjectType
        {
            private string objectType;
            private bool isContainer;
            private bool hasDetailsView;
            private bool hasCreateView;
            private bool hasModifyView;
            private bool hasRenameView;

            /// <summary>
            /// View flags start false and become true only when AddTypesFromFormAndView finds
            /// sections for the type. A type seen only in the browsing filter therefore never
            /// qualifies for CREATE, MODIFY or MOVE_DIRECTORY_OBJECT.
            /// </summary>
            public PossibleObjectType(string objectType, bool isContainer)
            {
                this.objectType = objectType;
                this.isContainer = isContainer;
                this.hasDetailsView = false;
                this.hasCreateView = false;
                this.hasModifyView = false;
                this.hasRenameView = false;
            }

            /// <summary>
            /// Dictionary key and object type are separate. Changing this value does not re-key the
            /// entry in the dictionary.
            /// </summary>
            public string ObjectType
            {
                get
                {
                    return this.objectType;
                }
                set
                {
                    this.objectType = value;
                }
            }
            /// <summary>
            /// Overwritten by later browsing filter entries for the same type, so the last one
            /// decides.
            /// </summary>
            public bool IsContainer
            {
                get
                {
                    return this.isContainer;
                }
                set
                {
                    this.isContainer = value;
                }
            }

            /// <summary>
            /// Checked together with IsContainer for MOVE_DIRECTORY_OBJECT.
            /// </summary>
            public bool HasDetailsView
            {
                get
                {
                    return this.hasDetailsView;
                }
                set
                {
                    this.hasDetailsView = value;
                }
            }

            /// <summary>
            /// The only criterion for CREATE in GetAllowedObjectTypes.
            /// </summary>
            public bool HasCreateView
            {
                get
                {
                    return this.hasCreateView;
                }
                set
                {
                    this.hasCreateView = value;
                }
            }

            /// <summary>
            /// The only criterion for MODIFY in GetAllowedObjectTypes.
            /// </summary>
            public bool HasModifyView
            {
                get
                {
                    return this.hasModifyView;
                }
                set
                {
                    this.hasModifyView = value;
                }
            }

            /// <summary>
            /// Set from whether the rename view has any sections, like the other view flags.
            /// </summary>
            public bool HasRenameView
            {
                get
                {
                    return this.hasRenameView;
                }
                set
                {
                    this.hasRenameView = value;
                }
            }
        }
    }
}
