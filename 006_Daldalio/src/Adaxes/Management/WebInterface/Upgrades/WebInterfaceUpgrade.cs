/*
 * Upgrades the stored web interface configurations. It loads the common sign-in configuration and
 * then each web interface configuration as JSON DTOs, limited to the elements a subclass asks for.
 * It runs a tree of overridable hooks over each DTO and writes the DTO back only when some hook
 * reports a change. Subclasses pick what to load through the two abstract element lists, and
 * returning null skips that kind of configuration entirely. Hooks change the DTO in place and
 * return true to request a save, while UpgradeContext tells each hook which configuration it is
 * working on.
 */
using System;
using System.Linq;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Management.WebInterface.Upgrades;

/// <summary>
/// Base for one upgrade step. A subclass overrides only the hooks it needs, and every hook left
/// alone reports no change.
/// </summary>
internal abstract class WebInterfaceUpgrade
{
    /// <summary>
    /// Returns the JSON element names to load from the common sign-in configuration, added after
    /// the identity elements that Upgrade always requests. Null means the common sign-in
    /// configuration is neither loaded nor saved.
    /// </summary>
    protected abstract string[] GetCommonSignInElementsToUpgrade();

    /// <summary>
    /// Returns the JSON element names to load from each web interface configuration, added after
    /// the identity elements. Null skips every web interface.
    /// </summary>
    protected abstract string[] GetWebUIElementsToUpgrade();

    /// <summary>
    /// Handles the common sign-in configuration first, then each web interface in the order the
    /// container enumerates them. Each configuration is loaded, upgraded and saved on its own, so a
    /// save of one happens before the next is loaded.
    /// </summary>
    public void Upgrade()
    {
        var configContainer = WebUIConfigurationHelper.GetConfigurationContainer();

        //upgrade common settings
        var commonSignInElementsToLoad = GetCommonSignInElementsToUpgrade();
        if (commonSignInElementsToLoad != null)
        {
            var commonSignInConfigHolder = configContainer.GetCommonSignInConfig();

            // The identity elements are always requested so the context can be filled in. Concat
            // does not remove duplicates, so a subclass list that repeats one of these names is
            // passed on as it stands.
            var elementsToLoad = new[]
            {
                "id",
                "enabled",
                "name",
                "initialBuiltInId"
            }.Concat(commonSignInElementsToLoad).ToArray();
            var dto = LoadConfig<CommonSignInConfigurationDto>(commonSignInConfigHolder, elementsToLoad);

            // A missing enabled flag counts as disabled. DisplayName is not set here, so it stays
            // null for the common sign-in context.
            var context = new UpgradeContext
            {
                ConfigType = dto.Type,
                Enabled = dto.Enabled ?? false,
                Name = dto.Name,
                InitialBuiltInId = dto.InitialBuiltInId,
                Holder = (IAdmObject)commonSignInConfigHolder
            };

            // The argument's static type is CommonSignInConfigurationDto, so this call goes to the
            // common sign-in overload of Upgrade, which also runs the shared hooks.
            if (Upgrade(dto, context))
            {
                SaveConfig(commonSignInConfigHolder, dto);
            }
        }

        //upgrade all web interfaces
        var webInterfacesConfigHolder = configContainer.GetAllWebInterfaceConfigs();

        var webInterfaceElementsToLoad = GetWebUIElementsToUpgrade();
        if (webInterfaceElementsToLoad != null)
        {
            // Same identity prefix as for common sign-in, plus displayName, which
            // IsConfigurationType also consults.
            webInterfaceElementsToLoad = new[]
            {
                "id",
                "name",
                "enabled",
                "displayName",
                "initialBuiltInId"
            }.Concat(webInterfaceElementsToLoad).ToArray();
            foreach (var holder in webInterfacesConfigHolder)
            {
                var dto = LoadConfig<WebInterfaceConfigurationDto>(holder, webInterfaceElementsToLoad);
                // A holder whose JSON deserializes to null is skipped, and no context is built for
                // it.
                if (dto == null)
                {
                    continue;
                }

                var context = new UpgradeContext
                {
                    ConfigType = dto.Type,
                    Enabled = dto.Enabled ?? false,
                    Name = dto.Name,
                    DisplayName = dto.DisplayName,
                    InitialBuiltInId = dto.InitialBuiltInId,
                    Holder = (IAdmObject)holder
                };

                // Goes to the WebInterfaceConfigurationDto overload by static type. An unchanged
                // DTO is never written back.
                if (Upgrade(dto, context))
                {
                    SaveConfig(holder, dto);
                }
            }
        }
    }

    /// <summary>
    /// Runs the hooks for sections shared by both configuration kinds. A hook is called only when
    /// its section was loaded and is non-null. The non-short-circuiting |= makes every applicable
    /// hook run even after an earlier one returned true, and the result is true if any of them
    /// changed something. UpgradeDescription runs first and gets the whole DTO with no context.
    /// </summary>
    protected virtual bool Upgrade(WebInterfaceConfigurationDtoBase config, UpgradeContext context)
    {
        var changed = UpgradeDescription(config);

        if (config.AutoLogon != null)
            changed |= UpgradeAutoLogon(config.AutoLogon, context);

        if (config.BruteForceProtection != null)
            changed |= UpgradeBruteForceProtection(config.BruteForceProtection, context);

        if (config.SignInUsernameSettings != null)
            changed |= UpgradeSignInUsernameSettings(config.SignInUsernameSettings, context);

        if (config.SignInPageCustomization != null)
            changed |= UpgradeSignInPageCustomization(config.SignInPageCustomization, context);

        if (config.AccessControlForWebServers != null)
            changed |= UpgradeAccessControlForWebServers(config.AccessControlForWebServers, context);

        if (config.Logo != null)
            changed |= UpgradeLogo(config.Logo, context);

        if (config.Favicon != null)
            changed |= UpgradeFavicon(config.Favicon, context);

        if (config.Colors != null)
            changed |= UpgradeColors(config.Colors, context);

        if (config.HelpAndSupportLinks != null)
            changed |= UpgradeHelpAndSupportLinks(config.HelpAndSupportLinks, context);

        if (config.AdvancedParameters != null)
            changed |= UpgradeAdvancedParameters(config.AdvancedParameters, context);

        if (config.Translations != null)
            changed |= UpgradeTranslations(config.Translations, context);

        return changed;
    }

    /// <summary>
    /// Adds the hooks that exist only for common sign-in.
    /// </summary>
    protected virtual bool Upgrade(CommonSignInConfigurationDto config, UpgradeContext context)
    {
        // The cast selects the shared overload. Without it, overload resolution would pick this
        // same method and recurse without end.
        var changed = Upgrade((WebInterfaceConfigurationDtoBase)config, context);

        if (config.WebInterfaceSelection != null)
            changed |= UpgradeWebInterfaceSelection(config.WebInterfaceSelection, context);

        if (config.SignInPasswordSelfService != null)
            changed |= UpgradeSignInPasswordSelfService(config.SignInPasswordSelfService, context);
        
        return changed;
    }

    /// <summary>
    /// Adds the web-interface-only sections after the shared ones, following the same null-guard
    /// and |= pattern as the shared overload.
    /// </summary>
    protected virtual bool Upgrade(WebInterfaceConfigurationDto config, UpgradeContext context)
    {
        // The cast sends this call to the shared overload and keeps it from calling itself.
        var changed = Upgrade((WebInterfaceConfigurationDtoBase)config, context);

        // Actions go to the private UpgradeActions, which cannot be overridden. Subclasses reach
        // individual actions through UpgradeAction instead.
        if (config.Actions != null)
            changed |= UpgradeActions(config.Actions, context);

        if (config.Operations != null)
            changed |= UpgradeOperations(config.Operations, context);

        if (config.FormsAndViews != null)
            changed |= UpgradeFormsAndViews(config.FormsAndViews, context);

        if (config.Components != null)
            changed |= UpgradeComponents(config.Components, context);

        if (config.PageFooter != null)
            changed |= UpgradePageFooter(config.PageFooter, context);

        if (config.HomePageHeader != null)
            changed |= UpgradeHomePageHeader(config.HomePageHeader, context);

        if (config.HomePageCharts != null)
            changed |= UpgradeHomePageCharts(config.HomePageCharts, context);

        if (config.HomePageContent != null)
            changed |= UpgradeHomePageContent(config.HomePageContent, context);

        if (config.HomePageCards != null)
            changed |= UpgradeHomePageCards(config.HomePageCards, context);

        if (config.BrowsingFilter != null)
            changed |= UpgradeBrowsingFilter(config.BrowsingFilter, context);

        if (config.MouseoverPopups != null)
            changed |= UpgradeMouseoverPopups(config.MouseoverPopups, context);

        if (config.QuickSelectAndFilter != null)
            changed |= UpgradeQuickSelectAndFilter(config.QuickSelectAndFilter, context);

        if (config.Navigation != null)
            changed |= UpgradeNavigation(config.Navigation, context);

        if (config.Columns != null)
            changed |= UpgradeColumns(config.Columns, context);

        if (config.ExecutionLog != null)
            changed |= UpgradeExecutionLog(config.ExecutionLog, context);

        if (config.UserImages != null)
            changed |= UpgradeUserImages(config.UserImages, context);

        if (config.AccountAndPasswordStatuses != null)
            changed |= UpgradeAccountAndPasswordStatuses(config.AccountAndPasswordStatuses, context);

        if (config.AccessControlForUsers != null)
            changed |= UpgradeAccessControlForUsers(config.AccessControlForUsers, context);

        if (config.Search != null)
            changed |= UpgradeSearch(config.Search, context);

        if (config.Reports != null)
            changed |= UpgradeReports(config.Reports, context);

        if (config.Theme != null)
            changed |= UpgradeTheme(config.Theme, context);

        if (config.IdleSignOut != null)
            changed |= UpgradeIdleSignOut(config.IdleSignOut, context);

        return changed;
    }

    /// <summary>
    /// Leaf hook. The default returns false, so without an override this section never causes a
    /// save. An override should return true only when it actually changed the DTO.
    /// </summary>
    protected virtual bool UpgradeSignInUsernameSettings(SignInUsernameSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeSignInPageCustomization(SignInPageCustomizationDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeAccessControlForWebServers(AccessControlForServersSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeLogo(LogoSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    /// <summary>
    /// Unlike the other hooks this one gets the whole DTO and no context, so it can touch top-level
    /// fields.
    /// </summary>
    protected virtual bool UpgradeDescription(WebInterfaceConfigurationDtoBase config)
    {
        return false;
    }

    protected virtual bool UpgradeFavicon(FaviconSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeColors(ColorsSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeHelpAndSupportLinks(HelpSupportLinkSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    /// <summary>
    /// The default leaves the advanced parameters alone. An override gets the whole array and can
    /// change its elements in place.
    /// </summary>
    protected virtual bool UpgradeAdvancedParameters(AdvancedParameterDto[] configs, UpgradeContext context)
    {
        return false;
    }

    /// <summary>
    /// Works like the advanced parameters hook, but for the translation override array.
    /// </summary>
    protected virtual bool UpgradeTranslations(TranslationOverridesDto[] config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeAutoLogon(AutoLogonSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeBruteForceProtection(BruteForceProtectionSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    /// <summary>
    /// Called only for the common sign-in configuration, because only that DTO type exposes this
    /// section.
    /// </summary>
    protected virtual bool UpgradeWebInterfaceSelection(WebInterfaceSelectionSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeSignInPasswordSelfService(PasswordSelfServiceSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    /// <summary>
    /// Walks the ungrouped actions and the actions inside each group, and skips any list or group
    /// list that is null.
    /// </summary>
    private bool UpgradeActions(ActionsSettingsDto config, UpgradeContext context)
    {
        var changed = false;
        if (config.Actions != null)
        {
            // Plain assignment is enough here because changed is still false at this point.
            changed = UpgradeActions(config.Actions, context);
        }

        if (config.Groups != null)
        {
            foreach (var group in config.Groups)
            {
                if (group.Actions != null)
                {
                    changed |= UpgradeActions(group.Actions, context);
                }
            }
        }

        return changed;
    }

    /// <summary>
    /// Maps each action kind to the form or view it customizes and hands that view to the
    /// forms-and-views chain. Create and Copy both use FormViewType.Create, Modify uses Modify, and
    /// View uses ViewCustomization rather than FormCustomization with FormViewType.View. Any other
    /// action type returns false. Each cast expects the concrete DTO class to match action.Type.
    /// </summary>
    protected virtual bool UpgradeAction(ActionDtoBase action, UpgradeContext context)
    {
        bool changed = false;
        switch (action.Type)
        {
            case ActionType.Create:
                var createAction = (CreateObjectActionDto)action;
                if (createAction.FormCustomization?.CustomizedView != null)
                {
                    changed |= UpgradeFormsAndViews(createAction.FormCustomization.CustomizedView,
                        createAction.ObjectType, FormViewType.Create, context);
                }
                break;
            case ActionType.Copy:
                var copyAction = (CopyObjectActionDto)action;
                if (copyAction.FormCustomization?.CustomizedView != null)
                {
                    changed |= UpgradeFormsAndViews(copyAction.FormCustomization.CustomizedView,
                        copyAction.ObjectType, FormViewType.Create, context);
                }
                break;
            case ActionType.Modify:
                var modifyAction = (ModifyObjectActionDto)action;
                if (modifyAction.FormCustomization?.CustomizedView != null)
                {
                    changed |= UpgradeFormsAndViews(modifyAction.FormCustomization.CustomizedView,
                        modifyAction.ObjectType, FormViewType.Modify, context);
                }
                break;
            case ActionType.View:
                var viewAction = (ViewObjectActionDto)action;
                if (viewAction.ViewCustomization?.CustomizedView != null)
                {
                    changed |= UpgradeFormsAndViews(viewAction.ViewCustomization.CustomizedView,
                        viewAction.ObjectType, FormViewType.View, context);
                }
                break;
        }
        return changed;
    }
    /// <summary>
    /// Sends each action to UpgradeAction and ORs the results, so one changed action is enough to
    /// return true.
    /// </summary>
    private bool UpgradeActions(ActionDtoBase[] actions, UpgradeContext context)
    {
        var changed = false;

        foreach (var action in actions)
        {
            changed |= UpgradeAction(action, context);
        }

        return changed;
    }

    /// <summary>
    /// Iterates the regular operations and then the custom command items. Neither collection is
    /// null-checked here, so both must be present whenever the Operations section was loaded.
    /// </summary>
    protected virtual bool UpgradeOperations(OperationsSettingsDto config, UpgradeContext context)
    {
        var changed = false;
        foreach (var op in config.Operations)
        {
            changed |= UpgradeOperation(op, context);
        }

        // Each item goes to whichever UpgradeOperation overload matches the element type of Items,
        // so an override of one overload does not cover the other.
        foreach (var op in config.CustomCommands.Items)
        {
            changed |= UpgradeOperation(op, context);
        }
       
        return changed;
    }

    protected virtual bool UpgradeOperation(OperationDtoBase config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeOperation(CustomCommandOperationDto config, UpgradeContext context)
    {
        return false;
    }

    /// <summary>
    /// Entry to the forms-and-views chain. It descends from object types to form kinds, then to
    /// directory variants, then to sections, and ORs results at every level.
    /// </summary>
    protected virtual bool UpgradeFormsAndViews(FormsAndViewsSettingsDto config, UpgradeContext context)
    {
        var changed = false;
        foreach (var objectTypeConfig in config.ObjectTypes)
        {
            changed |= UpgradeFormsAndViews(objectTypeConfig, context);
        }

        return changed;
    }

    /// <summary>
    /// Assigns each form kind its view type: ObjectView is View, CreateForm is Create, ModifyForm
    /// is Modify and RenameForm is Rename. A missing form is skipped.
    /// </summary>
    protected virtual bool UpgradeFormsAndViews(ObjectTypeConfigurationDto config, UpgradeContext context)
    {
        var changed = false;

        if (config.ObjectView != null)
        {
            changed |= UpgradeFormsAndViews(config.ObjectView, config.ObjectType, FormViewType.View, context);
        }

        if (config.CreateForm != null)
        {
            changed |= UpgradeFormsAndViews(config.CreateForm, config.ObjectType, FormViewType.Create, context);
        }

        if (config.ModifyForm != null)
        {
            changed |= UpgradeFormsAndViews(config.ModifyForm, config.ObjectType, FormViewType.Modify, context);
        }

        if (config.RenameForm != null)
        {
            changed |= UpgradeFormsAndViews(config.RenameForm, config.ObjectType, FormViewType.Rename, context);
        }

        return changed;
    }

    /// <summary>
    /// Splits a view into its Default, OnPrem and Azure variants. All three reach the same
    /// section-level overload with a different directoryType.
    /// </summary>
    protected virtual bool UpgradeFormsAndViews(DirectoryObjectViewDto config, string objectType,
        FormViewType viewType, UpgradeContext context)
    {
        var changed = false;
        if (config.Default != null)
        {
            // The Default variant is passed default(DirectoryType), the enum's zero value, and not
            // a dedicated marker.
            changed |= UpgradeFormsAndViews(config.Default, objectType, viewType, default(DirectoryType), context);
        }

        if (config.OnPrem != null)
        {
            changed |= UpgradeFormsAndViews(config.OnPrem, objectType, viewType, DirectoryType.OnPremise, context);
        }

        if (config.Azure != null)
        {
            changed |= UpgradeFormsAndViews(config.Azure, objectType, viewType, DirectoryType.AzureAD, context);
        }

        return changed;
    }

    protected virtual bool UpgradeFormsAndViews(DirectoryObjectViewSettingsDto config, string objectType,
        FormViewType viewType, DirectoryType directoryType, UpgradeContext context)
    {
        var changed = false;
        // Sections is iterated without a null check, so each loaded variant is expected to carry a
        // sections array.
        foreach (var section in config.Sections)
        {
            changed |= UpgradeFormsAndViews(section, objectType, viewType, directoryType, context);
        }

        return changed;
    }

    /// <summary>
    /// Lowest level of the forms chain. Overrides see each section together with its object type,
    /// form kind and directory variant.
    /// </summary>
    protected virtual bool UpgradeFormsAndViews(DirectoryObjectViewSectionDtoBase config, string objectType, FormViewType viewType,
        DirectoryType directoryType, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeComponents(ComponentsSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradePageFooter(PageFooterSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeHomePageHeader(HomePageHeaderSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeHomePageCharts(HomePageChartsSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeHomePageContent(HomePageContentSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeHomePageCards(HomePageCardsSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeBrowsingFilter(BrowsingFilterSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeMouseoverPopups(MouseoverPopupSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeQuickSelectAndFilter(QuickSelectFilterSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeNavigation(NavigationSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeColumns(BrowsingColumnsSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeExecutionLog(ExecutionLogSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeUserImages(UserImagesSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeAccountAndPasswordStatuses(AccountPasswordStatusSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeAccessControlForUsers(AccessControlSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeSearch(SearchSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeReports(ReportsSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeTheme(ThemeSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    protected virtual bool UpgradeIdleSignOut(IdleSignOutSettingsDto config, UpgradeContext context)
    {
        return false;
    }

    /// <summary>
    /// Reads only the named elements from the directory object. The request parameters are
    /// serialized to JSON, passed to ToJson, and the returned JSON is deserialized into T.
    /// </summary>
    private static T LoadConfig<T>(IAdmTop obj, string[] elements) where T : WebInterfaceConfigurationDtoBase
    {
        // The holder must implement IAdmConfigObjectJson, otherwise this cast throws.
        var jsonObject = (IAdmConfigObjectJson)obj;

        var settings = new WebInterfaceConfigJsonParams
        {
            Elements = elements,
            ReturnReferencesToUnavailableObjects = true
        };

        string json = jsonObject.ToJson(settings.ToJson());
        var dto = JsonSerializationHelper.Deserialize<T>(json);

        return dto;
    }

    /// <summary>
    /// Serializes the whole DTO, which holds only the elements that LoadConfig requested, and
    /// writes it back through FromJson with null as the first argument.
    /// </summary>
    private static void SaveConfig(IAdmTop obj, WebInterfaceConfigurationDtoBase config)
    {
        var jsonObject = (IAdmConfigObjectJson)obj;

        string json = JsonSerializationHelper.Serialize(config);
        jsonObject.FromJson(null, json);
    }

    /// <summary>
    /// Init-only description of the configuration being upgraded, built once per configuration
    /// before its hooks run.
    /// </summary>
    protected class UpgradeContext
    {
        public WebInterfaceConfigurationType ConfigType { get; init; }

        public string Name { get; init; }
        public string DisplayName { get; init; }

        public bool Enabled { get; init; }

        public Guid? InitialBuiltInId { get; init; }
        /// <summary>
        /// The directory object the DTO came from, for hooks that need more than the DTO.
        /// </summary>
        public IAdmObject Holder { get; init;}

        /// <summary>
        /// True when the configuration counts as the built-in self-service one, using the rules in
        /// IsConfigurationType.
        /// </summary>
        public bool IsSelfServiceConfigurationType() => IsConfigurationType(
            WebInterfaceConstants.SelfServiceBuiltInConfigurationId,
            "selfservice");

        public bool IsAdminConfigurationType() => IsConfigurationType(
            WebInterfaceConstants.AdminBuiltInConfigurationId,
            "admin");

        /// <summary>
        /// A set InitialBuiltInId decides alone. For example, if it equals the self-service id,
        /// IsAdminConfigurationType is false even when Name is "Admin portal". Without that id, a
        /// current-culture, case-insensitive substring match on Name and then on DisplayName
        /// decides. For example, Name "My Admin Site" matches "admin".
        /// </summary>
        private bool IsConfigurationType(Guid builtInConfigurationId, string configName)
        {
            if (InitialBuiltInId != null)
            {
                return InitialBuiltInId == builtInConfigurationId;
            }

            // Name is not null-checked, unlike DisplayName, so it must be set whenever
            // InitialBuiltInId is null.
            if (Name.Contains(configName, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            // DisplayName is always null for the common sign-in context, so only Name is checked
            // there.
            if (DisplayName != null &&
                DisplayName.Contains(configName, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
