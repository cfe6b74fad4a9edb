/*
 * Builds, from one web interface configuration, the permissions and readable schema for a web UI
 * type: which directory properties may be read, which object types may be read, which operations
 * are allowed and which properties may be modified for each object type. The constructor walks
 * each configuration area in turn: grid columns, browsing filter, forms and views, operations,
 * actions, search and popups. Each walker only adds to the inherited members (SchemaRestrictor,
 * Create, Modify, ExchangeProperties and the per-operation switches), so the result is the union
 * of everything any area enables. The protected overrides are base-class hooks that widen single
 * operations, often also allowing the matching reverse operation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Daldalio.Adaxes.Adsi.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common.Settings;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Web.App.Configuration.Restrictors;

/// <summary>
/// Restrictor whose allowances are derived entirely from a WebInterfaceConfiguration at
/// construction time; after the constructor returns, the inherited members hold the accumulated
/// result.
/// </summary>
public class WebUITypeConfigurationRestrictor: AppConfigurationRestrictor
{
  /// <summary>
  /// Maps a form field name to the full set of directory properties it needs, such as "c" expanding
  /// to "c", "co" and "countryCode". It is built once per process and is case-insensitive because
  /// the dictionary uses StringComparer.OrdinalIgnoreCase.
  /// </summary>
  private static readonly Dictionary<string, string[]> field2RelatedPropertiesMap = CreateFieldRelatedProperties();

  /// <summary>
  /// The configuration's sub-objects (Columns, BrowsingFilter, FormsAndViews, Components and so on)
  /// are dereferenced without checks, so only the configuration itself is null-checked here.
  /// </summary>
  public WebUITypeConfigurationRestrictor(WebInterfaceConfiguration configuration)
  {
    if (configuration is null)
    {
      throw new ArgumentNullException(nameof(configuration));
    }

    // These five properties are always readable, whatever the configuration says, so objects can
    // be named, described and dated in any list.
    SchemaRestrictor.AddAllowedProperty("cn");
    SchemaRestrictor.AddAllowedProperty("ou");
    SchemaRestrictor.AddAllowedProperty("displayName");
    SchemaRestrictor.AddAllowedProperty("description");
    SchemaRestrictor.AddAllowedProperty("whenCreated");
    // Each InitFrom step below only adds allowances, so their relative order does not change the
    // final sets, except that the flags assigned afterwards are plain copies of component
    // switches.
    InitFromGridColumns(configuration.Columns);
    InitFromBrowsingFilterOptions(configuration.BrowsingFilter);
    InitFromFormsAnViews(configuration.FormsAndViews);
    // Operations are passed together with the whole configuration because several operation hooks
    // read FormsAndViews.ObjectTypes to decide which types or forms they cover.
    InitFromOperations(configuration.Operations, configuration);
    // Actions get both the forms-and-views and the operations settings: Modify actions fall back
    // to the object type's own modify form, and ConvertMailbox actions fall back to the
    // ConvertMailbox operation's settings.
    InitFromActionsSettings(configuration.Actions, configuration.FormsAndViews, configuration.Operations);
    // Search properties and object types are only added when search is switched on; a disabled
    // search contributes nothing even if its settings are filled in.
    if (configuration.SearchEnabled)
    {
      InitFromSearchSettings(configuration.Search);
    }
    InitFromMouseoverPopupSettings(configuration.MouseoverPopups);

    PasswordSelfServiceEnabled = configuration.Components.PasswordSelfServiceEnabled;
    ReportsEnabled = configuration.ReportsEnabled;
    BasketEnabled = configuration.Components.BasketEnabled;
    FavoritesEnabled = configuration.Components.FavoritesEnabled;

    ApprovalsEnabled = configuration.Components.ApprovalsEnabled;
    // Approval request objects and their container become readable only when the approvals
    // component is on.
    if (ApprovalsEnabled)
    {
      AddReadableObjectType("adm-ApprovalRequest");
      AddReadableObjectType("adm-ApprovalRequestContainer");
    }

    ServiceNotificationsEnabled = configuration.Components.ServiceNotificationsEnabled;

    // Report settings are bundled together with the home page settings, so the reports restrictor
    // sees charts and content even when reports themselves are disabled.
    ReportsSettings = new ConfigurationRestrictorReportsSettings(
      configuration.ReportsEnabled,
      configuration.Reports,
      configuration.HomePageEnabled,
      configuration.HomePageCharts,
      configuration.HomePageContent);

    // These container and scheduled-task types are added to ReadableObjectTypes directly,
    // unconditionally, after all configuration-driven types.
    ReadableObjectTypes.Add("adm-ManagedDomain");
    ReadableObjectTypes.Add("adm-BuiltinObjectContainer");
    ReadableObjectTypes.Add("adm-ScheduledTask");
    ReadableObjectTypes.Add("adm-ReportScheduledTask");
    ReadableObjectTypes.Add("organizationalUnit");
    ReadableObjectTypes.Add("container");
  }

  /// <summary>
  /// Enabling Copy also lets every object type listed in forms and views be created, since a copy
  /// produces a new object of that type.
  /// </summary>
  protected override void InitFromCopyOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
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

    foreach (ObjectTypeConfigurationDto objectTypeSettings in configuration.FormsAndViews.ObjectTypes)
    {
      Create.AddAllowedType(objectTypeSettings.ObjectType);
    }
  }

  /// <summary>
  /// Adds create rights either for every configured object type or only for the operation's
  /// explicit list. For example, with AllowSpecificTypesOnly true and SpecificObjectTypes ["user",
  /// "group"], only those two types are added, even if forms and views configure more.
  /// </summary>
  protected override void InitFromCreateOperation(CreateOperationDto operation, WebInterfaceConfiguration configuration)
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
      foreach (ObjectTypeConfigurationDto objTypeSettings in configuration.FormsAndViews.ObjectTypes)
      {
        Create.AddAllowedType(objTypeSettings.ObjectType);
      }
    }
    else
    {
      foreach (string objectType in operation.SpecificObjectTypes)
      {
        Create.AddAllowedType(objectType);
      }
    }
  }

  /// <summary>
  /// A modify operation can be shown per object type and in grid views; both paths end in
  /// InitFromModifyView for the forms the configuration defines.
  /// </summary>
  protected override void InitFromModifyOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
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
  /// Each recipient type's Exchange settings are merged into both the read and the write
  /// allowances, whatever that recipient type's Enabled flag is, and its custom attributes become
  /// readable.
  /// </summary>
  protected override void InitFromEditExchangePropertiesConfiguration(
    EditExchangePropertiesOperationDto operation, WebInterfaceConfiguration configuration)
  {
    if (operation == null)
    {
      throw new ArgumentNullException(nameof(operation));
    }

    if (configuration == null)
    {
      throw new ArgumentNullException(nameof(configuration));
    }

    foreach (ExchangePropertiesSettingsRecipientTypeDto recipientTypeSettings in operation.RecipientTypeSettings)
    {
      ExchangeProperties.MergeAllowRead(recipientTypeSettings.ExchangePropertiesSettings);
      ExchangeProperties.MergeAllowWrite(recipientTypeSettings.ExchangePropertiesSettings);
      AddExchangeCustomAttributesToSchema(recipientTypeSettings.ExchangePropertiesSettings);
    }
  }

  /// <summary>
  /// Rename rights are granted per visible object type customization; see InitRenameView.
  /// </summary>
  protected override void InitFromRenameOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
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

  protected override void InitFromCreateMailboxOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
  {
    if (operation == null)
    {
      throw new ArgumentNullException(nameof(operation));
    }

    if (configuration == null)
    {
      throw new ArgumentNullException(nameof(configuration));
    }

    // The base hook runs first, and then deleting a mailbox is allowed alongside creating one.
    base.InitFromCreateMailboxOperation(operation, configuration);

    DeleteMailbox.SetIsAllowed();
  }

  protected override void InitFromDeleteOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
  {
    if (operation == null)
    {
      throw new ArgumentNullException(nameof(operation));
    }

    if (configuration == null)
    {
      throw new ArgumentNullException(nameof(configuration));
    }

    // Allowing deletion also allows restoring deleted objects.
    base.InitFromDeleteOperation(operation, configuration);

    RestoreDeletedObjects.SetIsAllowed();
  }

  protected override void InitFromEnableAccountOperation(OperationDtoBase operation, WebInterfaceConfiguration configuration)
  {
    if (operation == null)
    {
      throw new ArgumentNullException(nameof(operation));
    }

    if (configuration == null)
    {
      throw new ArgumentNullException(nameof(configuration));
    }

    // Enable and disable are granted as a pair, from whichever of the two operations is
    // configured.
    base.InitFromEnableAccountOperation(operation, configuration);

    DisableAccount.SetIsAllowed();
  }

  protected override void InitFromDisableAccountOperation(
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

    base.InitFromDisableAccountOperation(operation, configuration);

    EnableAccount.SetIsAllowed();
  }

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

    // Enabling email addresses also allows deleting them.
    base.InitFromEnableEmailAddressOperation(operation, configuration);

    DeleteEmailAddress.SetIsAllowed();
  }

  /// <summary>
  /// Adds each available grid column as a readable property, skipping virtual columns, which
  /// VirtualColumns reports as not being directory attributes. A null column list adds nothing.
  /// </summary>
  private void InitFromGridColumns(BrowsingColumnsSettingsDto columnsSettings)
  {
    if (columnsSettings.AvailableColumns is not null)
    {
      foreach (string columnName in columnsSettings.AvailableColumns)
      {
        if (!VirtualColumns.Instance.IsVirtualColumn(columnName))
        {
          SchemaRestrictor.AddAllowedProperty(columnName);
        }
      }
    }
  }

  /// <summary>
  /// Every object type offered in the browsing filter becomes readable, whether or not it is
  /// enabled in the filter.
  /// </summary>
  private void InitFromBrowsingFilterOptions(BrowsingFilterSettingsDto browsingFilterOptions)
  {
    if (browsingFilterOptions.ObjectTypes is not null)
    {
      foreach (BrowsingObjectTypeSettingsDto browsingObjectTypeSettings in browsingFilterOptions.ObjectTypes)
      {
        AddReadableObjectType(browsingObjectTypeSettings.ObjectType);
      }
    }
  }

  /// <summary>
  /// Entries with a null or empty ObjectType are skipped. "adm-WebUIMyAccount" is treated as "user"
  /// for readability and for the details view. The create, modify and rename forms are scanned here
  /// only for readable properties and object types; modify rights come from operations and actions.
  /// </summary>
  private void InitFromFormsAnViews(FormsAndViewsSettingsDto settings)
  {
    foreach (ObjectTypeConfigurationDto objectTypeConfig in settings.ObjectTypes)
    {
      if (!string.IsNullOrEmpty(objectTypeConfig.ObjectType))
      {
        string objectType = objectTypeConfig.ObjectType;
        if (objectType.Equals("adm-WebUIMyAccount", StringComparison.OrdinalIgnoreCase))
        {
          objectType = "user";
        }

        AddReadableObjectType(objectType);
        // The details view is the only form here whose editable sections grant modification
        // rights, through InitFromDetailsViewSettings.
        InitFromDetailsView(objectTypeConfig.ObjectView, objectType);
        InitFromCreateView(objectTypeConfig.CreateForm);
        InitObjectView(objectTypeConfig.ModifyForm);
        InitObjectView(objectTypeConfig.RenameForm);
      }
    }
  }

  /// <summary>
  /// All three variants (Default, Azure and OnPrem) are scanned, so properties used by any variant
  /// are covered; missing variants are skipped in InitObjectViewSettings.
  /// </summary>
  private void InitObjectView(DirectoryObjectViewDto objectView)
  {
    InitObjectViewSettings(objectView.Default);
    InitObjectViewSettings(objectView.Azure);
    InitObjectViewSettings(objectView.OnPrem);
  }

  /// <summary>
  /// Unlike the details, modify and create walkers, a Properties section here adds only the object
  /// types its DN pickers can target, not the property names themselves. Azure group settings
  /// sections add their readable properties.
  /// </summary>
  private void InitObjectViewSettings(DirectoryObjectViewSettingsDto viewSettings)
  {
    if (viewSettings is null || viewSettings.Sections.IsNullOrEmpty())
    {
      return;
    }

    foreach (DirectoryObjectViewSectionDtoBase section in viewSettings.Sections)
    {
      switch (section.Type)
      {
        case SectionType.Properties:
          DirectoryPropertiesSectionDto propSection = (DirectoryPropertiesSectionDto)section;
          InitPropertyObjectTypes(propSection.Items);
          break;

        case SectionType.AzureGroupSettings:
          AzureGroupSettingsSectionDto azureSettingsSection = (AzureGroupSettingsSectionDto)section;
          IList<string> properties = GetSettingsSectionReadableProperties(azureSettingsSection);
          SchemaRestrictor.AddAllowedProperties(properties);
          break;
      }
    }
  }

  /// <summary>
  /// Looks at property items that pick directory objects (DirectoryObject and ManagedBy items) and
  /// makes each enabled object type in their specific criteria readable. For example, a ManagedBy
  /// item whose criteria list user (enabled) and contact (disabled) adds only "user".
  /// </summary>
  private void InitPropertyObjectTypes(IEnumerable<DirectoryPropertiesSectionItemDto> items)
  {
    foreach (DirectoryPropertiesSectionItemDto item in items)
    {
      if (item.Parameters != null &&
          (item.Parameters.Type == PropertiesSectionItemType.DirectoryObject ||
           item.Parameters.Type == PropertiesSectionItemType.ManagedBy))
      {
        // For these two item types the parameters are the DN variant, so the cast is expected to
        // hold; a different runtime type would throw InvalidCastException.
        DirectoryPropertiesSectionItemDnParamsDto? parameters =
          (DirectoryPropertiesSectionItemDnParamsDto)item.Parameters;
        if (parameters?.CriteriaSettings?.Specific?.ObjectTypes?.Length > 0)
        {
          foreach (ObjectTypeCriteriaSettingsDto objTypeSettings in parameters?.CriteriaSettings?.Specific?.ObjectTypes!)
          {
            if (objTypeSettings.Enabled)
            {
              AddReadableObjectType(objTypeSettings.Type);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Top-level actions and actions nested inside groups are handled the same way; null lists at
  /// either level are skipped.
  /// </summary>
  private void InitFromActionsSettings(
    ActionsSettingsDto actionsSettings, FormsAndViewsSettingsDto formsAndViews, OperationsSettingsDto operationsSettings)
  {
    if (actionsSettings.Actions != null)
    {
      InitFromActions(actionsSettings.Actions, formsAndViews, operationsSettings);
    }

    if (actionsSettings.Groups != null)
    {
      foreach (ActionGroupDto actionGroup in actionsSettings.Groups)
      {
        if (actionGroup.Actions != null)
        {
          InitFromActions(actionGroup.Actions, formsAndViews, operationsSettings);
        }
      }
    }
  }

  /// <summary>
  /// Advanced search properties are readable unconditionally, while object types from both advanced
  /// and quick search count only when visible.
  /// </summary>
  private void InitFromSearchSettings(SearchSettingsDto searchSettings)
  {
    foreach (string property in searchSettings.AdvancedSearchProperties)
    {
      SchemaRestrictor.AddAllowedProperty(property);
    }

    InitFromSearchObjectType(searchSettings.AdvancedSearchObjectTypes);
    InitFromSearchObjectType(searchSettings.QuickSearchObjectTypes);
  }

  /// <summary>
  /// With popups disabled globally nothing is added, even for object types whose own popup settings
  /// are enabled.
  /// </summary>
  private void InitFromMouseoverPopupSettings(MouseoverPopupSettingsDto popupSettings)
  {
    if (!popupSettings.Enabled)
    {
      return;
    }

    foreach (MouseoverPopupObjectTypeSettingsDto objTypeSettings in popupSettings.Settings)
    {
      if (objTypeSettings.Enabled)
      {
        if (objTypeSettings.Properties is not null)
        {
          SchemaRestrictor.AddAllowedProperties(objTypeSettings.Properties);
        }
      }
    }
  }

  /// <summary>
  /// A null sequence is treated as empty. Hidden entries contribute nothing, and each visible entry
  /// can list several object types.
  /// </summary>
  private void InitFromSearchObjectType(IEnumerable<SearchObjectTypeDto>? searchObjectTypes)
  {
    foreach (SearchObjectTypeDto searchObjTypeSettings in searchObjectTypes ?? Array.Empty<SearchObjectTypeDto>())
    {
      if (searchObjTypeSettings.Visible)
      {
        foreach (string objectType in searchObjTypeSettings.ObjectTypes)
        {
          AddReadableObjectType(objectType);
        }
      }
    }
  }

  /// <summary>
  /// Maps each enabled action to the rights it needs. Disabled actions are ignored entirely. Each
  /// case casts the action to the DTO class that matches its Type, so a mismatched pair would throw
  /// InvalidCastException. Action types without a case add nothing.
  /// </summary>
  private void InitFromActions(
    IEnumerable<ActionDtoBase> actions, FormsAndViewsSettingsDto formsAndViews, OperationsSettingsDto operationsSettings)
  {
    foreach (ActionDtoBase action in actions)
    {
      if (action.Enabled)
      {
        switch (action.Type)
        {
          case ActionType.Create:
            CreateObjectActionDto createObjAction = (CreateObjectActionDto)action;
            AddReadableObjectType(createObjAction.ObjectType);
            Create.AddAllowedType(createObjAction.ObjectType);
            // Predefined fields are set on the new object by the action, so they must be readable
            // even if no form shows them.
            foreach (PredefinedFieldDto field in createObjAction.FormCustomization.PredefinedFields)
            {
              SchemaRestrictor.AddAllowedProperty(field.PropertyName);
            }
            // A customized form replaces the default one, so only then is the action's own view
            // scanned; otherwise the object type's create form was already covered in
            // InitFromFormsAnViews.
            if (createObjAction.FormCustomization.OverrideDefaults)
            {
              InitFromCreateView(createObjAction.FormCustomization.CustomizedView);
            }
            break;
          case ActionType.Modify:
            ModifyObjectActionDto modifyObjAction = (ModifyObjectActionDto)action;
            AddReadableObjectType(modifyObjAction.ObjectType);
            // With a customized form, that form grants modify rights. Otherwise the object type's
            // configured modify form is used, looked up case-insensitively with the
            // adm-WebUIMyAccount fallback to user.
            if (modifyObjAction.FormCustomization.OverrideDefaults)
            {
              InitFromModifyView(modifyObjAction.FormCustomization.CustomizedView, modifyObjAction.ObjectType);
            }
            else
            {
              ObjectTypeConfigurationDto? objTypeConf = GetObjectTypeConfig(modifyObjAction.ObjectType, formsAndViews.ObjectTypes);
              if (objTypeConf is not null && objTypeConf.ModifyForm is not null)
              {
                InitFromModifyView(objTypeConf.ModifyForm, objTypeConf.ObjectType);
              }
            }
            // Unlike create and copy, predefined fields on a modify action also need modify
            // rights, because the action writes them to an existing object.
            foreach (PredefinedFieldDto field in modifyObjAction.FormCustomization.PredefinedFields)
            {
              SchemaRestrictor.AddAllowedProperty(field.PropertyName);
              Modify.AllowPropertiesModification(modifyObjAction.ObjectType, new[] { field.PropertyName });
            }
            break;
          case ActionType.Copy:
            CopyObjectActionDto copyObjAction = (CopyObjectActionDto)action;
            AddReadableObjectType(copyObjAction.ObjectType);
            Copy.SetIsAllowed();
            Create.AddAllowedType(copyObjAction.ObjectType);
            if (copyObjAction.FormCustomization.OverrideDefaults)
            {
              InitFromCreateView(copyObjAction.FormCustomization.CustomizedView);
            }
            foreach (PredefinedFieldDto field in copyObjAction.FormCustomization.PredefinedFields)
            {
              SchemaRestrictor.AddAllowedProperty(field.PropertyName);
            }
            break;
          case ActionType.View:
            ViewObjectActionDto viewObjAction = (ViewObjectActionDto)action;
            AddReadableObjectType(viewObjAction.ObjectType);
            if (viewObjAction.ViewCustomization.OverrideDefaults)
            {
              InitFromDetailsView(viewObjAction.ViewCustomization.CustomizedView, viewObjAction.ObjectType);
            }
            break;
          case ActionType.ResetPassword:
            ResetPassword.SetIsAllowed();
            AddReadableObjectType("user");
            break;
          case ActionType.ChangePassword:
            AddReadableObjectType("user");
            ChangePassword.SetIsAllowed();
            break;
          // Enable and disable are always allowed together, from either action.
          case ActionType.EnableAccount:
            EnableAccountActionDto enableAcctAction = (EnableAccountActionDto)action;
            InitFormTargetObjectSelection(enableAcctAction.ObjectSelection);
            EnableAccount.SetIsAllowed();
            DisableAccount.SetIsAllowed();
            break;
          case ActionType.DisableAccount:
            DisableAccountActionDto disableAcctAction = (DisableAccountActionDto)action;
            InitFormTargetObjectSelection(disableAcctAction.ObjectSelection);
            DisableAccount.SetIsAllowed();
            EnableAccount.SetIsAllowed();
            break;
          case ActionType.UnlockAccount:
            UnlockAccount.SetIsAllowed();
            AddReadableObjectType("user");
            break;
          case ActionType.Move:
            MoveObjectActionDto moveAction = (MoveObjectActionDto)action;
            InitFormTargetObjectSelection(moveAction.ObjectSelection);
            Move.SetIsAllowed();
            break;
          case ActionType.AddGroupMember:
            AddGroupMemberActionDto addGroupMbrAction = (AddGroupMemberActionDto)action;
            AddReadableObjectType("group");
            InitFormTargetObjectSelection(addGroupMbrAction.ObjectSelection);
            AddMember.SetIsAllowed();
            break;
          case ActionType.RemoveGroupMember:
            RemoveGroupMemberActionDto removeGroupMbrAction = (RemoveGroupMemberActionDto)action;
            AddReadableObjectType("group");
            InitFormTargetObjectSelection(removeGroupMbrAction.ObjectSelection);
            RemoveMember.SetIsAllowed();
            break;
          case ActionType.ManageGroupMembers:
            ManageGroupMembersActionDto manGroupMembersAction = (ManageGroupMembersActionDto)action;
            AddReadableObjectType("group");
            // Membership rights and readable member types come from the customized settings only
            // when defaults are overridden; otherwise this case only makes groups readable.
            if (manGroupMembersAction.MemberManagementCustomization.OverrideDefaults)
              InitFromManageGroupMembersSettings(manGroupMembersAction.MemberManagementCustomization.CustomizedValue);
            break;
          case ActionType.Delete:
            DeleteObjectActionDto deleteAction = (DeleteObjectActionDto)action;
            InitFormTargetObjectSelection(deleteAction.ObjectSelection);
            Delete.SetIsAllowed();
            // Deleting also allows restoring, as in InitFromDeleteOperation.
            RestoreDeletedObjects.SetIsAllowed();
            break;
          case ActionType.CreateExchangeMailbox:
            AddReadableObjectType("user");
            CreateMailbox.SetIsAllowed();
            DeleteMailbox.SetIsAllowed();
            break;
          case ActionType.EditExchangeProperties:
            ModifyExchangePropertiesActionDto modifyExchangePropsAction = (ModifyExchangePropertiesActionDto)action;
            InitFormTargetObjectSelection(modifyExchangePropsAction.ObjectSelection);
            // The action's Exchange parameters are merged into both read and write allowances;
            // unlike the operation and section paths, custom attributes are not added to the
            // schema here.
            ExchangeProperties.MergeAllowRead(modifyExchangePropsAction.Parameters);
            ExchangeProperties.MergeAllowWrite(modifyExchangePropsAction.Parameters);
            break;
          case ActionType.MoveExchangeMailbox:
            AddReadableObjectType("user");
            MoveMailbox.SetIsAllowed();
            break;
          case ActionType.EditMicrosoft365Properties:
            ModifyM365PropertiesActionDto modifyM365PropsAction = (ModifyM365PropertiesActionDto)action;
            InitFromModifyM365PropsAction(modifyM365PropsAction);
            break;
          case ActionType.SendSms:
            SendSmsActionDto sendSmsAction = (SendSmsActionDto)action;
            InitFormTargetObjectSelection(sendSmsAction.ObjectSelection);
            SendSms.SetIsAllowed();
            break;
          case ActionType.CustomCommand:
            CustomCommandActionDto customCommandAction = (CustomCommandActionDto)action;
            ExecuteCustomCommand.AddAllowedCustomCommand(customCommandAction.CustomCommandId);
            InitFormTargetObjectSelection(customCommandAction.ObjectSelection);
            break;
          case ActionType.RestoreDeletedObject:
            RestoreDeletedObjectActionDto restoreObjAction = (RestoreDeletedObjectActionDto)action;
            InitFormTargetObjectSelection(restoreObjAction.ObjectSelection);
            RestoreDeletedObjects.SetIsAllowed();
            break;
          case ActionType.ConvertMailbox:
            ConvertMailboxActionDto convertMailboxAction = (ConvertMailboxActionDto)action;
            InitFormTargetObjectSelection(convertMailboxAction.ObjectSelection);
            if (convertMailboxAction.SettingsCustomization.OverrideDefaults)
            {
              InitFromConvertMailboxSettings(convertMailboxAction.SettingsCustomization.CustomizedValue);
            }
            else
            {
              // Without overrides the action uses the ConvertMailbox operation's settings.
              // GetOperation uses First, which throws InvalidOperationException if that operation
              // is absent from the operations list.
              ConvertMailboxOperationDto operation = (ConvertMailboxOperationDto)GetOperation(operationsSettings, OperationType.ConvertMailbox);
              InitFromConvertMailboxSettings(operation.Settings);
            }
            break;
          case ActionType.ResetMfa:
            ResetMultiFactorAuthenticationActionDto resetMFAAction = (ResetMultiFactorAuthenticationActionDto)action;
            InitFormTargetObjectSelection(resetMFAAction.ObjectSelection);
            ResetMultifactorAuthentication.SetIsAllowed();
            break;
        }
      }
    }
  }

  /// <summary>
  /// Microsoft 365 property editing is limited to users and room and equipment mailboxes. For
  /// example, specific criteria of ["user", "group"] yield only "user". With no criteria or default
  /// criteria, all three types are granted.
  /// </summary>
  private void InitFromModifyM365PropsAction(ModifyM365PropertiesActionDto action)
  {
    string[]? validObjectTypes = GuessObjectTypes(action.ObjectSelection,
      new[] { "user", "adm-RoomMailbox", "adm-EquipmentMailbox" });
    if (validObjectTypes is null)
    {
      return;
    }
    foreach (string objectType in validObjectTypes)
    {
      AddReadableObjectType(objectType);
      Modify.SetIsO365PropertiesModificationAllowed(objectType);
    }
  }

  /// <summary>
  /// Works out which object types a target selection can reach. With no criteria or Default mode it
  /// returns allTypes unchanged, which may be null. Specific mode without an object type list
  /// returns an empty array. Otherwise it returns the listed types, filtered case-insensitively by
  /// allTypes when given, keeping each listed spelling; for example, specific ["User", "group"]
  /// with allTypes ["user"] gives ["User"].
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

    ObjectTypeCriteriaSettingsDto[] settings = targetObjectSelection.CriteriaSettings.Specific.ObjectTypes;
    var list = new List<string>(settings.Length);
    foreach (ObjectTypeCriteriaSettingsDto objTypeCriteriaSettings in settings)
    {
      if (allTypes == null || allTypes.Contains(objTypeCriteriaSettings.Type, StringComparer.OrdinalIgnoreCase))
      {
        list.Add(objTypeCriteriaSettings.Type);
      }
    }

    return list.ToArray();
  }

  /// <summary>
  /// Makes every type returned by GuessObjectTypes readable. Callers here never pass
  /// allAllowedTypes, so a Default-mode selection yields null and adds nothing, while Specific mode
  /// adds every listed type.
  /// </summary>
  private void InitFormTargetObjectSelection(TargetObjectSelectionDto targetObjectSelection, string[]? allAllowedTypes = null)
  {
    string[]? objectTypes = GuessObjectTypes(targetObjectSelection, allAllowedTypes);
    if (objectTypes != null)
    {
      foreach (string objectType in objectTypes)
      {
        AddReadableObjectType(objectType);
      }
    }
  }

  /// <summary>
  /// For each object type whose modify operation is not hidden, its configured modify form grants
  /// readable properties and modify rights. Types without a matching configuration or modify form
  /// are skipped.
  /// </summary>
  private void InitModifyView(
    IEnumerable<OperationObjectTypeCustomizationDto> objectTypesCustomizations,
    IEnumerable<ObjectTypeConfigurationDto> objectTypesConfig)
  {
    foreach (OperationObjectTypeCustomizationDto objTypeCustomization in objectTypesCustomizations)
    {
      if (objTypeCustomization.DisplayMode != OperationDisplayMode.Hidden)
      {
        ObjectTypeConfigurationDto? objTypeConfig = GetObjectTypeConfig(objTypeCustomization.ObjectType, objectTypesConfig);
        if (objTypeConfig?.ModifyForm is not null)
        {
          InitFromModifyView(objTypeConfig.ModifyForm, objTypeConfig.ObjectType);
        }
      }
    }
  }

  /// <summary>
  /// Grid customizations are not tied to one object type, so if any of them is not hidden, the
  /// modify form of every configured object type is processed. If all are hidden or the list is
  /// empty, nothing is added.
  /// </summary>
  private void InitModifyView(
    IEnumerable<OperationGridViewCustomizationDto> gridCustomizations,
    IEnumerable<ObjectTypeConfigurationDto> objectTypesConfig)
  {
    bool initModifyView = false;
    foreach (OperationGridViewCustomizationDto gridViewCustomization in gridCustomizations)
    {
      if (gridViewCustomization.DisplayMode != OperationDisplayMode.Hidden)
      {
        initModifyView = true;
        break;
      }
    }

    if (initModifyView)
    {
      foreach (ObjectTypeConfigurationDto objectTypeConfig in objectTypesConfig)
      {
        if (objectTypeConfig.ModifyForm is not null)
        {
          InitFromModifyView(objectTypeConfig.ModifyForm, objectTypeConfig.ObjectType);
        }
      }
    }
  }

  /// <summary>
  /// Each visible rename customization makes "name" readable and modifiable for its type, with
  /// adm-WebUIMyAccount mapped to user. A rename form adds further fields only when its Default
  /// variant has at least one section; it is then handled like a modify form.
  /// </summary>
  private void InitRenameView(
    IEnumerable<OperationObjectTypeCustomizationDto> objectTypesCustomizations,
    IEnumerable<ObjectTypeConfigurationDto> objectTypesConfig)
  {
    foreach (OperationObjectTypeCustomizationDto objTypeCustomization in objectTypesCustomizations)
    {
      if (objTypeCustomization.DisplayMode != OperationDisplayMode.Hidden)
      {
        string objectType = objTypeCustomization.ObjectType;
        if (objectType.Equals("adm-WebUIMyAccount", StringComparison.OrdinalIgnoreCase))
        {
          objectType = "user";
        }

        SchemaRestrictor.AddAllowedProperty("name");
        Modify.AllowPropertiesModification(objectType, new[] { "name" });

        // The lookup uses the unmapped type so that GetObjectTypeConfig can apply its own
        // adm-WebUIMyAccount fallback.
        ObjectTypeConfigurationDto? objTypeConfig = GetObjectTypeConfig(objTypeCustomization.ObjectType, objectTypesConfig);
        if (objTypeConfig is not null && objTypeConfig.RenameForm is not null &&
            objTypeConfig.RenameForm.Default.Sections.Length > 0)
        {
          InitFromModifyView(objTypeConfig.RenameForm, objTypeConfig.ObjectType);
        }
      }
    }
  }

  /// <summary>
  /// Finds the configuration for a type by case-insensitive match. Only when nothing matches and
  /// the name equals "adm-WebUIMyAccount" exactly (case-sensitive) does it fall back to the "user"
  /// configuration. Otherwise it returns null.
  /// </summary>
  private static ObjectTypeConfigurationDto? GetObjectTypeConfig(string objectType, IEnumerable<ObjectTypeConfigurationDto> objectTypesConfig)
  {
    ObjectTypeConfigurationDto? objTypeConfig =
      objectTypesConfig.FirstOrDefault(x => x.ObjectType.Equals(objectType, StringComparison.OrdinalIgnoreCase));
    if (objTypeConfig is not null)
    {
      return objTypeConfig;
    }
    if (objectType == "adm-WebUIMyAccount")
    {
      ObjectTypeConfigurationDto? objTypeConfigUser =
        objectTypesConfig.FirstOrDefault(x => x.ObjectType.Equals("user", StringComparison.OrdinalIgnoreCase));
      return objTypeConfigUser;
    }
    return null;
  }

  /// <summary>
  /// Details views are scanned in all three variants under the same object type; null or empty
  /// variants are skipped in the settings method.
  /// </summary>
  private void InitFromDetailsView(DirectoryObjectViewDto view, string objectType)
  {
    InitFromDetailsViewSettings(view.Default, objectType);
    InitFromDetailsViewSettings(view.Azure, objectType);
    InitFromDetailsViewSettings(view.OnPrem, objectType);
  }

  /// <summary>
  /// Read-only sections add only readable properties and types; modify rights come only from
  /// sections marked Editable. Exchange sections merge read rights for enabled recipient types and
  /// write rights only when the section is editable, while custom attributes are added for every
  /// recipient type.
  /// </summary>
  private void InitFromDetailsViewSettings(DirectoryObjectViewSettingsDto? viewSettings, string objectType)
  {
    if (viewSettings is null || viewSettings.Sections.IsNullOrEmpty())
    {
      return;
    }

    foreach (DirectoryObjectViewSectionDtoBase section in viewSettings.Sections)
    {
      switch (section.Type)
      {
        case SectionType.Properties:
          DirectoryPropertiesSectionDto propSection = (DirectoryPropertiesSectionDto)section;
          // forDetailsView is true so that secondary multi-value fields (otherMobile for mobile
          // and so on) are readable as well.
          IList<string> properties = GetSectionProperties(propSection, true);
          SchemaRestrictor.AddAllowedProperties(properties);
          if (propSection.Editable)
          {
            // Picker object types are needed only when the section is editable, because only then
            // can the user choose objects for these fields.
            InitPropertyObjectTypes(propSection.Items);
            Modify.AllowPropertiesModification(objectType, properties);
          }
          break;
        case SectionType.MemberOf:
          MemberOfSectionDto memberOfSection = (MemberOfSectionDto)section;
          InitFromManageMemberOfSettings(memberOfSection.ManageMemberOfSettings);
          break;
        case SectionType.Members:
          MembersSectionDto membersSection = (MembersSectionDto)section;
          InitFromManageGroupMembersSettings(membersSection.MemberManagement);
          break;
        case SectionType.ExchangeProperties:
          ExchangePropertiesSectionDto exchangePropsSection = (ExchangePropertiesSectionDto)section;
          foreach (ExchangePropertiesSettingsRecipientTypeDto recipientTypeSettings in exchangePropsSection.RecipientTypeSettings)
          {
            if (recipientTypeSettings.Enabled)
            {
              ExchangeProperties.MergeAllowRead(recipientTypeSettings.ExchangePropertiesSettings);
              if (exchangePropsSection.Editable)
              {
                ExchangeProperties.MergeAllowWrite(recipientTypeSettings.ExchangePropertiesSettings);
              }
            }
            AddExchangeCustomAttributesToSchema(recipientTypeSettings.ExchangePropertiesSettings);
          }
          break;
        case SectionType.M365Properties:
          M365PropertiesSectionDto m365PropsSection = (M365PropertiesSectionDto)section;
          if (m365PropsSection.Editable)
          {
            Modify.SetIsO365PropertiesModificationAllowed(objectType);
          }
          break;
        case SectionType.ChildObjects:
          ChildObjectsSectionDto childObjectsSection = (ChildObjectsSectionDto)section;
          InitFromChildObjectsSection(childObjectsSection);
          break;
        case SectionType.MembershipType:
          MembershipTypeSectionDto membershipTypeSection = (MembershipTypeSectionDto)section;
          if (membershipTypeSection.Editable)
          {
            Modify.SetIsMembershipTypePropertiesModificationAllowed();
          }
          break;
        case SectionType.AzureGroupSettings:
          AzureGroupSettingsSectionDto azureSettingsSection = (AzureGroupSettingsSectionDto)section;
          IList<string> settingsSectionProperties = GetSettingsSectionReadableProperties(azureSettingsSection);
          SchemaRestrictor.AddAllowedProperties(settingsSectionProperties);
          // Modify rights are granted only when the section is editable and at least one group
          // setting produced a property.
          if (azureSettingsSection.Editable && settingsSectionProperties.Count > 0)
          {
            Modify.AllowPropertiesModification(objectType, settingsSectionProperties);
          }
          break;
      }
    }
  }

  /// <summary>
  /// Maps adm-WebUIMyAccount to user before granting rights, so modify rights are always recorded
  /// under the real directory type.
  /// </summary>
  private void InitFromModifyView(DirectoryObjectViewDto view, string objectType)
  {
    if (objectType.Equals("adm-WebUIMyAccount", StringComparison.OrdinalIgnoreCase))
    {
      objectType = "user";
    }
    InitFromModifyViewSettings(view.Default, objectType);
    InitFromModifyViewSettings(view.Azure, objectType);
    InitFromModifyViewSettings(view.OnPrem, objectType);
  }

  /// <summary>
  /// Unlike the details view, every section in a modify form grants modify rights, with no Editable
  /// check. An Exchange section allows modifying all properties of the type, and membership
  /// sections grant add or remove member rights.
  /// </summary>
  private void InitFromModifyViewSettings(DirectoryObjectViewSettingsDto? viewSettings, string objectType)
  {
    if (viewSettings is null || viewSettings.Sections.Length == 0)
    {
      return;
    }

    foreach (DirectoryObjectViewSectionDtoBase section in viewSettings.Sections)
    {
      switch (section.Type)
      {
        case SectionType.Properties:
          DirectoryPropertiesSectionDto propSection = (DirectoryPropertiesSectionDto)section;
          InitPropertyObjectTypes(propSection.Items);
          // forDetailsView is false, so secondary fields such as otherMobile are not added for
          // modify forms.
          IList<string> properties = GetSectionProperties(propSection, false);
          SchemaRestrictor.AddAllowedProperties(properties);
          Modify.AllowPropertiesModification(objectType, properties);
          break;
        case SectionType.MemberOf:
          MemberOfSectionDto memberOfSection = (MemberOfSectionDto)section;
          InitFromManageMemberOfSettings(memberOfSection.ManageMemberOfSettings);
          break;
        case SectionType.Members:
          MembersSectionDto membersSection = (MembersSectionDto)section;
          InitFromManageGroupMembersSettings(membersSection.MemberManagement);
          break;
        case SectionType.ExchangeProperties:
          Modify.AllowAllPropertiesModification(objectType);
          break;
        case SectionType.M365Properties:
          Modify.SetIsO365PropertiesModificationAllowed(objectType);
          break;
        case SectionType.MembershipType:
          Modify.SetIsMembershipTypePropertiesModificationAllowed();
          break;
        case SectionType.AzureGroupSettings:
          AzureGroupSettingsSectionDto azureSettingsSection = (AzureGroupSettingsSectionDto)section;
          IList<string> settingsSectionProperties = GetSettingsSectionReadableProperties(azureSettingsSection);
          SchemaRestrictor.AddAllowedProperties(settingsSectionProperties);
          Modify.AllowPropertiesModification(objectType, settingsSectionProperties);
          break;
      }
    }
  }

  /// <summary>
  /// The Azure and OnPrem variants are optional and checked for null. Each variant is scanned only
  /// if it has sections.
  /// </summary>
  private void InitFromCreateView(DirectoryObjectViewDto view)
  {
    if (view.Default.Sections.Length > 0)
    {
      InitFromCreateViewSettings(view.Default);
    }

    if (view.Azure != null && view.Azure.Sections.Length > 0)
    {
      InitFromCreateViewSettings(view.Azure);
    }

    if (view.OnPrem != null && view.OnPrem.Sections.Length > 0)
    {
      InitFromCreateViewSettings(view.OnPrem);
    }
  }

  /// <summary>
  /// Create forms only widen the readable schema; create rights for the type itself come from
  /// operations and actions.
  /// </summary>
  private void InitFromCreateViewSettings(DirectoryObjectViewSettingsDto view)
  {
    foreach (DirectoryObjectViewSectionDtoBase section in view.Sections)
    {
      switch (section.Type)
      {
        case SectionType.Properties:
          DirectoryPropertiesSectionDto propSection = (DirectoryPropertiesSectionDto)section;
          IList<string> properties = GetSectionProperties(propSection, false);
          SchemaRestrictor.AddAllowedProperties(properties);
          break;
        case SectionType.AzureGroupSettings:
          AzureGroupSettingsSectionDto azureSettingsSection = (AzureGroupSettingsSectionDto)section;
          IList<string> settingsSectionProperties = GetSettingsSectionReadableProperties(azureSettingsSection);
          SchemaRestrictor.AddAllowedProperties(settingsSectionProperties);
          break;
      }
    }
  }

  /// <summary>
  /// Add and remove rights follow their own flags. Member object types from specific criteria
  /// become readable, skipping blank type names; without specific criteria no types are added.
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
      ObjectTypeCriteriaSettingsDto[] allowedObjTypes = settings.CriteriaSettings.Specific?.ObjectTypes!;
      foreach (ObjectTypeCriteriaSettingsDto allowedObjType in allowedObjTypes)
      {
        if (!string.IsNullOrWhiteSpace(allowedObjType.Type))
        {
          AddReadableObjectType(allowedObjType.Type);
        }
      }
    }
  }

  /// <summary>
  /// Child object types are made readable only in Specific mode with a non-empty list; in Default
  /// mode, or with no criteria, nothing is added.
  /// </summary>
  private void InitFromChildObjectsSection(ChildObjectsSectionDto childObjectsSection)
  {
    bool objectTypesSelectionMode = childObjectsSection.CriteriaSettings?.Mode == CriteriaSettingsMode.Specific;

    // The null-conditional chain turns a missing criteria block into an empty array.
    string[] objectTypes = childObjectsSection?.CriteriaSettings?.Specific?.ObjectTypes?.Select(settings => settings.Type)
      .ToArray() ?? Array.Empty<string>();

    if (objectTypesSelectionMode && !objectTypes.IsNullOrEmpty())
    {
      foreach (string objectType in objectTypes)
      {
        AddReadableObjectType(objectType);
      }
    }
  }

  /// <summary>
  /// Managing a member-of list needs groups to be readable whether or not add or remove is enabled;
  /// adding or removing a group is recorded as AddMember or RemoveMember.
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
  /// Returns the first operation of the given type; First throws InvalidOperationException when
  /// none exists.
  /// </summary>
  private static OperationDtoBase GetOperation(OperationsSettingsDto settings, OperationType operationType)
  {
    return settings.Operations.First(op => op.Type == operationType);
  }

  /// <summary>
  /// Combines all enabled group settings with OR, so a property is readable if any enabled setting
  /// turns it on. For example, settings with Privacy true and Privacy false give ["visibility"].
  /// The result holds at most four names in a fixed order, and null flags and disabled settings are
  /// ignored.
  /// </summary>
  private static IList<string> GetSettingsSectionReadableProperties(AzureGroupSettingsSectionDto section)
  {
    var properties = new List<string>(4);
    bool allowExternalSenders = false;
    bool autoSubscribeNewMembers = false;
    bool hideFromOutlookClients = false;
    bool visibility = false;

    foreach (AzureGroupSettingsDto groupSetting in section.GroupSettings)
    {
      if (groupSetting.Enabled)
      {
        if (groupSetting.AllowToEmailThisGroup != null)
        {
          allowExternalSenders |= groupSetting.AllowToEmailThisGroup.Value;
        }

        if (groupSetting.SendCopiesOfChatsAndEvents != null)
        {
          autoSubscribeNewMembers |= groupSetting.SendCopiesOfChatsAndEvents.Value;
        }

        if (groupSetting.HideGlobalAddressList != null)
        {
          hideFromOutlookClients |= groupSetting.HideGlobalAddressList.Value;
        }

        if (groupSetting.Privacy != null)
        {
          visibility |= groupSetting.Privacy.Value;
        }
      }
    }

    if (allowExternalSenders)
    {
      properties.Add("allowExternalSenders");
    }

    if (autoSubscribeNewMembers)
    {
      properties.Add("autoSubscribeNewMembers");
    }

    if (hideFromOutlookClients)
    {
      properties.Add("hideFromOutlookClients");
    }

    if (visibility)
    {
      properties.Add("visibility");
    }

    return properties;
  }

  /// <summary>
  /// Turns section items into property names. Items with empty names and names with the wkfield-
  /// prefix contribute nothing. Names in field2RelatedPropertiesMap expand to their related list
  /// instead of themselves, so "c" yields c, co and countryCode. Duplicates are not removed.
  /// </summary>
  private static IList<string> GetSectionProperties(DirectoryPropertiesSectionDto section, bool forDetailsView)
  {
    var properties = new List<string>(section.Items.Length);
    foreach (DirectoryPropertiesSectionItemDto item in section.Items)
    {
      if (string.IsNullOrEmpty(item.Name))
      {
        continue;
      }
      if (item.Name.StartsWith("wkfield-", StringComparison.OrdinalIgnoreCase))
      {
        continue;
      }

      if (field2RelatedPropertiesMap.TryGetValue(item.Name, out string[]? relatedProps))
      {
        properties.AddRange(relatedProps);
        continue;
      }

      // In details views a multi-value secondary field is added before the primary one when the
      // item's parameters ask to display it, or when there are no parameters. For example,
      // "mobile" with null Parameters yields ["otherMobile", "mobile"].
      if (forDetailsView)
      {
        string? secondaryFld = GetSecondaryFieldName(item.Name);
        bool displaySecondaryFld = item.Parameters is DirectoryPropertiesSectionItemPrimarySecondaryParamsDto { DisplaySecondaryProperty: true } || item.Parameters is null;
        if (secondaryFld is not null && displaySecondaryFld)
        {
          properties.Add(secondaryFld);
        }
      }
      properties.Add(item.Name);
    }

    return properties;
  }

  /// <summary>
  /// Keys are case-insensitive, so "USERACCOUNTCONTROL" in a form finds the userAccountControl
  /// entry; each list includes the key itself where it is a real property.
  /// </summary>
  private static Dictionary<string, string[]> CreateFieldRelatedProperties()
  {
    var dictionary = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
    dictionary.Add("userAccountControl", new[] { "userAccountControl", "adm-CanNotChangePassword", "pwdLastSet" });
    dictionary.Add("c", new[] { "c", "co", "countryCode" });
    dictionary.Add("adm-ManagedByList", new[] { "managedBy", "adm-ManagerCanUpdateMembershipViaNativeTools", "adm-ManagedByList" });
    dictionary.Add("wkfield-address", new[] { "streetAddress", "c", "co", "countryCode", "l", "st", "postalCode" });
    dictionary.Add("wkfield-principalCanJoinComputer", new[] { "adm-UserOrGroupThatCanJoinComputerToDomain" });
    return dictionary;
  }

  /// <summary>
  /// Pairs a single-valued attribute with its multi-value secondary attribute. The switch compares
  /// ordinally and case-sensitively, so "Mobile" returns null and adds nothing.
  /// </summary>
  private static string? GetSecondaryFieldName(string propertyName) => propertyName switch
  {
    "mobile" => "otherMobile",
    "telephoneNumber" => "otherTelephone",
    "homePhone" => "otherHomePhone",
    "pager" => "otherPager",
    "facsimileTelephoneNumber" => "otherFacsimileTelephoneNumber",
    "ipPhone" => "otherIpPhone",
    "wWWHomePage" => "Url",
    _ => null
  };

  /// <summary>
  /// When custom attributes are enabled, all fifteen Exchange custom attribute names, numbered 1 to
  /// 15, become readable; otherwise nothing is added.
  /// </summary>
  private void AddExchangeCustomAttributesToSchema(ExchangePropertiesSettingsDto parameters)
  {
    if (parameters.General.CustomAttributesEnabled)
    {
      for (int i = 1; i <= 15; ++i)
      {
        SchemaRestrictor.AddAllowedProperty(AdmExchangeCustomAttributes.GetCustomAttributeName(i));
      }
    }
  }
}
