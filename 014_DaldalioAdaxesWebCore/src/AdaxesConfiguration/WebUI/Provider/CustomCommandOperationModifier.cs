/*
 * Merges custom command data into a Web UI configuration snapshot. ModifyConfiguration fetches the
 * custom commands once and keys them by ID, with the first occurrence winning. It then uses that
 * map in three passes: it rebuilds the custom command operation list, then attaches command
 * details to top-level actions and to the actions inside action groups. The operation rebuild
 * keeps only the command object types that this configuration also exposes. It also trims grid
 * view components to those that fit those types, starting from a default set built in the
 * constructor. When parameter validation is on, overridden parameter values get a validation error
 * from the command info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.CustomCommands;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.Parameters;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Operations;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
    public class CustomCommandOperationModifier : WebUIConfigurationSnapshotModifier
    {
        /// <summary>
        /// Returned through Id; the value is constant, so every instance reports the same
        /// identifier.
        /// </summary>
        private const string id = "CustomCommandOperationModifier";

        private IAdaxesConfigurationQueries configurationQueriesWrapper;
        private ILogger logger;
        /// <summary>
        /// When true, configured operation settings and overridden action settings have their
        /// parameters checked by ValidateCustomCommandParameters; when false, existing
        /// ValidationError values are left as they are.
        /// </summary>
        private bool isValidateParameters;

        /// <summary>
        /// Fallback grid view set for operations that have no grid customizations of their own. It
        /// is filled once in the constructor and only read afterwards, because
        /// ModifyGridViewCustomization builds a new list instead of changing this one.
        /// </summary>
        private List<OperationGridViewCustomization> defaultGridViewCustomizations = new List<OperationGridViewCustomization>();

        public CustomCommandOperationModifier(IAdaxesConfigurationQueries configurationQueriesWrapper, ILogger logger, bool isValidateParameters)
        {
            if (configurationQueriesWrapper == null)
            {
                throw new ArgumentNullException(nameof(configurationQueriesWrapper));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            this.configurationQueriesWrapper = configurationQueriesWrapper;
            this.logger = logger;
            this.isValidateParameters = isValidateParameters;

            // Every enum member except the ANY value and except members numbered 256 or higher
            // becomes a VISIBLE_ALWAYS entry, in the order Enum.GetNames yields them;
            // ModifyGridViewCustomization applies the same below-256 rule to configured entries.
            Type type = typeof(ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM);
            foreach (String name in Enum.GetNames(type))
            {
                ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM gridViewComponent = (ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM)Enum.Parse(type, name);
                if ((gridViewComponent != ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_ANY) && (((int)gridViewComponent) < 256))
                {
                    defaultGridViewCustomizations.Add(new OperationGridViewCustomization(gridViewComponent,
                        ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_VISIBLE_ALWAYS));
                }
            }
        }

        public override String Id => id;

        public override IDirectoryChangesTracker GetChangesTracker()
        {
            return configurationQueriesWrapper.GetCustomCommandsChangesTracker();
        }

        public override void ModifyConfiguration(WebUIConfigurationSnapshot configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            // Snapshots of any other type pass through unchanged; only a
            // WebUITypeConfigurationSnapshot carries the operation and action settings edited
            // below.
            WebUITypeConfigurationSnapshot webUIConfig = configuration as WebUITypeConfigurationSnapshot;
            if (webUIConfig == null)
            {
                return;
            }

            // All three passes below read from the map built from this single fetch, so one call
            // to ModifyConfiguration makes one query for commands.
            ICustomCommandInfo[] customCommandWrappers = configurationQueriesWrapper.GetCustomCommandsInfo(false);

            Dictionary<Guid, ICustomCommandInfo> customCommandWrappersMap = 
                new Dictionary<Guid, ICustomCommandInfo>(customCommandWrappers.Length);

            foreach (ICustomCommandInfo customCommandWrapper in customCommandWrappers)
            {
                // Duplicate IDs are logged and skipped, so the first command returned with a given
                // ID is the one used everywhere below; without this check Dictionary.Add would
                // throw on the second.
                if (customCommandWrappersMap.ContainsKey(customCommandWrapper.Id))
                {
                    logger.Warning("There are more than one custom command with the same ID {0} found.", customCommandWrapper.Id);
                    continue;
                }

                customCommandWrappersMap.Add(customCommandWrapper.Id, customCommandWrapper);
            }

            // Operations are rebuilt first, and the snapshot's ManagementOperationsSettings object
            // is replaced there; the two action passes only set properties on the existing action
            // objects.
            AddInformationToOperations(webUIConfig, customCommandWrappersMap);
            AddInformationToActions(customCommandWrappersMap, webUIConfig.ActionsSettings.Actions);
            AddInformationToActionGoups(customCommandWrappersMap, webUIConfig.ActionsSettings.Groups);
        }

        private void AddInformationToActions(
            Dictionary<Guid, ICustomCommandInfo> customCommandWrappersMap, 
            System.Collections.ObjectModel.ReadOnlyCollection<WebUIAction> actions)
        {
            foreach (WebUIAction action in actions)
            {
                // Only command-type actions are handled; the cast throws InvalidCastException if
                // an action of that type is not a CustomCommandAction.
                if (action.ActionType == ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_COMMAND)
                {
                    CustomCommandAction customCommandAction = (CustomCommandAction)action;
                    ICustomCommandInfo customCommandWrapper;
                    // Actions whose command ID is not in the map keep their current
                    // CustomCommandInfo and are not validated.
                    if (customCommandWrappersMap.TryGetValue(customCommandAction.CustomCommandId, out customCommandWrapper))
                    {
                        customCommandAction.CustomCommandInfo = customCommandWrapper.GetDto();

                        // Parameters are checked only when validation is on and the action
                        // overrides the command defaults; actions that use the defaults are left
                        // untouched.
                        if (this.isValidateParameters && customCommandAction.SettingsCustomization.OverrideDefaults)
                        {
                            ValidateCustomCommandParameters(customCommandAction.SettingsCustomization.CustomizedValue.Parameters,
                                customCommandWrapper);
                        }
                    }
                }
            }
        }

        private void AddInformationToActionGoups(
            Dictionary<Guid, ICustomCommandInfo> customCommandMap,
            System.Collections.ObjectModel.ReadOnlyCollection<ActionGroup> groups)
        {
            foreach (ActionGroup group in groups)
            {
                // Group actions go through the same matching and validation as top-level actions;
                // the groups themselves are not changed.
                AddInformationToActions(customCommandMap, group.Actions);
            }
        }


        private void AddInformationToOperations(
            WebUITypeConfigurationSnapshot webUIConfig,
            Dictionary<Guid, ICustomCommandInfo> customCommandMap)
        {
            CustomCommandsSettings customCommandsSettings = webUIConfig.ManagementOperationsSettings.CustomCommandsSettings;

            // Configured entries are keyed by command ID so the second loop can tell which
            // commands already have one; ToDictionary throws ArgumentException if two configured
            // items share a CustomCommandId.
            Dictionary<Guid, CustomCommandOperationConfiguration> customCommandOperationConfigurationMap =
                customCommandsSettings.Items.ToDictionary(c => c.CustomCommandId);

            IList<CustomCommandOperationConfiguration> customCommandOperations = new List<CustomCommandOperationConfiguration>();

            // Standard operations are copied into a new array and passed on unchanged to the
            // replacement ManagementOperationsSettings.
            OperationConfiguration[] standardOperations = new OperationConfiguration[webUIConfig.ManagementOperationsSettings.Operations.Count];
            webUIConfig.ManagementOperationsSettings.Operations.CopyTo(standardOperations, 0);

            string[] managementObjectTypes = webUIConfig.ManagementFormsViewsSettings.ObjectTypes.Select(x=>x.ObjectType).ToArray();
            string[] browsingObjectTypes =
                webUIConfig.BrowsingFilterOptionsSettings.ObjectTypes.Select(x => x.ObjectType).ToArray();

            // Browsing object types come first, then management ones. A type listed in both
            // appears twice, which has no effect on the result because
            // CreateOperationObjectViewCustomizationItems stops at the first match for each
            // allowed type.
            string[] availableObjectTypes = new string[managementObjectTypes.Length + browsingObjectTypes.Length];
            browsingObjectTypes.CopyTo(availableObjectTypes, 0);
            managementObjectTypes.CopyTo(availableObjectTypes, browsingObjectTypes.Length);

            // First pass, over configured entries: an entry whose command is not in the map is
            // dropped from the rebuilt list.
            foreach (KeyValuePair<Guid, CustomCommandOperationConfiguration> pair in customCommandOperationConfigurationMap)
            {
                Guid cusotmCommandOperationId = pair.Key;

                ICustomCommandInfo customCommandWrapper;
                if (customCommandMap.TryGetValue(cusotmCommandOperationId, out customCommandWrapper))
                {
                    CustomCommandDto dto = customCommandWrapper.GetDto();

                    // A command disabled at its source is kept only if this configuration
                    // explicitly enables it; an enabled command is kept even when its entry is
                    // disabled, and Enabled is carried through as false.
                    if (!dto.Disabled || pair.Value.Enabled)
                    {
                        // Keeps the command's object types that this configuration also exposes,
                        // reusing any display mode already stored in the entry for that type.
                        OperationObjectTypeCustomization [] objectTypeVisibilityCustomizations = CreateOperationObjectViewCustomizationItems(
                            pair.Value, dto.ObjectTypes.ToList(), availableObjectTypes);

                        List<OperationGridViewCustomization> gridVisibilityCustomizations =
                            pair.Value.GridViewVisibilityCustomizations.ToList();

                        OperationObjectTypeCustomization[] objectTypeVisibilityCustomizationInfo = null;
                        // When none of the command's types are exposed here, a fallback list is
                        // built by matching the command's types against themselves, so the grid
                        // filter below still sees them while the operation keeps the empty array.
                        // Example: types [group] with no exposed match give the operation an empty
                        // array, but the fallback [group] keeps the MEMBERS grid component.
                        if (objectTypeVisibilityCustomizations.Length < 1)
                        {
                            objectTypeVisibilityCustomizationInfo = CreateOperationObjectViewCustomizationItems(null, 
                                dto.ObjectTypes.ToList(), dto.ObjectTypes.ToArray());
                        }

                        // Configured grid entries replace the defaults whenever there is at least
                        // one.
                        OperationGridViewCustomization[] resultingListViewCustomizations = ModifyGridViewCustomization(
                            gridVisibilityCustomizations.Any() ? gridVisibilityCustomizations : this.defaultGridViewCustomizations, 
                            objectTypeVisibilityCustomizations.Length > 0 ? objectTypeVisibilityCustomizations : objectTypeVisibilityCustomizationInfo);

                        CustomCommandSettings settings = pair.Value.Settings;

                        if (this.isValidateParameters)
                        {
                            ValidateCustomCommandParameters(settings.Parameters, customCommandWrapper);
                        }

                        // The rebuilt entry carries the fresh command DTO and the configured
                        // settings; the values 3, 0 and false are passed as is in both loops.
                        customCommandOperations.Add(new CustomCommandOperationConfiguration(
                            pair.Value.Enabled,
                            objectTypeVisibilityCustomizations,
                            resultingListViewCustomizations,
                            3,
                            0,
                            pair.Value.CustomCommandId,
                            dto,
                            settings,
                            false));
                    }
                }
            }

            // Second pass: a command that is not disabled and has no configured entry gets a new
            // entry with the configuration's default enabled state, the default grid entries and
            // null settings, so it is never validated.
            foreach (KeyValuePair<Guid, ICustomCommandInfo> pair in customCommandMap)
            {
                CustomCommandDto dto = pair.Value.GetDto();
                Guid cusotmCommandOperationId = dto.Id;

                if (!dto.Disabled && !customCommandOperationConfigurationMap.ContainsKey(cusotmCommandOperationId))
                {
                    OperationObjectTypeCustomization [] objectTypeVisibilityCustomizations = CreateOperationObjectViewCustomizationItems(
                        null, dto.ObjectTypes.ToList(), availableObjectTypes);

                    OperationObjectTypeCustomization[] objectTypeVisibilityCustomizationInfo = null;
                    if (objectTypeVisibilityCustomizations.Length < 1)
                    {
                        objectTypeVisibilityCustomizationInfo = CreateOperationObjectViewCustomizationItems(null, 
                            dto.ObjectTypes.ToList(), dto.ObjectTypes.ToArray());
                    }

                    OperationGridViewCustomization[] resultingListViewCustomizations = ModifyGridViewCustomization(
                        defaultGridViewCustomizations, 
                        objectTypeVisibilityCustomizations.Length > 0 ? objectTypeVisibilityCustomizations : objectTypeVisibilityCustomizationInfo);

                    customCommandOperations.Add(new CustomCommandOperationConfiguration(
                        customCommandsSettings.DefaultEnabledState,
                        objectTypeVisibilityCustomizations,
                        resultingListViewCustomizations,
                        3,
                        0,
                        cusotmCommandOperationId,
                        dto,
                        null,
                        false));
                }
            }

            // The rebuilt list holds configured entries first, in dictionary enumeration order,
            // followed by unconfigured commands; the default enabled state is carried over
            // unchanged.
            CustomCommandsSettings updatedCustomCommandsSettings = new CustomCommandsSettings(
                customCommandOperations.ToArray(),
                customCommandsSettings.DefaultEnabledState);

            // The settings object is replaced, not edited, so any reference still held to the old
            // ManagementOperationsSettings keeps the list from before the rebuild.
            webUIConfig.ManagementOperationsSettings = new ManagementOperationsSettings(
                standardOperations,
                updatedCustomCommandsSettings);
        }

        /// <summary>
        /// Returns one entry per allowed type that also appears in availableObjectTypes, compared
        /// case-insensitively, in allowedObjectTypes order. With no webUIOperation every entry is
        /// VISIBLE_ALWAYS; otherwise the operation's stored display mode for that type is reused,
        /// falling back to VISIBLE_ALWAYS.
        /// </summary>
        private static OperationObjectTypeCustomization[] CreateOperationObjectViewCustomizationItems(
            CustomCommandOperationConfiguration webUIOperation, 
            List<String> allowedObjectTypes,
            String[] availableObjectTypes)
        {
            // The caller's list is changed in place: a list containing user also gets
            // adm-WebUIMyAccount. Example: allowed [User] and available [user, adm-WebUIMyAccount]
            // give two entries, User and adm-WebUIMyAccount, each spelled as in the allowed list.
            // Callers pass fresh ToList copies.
            if (allowedObjectTypes.Contains("user", StringComparer.OrdinalIgnoreCase))
            {
                allowedObjectTypes.Add("adm-WebUIMyAccount");
            }

            // A null available list yields an empty array, but only after the list change above
            // has already been made.
            if (availableObjectTypes == null)
            {
                return Array.Empty<OperationObjectTypeCustomization>();
            }

            IList<OperationObjectTypeCustomization> updatedConfigurationItems = new List<OperationObjectTypeCustomization>();
            for (int iAllowedItem = 0; iAllowedItem < allowedObjectTypes.Count; iAllowedItem++)
            {
                for (int iAvailableItem = 0; iAvailableItem < availableObjectTypes.Length; iAvailableItem++)
                {
                    if (String.Compare(availableObjectTypes[iAvailableItem], allowedObjectTypes[iAllowedItem], StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (webUIOperation == null)
                        {
                            updatedConfigurationItems.Add(new OperationObjectTypeCustomization(
                                allowedObjectTypes[iAllowedItem], ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_VISIBLE_ALWAYS));
                        }
                        else
                        {
                            OperationObjectTypeCustomization receivedObjectTypeCustomization = 
                                GetObjectTypeCustomization(webUIOperation.ObjectTypeVisibilityCustomizations, allowedObjectTypes[iAllowedItem]);

                            if (receivedObjectTypeCustomization != null)
                            {
                                updatedConfigurationItems.Add(new OperationObjectTypeCustomization(
                                    receivedObjectTypeCustomization.ObjectType,
                                    receivedObjectTypeCustomization.DisplayMode));
                            }
                            else
                            {
                                updatedConfigurationItems.Add(new OperationObjectTypeCustomization(
                                    allowedObjectTypes[iAllowedItem],
                                    ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM.ADM_WEBUI_OPERATION_DISPLAYMODE_VISIBLE_ALWAYS));
                            }
                        }

                        // Stops at the first available match, so an allowed type listed twice in
                        // availableObjectTypes still yields a single entry.
                        break;
                    }
                }
            }

            return updatedConfigurationItems.ToArray();
        }

        /// <summary>
        /// Linear case-insensitive search that returns the first entry for the type, or null when
        /// there is none.
        /// </summary>
        private static OperationObjectTypeCustomization GetObjectTypeCustomization(IReadOnlyList<OperationObjectTypeCustomization> objectTypeCustomizations,
            String objectType)
        {
            for (int i = 0; i < objectTypeCustomizations.Count; i++)
            {
                if (String.Compare(objectTypeCustomizations[i].ObjectType, objectType, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return objectTypeCustomizations[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Updates the default gridview customUI item visibility settings with the 
        /// customization items provided in parameters list. 
        /// </summary>
        private static OperationGridViewCustomization[] ModifyGridViewCustomization(List<OperationGridViewCustomization> gridCustomizations,  
            OperationObjectTypeCustomization [] objectTypeCustomizations)
        {
            // Only the first recognised object type sets a flag, because each branch breaks out of
            // the loop; unrecognised types are skipped and the scan goes on. Example: [group,
            // user] sets only hasGroupObjectType, so MEMBEROF and ORGANIZATION are dropped; [user,
            // group] sets only hasUserOrContactObjectType, so MEMBERS is dropped.
            bool hasGroupObjectType = false;
            bool hasUserOrContactObjectType = false;
            bool hasMailboxObjectType = false;
            foreach(OperationObjectTypeCustomization objectTypeCustomization in objectTypeCustomizations)
            {
                if (String.Equals(objectTypeCustomization.ObjectType, "group", StringComparison.OrdinalIgnoreCase))
                {
                    hasGroupObjectType = true;
                    break;
                }
                else if (String.Equals(objectTypeCustomization.ObjectType, "user", StringComparison.OrdinalIgnoreCase) ||
                   String.Equals(objectTypeCustomization.ObjectType, "contact", StringComparison.OrdinalIgnoreCase))
                {
                    hasUserOrContactObjectType = true;
                    break;
                }
                else if (String.Equals(objectTypeCustomization.ObjectType, "adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(objectTypeCustomization.ObjectType, "adm-RoomMailbox", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(objectTypeCustomization.ObjectType, "adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(objectTypeCustomization.ObjectType, "adm-PublicFolderMailbox", StringComparison.OrdinalIgnoreCase) ||
                    String.Equals(objectTypeCustomization.ObjectType, "adm-SystemMailbox", StringComparison.OrdinalIgnoreCase))
                {
                    hasMailboxObjectType = true;
                    break;
                }
            }

            List<OperationGridViewCustomization> result = new List<OperationGridViewCustomization>();
            foreach (OperationGridViewCustomization gridCustomization in gridCustomizations)
            {
                // Components numbered 256 or higher are dropped whatever the object types are,
                // which is the same rule the constructor applies to the defaults.
                if (((int) gridCustomization.GridViewComponent) < 256)
                {
                    // MEMBERS needs group; MEMBEROF and ORGANIZATION need user or contact; MAILBOX
                    // needs user, contact or one of the listed mailbox types; every other
                    // component below 256 is kept. The input list itself is not modified.
                    if (gridCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MEMBERS)
                    {
                        if (hasGroupObjectType)
                            result.Add(gridCustomization);
                    }
                    else if (gridCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MEMBEROF ||
                        gridCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_ORGANIZATION)
                    {
                        if (hasUserOrContactObjectType)
                            result.Add(gridCustomization);
                    }
                    else if (gridCustomization.GridViewComponent == ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM.ADM_WEBUI_GRIDVIEWCOMPONENT_MAILBOX)
                    {
                        if (hasUserOrContactObjectType || hasMailboxObjectType)
                            result.Add(gridCustomization);
                    }
                    else
                    {
                        result.Add(gridCustomization);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// For each overridden parameter, stores the command's validation error for the value on
        /// the parameter's default value object; parameters that are not overridden are ignored.
        /// </summary>
        private static void ValidateCustomCommandParameters(CustomCommandParameterSetting[] parameters, ICustomCommandInfo customCommandInfo)
        {
            foreach (CustomCommandParameterSetting parameterSetting in parameters)
            {
                ParameterBaseValue defaultValue = parameterSetting.DefaultValue;

                object receivedValue = defaultValue.GetValue();
                if (parameterSetting.IsOverridden)
                {
                    bool isValidationNeeded;
                    // A true isValidationNeeded makes the loop skip the parameter. That happens
                    // for an unknown value type, a null value or an empty string, and such
                    // parameters keep whatever ValidationError they already had. Any other value,
                    // such as a non-empty string or a number, goes to GetValueValidationError.
                    if (defaultValue.Type == ADM_VALUE_TYPE_ENUM.ADM_TYPE_UNKNOWN)
                    {
                        isValidationNeeded = true;
                    }
                    else if (receivedValue == null)
                    {
                        isValidationNeeded = true;
                    }
                    else
                    {
                        string receivedValueAsString = receivedValue as string;
                        if (receivedValueAsString != null && String.IsNullOrEmpty(receivedValueAsString))
                        {
                            isValidationNeeded = true;
                        }
                        else
                        {
                            isValidationNeeded = false;
                        }
                    }

                    if (isValidationNeeded)
                    {
                        continue;
                    }

                    // The result is written onto the setting's DefaultValue object, so the
                    // caller's parameter array carries the error afterwards.
                    defaultValue.ValidationError = customCommandInfo.GetValueValidationError(parameterSetting.Id, receivedValue);
                }
            }
        }
    }
}
