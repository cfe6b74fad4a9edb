/*
 * Collects, from a web interface configuration, the directory properties and object types that the
 * configurator's operations may read. It fills AllowedProperties and calls AddReadableObjectType,
 * both inherited from ConfiguratorBaseAppOperationsSettings. The constructor first adds the
 * sign-in, display name and user image properties, then walks each configuration section through
 * an InitFrom helper. Forms, views and action customizations all end in the shared
 * InitFromObjectView and InitFromObjectViewSettings. Every helper only adds entries and never
 * removes them.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;

namespace Daldalio.Adaxes.Web.Configurator.Configuration.Settings;

/// <summary>
/// Custom application operations optimization settings for webui-type configuration
/// </summary>
internal class WebUITypeAppOperationsSettings : ConfiguratorBaseAppOperationsSettings
{
    public WebUITypeAppOperationsSettings(WebInterfaceConfiguration configuration)
    {
        // Username properties are added only when the list has entries, while display name
        // properties on the next line are added unconditionally.
        if (!configuration.SignInUsernameSettings.UsernameProperties.IsNullOrEmpty())
        {
            AllowedProperties.Add(configuration.SignInUsernameSettings.UsernameProperties);
        }

        AllowedProperties.Add(configuration.AdvancedParameters.DisplayNameProperties);

        if (!string.IsNullOrEmpty(configuration.UserImages.CustomProperty))
        {
            // The null-forgiving operator is safe here only because of the emptiness check just
            // above.
            AllowedProperties.Add(configuration.UserImages.CustomProperty!);
        }

        InitFromGridColumns(configuration.Columns);
        InitFromBrowsingFilterOptions(configuration.BrowsingFilter);
        InitFromFormsAnViews(configuration.FormsAndViews);
        InitFromOperations(configuration.Operations);
        InitFromActionsSettings(configuration.Actions);
        InitFromSearchSettings(configuration.Search);
        InitFromMouseoverPopupSettings(configuration.MouseoverPopups);

        // adm-BusinessUnit is made readable regardless of what the configuration contains.
        AddReadableObjectType("adm-BusinessUnit");
    }

    private void InitFromGridColumns(BrowsingColumnsSettingsDto columnsSettings)
    {
        foreach (string colId in columnsSettings.AvailableColumns)
        {
            // Columns that VirtualColumns reports as virtual are skipped because they are not
            // added as properties, and empty ids are skipped too.
            if (!VirtualColumns.Instance.IsVirtualColumn(colId) && !string.IsNullOrEmpty(colId))
            {
                AllowedProperties.Add(colId);
            }
        }
    }

    private void InitFromBrowsingFilterOptions(BrowsingFilterSettingsDto browsingFilterOptions)
    {
        foreach (BrowsingObjectTypeSettingsDto objectType in browsingFilterOptions.ObjectTypes)
        {
            if (!string.IsNullOrEmpty(objectType.ObjectType))
            {
                AddReadableObjectType(objectType.ObjectType);
            }
        }
    }

    private void InitFromFormsAnViews(FormsAndViewsSettingsDto settings)
    {
        foreach (ObjectTypeConfigurationDto objectType in settings.ObjectTypes)
        {
            // An object type with an empty name is skipped entirely, including its view and its
            // three forms. Null forms are tolerated by InitFromObjectView.
            if (!string.IsNullOrEmpty(objectType.ObjectType))
            {
                AddReadableObjectType(objectType.ObjectType);
                InitFromObjectView(objectType.ObjectView);
                InitFromObjectView(objectType.CreateForm);
                InitFromObjectView(objectType.ModifyForm);
                InitFromObjectView(objectType.RenameForm);
            }
        }
    }

    /// <summary>
    /// Standard operations and custom commands contribute only the object types of their per-type
    /// customizations. Unlike the other helpers, empty type names are not filtered here.
    /// </summary>
    private void InitFromOperations(OperationsSettingsDto settings)
    {
        foreach (OperationDtoBase operation in settings.Operations)
        {
            InitFromObjectTypeCustomizations(operation.ObjectTypeCustomizations);
        }

        foreach (CustomCommandOperationDto operation in settings.CustomCommands.Items)
        {
            InitFromObjectTypeCustomizations(operation.ObjectTypeCustomizations);
        }
    }

    private void InitFromObjectTypeCustomizations(IEnumerable<OperationObjectTypeCustomizationDto> objectTypeCustomizations)
    {
        foreach (OperationObjectTypeCustomizationDto objectTypeCustomization in objectTypeCustomizations)
        {
            AddReadableObjectType(objectTypeCustomization.ObjectType);
        }
    }

    private void InitFromActionsSettings(ActionsSettingsDto actionsSettings)
    {
        // Ungrouped actions come first, then each group's actions, all through the same
        // InitFromActions path.
        InitFromActions(actionsSettings.Actions);
        foreach (ActionGroupDto group in actionsSettings.Groups)
        {
            InitFromActions(group.Actions);
        }
    }

    private void InitFromSearchSettings(SearchSettingsDto searchSettings)
    {
        // The advanced search property list is added whole, and the advanced and quick search
        // object types both become readable.
        AllowedProperties.Add(searchSettings.AdvancedSearchProperties);
        InitFromSearchObjectType(searchSettings.AdvancedSearchObjectTypes);
        InitFromSearchObjectType(searchSettings.QuickSearchObjectTypes);
    }

    private void InitFromMouseoverPopupSettings(MouseoverPopupSettingsDto popupSettings)
    {
        // The global switch wins, so when it is off no popup properties are added even for object
        // types whose own setting is enabled.
        if (!popupSettings.Enabled)
        {
            // all MP are disabled
            return;
        }

        foreach (MouseoverPopupObjectTypeSettingsDto objectSettings in popupSettings.Settings)
        {
            // A per-type entry contributes only when it is enabled and has a properties list.
            if (objectSettings.Enabled && objectSettings.Properties != null)
            {
                AllowedProperties.Add(objectSettings.Properties);
            }
        }
    }

    private void InitFromActions(IEnumerable<ActionDtoBase> actions)
    {
        foreach (ActionDtoBase action in actions)
        {
            // Only Create, Modify, Copy and View actions contribute, and any other type adds
            // nothing. Each cast relies on Type matching the concrete DTO class.
            switch (action.Type)
            {
                case ActionType.Create:
                    {
                        var createActionSettings = (CreateObjectActionDto)action;
                        if (!string.IsNullOrEmpty(createActionSettings.ObjectType))
                        {
                            AddReadableObjectType(createActionSettings.ObjectType);
                        }

                        InitFromObjectView(createActionSettings.FormCustomization.CustomizedView);
                        InitFromPredefinedFields(createActionSettings.FormCustomization.PredefinedFields);
                    }

                    break;
                case ActionType.Modify:
                    {
                        var modifyActionSettings = (ModifyObjectActionDto)action;
                        if (!string.IsNullOrEmpty(modifyActionSettings.ObjectType))
                        {
                            AddReadableObjectType(modifyActionSettings.ObjectType);
                        }

                        InitFromObjectView(modifyActionSettings.FormCustomization.CustomizedView);
                        InitFromPredefinedFields(modifyActionSettings.FormCustomization.PredefinedFields);
                    }

                    break;
                case ActionType.Copy:
                    {
                        var copyActionSettings = (CopyObjectActionDto)action;
                        if (!string.IsNullOrEmpty(copyActionSettings.ObjectType))
                        {
                            AddReadableObjectType(copyActionSettings.ObjectType);
                        }

                        InitFromObjectView(copyActionSettings.FormCustomization.CustomizedView);
                        InitFromPredefinedFields(copyActionSettings.FormCustomization.PredefinedFields);
                    }

                    break;
                case ActionType.View:
                    {
                        var viewActionSettings = (ViewObjectActionDto)action;
                        if (!string.IsNullOrEmpty(viewActionSettings.ObjectType))
                        {
                            AddReadableObjectType(viewActionSettings.ObjectType);
                        }

                        // View actions have a view customization but no predefined fields, so only
                        // the view is scanned.
                        InitFromObjectView(viewActionSettings.ViewCustomization.CustomizedView);
                    }

                    break;
            }
        }
    }
    private void InitFromPredefinedFields(IEnumerable<PredefinedFieldDto> predefinedFields)
    {
        foreach (PredefinedFieldDto predefinedField in predefinedFields)
        {
            // Every predefined field adds its PropertyName as given, without an empty check.
            AllowedProperties.Add(predefinedField.PropertyName);
        }
    }

    private void InitFromObjectView(DirectoryObjectViewDto? view)
    {
        if (view == null)
        {
            return;
        }

        // The default, Azure and on-premises variants are all scanned. The null-forgiving
        // operators only silence warnings, since nulls are handled in InitFromObjectViewSettings.
        InitFromObjectViewSettings(view.Default!);
        InitFromObjectViewSettings(view.Azure!);
        InitFromObjectViewSettings(view.OnPrem!);
    }

    private void InitFromObjectViewSettings(DirectoryObjectViewSettingsDto? viewSettings)
    {
        // A missing view or one with no sections contributes nothing.
        if (viewSettings == null || viewSettings.Sections.IsNullOrEmpty())
        {
            return;
        }

        foreach (DirectoryObjectViewSectionDtoBase section in viewSettings.Sections!)
        {
            switch (section.Type)
            {
                case SectionType.Properties:
                    {
                        var settings = (DirectoryPropertiesSectionDto)section;
                        foreach (DirectoryPropertiesSectionItemDto item in settings.Items)
                        {
                            // Items prefixed "wkfield-" (case-insensitive) are not added as
                            // directory properties. The empty check runs before StartsWith,
                            // so a null Name is skipped.
                            if (!string.IsNullOrEmpty(item.Name)
                                && !item.Name.StartsWith("wkfield-", StringComparison.OrdinalIgnoreCase))
                            {
                                AllowedProperties.Add(item.Name);
                            }
                        }
                    }

                    break;
                case SectionType.ChildObjects:
                    {
                        var settings = (ChildObjectsSectionDto)section;
                        // Child object types are read only when the criteria mode is Specific and
                        // at least one type is listed. For example, Specific with user and group
                        // makes both readable, while any other mode adds none.
                        bool specificObjectTypesOnly = settings.CriteriaSettings?.Mode == CriteriaSettingsMode.Specific;
                        string[] objectTypes = settings.CriteriaSettings?.Specific?.ObjectTypes?.Select(settings => settings.Type).ToArray()
                            ?? [];

                        if (!specificObjectTypesOnly || objectTypes.IsNullOrEmpty())
                        {
                            break;
                        }

                        foreach (string? objectType in objectTypes)
                        {
                            AddReadableObjectType(objectType);
                        }
                    }

                    break;
                case SectionType.AzureGroupSettings:
                    {
                        var settings = (AzureGroupSettingsSectionDto)section;

                        // Each flag becomes true if any group settings entry has the matching
                        // option set to true. Null and false leave it unchanged, so entries with
                        // Privacy null and Privacy true still add visibility.
                        bool needAllowExternalSenders = false;
                        bool needAutoSubscribeNewMembers = false;
                        bool needHideFromOutlookClients = false;
                        bool needVisibility = false;

                        foreach (AzureGroupSettingsDto contextSettings in settings.GroupSettings)
                        {
                            if (contextSettings.AllowToEmailThisGroup.HasValue)
                            {
                                needAllowExternalSenders |= contextSettings.AllowToEmailThisGroup.Value;
                            }

                            if (contextSettings.SendCopiesOfChatsAndEvents.HasValue)
                            {
                                needAutoSubscribeNewMembers |= contextSettings.SendCopiesOfChatsAndEvents.Value;
                            }

                            if (contextSettings.HideGlobalAddressList.HasValue)
                            {
                                needHideFromOutlookClients |= contextSettings.HideGlobalAddressList.Value;
                            }

                            if (contextSettings.Privacy.HasValue)
                            {
                                needVisibility |= contextSettings.Privacy.Value;
                            }
                        }

                        // The group type property is added for every Azure group settings section,
                        // whatever its entries say.
                        AllowedProperties.Add("adm-AzureGroupType");
                        if (needAllowExternalSenders)
                        {
                            AllowedProperties.Add("allowExternalSenders");
                        }

                        if (needAutoSubscribeNewMembers)
                        {
                            AllowedProperties.Add("autoSubscribeNewMembers");
                        }

                        if (needHideFromOutlookClients)
                        {
                            AllowedProperties.Add("hideFromOutlookClients");
                        }

                        if (needVisibility)
                        {
                            AllowedProperties.Add("visibility");
                        }
                    }

                    break;
                // Other section types contribute no properties or object types.
                default: break;
            }
        }
    }

    private void InitFromSearchObjectType(IEnumerable<SearchObjectTypeDto>? objectTypes)
    {
        // A null collection is tolerated. Each item may list several object types, and empty names
        // among them are skipped.
        if (objectTypes == null)
        {
            return;
        }

        foreach (SearchObjectTypeDto item in objectTypes)
        {
            foreach (string objectType in item.ObjectTypes)
            {
                if (!string.IsNullOrEmpty(objectType))
                {
                    AddReadableObjectType(objectType);
                }
            }
        }
    }
}
