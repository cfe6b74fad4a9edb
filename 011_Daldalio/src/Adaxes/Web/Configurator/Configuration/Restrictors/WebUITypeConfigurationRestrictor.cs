/*
 * Builds, once and in the constructor, the object types and schema properties that a web interface
 * configuration may use. It walks every part of the configuration that names them: grid columns,
 * browsing filter, forms and views, operations, actions, search and mouseover popups. Object types
 * go to AddReadableObjectType and properties go to SchemaRestrictor. Forms and actions both end in
 * InitFromObjectView, which goes through each section of a view. Report generation is refused for
 * every report id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Common.Configuration.Restrictors;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Restrictors
{
    /// <summary>
    /// Special type of <see cref="ConfigurationRestrictor"/> that adds special restrictions for <see cref="WebInterfaceConfigurationType.WebInterface"/> type of configurations.  
    /// </summary>
    internal class WebUITypeConfigurationRestrictor : ConfigurationRestrictor
    {
        /// <summary>
        /// The configuration and every sub-setting passed to a helper are used without null checks,
        /// so each one must be present.
        /// </summary>
        public WebUITypeConfigurationRestrictor(WebInterfaceConfiguration configuration)
        {
            // Browsing and view object types for begin form with focus set are hardcoded,
            // because in the old implementation the focus is always set to the user
            SchemaRestrictor.AddAllowedObjectType("user");
            SchemaRestrictor.AddAllowedObjectType("contact");
            SchemaRestrictor.AddAllowedObjectType("computer");
            SchemaRestrictor.AddAllowedObjectType("group");
            SchemaRestrictor.AddAllowedObjectType("container");
            SchemaRestrictor.AddAllowedObjectType("organizationalUnit");

            // Username properties are added only when the IsNullOrEmpty guard passes, while
            // DisplayNameProperties below are passed on unchecked.
            if (!configuration.SignInUsernameSettings.UsernameProperties.IsNullOrEmpty())
            {
                SchemaRestrictor.AddAllowedProperties(configuration.SignInUsernameSettings.UsernameProperties);
            }

            SchemaRestrictor.AddAllowedProperties(configuration.AdvancedParameters.DisplayNameProperties);

            // The custom image property is allowed only when one is actually set.
            if (!string.IsNullOrEmpty(configuration.UserImages.CustomProperty))
            {
                SchemaRestrictor.AddAllowedProperty(configuration.UserImages.CustomProperty);
            }

            // Each helper adds to the same inherited collections, and none of them reads what
            // another has added.
            InitFromGridColumns(configuration.Columns);
            InitFromBrowsingFilterOptions(configuration.BrowsingFilter);
            InitFromFormsAnViews(configuration.FormsAndViews);
            InitFromOperations(configuration.Operations);
            InitFromActionsSettings(configuration.Actions);
            InitFromSearchSettings(configuration.Search);
            InitFromMouseoverPopupSettings(configuration.MouseoverPopups);

            // Business units are made readable whether or not the configuration lists them
            // anywhere.
            AddReadableObjectType("adm-BusinessUnit");
        }

        /// <inheritdoc />
        public override bool IsReportGenerationAllowed(Guid reportId)
        {
            // Every report id is refused here, unlike in the Configurator restrictor, which allows
            // all of them.
            return false;
        }

        private void InitFromGridColumns(BrowsingColumnsSettingsDto columnsSettings)
        {
            foreach (var column in columnsSettings.AvailableColumns)
            {
                // Virtual columns and blank names are skipped, so only real columns become allowed
                // properties. For example, a list with a virtual column, an empty name and "mail"
                // adds only "mail".
                if (VirtualColumns.Instance.IsVirtualColumn(column) || string.IsNullOrEmpty(column))
                {
                    continue;
                }

                SchemaRestrictor.AddAllowedProperty(column);
            }
        }

        private void InitFromBrowsingFilterOptions(BrowsingFilterSettingsDto browsingFilterOptions)
        {
            foreach (var objectTypeSettings in browsingFilterOptions.ObjectTypes)
            {
                // Filter entries without an object type are skipped rather than passed on.
                if (string.IsNullOrEmpty(objectTypeSettings.ObjectType))
                {
                    continue;
                }

                AddReadableObjectType(objectTypeSettings.ObjectType);
            }
        }

        private void InitFromFormsAnViews(FormsAndViewsSettingsDto settings)
        {
            foreach (var objectTypeConfiguration in settings.ObjectTypes)
            {
                if (string.IsNullOrEmpty(objectTypeConfiguration.ObjectType))
                {
                    continue;
                }

                // Each listed type becomes readable. Its object view and its create, modify and
                // rename forms then contribute their properties, and a missing form is ignored
                // inside InitFromObjectView.
                AddReadableObjectType(objectTypeConfiguration.ObjectType);
                InitFromObjectView(objectTypeConfiguration.ObjectView);
                InitFromObjectView(objectTypeConfiguration.CreateForm);
                InitFromObjectView(objectTypeConfiguration.ModifyForm);
                InitFromObjectView(objectTypeConfiguration.RenameForm);
            }
        }

        private void InitFromOperations(OperationsSettingsDto settings)
        {
            // Built-in operations and custom commands both contribute the object types of their
            // per-type customizations. These types are added without an emptiness check.
            foreach (var operation in settings.Operations)
            {
                InitFromObjectTypeCustomizations(operation.ObjectTypeCustomizations);
            }

            foreach (var customCommand in settings.CustomCommands.Items)
            {
                InitFromObjectTypeCustomizations(customCommand.ObjectTypeCustomizations);
            }
        }

        private void InitFromObjectTypeCustomizations(IEnumerable<OperationObjectTypeCustomizationDto> objectTypeCustomizations)
        {
            foreach (var customization in objectTypeCustomizations)
            {
                AddReadableObjectType(customization.ObjectType);
            }
        }

        private void InitFromActionsSettings(ActionsSettingsDto actionsSettings)
        {
            // Top-level actions and the actions inside each group are handled the same way.
            InitFromActions(actionsSettings.Actions);
            foreach (var group in actionsSettings.Groups)
            {
                InitFromActions(group.Actions);
            }
        }

        private void InitFromSearchSettings(SearchSettingsDto searchSettings)
        {
            // Advanced search properties are passed on unchecked. Both search type lists go
            // through InitFromSearchObjectType, which returns without adding anything when a list
            // is null.
            SchemaRestrictor.AddAllowedProperties(searchSettings.AdvancedSearchProperties);
            InitFromSearchObjectType(searchSettings.AdvancedSearchObjectTypes);
            InitFromSearchObjectType(searchSettings.QuickSearchObjectTypes);
        }

        private void InitFromMouseoverPopupSettings(MouseoverPopupSettingsDto popupSettings)
        {
            // When popups are disabled overall, no per-type settings are read, even ones marked
            // enabled.
            if (!popupSettings.Enabled)
            {
                return;
            }

            foreach (var objectTypeSettings in popupSettings.Settings)
            {
                // Each per-type entry must itself be enabled and have a property list before its
                // properties count.
                if (objectTypeSettings.Enabled && objectTypeSettings.Properties != null)
                {
                    SchemaRestrictor.AddAllowedProperties(objectTypeSettings.Properties);
                }
            }
        }

        private void InitFromActions(IEnumerable<ActionDtoBase> actions)
        {
            foreach (var action in actions)
            {
                // Create, Modify and Copy actions add their object type, form view and predefined
                // field properties. View actions add only their type and view, and any other
                // action type adds nothing. The casts assume that Type matches the DTO class.
                switch (action.Type)
                {
                    case ActionType.Create:
                        var createObjectAction = (CreateObjectActionDto)action;
                        if (!string.IsNullOrEmpty(createObjectAction.ObjectType))
                        {
                            AddReadableObjectType(createObjectAction.ObjectType);
                        }
                        
                        // FormCustomization is used directly, whereas a null CustomizedView is
                        // handled by InitFromObjectView.
                        InitFromObjectView(createObjectAction.FormCustomization.CustomizedView);
                        InitFromPredefinedFields(createObjectAction.FormCustomization.PredefinedFields);
                        break;
                    case ActionType.Modify:
                        var modifyObjectAction = (ModifyObjectActionDto)action;
                        if (!string.IsNullOrEmpty(modifyObjectAction.ObjectType))
                        {
                            AddReadableObjectType(modifyObjectAction.ObjectType);
                        }

                        InitFromObjectView(modifyObjectAction.FormCustomization.CustomizedView);
                        InitFromPredefinedFields(modifyObjectAction.FormCustomization.PredefinedFields);
                        break;
                    case ActionType.Copy:
                        var copyObjectAction = (CopyObjectActionDto)action;
                        if (!string.IsNullOrEmpty(copyObjectAction.ObjectType))
                        {
                            AddReadableObjectType(copyObjectAction.ObjectType);
                        }

                        InitFromObjectView(copyObjectAction.FormCustomization.CustomizedView);
                        InitFromPredefinedFields(copyObjectAction.FormCustomization.PredefinedFields);
                        break;
                    case ActionType.View:
                        var viewObjectAction = (ViewObjectActionDto)action;
                        if (!string.IsNullOrEmpty(viewObjectAction.ObjectType))
                        {
                            AddReadableObjectType(viewObjectAction.ObjectType);
                        }

                        InitFromObjectView(viewObjectAction.ViewCustomization.CustomizedView);
                        break;
                }
            }
        }

        private void InitFromPredefinedFields(IEnumerable<PredefinedFieldDto> predefinedFields)
        {
            foreach (var field in predefinedFields)
            {
                // Predefined field names are added without an emptiness check.
                SchemaRestrictor.AddAllowedProperty(field.PropertyName);
            }
        }

        private void InitFromObjectView(DirectoryObjectViewDto view)
        {
            if (view == null)
            {
                return;
            }

            // The default, Azure and on-premises variants each contribute, and any of them may be
            // null.
            InitFromObjectViewSettings(view.Default);
            InitFromObjectViewSettings(view.Azure);
            InitFromObjectViewSettings(view.OnPrem);
        }

        private void InitFromObjectViewSettings(DirectoryObjectViewSettingsDto viewSettings)
        {
            // A view with no settings or no sections adds nothing.
            if (viewSettings is null || viewSettings.Sections.IsNullOrEmpty())
            {
                return;
            }

            foreach (var section in viewSettings.Sections)
            {
                // Only properties, child objects and Azure group settings sections contribute; all
                // other section types are ignored.
                switch (section.Type)
                {
                    case SectionType.Properties:
                        var propertiesSection = (DirectoryPropertiesSectionDto)section;
                        foreach (var item in propertiesSection.Items)
                        {
                            // Names with the "wkfield-" prefix are skipped as they are not schema
                            // properties, and so are empty names.
                            if (string.IsNullOrEmpty(item.Name)
                                || item.Name.StartsWith("wkfield-", StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }

                            SchemaRestrictor.AddAllowedProperty(item.Name);
                        }

                        break;
                    case SectionType.ChildObjects:
                        var childObjectsSection = (ChildObjectsSectionDto)section;
                        // Missing criteria settings are treated as not being in Specific mode.
                        var useSpecificObjectTypes = childObjectsSection.CriteriaSettings?.Mode == CriteriaSettingsMode.Specific;
                        var objectTypes = childObjectsSection.CriteriaSettings?.Specific?.ObjectTypes?.Select(settings => settings.Type).ToArray() ?? Array.Empty<string>();
                        // Child object types count only in Specific mode. For example, Specific
                        // mode listing user and group makes both readable, while any other mode
                        // adds nothing even when types are listed.
                        if (!useSpecificObjectTypes
                            || objectTypes.IsNullOrEmpty())
                        {
                            break;
                        }

                        foreach (var objectType in objectTypes)
                        {
                            AddReadableObjectType(objectType);
                        }

                        break;
                    case SectionType.AzureGroupSettings:
                        var azureGroupSettings = (AzureGroupSettingsSectionDto)section;
                        var showAllowToEmailThisGroup = false;
                        var showSendCopiesOfChatsAndEvents = false;
                        var showHideGlobalAddressList = false;
                        var showPrivacy = false;

                        // Each flag is ORed across all group settings, so one true value is enough
                        // and a null value leaves the flag unchanged. For example, Privacy values
                        // of false, null and true give showPrivacy true, which allows
                        // "visibility".
                        foreach (var settings in azureGroupSettings.GroupSettings)
                        {
                            if (settings.AllowToEmailThisGroup.HasValue)
                            {
                                showAllowToEmailThisGroup |= settings.AllowToEmailThisGroup.Value;
                            }

                            if (settings.SendCopiesOfChatsAndEvents.HasValue)
                            {
                                showSendCopiesOfChatsAndEvents |= settings.SendCopiesOfChatsAndEvents.Value;
                            }

                            if (settings.HideGlobalAddressList.HasValue)
                            {
                                showHideGlobalAddressList |= settings.HideGlobalAddressList.Value;
                            }

                            if (settings.Privacy.HasValue)
                            {
                                showPrivacy |= settings.Privacy.Value;
                            }
                        }

                        // The group type property is allowed whenever this section exists, even if
                        // it has no group settings.
                        SchemaRestrictor.AddAllowedProperty("adm-AzureGroupType");
                        if (showAllowToEmailThisGroup)
                        {
                            SchemaRestrictor.AddAllowedProperty("allowExternalSenders");
                        }

                        if (showSendCopiesOfChatsAndEvents)
                        {
                            SchemaRestrictor.AddAllowedProperty("autoSubscribeNewMembers");
                        }

                        if (showHideGlobalAddressList)
                        {
                            SchemaRestrictor.AddAllowedProperty("hideFromOutlookClients");
                        }

                        if (showPrivacy)
                        {
                            SchemaRestrictor.AddAllowedProperty("visibility");
                        }
                        break;
                }
            }
        }

        private void InitFromSearchObjectType(IEnumerable<SearchObjectTypeDto> objectTypes)
        {
            // A null list adds nothing.
            if (objectTypes is null)
            {
                return;
            }

            foreach (var searchObjectType in objectTypes)
            {
                foreach (var objectType in searchObjectType.ObjectTypes)
                {
                    // Empty type names are skipped, but each entry's ObjectTypes collection is
                    // iterated without a null check.
                    if (string.IsNullOrEmpty(objectType))
                    {
                        continue;
                    }

                    AddReadableObjectType(objectType);
                }
            }
        }
    }
}
