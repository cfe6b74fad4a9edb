/*
 * Turns a web interface configuration into the permission model the web app enforces. The model
 * covers readable properties, readable object types, per-type property modification and which
 * operations are allowed. The constructor walks the configuration's sections in a fixed sequence:
 * grid columns, browsing filter, forms and views, operations, actions, optional search and
 * mouseover popups, then component flags. Every step feeds the same inherited collections and
 * operation objects (AllowedProperties, ReadableObjectTypes, Create, Modify, Copy and the rest),
 * and no step removes anything. The protected overrides refine the base class's per-operation
 * hooks, and the private helpers parse view sections, action DTOs and target object criteria into
 * those collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Microsoft365;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Settings;

namespace Daldalio.Adaxes.Web.App.Configuration.Settings;

/// <summary>
/// Adds nothing public beyond the constructor. All results live in members inherited from
/// HostAppOperationsSettings, which the constructor fills before the instance is handed out.
/// </summary>
public class WebUITypeAppOperationsSettings : HostAppOperationsSettings
{
    /// <summary>
    /// Only the configuration itself is null-checked. The nested sections it reads (Columns,
    /// BrowsingFilter, FormsAndViews, Operations, Actions, MouseoverPopups, Components, UserImages)
    /// are dereferenced directly and must be present.
    /// </summary>
    public WebUITypeAppOperationsSettings(WebInterfaceConfiguration configuration)
    {
        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        //This attributes should be available even if column is not defined/not allowed in configuration
        AllowedProperties.Add("cn");
        AllowedProperties.Add("ou");
        AllowedProperties.Add("displayName");
        AllowedProperties.Add("description");
        AllowedProperties.Add("whenCreated");

        // Grid columns come first, so every browsable column is readable before views and actions
        // add their own properties.
        InitFromGridColumns(configuration.Columns);
        InitFromBrowsingFilterOptions(configuration.BrowsingFilter);
        InitFromFormsAnViews(configuration.FormsAndViews);
        // The whole configuration is passed along because the operation overrides below look up
        // FormsAndViews.ObjectTypes to find the forms of each object type.
        InitFromOperations(configuration.Operations, configuration);
        // Actions need FormsAndViews and Operations as fallbacks. A Modify action without its own
        // form uses the object type's modify form, and a ConvertMailbox action without its own
        // settings uses the ConvertMailbox operation's settings.
        InitFromActionsSettings(configuration.Actions, configuration.FormsAndViews, configuration.Operations);
        // When search is disabled, advanced search properties and search object types are never
        // registered.
        if (configuration.SearchEnabled)
        {
            InitFromSearchSettings(configuration.Search);
        }

        InitFromMouseoverPopupSettings(configuration.MouseoverPopups);

        // These flags are copied as-is from the configuration. ApprovalsEnabled must be assigned
        // before the check below reads it.
        PasswordSelfServiceEnabled = configuration.Components.PasswordSelfServiceEnabled;
        ReportsEnabled = configuration.ReportsEnabled;
        BasketEnabled = configuration.Components.BasketEnabled;
        FavoritesEnabled = configuration.Components.FavoritesEnabled;
        ApprovalsEnabled = configuration.Components.ApprovalsEnabled;
        //Approval requests can be rendered as tree nodes for approvers
        if (ApprovalsEnabled)
        {
            AddReadableObjectType("adm-ApprovalRequest");
            AddReadableObjectType("adm-ApprovalRequestContainer");
        }
        ServiceNotificationsEnabled = configuration.Components.ServiceNotificationsEnabled;
        // Report permissions are delegated to a separate restrictor built from the reports and
        // home page settings.
        ReportsSettings = new ConfigurationRestrictorReportsSettings(configuration.ReportsEnabled, configuration.Reports,
            configuration.HomePageEnabled, configuration.HomePageCharts, configuration.HomePageContent);

        //Containers and MD can be rendered as tree nodes
        ReadableObjectTypes.Add("adm-ManagedDomain");
        ReadableObjectTypes.Add("adm-BuiltinObjectContainer");
        ReadableObjectTypes.Add("adm-ScheduledTask");
        ReadableObjectTypes.Add("adm-ReportScheduledTask");
        ReadableObjectTypes.Add("organizationalUnit");
        ReadableObjectTypes.Add("container");

        // GetValueOrDefault treats a null CustomPropertyEnabled as false, so UserImageProperty
        // keeps its inherited value unless the custom property is explicitly enabled.
        if (configuration.UserImages.CustomPropertyEnabled.GetValueOrDefault())
        {
            UserImageProperty = configuration.UserImages.CustomProperty;
        }
    }

    /// <summary>
    /// Besides the null checks, the operation argument is not read. Copy is allowed, and every
    /// object type that has a forms-and-views entry becomes creatable, with no per-type
    /// restriction.
    /// </summary>
    protected override void InitFromCopyOperation(OperationDtoBase operation,
        WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        Copy.SetIsAllowed();
        //get all allowed schema classes from views
        foreach (var objectTypeConfig in configuration.FormsAndViews.ObjectTypes)
        {
            Create.AddAllowedType(objectTypeConfig.ObjectType);
        }
    }

    /// <summary>
    /// Chooses between two sources of creatable types. For example, with views for user and group
    /// and AllowSpecificTypesOnly false, both become creatable. With AllowSpecificTypesOnly true
    /// and SpecificObjectTypes ["user"], only user does, whatever views exist.
    /// </summary>
    protected override void InitFromCreateOperation(CreateOperationDto operation,
        WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        if (operation.AllowSpecificTypesOnly == false)
        {
            //get all allowed schema classes from views
            foreach (var objectTypeConfig in configuration.FormsAndViews.ObjectTypes)
            {
                Create.AddAllowedType(objectTypeConfig.ObjectType);
            }
        }
        else
        {
            foreach (var objectType in operation.SpecificObjectTypes)
            {
                Create.AddAllowedType(objectType);
            }
        }
    }

    /// <summary>
    /// Handles two kinds of customization. Object-type customizations grant modify rights only for
    /// the listed visible types. Grid customizations grant them for every configured type as soon
    /// as any one of them is visible.
    /// </summary>
    protected override void InitFromModifyOperation(OperationDtoBase operation,
        WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        InitModifyView(operation.ObjectTypeCustomizations, configuration.FormsAndViews.ObjectTypes);
        InitModifyView(operation.GridViewCustomizations, configuration.FormsAndViews.ObjectTypes);
    }

    /// <summary>
    /// Each recipient-type entry is merged into both the read and write Exchange permissions, with
    /// no Enabled or Editable test at this level. The custom attribute properties are added
    /// whenever the entry's general settings enable them.
    /// </summary>
    protected override void InitFromEditExchangePropertiesConfiguration(EditExchangePropertiesOperationDto operation, WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        foreach (var settings in operation.RecipientTypeSettings)
        {
            ExchangeProperties.MergeAllowRead(settings.ExchangePropertiesSettings);
            ExchangeProperties.MergeAllowWrite(settings.ExchangePropertiesSettings);

            AddExchangeCustomAttributesToSchema(settings.ExchangePropertiesSettings);
        }
    }

    /// <summary>
    /// Rename permissions are derived entirely from the visible object-type customizations (see
    /// InitRenameView).
    /// </summary>
    protected override void InitFromRenameOperation(OperationDtoBase operation,
        WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        InitRenameView(operation.ObjectTypeCustomizations, configuration.FormsAndViews.ObjectTypes);
    }

    /// <summary>
    /// Mailbox creation also unlocks mailbox deletion. The base handling runs first, then the
    /// paired operation is allowed.
    /// </summary>
    protected override void InitFromCreateMailboxOperation(OperationDtoBase operation,
        WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        base.InitFromCreateMailboxOperation(operation, configuration);
        DeleteMailbox.SetIsAllowed();
    }

    /// <summary>
    /// Allowing delete also allows restoring deleted objects.
    /// </summary>
    protected override void InitFromDeleteOperation(OperationDtoBase operation,
        WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        base.InitFromDeleteOperation(operation, configuration);
        RestoreDeletedObjects.SetIsAllowed();
    }

    /// <summary>
    /// Enable and disable account are paired: allowing either operation allows the other too.
    /// </summary>
    protected override void InitFromEnableAccountOperation(OperationDtoBase operation,
        WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        base.InitFromEnableAccountOperation(operation, configuration);
        DisableAccount.SetIsAllowed();
    }

    protected override void InitFromDisableAccountOperation(OperationDtoBase operation,
        WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        base.InitFromDisableAccountOperation(operation, configuration);
        EnableAccount.SetIsAllowed();
    }

    /// <summary>
    /// Allowing email address enabling also allows deleting email addresses.
    /// </summary>
    protected override void InitFromEnableEmailAddressOperation(
        OperationDtoBase operation, WebInterfaceConfiguration configuration)
    {
        if (operation == null)
        {
            throw new ArgumentNullException(nameof(operation));
        }

        if (configuration == null)
        {
            throw new ArgumentNullException(nameof(configuration));
        }

        base.InitFromEnableEmailAddressOperation(operation, configuration);
        DeleteEmailAddress.SetIsAllowed();
    }

    #region Private methods

    /// <summary>
    /// A null AvailableColumns list adds nothing. Virtual columns are skipped because they are not
    /// directory properties (see the comment below).
    /// </summary>
    private void InitFromGridColumns(BrowsingColumnsSettingsDto columnsSettings)
    {
        if (columnsSettings.AvailableColumns != null)
        {
            foreach (var column in columnsSettings.AvailableColumns)
            {
                //webui script is responsible for handling virtual columns
                if (VirtualColumns.Instance.IsVirtualColumn(column))
                {
                    continue;
                }

                AllowedProperties.Add(column);
            }
        }
    }

    /// <summary>
    /// Every object type offered by the browsing filter becomes readable, so its objects can be
    /// listed in the tree.
    /// </summary>
    private void InitFromBrowsingFilterOptions(BrowsingFilterSettingsDto browsingFilterOptions)
    {
        if (browsingFilterOptions.ObjectTypes != null)
        {
            foreach (var objectType in browsingFilterOptions.ObjectTypes)
            {
                AddReadableObjectType(objectType.ObjectType);
            }
        }
    }

    /// <summary>
    /// Registers each configured object type as readable, then scans its four views. Only the
    /// details view can grant modification (through editable sections). The create, modify and
    /// rename forms handled here contribute readable properties and picker object types only.
    /// Modify rights from those forms come later, through operations and actions.
    /// </summary>
    private void InitFromFormsAnViews(FormsAndViewsSettingsDto settings)
    {
        foreach (var objectType in settings.ObjectTypes)
        {
            // Entries with no object type are skipped entirely, including their views.
            if (string.IsNullOrEmpty(objectType.ObjectType))
            {
                continue;
            }

            var objectClass = objectType.ObjectType;
            //My account configuration
            if (objectClass.Equals("adm-WebUIMyAccount", StringComparison.OrdinalIgnoreCase))
            {
                objectClass = "user";
            }

            AddReadableObjectType(objectClass);

            InitFromDetailsView(objectType.ObjectView, objectClass);
            InitFromCreateView(objectType.CreateForm);
            // The modify and rename forms are required here: InitObjectView dereferences Default,
            // Azure and OnPrem on them.
            InitObjectView(objectType.ModifyForm);
            InitObjectView(objectType.RenameForm);
        }
    }

    /// <summary>
    /// Default, Azure and OnPrem variants are scanned alike. A null variant or one with no sections
    /// is ignored by InitObjectViewSettings.
    /// </summary>
    private void InitObjectView(DirectoryObjectViewDto objectView)
    {
        InitObjectViewSettings(objectView.Default);
        InitObjectViewSettings(objectView.Azure);
        InitObjectViewSettings(objectView.OnPrem);
    }

    /// <summary>
    /// Reads only three section types and ignores the rest. For Properties sections it registers
    /// only the object types selectable in DN picker items, not the property names. Azure group
    /// settings and Microsoft 365 sections add their derived readable properties.
    /// </summary>
    private void InitObjectViewSettings(DirectoryObjectViewSettingsDto viewSettings)
    {
        if (viewSettings == null || viewSettings.Sections.IsNullOrEmpty())
        {
            return;
        }

        foreach (var section in viewSettings.Sections)
        {
            switch (section.Type)
            {
                case SectionType.Properties:
                {
                    var properties = (DirectoryPropertiesSectionDto) section;
                    InitPropertyObjectTypes(properties.Items);
                    break;
                }
                case SectionType.AzureGroupSettings:
                {
                    var groupSettingsSection = (AzureGroupSettingsSectionDto) section;
                    var readableProperties = GetSettingsSectionReadableProperties(groupSettingsSection);
                    AllowedProperties.Add(readableProperties);
                    break;
                }
                case SectionType.M365Properties:
                {
                    var m365PropsSection = (M365PropertiesSectionDto) section;
                    var readableProperties = GetSettingsSectionReadableProperties(m365PropsSection.Parameters);
                    AllowedProperties.Add(readableProperties);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Only items whose parameters are of DirectoryObject or ManagedBy type are considered, and
    /// their parameters are cast to the DN parameter DTO. Each enabled entry of the Specific
    /// criteria becomes a readable object type, so the picker can display objects of that class.
    /// </summary>
    private void InitPropertyObjectTypes(IEnumerable<DirectoryPropertiesSectionItemDto> items)
    {
        foreach (var sectionItem in items)
        {
            if (sectionItem.Parameters == null)
            {
                continue;
            }

            var itemType = sectionItem.Parameters.Type;
            if (itemType != PropertiesSectionItemType.DirectoryObject &&
                itemType != PropertiesSectionItemType.ManagedBy)
            {
                continue;
            }

            var param = (DirectoryPropertiesSectionItemDnParamsDto) sectionItem.Parameters;
            // The null-conditional chain yields null when any link is missing, and null > 0 is
            // false, so missing criteria simply add nothing.
            if (param?.CriteriaSettings?.Specific?.ObjectTypes?.Length > 0)
            {
                foreach (var settings in param.CriteriaSettings.Specific.ObjectTypes)
                {
                    if (settings.Enabled)
                    {
                        AddReadableObjectType(settings.Type);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps a form field name to every directory property it reads or writes. Keys compare
    /// case-insensitively. For example, a "c" field expands to c, co and countryCode, and
    /// "userAccountControl" expands to itself plus adm-CanNotChangePassword and pwdLastSet.
    /// </summary>
    private static Dictionary<string, string[]> CreateFieldRelatedProperties()
    {
        var map = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        map.Add("userAccountControl", new[]
        {
            "userAccountControl", "adm-CanNotChangePassword", "pwdLastSet"
        });
        map.Add("c", new[]
            {"c", "co", "countryCode"});
        map.Add("adm-ManagedByList", new[]
        {
            "managedBy", "adm-ManagerCanUpdateMembershipViaNativeTools",
            "adm-ManagedByList"
        });
        map.Add("wkfield-address", new[]
        {
            "streetAddress", "c", "co", "countryCode",
            "l", "st", "postalCode"
        });
        map.Add("wkfield-principalCanJoinComputer",
            new[] {"adm-UserOrGroupThatCanJoinComputerToDomain"});

        return map;
    }

    /// <summary>
    /// Built once per type, then only read by GetSectionProperties.
    /// </summary>
    private static readonly Dictionary<string, string[]> field2RelatedPropertiesMap = CreateFieldRelatedProperties();

    /// <summary>
    /// Pairs a single-valued phone or web page property with its multi-valued companion, for
    /// example "mobile" gives "otherMobile". The switch is case-sensitive, unlike the field map,
    /// and unknown names give null.
    /// </summary>
    private static string? GetSecondaryFieldName(string propertyName)
    {
        switch (propertyName)
        {
            case "mobile":
                return "otherMobile";
            case "telephoneNumber":
                return "otherTelephone";
            case "homePhone":
                return "otherHomePhone";
            case "pager":
                return "otherPager";
            case "facsimileTelephoneNumber":
                return "otherFacsimileTelephoneNumber";
            case "ipPhone":
                return "otherIpPhone";
            case "wWWHomePage":
                return "Url";
        }

        return null;
    }

    /// <summary>
    /// Top-level actions and the actions inside each group go through the same handler. Null lists
    /// at either level are skipped.
    /// </summary>
    private void InitFromActionsSettings(ActionsSettingsDto actionsSettings,
        FormsAndViewsSettingsDto formsAndViews, OperationsSettingsDto operationsSettings)
    {
        if (actionsSettings.Actions != null)
        {
            InitFromActions(actionsSettings.Actions, formsAndViews, operationsSettings);
        }

        if (actionsSettings.Groups != null)
        {
            //groups
            foreach (var group in actionsSettings.Groups)
            {
                if (group.Actions != null)
                {
                    InitFromActions(group.Actions, formsAndViews, operationsSettings);
                }
            }
        }
    }

    /// <summary>
    /// AdvancedSearchProperties is iterated without a null check, so it must be present when search
    /// is enabled. The object type lists may be null (see InitFromSearchObjectType).
    /// </summary>
    private void InitFromSearchSettings(SearchSettingsDto searchSettings)
    {
        foreach (string property in searchSettings.AdvancedSearchProperties)
        {
            AllowedProperties.Add(property);
        }

        InitFromSearchObjectType(searchSettings.AdvancedSearchObjectTypes);
        InitFromSearchObjectType(searchSettings.QuickSearchObjectTypes);
    }

    /// <summary>
    /// Popups add properties only when the feature is on and the individual popup setting is
    /// enabled. A null property list is skipped.
    /// </summary>
    private void InitFromMouseoverPopupSettings(MouseoverPopupSettingsDto popupSettings)
    {
        if (!popupSettings.Enabled)
        {
            return;
        }

        foreach (var settings in popupSettings.Settings)
        {
            if (settings.Enabled)
            {
                if (settings.Properties != null)
                {
                    AllowedProperties.Add(settings.Properties);
                }
            }
        }
    }

    /// <summary>
    /// A null list is treated as empty. Hidden entries are skipped. Each visible entry can
    /// contribute several object types.
    /// </summary>
    private void InitFromSearchObjectType(IEnumerable<SearchObjectTypeDto> searchObjectTypes)
    {
        foreach (var objectType in searchObjectTypes ?? Array.Empty<SearchObjectTypeDto>())
        {
            if (objectType.Visible)
            {
                foreach (var o in objectType.ObjectTypes)
                {
                    AddReadableObjectType(o);
                }
            }
        }
    }

    /// <summary>
    /// Disabled actions are ignored. Each enabled action casts its DTO to the concrete type that
    /// matches its Type, so a mismatched DTO throws InvalidCastException. It then allows the
    /// matching operations and registers readable object types. Action types not listed in the
    /// switch add nothing.
    /// </summary>
    private void InitFromActions(IEnumerable<ActionDtoBase> actions, FormsAndViewsSettingsDto formsAndViews,
        OperationsSettingsDto operationsSettings)
    {
        foreach (var actionDto in actions)
        {
            if (!actionDto.Enabled)
            {
                continue;
            }

            switch (actionDto.Type)
            {
                case ActionType.Create:
                {
                    var action = (CreateObjectActionDto) actionDto;
                    AddReadableObjectType(action.ObjectType);
                    // Unlike the Create operation, a Create action allows exactly one object type.
                    Create.AddAllowedType(action.ObjectType);
                    foreach (var field in action.FormCustomization.PredefinedFields)
                    {
                        AllowedProperties.Add(field.PropertyName);
                    }

                    // Without an override, the action adds no form properties here. The default
                    // create form was already scanned when the forms and views were processed.
                    if (action.FormCustomization.OverrideDefaults)
                    {
                        // Create forms use the create path, which only makes properties readable.
                        InitFromCreateView(action.FormCustomization.CustomizedView);
                    }

                    break;
                }
                case ActionType.Modify:
                {
                    var action = (ModifyObjectActionDto) actionDto;
                    AddReadableObjectType(action.ObjectType);
                    // Modify rights come either from the action's customized form or, failing
                    // that, from the object type's configured modify form. GetObjectTypeConfig
                    // maps My Account to the user entry.
                    if (action.FormCustomization.OverrideDefaults)
                    {
                        InitFromModifyView(action.FormCustomization.CustomizedView, action.ObjectType);
                    }
                    else
                    {
                        var objectTypeConfigurationDto =
                            GetObjectTypeConfig(action.ObjectType, formsAndViews.ObjectTypes);

                        if (objectTypeConfigurationDto?.ModifyForm != null)
                        {
                            InitFromModifyView(objectTypeConfigurationDto.ModifyForm, objectTypeConfigurationDto.ObjectType);
                        }
                    }

                    // Predefined fields become both readable and modifiable for the action's
                    // object type, one property at a time, even when the form does not show them.
                    foreach (var field in action.FormCustomization.PredefinedFields)
                    {
                        AllowedProperties.Add(field.PropertyName);
                        Modify.AllowPropertiesModification(action.ObjectType, new []{field.PropertyName});
                    }

                    break;
                }
                case ActionType.Copy:
                {
                    var action = (CopyObjectActionDto) actionDto;
                    AddReadableObjectType(action.ObjectType);
                    // Behaves like Create, plus the Copy operation.
                    Copy.SetIsAllowed();
                    Create.AddAllowedType(action.ObjectType);
                    if (action.FormCustomization.OverrideDefaults)
                    {
                        InitFromCreateView(action.FormCustomization.CustomizedView);
                    }

                    foreach (var field in action.FormCustomization.PredefinedFields)
                    {
                        AllowedProperties.Add(field.PropertyName);
                    }

                    break;
                }
                case ActionType.View:
                {
                    var action = (ViewObjectActionDto) actionDto;
                    AddReadableObjectType(action.ObjectType);
                    // Only a customized view adds anything beyond the readable object type. The
                    // default details view was already scanned from forms and views.
                    if (action.ViewCustomization.OverrideDefaults)
                    {
                        InitFromDetailsView(action.ViewCustomization.CustomizedView, action.ObjectType);
                    }

                    break;
                }
                case ActionType.ResetPassword:
                {
                    ResetPassword.SetIsAllowed();
                    AddReadableObjectType("user");
                    break;
                }
                case ActionType.ChangePassword:
                {
                    AddReadableObjectType("user");
                    ChangePassword.SetIsAllowed();
                    break;
                }
                // Enable and disable account actions both allow both operations. The target
                // criteria decide which object types become readable.
                case ActionType.EnableAccount:
                {
                    var action = (EnableAccountActionDto) actionDto;
                    InitFormTargetObjectSelection(action.ObjectSelection);
                    EnableAccount.SetIsAllowed();
                    DisableAccount.SetIsAllowed();
                    break;
                }
                case ActionType.DisableAccount:
                {
                    var action = (DisableAccountActionDto) actionDto;
                    InitFormTargetObjectSelection(action.ObjectSelection);
                    DisableAccount.SetIsAllowed();
                    EnableAccount.SetIsAllowed();
                    break;
                }
                case ActionType.UnlockAccount:
                {
                    UnlockAccount.SetIsAllowed();
                    AddReadableObjectType("user");
                    break;
                }
                case ActionType.Move:
                {
                    var action = (MoveObjectActionDto) actionDto;
                    InitFormTargetObjectSelection(action.ObjectSelection);
                    Move.SetIsAllowed();
                    break;
                }
                case ActionType.AddGroupMember:
                {
                    var action = (AddGroupMemberActionDto) actionDto;
                    AddReadableObjectType("group");
                    InitFormTargetObjectSelection(action.ObjectSelection);
                    AddMember.SetIsAllowed();
                    break;
                }
                case ActionType.RemoveGroupMember:
                {
                    var action = (RemoveGroupMemberActionDto) actionDto;
                    AddReadableObjectType("group");
                    InitFormTargetObjectSelection(action.ObjectSelection);
                    RemoveMember.SetIsAllowed();
                    break;
                }
                // Without a customized value, only groups become readable here. Add and remove
                // member are not allowed by this branch.
                case ActionType.ManageGroupMembers:
                {
                    var action = (ManageGroupMembersActionDto) actionDto;
                    AddReadableObjectType("group");
                    if (action.MemberManagementCustomization.OverrideDefaults)
                    {
                        InitFromManageGroupMembersSettings(action.MemberManagementCustomization.CustomizedValue);
                    }

                    break;
                }
                // Deleting is paired with restoring deleted objects, as in the Delete operation
                // override.
                case ActionType.Delete:
                {
                    var action = (DeleteObjectActionDto) actionDto;
                    InitFormTargetObjectSelection(action.ObjectSelection);
                    Delete.SetIsAllowed();
                    RestoreDeletedObjects.SetIsAllowed();
                    break;
                }
                case ActionType.CreateExchangeMailbox:
                {
                    AddReadableObjectType("user");
                    CreateMailbox.SetIsAllowed();
                    DeleteMailbox.SetIsAllowed();
                    break;
                }
                case ActionType.EditExchangeProperties:
                {
                    var action = (ModifyExchangePropertiesActionDto) actionDto;
                    InitFormTargetObjectSelection(action.ObjectSelection);
                    // Without an override, the action allows no Exchange properties by itself,
                    // only the readable target types.
                    if (action.ParametersCustomization.OverrideDefaults)
                    {
                        ExchangeProperties.MergeAllowRead(action.ParametersCustomization.CustomizedValue);
                        ExchangeProperties.MergeAllowWrite(action.ParametersCustomization.CustomizedValue);
                    }

                    break;
                }
                case ActionType.MoveExchangeMailbox:
                {
                    AddReadableObjectType("user");
                    MoveMailbox.SetIsAllowed();
                    break;
                }
                case ActionType.EditMicrosoft365Properties:
                {
                    var action = (ModifyM365PropertiesActionDto) actionDto;

                    InitFromModifyM365PropsAction(action);
                    break;
                }
                case ActionType.SendSms:
                {
                    var action = (SendSmsActionDto) actionDto;
                    InitFormTargetObjectSelection(action.ObjectSelection);
                    SendSms.SetIsAllowed();
                    break;
                }
                // Custom commands are allowed individually by id rather than by a single flag.
                case ActionType.CustomCommand:
                {
                    var action = (CustomCommandActionDto) actionDto;
                    ExecuteCustomCommand.AddAllowedCustomCommand(action.CustomCommandId);
                    InitFormTargetObjectSelection(action.ObjectSelection);
                    break;
                }
                case ActionType.RestoreDeletedObject:
                {
                    var action = (RestoreDeletedObjectActionDto) actionDto;
                    InitFormTargetObjectSelection(action.ObjectSelection);
                    RestoreDeletedObjects.SetIsAllowed();
                    break;
                }
                case ActionType.ConvertMailbox:
                {
                    var action = (ConvertMailboxActionDto) actionDto;
                    InitFormTargetObjectSelection(action.ObjectSelection);

                    // Without an override, GetOperation looks up the ConvertMailbox operation with
                    // First. This throws InvalidOperationException if the operations list has no
                    // such entry, and the cast requires that entry to be a
                    // ConvertMailboxOperationDto.
                    if (action.SettingsCustomization.OverrideDefaults)
                    {
                        InitFromConvertMailboxSettings(action.SettingsCustomization.CustomizedValue);
                    }
                    else
                    {
                        var operation =
                            (ConvertMailboxOperationDto) GetOperation(operationsSettings,
                                OperationType.ConvertMailbox);

                        InitFromConvertMailboxSettings(operation.Settings);
                    }

                    break;
                }
                case ActionType.ResetMfa:
                {
                    var action = (ResetMfaActionDto) actionDto;
                    InitFormTargetObjectSelection(action.ObjectSelection);
                    ResetMfa.SetIsAllowed();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Candidate targets are limited to user, adm-RoomMailbox and adm-EquipmentMailbox. For
    /// example, Specific criteria listing user and group yield only user, while Default mode yields
    /// all three. Each result becomes readable and gets Microsoft 365 property modification.
    /// </summary>
    private void InitFromModifyM365PropsAction(ModifyM365PropertiesActionDto action)
    {
        var possibleDestinationObjTypes = GuessObjectTypes(action.ObjectSelection,
            new[] {"user", "adm-RoomMailbox", "adm-EquipmentMailbox"});
        if (possibleDestinationObjTypes == null)
        {
            return;
        }

        foreach (var objectClass in possibleDestinationObjTypes)
        {
            AddReadableObjectType(objectClass);
            Modify.SetIsO365PropertiesModificationAllowed(objectClass);
        }

        // Customized parameters add only readable Microsoft 365 properties. The modify permission
        // was already granted per type above.
        if (action.ParametersCustomization != null && action.ParametersCustomization.OverrideDefaults &&
            action.ParametersCustomization.CustomizedValue != null)
        {
            AllowedProperties.Add(GetSettingsSectionReadableProperties(
                action.ParametersCustomization.CustomizedValue));
        }
    }

    /// <summary>
    /// Returns allTypes unchanged when there are no criteria or the mode is Default. Returns an
    /// empty array when Specific mode lists no types. Otherwise it returns the listed types,
    /// filtered by allTypes when one is given.
    /// </summary>
    private string[]? GuessObjectTypes(TargetObjectSelectionDto targetObjectSelection, string[]? allTypes = null)
    {
        if (targetObjectSelection.CriteriaSettings == null)
        {
            return allTypes;
        }

        if (targetObjectSelection.CriteriaSettings.Mode == CriteriaSettingsMode.Default)
        {
            return allTypes;
        }

        if (targetObjectSelection.CriteriaSettings.Specific?.ObjectTypes == null)
        {
            return Array.Empty<string>();
        }

        var ss = targetObjectSelection.CriteriaSettings.Specific.ObjectTypes;
        List<string> r = new List<string>(ss.Length);

        foreach (var settings in ss)
        {
            // Matching against allTypes ignores case, but the type is kept as spelled in the
            // criteria. A null allTypes keeps every listed type.
            if (allTypes == null || allTypes.Contains(settings.Type, StringComparer.OrdinalIgnoreCase))
            {
                r.Add(settings.Type);
            }
        }

        return r.ToArray();
    }

    /// <summary>
    /// Every caller in this file passes only the selection, so allAllowedTypes is null. Default
    /// mode then returns null and registers nothing, while Specific mode registers every listed
    /// type.
    /// </summary>
    private void InitFormTargetObjectSelection(TargetObjectSelectionDto targetObjectSelection, string[]? allAllowedTypes = null)
    {
        var possibleDestinationObjTypes = GuessObjectTypes(targetObjectSelection, allAllowedTypes);
        if (possibleDestinationObjTypes != null)
        {
            foreach (var objectClass in possibleDestinationObjTypes)
            {
                AddReadableObjectType(objectClass);
            }
        }
    }

    /// <summary>
    /// Hidden customizations are skipped. For each visible one, the matching object type's modify
    /// form, if any, grants modify rights.
    /// </summary>
    private void InitModifyView(
        IEnumerable<OperationObjectTypeCustomizationDto> objectTypesCustomizations,
        IEnumerable<ObjectTypeConfigurationDto> objectTypesConfig)
    {
        foreach (var objectTypeCustomization in objectTypesCustomizations)
        {
            if (objectTypeCustomization.DisplayMode == OperationDisplayMode.Hidden)
            {
                //object type customization is disabled
                continue;
            }

            // The customization's raw object type is used for the lookup, so a My Account
            // customization resolves to the user configuration through GetObjectTypeConfig's
            // fallback.
            var objectConfig = GetObjectTypeConfig(objectTypeCustomization.ObjectType, objectTypesConfig);
            if (objectConfig?.ModifyForm != null)
            {
                InitFromModifyView(objectConfig.ModifyForm, objectConfig.ObjectType);
            }
        }
    }

    /// <summary>
    /// Grid customizations are not matched to individual types. A single visible entry makes every
    /// configured modify form apply, while an empty or all-hidden list applies none.
    /// </summary>
    private void InitModifyView(IEnumerable<OperationGridViewCustomizationDto> gridCustomizations,
        IEnumerable<ObjectTypeConfigurationDto> objectTypesConfig)
    {
        bool shouldApplyCustomizations = false;
        foreach (var gridCustomization in gridCustomizations)
        {
            if (gridCustomization.DisplayMode != OperationDisplayMode.Hidden)
            {
                shouldApplyCustomizations = true;
                break;
            }
        }

        if (shouldApplyCustomizations)
        {
            foreach (var objectConfig in objectTypesConfig)
            {
                if (objectConfig.ModifyForm != null)
                {
                    InitFromModifyView(objectConfig.ModifyForm, objectConfig.ObjectType);
                }
            }
        }
    }

    /// <summary>
    /// For each visible type, "name" becomes readable and modifiable. A rename form is scanned only
    /// when its Default variant has sections, and it then grants modify rights like a modify form.
    /// </summary>
    private void InitRenameView(IEnumerable<OperationObjectTypeCustomizationDto> objectTypesCustomizations,
        IEnumerable<ObjectTypeConfigurationDto> objectTypesConfig)
    {
        foreach (var objectTypeCustomization in objectTypesCustomizations)
        {
            if (objectTypeCustomization.DisplayMode == OperationDisplayMode.Hidden)
            {
                continue;
            }

            var objectType = objectTypeCustomization.ObjectType;
            //My account configuration
            if (objectType.Equals("adm-WebUIMyAccount", StringComparison.OrdinalIgnoreCase))
            {
                objectType = "user";
            }

            AllowedProperties.Add("name");
            // The mapped type ("user" for My Account) is used here, while the form lookup below
            // uses the original customization type.
            Modify.AllowPropertiesModification(objectType, new[] {"name"});

            var objectConfig = GetObjectTypeConfig(objectTypeCustomization.ObjectType, objectTypesConfig);
            if (objectConfig?.RenameForm != null && objectConfig.RenameForm.Default.Sections.Length > 0)
            {
                InitFromModifyView(objectConfig.RenameForm, objectConfig.ObjectType);
            }
        }
    }

    /// <summary>
    /// Looks up a type configuration case-insensitively. For an exact, case-sensitive
    /// "adm-WebUIMyAccount" with no entry of its own, it falls back to the user entry. Otherwise it
    /// returns null.
    /// </summary>
    private static ObjectTypeConfigurationDto? GetObjectTypeConfig(string objectType,
        IEnumerable<ObjectTypeConfigurationDto> objectTypesConfig)
    {
        var objectTypeConfigurationDto =
            objectTypesConfig.FirstOrDefault(
                x => x.ObjectType.Equals(objectType, StringComparison.OrdinalIgnoreCase));

        if (objectTypeConfigurationDto != null)
        {
            return objectTypeConfigurationDto;
        }

        //My account configuration
        if (objectType == "adm-WebUIMyAccount")
        {
            var userObjectType = objectTypesConfig.FirstOrDefault(
                x => x.ObjectType.Equals("user", StringComparison.OrdinalIgnoreCase));

            return userObjectType;
        }

        return null;
    }

    /// <summary>
    /// The three view variants go through the same per-section handling, each scoped to the same
    /// object type.
    /// </summary>
    private void InitFromDetailsView(DirectoryObjectViewDto view, string objectType)
    {
        InitFromDetailsViewSettings(view.Default, objectType);
        InitFromDetailsViewSettings(view.Azure, objectType);
        InitFromDetailsViewSettings(view.OnPrem, objectType);
    }

    /// <summary>
    /// In details views, sections are read-only unless marked editable. Readable properties and
    /// membership or child-object types are registered regardless. Write access (property
    /// modification, Exchange write, Microsoft 365, membership type, Azure group settings) needs
    /// the section's Editable flag.
    /// </summary>
    private void InitFromDetailsViewSettings(DirectoryObjectViewSettingsDto? viewSettings, string objectType)
    {
        if (viewSettings == null || viewSettings.Sections.IsNullOrEmpty())
        {
            return;
        }

        foreach (var section in viewSettings.Sections)
        {
            switch (section.Type)
            {
                case SectionType.Properties:
                {
                    var properties = (DirectoryPropertiesSectionDto) section;
                    // Passing true expands phone-like fields with their secondary "other"
                    // properties when the item shows them.
                    var readableProperties = GetSectionProperties(properties, true);
                    AllowedProperties.Add(readableProperties);

                    // A read-only section also skips registering the DN picker object types, since
                    // they are only needed for editing.
                    if (!properties.Editable)
                    {
                        break;
                    }

                    InitPropertyObjectTypes(properties.Items);
                    Modify.AllowPropertiesModification(objectType, readableProperties);
                    break;
                }
                case SectionType.MemberOf:
                {
                    var managedBySection = (MemberOfSectionDto) section;
                    InitFromManageMemberOfSettings(managedBySection.ManageMemberOfSettings);
                    break;
                }
                case SectionType.Members:
                {
                    var managedGroupsSection = (MembersSectionDto) section;
                    InitFromManageGroupMembersSettings(managedGroupsSection.MemberManagement);

                    break;
                }
                case SectionType.ExchangeProperties:
                {
                    var exchangeProperties = (ExchangePropertiesSectionDto) section;
                    foreach (var settings in exchangeProperties.RecipientTypeSettings)
                    {
                        if (settings.Enabled)
                        {
                            ExchangeProperties.MergeAllowRead(settings.ExchangePropertiesSettings);

                            if (exchangeProperties.Editable)
                            {
                                ExchangeProperties.MergeAllowWrite(settings.ExchangePropertiesSettings);
                            }
                        }

                        // Custom attributes are added for every recipient-type entry, whether or
                        // not it is enabled.
                        AddExchangeCustomAttributesToSchema(settings.ExchangePropertiesSettings);
                    }

                    break;
                }
                case SectionType.M365Properties:
                {
                    var m365PropsSection = (M365PropertiesSectionDto) section;
                    // Only an editable section grants Microsoft 365 property modification. No
                    // readable properties are added for this section type here.
                    if (!m365PropsSection.Editable)
                    {
                        break;
                    }

                    Modify.SetIsO365PropertiesModificationAllowed(objectType);

                    break;
                }
                case SectionType.ChildObjects:
                {
                    var childObjectsSection = (ChildObjectsSectionDto) section;
                    InitFromChildObjectsSection(childObjectsSection);
                    break;
                }
                case SectionType.MembershipType:
                {
                    var typeSection = (MembershipTypeSectionDto) section;
                    if (!typeSection.Editable)
                    {
                        break;
                    }

                    Modify.SetIsMembershipTypePropertiesModificationAllowed();
                    break;
                }
                case SectionType.AzureGroupSettings:
                {
                    var groupSettingsSection = (AzureGroupSettingsSectionDto) section;
                    var readableProperties = GetSettingsSectionReadableProperties(groupSettingsSection);
                    AllowedProperties.Add(readableProperties);
                    // Modification is granted only when the section is editable and actually
                    // yields at least one property.
                    if (groupSettingsSection.Editable && readableProperties.Count > 0)
                    {
                        Modify.AllowPropertiesModification(objectType, readableProperties);
                    }

                    break;
                }
            }
        }
    }

    /// <summary>
    /// Maps My Account to "user" before scanning, so forms configured for My Account grant rights
    /// on user objects.
    /// </summary>
    private void InitFromModifyView(DirectoryObjectViewDto view, string objectType)
    {
        // Backward compatibility
        if (objectType.Equals("adm-WebUIMyAccount", StringComparison.OrdinalIgnoreCase))
        {
            objectType = "user";
        }
        InitFromModifyViewSettings(view.Default, objectType);
        InitFromModifyViewSettings(view.Azure, objectType);
        InitFromModifyViewSettings(view.OnPrem, objectType);
    }

    /// <summary>
    /// Modify forms are editable by nature, so each recognized section grants modification without
    /// any Editable check. An AdditionalProperties section allows every property of the type to be
    /// modified.
    /// </summary>
    private void InitFromModifyViewSettings(DirectoryObjectViewSettingsDto? viewSettings, string objectType)
    {
        if (viewSettings == null || viewSettings.Sections.Length == 0)
        {
            return;
        }

        foreach (var sectionBase in viewSettings.Sections)
        {
            switch (sectionBase.Type)
            {
                case SectionType.Properties:
                {
                    var section = (DirectoryPropertiesSectionDto) sectionBase;
                    InitPropertyObjectTypes(section.Items);
                    // Passing false leaves out secondary "other" properties. Forms get only the
                    // field's own name or its mapped related properties.
                    var properties = GetSectionProperties(section, false);
                    AllowedProperties.Add(properties);
                    Modify.AllowPropertiesModification(objectType, properties);
                    break;
                }
                case SectionType.MemberOf:
                {
                    var section = (MemberOfSectionDto) sectionBase;
                    InitFromManageMemberOfSettings(section.ManageMemberOfSettings);
                    break;
                }
                case SectionType.Members:
                {
                    var section = (MembersSectionDto) sectionBase;
                    InitFromManageGroupMembersSettings(section.MemberManagement);
                    break;
                }
                case SectionType.AdditionalProperties:
                {
                    Modify.AllowAllPropertiesModification(objectType);
                    break;
                }
                case SectionType.M365Properties:
                {
                    Modify.SetIsO365PropertiesModificationAllowed(objectType);
                    break;
                }
                case SectionType.MembershipType:
                {
                    Modify.SetIsMembershipTypePropertiesModificationAllowed();
                    break;
                }
                case SectionType.AzureGroupSettings:
                {
                    var section = (AzureGroupSettingsSectionDto) sectionBase;
                    var readableProperties = GetSettingsSectionReadableProperties(section);
                    AllowedProperties.Add(readableProperties);
                    Modify.AllowPropertiesModification(objectType, readableProperties);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The Default variant is required and read directly. Azure and OnPrem are optional and skipped
    /// when null or empty.
    /// </summary>
    private void InitFromCreateView(DirectoryObjectViewDto view)
    {
        if (view.Default.Sections.Length != 0)
        {
            InitFromCreateViewSettings(view.Default);
        }

        if (view.Azure != null && view.Azure.Sections.Length != 0)
        {
            InitFromCreateViewSettings(view.Azure);
        }

        if (view.OnPrem != null && view.OnPrem.Sections.Length != 0)
        {
            InitFromCreateViewSettings(view.OnPrem);
        }
    }

    /// <summary>
    /// Create forms only make properties readable: Properties and Azure group settings sections are
    /// read, and all other sections are ignored.
    /// </summary>
    private void InitFromCreateViewSettings(DirectoryObjectViewSettingsDto view)
    {
        foreach (var sectionBase in view.Sections)
        {
            switch (sectionBase.Type)
            {
                case SectionType.Properties:
                {
                    var section = (DirectoryPropertiesSectionDto) sectionBase;
                    var properties = GetSectionProperties(section, false);
                    AllowedProperties.Add(properties);
                    break;
                }
                case SectionType.AzureGroupSettings:
                {
                    var section = (AzureGroupSettingsSectionDto) sectionBase;
                    var readableProperties = GetSettingsSectionReadableProperties(section);
                    AllowedProperties.Add(readableProperties);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Add and remove member are allowed independently. Specific criteria types with a blank name
    /// are skipped, and the others become readable so candidate members can be shown.
    /// </summary>
    private void InitFromManageGroupMembersSettings(ManageGroupMembersSettingsDto settings)
    {
        if (settings.AddMemberEnabled)
        {
            AddMember.SetIsAllowed();
        }

        if (settings.RemoveMemberEnabled)
        {
            RemoveMember.SetIsAllowed();
        }

        if (settings.CriteriaSettings?.Specific?.ObjectTypes?.Length > 0)
        {
            foreach (var objectClass in settings.CriteriaSettings.Specific.ObjectTypes)
            {
                if (!string.IsNullOrWhiteSpace(objectClass.Type))
                {
                    AddReadableObjectType(objectClass.Type);
                }
            }
        }
    }

    private void InitFromChildObjectsSection(ChildObjectsSectionDto childObjectsSection)
    {
        // Object types are added only in Specific mode; in any other mode child object types are
        // not registered here. Missing criteria settings count as not being in Specific mode.
        var isAutoMode = childObjectsSection.CriteriaSettings?.Mode
                         == CriteriaSettingsMode.Specific;
        // Missing criteria, Specific settings or type lists all collapse to an empty array.
        var objectTypes =
            childObjectsSection.CriteriaSettings?.Specific?.ObjectTypes?.Select(settings => settings.Type)
                .ToArray() ?? Array.Empty<string>();
        if (isAutoMode && !objectTypes.IsNullOrEmpty())
        {
            foreach (var objectType in objectTypes)
            {
                AddReadableObjectType(objectType);
            }
        }
    }

    /// <summary>
    /// Managing an object's group memberships uses the same add and remove member operations as the
    /// Members section. Groups always become readable, even when both flags are off.
    /// </summary>
    private void InitFromManageMemberOfSettings(ManageMemberOfSettingsDto settings)
    {
        if (settings.AddGroupEnabled)
        {
            AddMember.SetIsAllowed();
        }

        if (settings.RemoveGroupEnabled)
        {
            RemoveMember.SetIsAllowed();
        }

        AddReadableObjectType("group");
    }

    /// <summary>
    /// Returns the first operation of the requested type. First throws InvalidOperationException
    /// when there is none.
    /// </summary>
    private static OperationDtoBase GetOperation(OperationsSettingsDto settings, OperationType operationType)
    {
        return settings.Operations.First(op => op.Type == operationType);
    }

    /// <summary>
    /// <see cref="AzureGroupSettingsSectionDto"/> is the same for the details view & for the create/modify
    /// so need special method to parse both
    /// </summary>
    private static IList<string> GetSettingsSectionReadableProperties(AzureGroupSettingsSectionDto section)
    {
        // Each flag is ORed across all enabled entries, and null values leave it unchanged. Every
        // flag that ends up true adds one property, so the result holds at most four names. For
        // example, one enabled entry with AllowToEmailThisGroup true and another with Privacy true
        // give allowExternalSenders and visibility.
        List<string> result = new List<string>(4);
        bool allowExternal = false;
        bool copiesOfChats = false;
        bool hideGal = false;
        bool isPublic = false;
        foreach (AzureGroupSettingsDto settings in section.GroupSettings)
        {
            if (settings.Enabled)
            {
                if (settings.AllowToEmailThisGroup.HasValue)
                {
                    allowExternal |= settings.AllowToEmailThisGroup.Value;
                }

                if (settings.SendCopiesOfChatsAndEvents.HasValue)
                {
                    copiesOfChats |= settings.SendCopiesOfChatsAndEvents.Value;
                }

                if (settings.HideGlobalAddressList.HasValue)
                {
                    hideGal |= settings.HideGlobalAddressList.Value;
                }

                if (settings.Privacy.HasValue)
                {
                    isPublic |= settings.Privacy.Value;
                }
            }
        }

        if (allowExternal)
        {
            result.Add("allowExternalSenders");
        }

        if (copiesOfChats)
        {
            result.Add("autoSubscribeNewMembers");
        }

        if (hideGal)
        {
            result.Add("hideFromOutlookClients");
        }

        if (isPublic)
        {
            result.Add("visibility");
        }

        return result;
    }

    private static IList<string> GetSettingsSectionReadableProperties(M365PropertiesSettingsDto parameters)
    {
        List<string> result = new List<string>();
        // The object id and tenant display name are always included. The other four properties
        // depend on their switches, and a null Licenses block counts as disabled.
        result.Add("adm-O365ObjectId");
        result.Add("adm-AssociatedO365TenantDisplayName");
        if (parameters.LastDirSyncTimeEnabled)
        {
            result.Add("adm-O365AccountLastDirSyncTime");
        }

        if (parameters.LocationEnabled)
        {
            result.Add("adm-O365AccountLocation");
        }

        if (parameters.Licenses != null && parameters.Licenses.Enabled)
        {
            result.Add("adm-O365AccountLicenses");
        }

        if (parameters.SignInStatusEnabled)
        {
            result.Add("adm-O365AccountBlocked");
        }

        return result;
    }

    /// <summary>
    /// Expands each item into property names. Empty names and "wkfield-" names are skipped. A name
    /// found in the field map is replaced by its related list, which also applies to names that
    /// have a secondary companion. In details views, phone-like fields also add their secondary
    /// property. For example, "mobile" with null parameters gives otherMobile and mobile in a
    /// details view, but only mobile in a form. The list is not de-duplicated.
    /// </summary>
    private static IList<string> GetSectionProperties(DirectoryPropertiesSectionDto section, bool forDetailsView)
    {
        var properties = new List<string>(section.Items.Length);
        foreach (var sectionItem in section.Items)
        {
            if (string.IsNullOrEmpty(sectionItem.Name))
            {
                continue;
            }

            if (sectionItem.Name.StartsWith("wkfield-", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // The lookup uses the map's case-insensitive comparer, and a hit ends the item's
            // processing through continue.
            var relatedProperties = field2RelatedPropertiesMap.GetValueOrDefault(sectionItem.Name, null);
            if (relatedProperties != null)
            {
                properties.AddRange(relatedProperties);
                continue;
            }
            
            if (forDetailsView)
            {
                var secondaryField = GetSecondaryFieldName(sectionItem.Name);
                if (secondaryField != null)
                {
                    // With no parameters, the secondary property counts as visible. With
                    // parameters, it is visible only if they are primary/secondary parameters with
                    // DisplaySecondaryProperty set.
                    bool isSecondaryFieldVisible = sectionItem.Parameters == null
                                                   || (sectionItem.Parameters is DirectoryPropertiesSectionItemPrimarySecondaryParamsDto primarySecondary
                                                       && primarySecondary.DisplaySecondaryProperty);
                    if (isSecondaryFieldVisible)
                    {
                        properties.Add(secondaryField);
                    }
                }
            }

            properties.Add(sectionItem.Name);
        }

        return properties;
    }

    private void AddExchangeCustomAttributesToSchema(ExchangePropertiesSettingsDto parameters)
    {
        // When custom attributes are enabled, the fifteen custom attribute names for indexes 1 to
        // 15 are all made readable. The names come from AdmExchangeCustomAttributes.
        if (parameters.General.CustomAttributesEnabled)
        {
            for (int n = 1; n <= 15; n++){
                AllowedProperties.Add(AdmExchangeCustomAttributes.GetCustomAttributeName(n));
            }
        }
    }

    #endregion
}
