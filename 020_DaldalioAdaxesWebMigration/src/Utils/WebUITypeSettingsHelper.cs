using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Search;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Management.WebUI.Browsing;
using Daldalio.Adaxes.Management.WebUI.Operations;
using Daldalio.Adaxes.Management.WebUI.Actions;
using Daldalio.Adaxes.Management.WebUI.Exchange;
using Daldalio.Adaxes.Management.WebUI.Search;
using Daldalio.Adaxes.Management.WebUI.Base;

namespace Daldalio.Adaxes.Web.Migration.Utils
{
    /// <summary>
    /// Helper methods for normalizing web UI type settings from Adaxes 3.x to 2019.0.
    /// </summary>
    internal static class WebUITypeSettingsHelper
    {
        private const string adminConfigName = "admin";

        private const string helpDeskConfigName = "helpdesk";

        private const string selfServiceConfigName = "selfservice";

        private const int defaultIconIndex = -1;

        /// <summary>
        /// Normalizes web UI type settings from Adaxes 3.x to 2019.0.
        /// Executes some upgrade actions for missed settings which not covered in WebUITypeUpgrader.
        /// </summary>
        /// <param name="configuration">Source web configuration.</param>
        /// <param name="sourceConfigurationName">Source configuration name required for some upgrade steps.</param>
        /// <param name="webUIConfigContainer">Web configuration container required for some upgrade steps.</param>
        public static void NormalizeConfiguration(IAdmWebUITypeConfiguration configuration, string sourceConfigurationName, IAdmWebUIConfigurationContainer webUIConfigContainer)
        {
            // The interface kind is inferred from the configuration name by a case-insensitive
            // substring match. For example, "Corp-SelfService" counts as self-service. The result
            // decides which of the steps below add features.
            bool isSelfServiceConfig = IsSelfServiceConfigurationType(sourceConfigurationName);
            // This is null for self-service, and every later step that receives it treats null as
            // "add no new mailbox classes".
            string[] addedObjectClasses = GetAddedObjectClasses(isSelfServiceConfig);
            if (addedObjectClasses != null)
            {
                UpgradeBrowsingSettingsTo20191(configuration, addedObjectClasses);
            }
            UpgradeActionsSettingsTo20191(configuration, isSelfServiceConfig);
            UpgradeSearchSettingsTo20191(configuration, isSelfServiceConfig);

            // The built-in configuration is looked up by the same name matching. Its forms for the
            // new mailbox classes are copied into this configuration further down.
            string builtinConfigurationId = GetBuiltInConfigurationIdByName(sourceConfigurationName);
            IAdmWebUITypeConfiguration formsViewsBuiltinConfig =
                (IAdmWebUITypeConfiguration)webUIConfigContainer.GetBuiltInConfiguration(builtinConfigurationId);
            UpgradeFormsViewsSettingsTo20191(configuration, formsViewsBuiltinConfig, addedObjectClasses, isSelfServiceConfig);
            UpgradeEditExchangePropertiesOperationSettingsTo20191(configuration, addedObjectClasses, isSelfServiceConfig);

            // The 2019.2 browsing-column step rebuilds AvailableColumns from the legacy column
            // list. The 2020.1 column step appends to that rebuilt list, so it must run after the
            // 2019.2 step.
            UpgradeOperationsSettingsTo20192(configuration, isSelfServiceConfig);
            UpgradeHomePageCardsSettingsTo20192(configuration, isSelfServiceConfig);
            UpgradeBrowsingColumnsSettingsTo20192(configuration, isSelfServiceConfig);

            UpgradeManagementFormsViewsSettingsTo20201(configuration, isSelfServiceConfig);
            UpgradeBrowsingColumnsSettingsTo20201(configuration, isSelfServiceConfig);

            // The 2021.1 steps run for every interface kind. The operations step filters on the
            // display name by itself.
            UpgradeComponentsSettingsTo20211(configuration);
            UpgradeOperationsSettingsTo20211(configuration);
        }

        /// <summary>
        /// Gets GUID of built-in configuration.
        /// </summary>
        /// <param name="configurationName">Configuration name to get GUID for (as admin, selfservice or helpdesk).</param>
        /// <returns>Built-in configuration GUID as string.</returns>
        private static string GetBuiltInConfigurationIdByName(string configurationName)
        {
            // Admin is checked first, so a name containing both "admin" and "helpdesk" maps to the
            // admin built-in configuration.
            if (configurationName.IndexOf(adminConfigName, StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                return Management.WebUI.WebUIConfigurationConstants.AdminBuiltInConfigurationId.ToString();
            }
            if (configurationName.IndexOf(helpDeskConfigName, StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                return Management.WebUI.WebUIConfigurationConstants.HelpDeskBuiltInConfigurationId.ToString();
            }
            if (configurationName.IndexOf(selfServiceConfigName, StringComparison.CurrentCultureIgnoreCase) != -1)
            {
                return Management.WebUI.WebUIConfigurationConstants.SelfServiceBuiltInConfigurationId.ToString();
            }
            // A name matching none of the three kinds falls back to the admin built-in
            // configuration.
            return Management.WebUI.WebUIConfigurationConstants.AdminBuiltInConfigurationId.ToString();
        }

        #region Actions settings STARTS

        /// <summary>
        /// Normalizes Exchange properties settings of Modify Exchange properties actions.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void UpgradeActionsSettingsTo20191(IAdmWebUITypeConfiguration configuration, bool isSelfServiceConfig)
        {
            // Top-level actions and the actions inside each group are normalized the same way.
            // Changed settings are assigned back to the configuration afterwards.
            var mainSettings = configuration.ActionsSettings;
            NormalizeActions(mainSettings.Actions, isSelfServiceConfig);
            foreach (IAdmWebUIActionGroup group in mainSettings.Groups)
            {
                NormalizeActions(group.Actions, isSelfServiceConfig);
            }
            configuration.ActionsSettings = mainSettings;
        }

        /// <summary>
        /// Normalizes actions settings (Exchange properties settings of Modify Exchange properties actions for users).
        /// </summary>
        /// <param name="actions">Group actions collection.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void NormalizeActions(IAdmWebUIActionCollection actions, bool isSelfServiceConfig)
        {
            foreach (IAdmWebUIAction action in actions)
            {
                if (action.ActionType == ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_EXCHANGE_PROPERTIES)
                {
                    IAdmWebUIModifyExchangePropertiesAction modifyExchConfig = (IAdmWebUIModifyExchangePropertiesAction)action;
                    // Only Modify Exchange properties actions aimed at users are touched. Actions
                    // for other recipient types keep their settings.
                    if (modifyExchConfig.RecipeintType == ADM_WEBUI_RECIPEINT_TYPES_ENUM.ADM_WEBUI_RECIPEINT_TYPE_USER)
                    {
                        IAdmWebUIExchangePropertiesSettings exchangeSettings = modifyExchConfig.Parameters;
                        NormalizeExchangePropertiesSettings(exchangeSettings, isSelfServiceConfig);
                        modifyExchConfig.Parameters = exchangeSettings;
                    }
                }
            }
        }

        #endregion Actions settings ENDS

        #region Browsing settings STARTS

        /// <summary>
        /// Upgrades Browsing section settings to 2019.1 version.
        /// </summary>
        /// <param name="configuration">WebUI type configuration.</param>
        /// <param name="addedObjectClasses">New object classes.</param>
        private static void UpgradeBrowsingSettingsTo20191(IAdmWebUITypeConfiguration configuration, string[] addedObjectClasses)
        {
            IAdmWebUIBrowsingFilterOptionsSettings browsingSettings = configuration.BrowsingFilterOptionsSettings;
            // New mailbox object types are added only when the browsing filter already lists
            // users. A filter without users stays unchanged.
            if (IsContainUserObjectClass(browsingSettings.ObjectTypes))
            {
                List<IAdmWebUIBrowsingObjectTypeSettings> updatedBrowsingSettings =
                    new List<IAdmWebUIBrowsingObjectTypeSettings>(browsingSettings.ObjectTypes);
                // Nothing checks for existing entries, so running this twice on one configuration
                // adds the classes twice.
                foreach (string addedObjectClass in addedObjectClasses)
                {
                    // Each new type is added unselected (false) with the default icon index -1.
                    updatedBrowsingSettings.Add(
                        new AdmWebUIBrowsingObjectTypeSettings(addedObjectClass, false, defaultIconIndex));
                }
                browsingSettings.ObjectTypes = updatedBrowsingSettings.ToArray();
                configuration.BrowsingFilterOptionsSettings = browsingSettings;
            }
        }

        #endregion Browsing settings ENDS

        #region Search section settings STARTS

        /// <summary>
        /// Upgrades Search section settings to 2019.1 version.
        /// </summary>
        /// <param name="configuration">WebUI type configuration.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void UpgradeSearchSettingsTo20191(IAdmWebUITypeConfiguration configuration, bool isSelfServiceConfig)
        {
            // The same two search types are appended to the advanced, alphabetical and quick
            // search lists.
            IAdmWebUISearchSettings searchSettings = configuration.SearchSettings;
            searchSettings.AdvancedSearchObjectTypes =
                GetNormalizedSearchObjectTypes(searchSettings.AdvancedSearchObjectTypes, isSelfServiceConfig);
            searchSettings.AlphabeticalSearchObjectTypes =
                GetNormalizedSearchObjectTypes(searchSettings.AlphabeticalSearchObjectTypes, isSelfServiceConfig);
            searchSettings.QuickSearchObjectTypes =
                GetNormalizedSearchObjectTypes(searchSettings.QuickSearchObjectTypes, isSelfServiceConfig);
            configuration.SearchSettings = searchSettings;
        }

        /// <summary>
        /// Gets normalized search object types with added additional resources and linked mailboxes.
        /// </summary>
        /// <param name="searchObjectTypes">Search object types.</param>
        /// <param name="isSelfServiceConfig">Is current configuration for self-service web ui.</param>
        /// <returns>Normalized search object types.</returns>
        private static IAdmWebUISearchObjectType[] GetNormalizedSearchObjectTypes(IAdmWebUISearchObjectType[] searchObjectTypes, bool isSelfServiceConfig)
        {
            List<IAdmWebUISearchObjectType> searchObjectTypesList =
                new List<IAdmWebUISearchObjectType>(searchObjectTypes);
            // Outside self-service, the resources search type can be edited and counts as custom.
            // In self-service it is fixed.
            bool allowEditSearchObjectTypes = !isSelfServiceConfig;
            bool isCustomSearchObjectsType = !isSelfServiceConfig;
            searchObjectTypesList.Add(
                new AdmWebUISearchObjectType(
                    "Configuration.ResourcesSearchTypeTitle",
                    new[] { "adm-RoomMailbox", "adm-EquipmentMailbox" },
                    allowEditSearchObjectTypes,
                    isCustomSearchObjectsType,
                    "Configuration.ResourcesSearchTypeTooltip",
                    "Configuration.ResourcesSearchTypeConfiguratorTitle"));
            // The linked mailboxes search type is never editable or custom and has no tooltip or
            // configurator title.
            searchObjectTypesList.Add(
                new AdmWebUISearchObjectType(
                    "Configuration.LinkedMailboxesSearchTypeTitle",
                    new[] { "adm-LinkedMailbox" },
                    false,
                    false,
                    null,
                    null));
            // Entries are appended without a duplicate check. Existing entries keep their order
            // ahead of the new ones.
            return searchObjectTypesList.ToArray();
        }

        /// <summary>
        /// Normalizes Exchange properties settings to 2019.1 version witn new features:
        /// - Enables LinkedMailboxEnabled and LinkedMasterAccountEnabled Exchange general settings (#BDS0042557);
        /// - Enables Block Calendar, Auto-decline new invitations and Decline all meetings automatic reply settings (#BDS0042545);
        /// - Replaced Control automapping feature by Control and cross-forest automapping feature for Delegation FullAccess (#BDS0042569);
        /// - Enables Members section in Exchange properties settings (#BDS0042552).
        /// </summary>
        /// <param name="exchangePropertiesSettings">Exchange properties settings.</param>
        /// <param name="isSelfServiceConfig">Indicates whether configuration for self-service.</param>
        public static void NormalizeExchangePropertiesSettings(IAdmWebUIExchangePropertiesSettings exchangePropertiesSettings, bool isSelfServiceConfig)
        {
            // The linked mailbox flags are set only outside self-service. The existing comment
            // gives the reason.
            if (!isSelfServiceConfig) //Self-service WebUI doesn't contain these settings. Also after self-service Exchange settings migration some default values will be broke (#BDS0043009).
            {
                IAdmWebUIExchangeGeneralPropertiesSettings2 generalSettings = (IAdmWebUIExchangeGeneralPropertiesSettings2)exchangePropertiesSettings.General;
                generalSettings.LinkedMailboxEnabled = true;
                generalSettings.LinkedMasterAccountEnabled = true;
            }

            // The three calendar options are enabled only when the time period option is already
            // enabled, so they appear together with it.
            if (exchangePropertiesSettings.AutomaticReplies.TimePeriodEnabled)
            {
                IAdmWebUIExchangeAutomaticRepliesSettings2 automaticReplies = (IAdmWebUIExchangeAutomaticRepliesSettings2)exchangePropertiesSettings.AutomaticReplies;
                automaticReplies.BlockCalendarEnabled = true;
                automaticReplies.AutoDeclineNewInvitationsEnabled = true;
                automaticReplies.DeclineAllMeetingsEnabled = true;
            }

            // The automapping option follows FullAccessEnabled, so it is on exactly when full
            // access delegation is shown. This holds in both directions.
            IAdmWebUIExchangeDelegationSettings2 delegationSettings = (IAdmWebUIExchangeDelegationSettings2)exchangePropertiesSettings.Delegation;
            delegationSettings.FullAccessSettings.AllowControlAutoMappingFeatureEnabled = exchangePropertiesSettings.Delegation.FullAccessEnabled;

            if (!isSelfServiceConfig) //Self-service WebUI doesn't contain these settings. Also after self-service Exchange settings migration some default values will be broke (#BDS0043009).
            {
                ((IAdmWebUIExchangePropertiesSettings2)exchangePropertiesSettings).Members.Enabled = true;
            }
        }

        #endregion Search section settings ENDS

        #region Management FormsViews settings STARTS

        /// <summary>
        /// Upgrades Management FormsViews section settings to 2019.1 version.
        /// </summary>
        /// <param name="configuration">WebUI type configuration.</param>
        /// <param name="builtInConfiguration">Built-in configuration.</param>
        /// <param name="addedObjectClasses">New object classes.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void UpgradeFormsViewsSettingsTo20191(IAdmWebUITypeConfiguration configuration, IAdmWebUITypeConfiguration builtInConfiguration, string[] addedObjectClasses, bool isSelfServiceConfig)
        {
            // For each object type with an Exchange properties section in its details view, the
            // single parameter set is split into per-recipient-type settings.
            IAdmWebUIManagementFormsViewsSettings formsViewsSettings =
                    configuration.ManagementFormsViewsSettings;
            foreach (IAdmWebUIObjectTypeConfiguration objectTypeFormsViewsConfig in formsViewsSettings.ObjectTypes)
            {
                IAdmWebUIExchangePropertiesSection exchangePropertiesSection = GetExchangePropertiesSection(objectTypeFormsViewsConfig.DetailsView.Sections);
                if (exchangePropertiesSection != null)
                {
                    // Add recipient settings
                    ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] recipientTypes =
                        GetExchPropRecipientTypes(objectTypeFormsViewsConfig.ObjectType);
                    // Object types other than user, My Account, contact and group get an empty
                    // list, so their section ends up with no recipient type settings.
                    var recipientTypeSettingsList =
                        new List<IAdmWebUIExchangePropertiesSettingsRecipientType>(recipientTypes.Length);
                    foreach (ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType in recipientTypes)
                    {
                        // Every recipient type is built from the section's Parameters.
                        // Normalization only sets flags to true or to values copied from the same
                        // settings, so applying it for both User and My Account gives the same
                        // result as applying it once.
                        IAdmWebUIExchangePropertiesSettings exchangeSettings = exchangePropertiesSection.Parameters;
                        if (recipientType == ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_USER ||
                            recipientType == ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MY_ACCOUNT)
                        {
                            NormalizeExchangePropertiesSettings(exchangeSettings, isSelfServiceConfig);
                        }
                        // Each recipient type setting is created enabled (true).
                        recipientTypeSettingsList.Add(
                            new AdmWebUIExchangePropertiesSettingsRecipientType(true, recipientType, exchangeSettings));
                    }

                    var exchangePropertiesSectionParameters =
                        (IAdmWebUIExchangePropertiesSection2)exchangePropertiesSection;
                    exchangePropertiesSectionParameters.RecipientTypeSettings =
                        recipientTypeSettingsList.ToArray();
                }
            }

            // Forms for the new mailbox classes are added only when user forms exist. Classes the
            // built-in configuration lacks are skipped.
            if (addedObjectClasses != null && HasUserFormsViewsConfig(formsViewsSettings.ObjectTypes)) // Add new object classes.
            {
                IAdmWebUIObjectTypeConfigurationsCollection objectTypeFormsViewsConfigsCollection = formsViewsSettings.ObjectTypes;
                foreach (string objectClass in addedObjectClasses)
                {
                    // Built-in configuration could not contain need configuration for added object classes
                    IAdmWebUIObjectTypeConfiguration formsViewsBuiltinConfig = GetFormsViewsConfig(objectClass,
                        builtInConfiguration.ManagementFormsViewsSettings.ObjectTypes);
                    if (formsViewsBuiltinConfig != null)
                    {
                        // The built-in form object is normalized and then added directly to this
                        // configuration's collection.
                        NormalizeFormsViewsConfig(formsViewsBuiltinConfig, isSelfServiceConfig);
                        objectTypeFormsViewsConfigsCollection.Add(formsViewsBuiltinConfig);
                    }
                }
            }

            // This assigns back the forms settings, including both the per-recipient-type sections
            // and the added object types.
            configuration.ManagementFormsViewsSettings = formsViewsSettings;
        }

        /// <summary>
        /// Gets ExchangePropertiesSection from sections collection.
        /// </summary>
        /// <param name="sections">Sections collection.</param>
        /// <returns>ExchangePropertiesSection or null if not exists.</returns>
        private static IAdmWebUIExchangePropertiesSection GetExchangePropertiesSection(IAdmWebUIDirectoryObjectViewSectionCollection sections)
        {
            // Only the first Exchange properties section is returned. It returns null when there
            // is none.
            foreach (IAdmWebUIDirectoryObjectViewSection section in sections)
            {
                if (section.SectionType == ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_EXCHANGE_PROPERTIES)
                {
                    return (IAdmWebUIExchangePropertiesSection)section;
                }
            }
            return null;
        }

        /// <summary>
        /// Indicates if current configuration is for Self-service.
        /// </summary>
        /// <param name="configurationName">Configuration name.</param>
        /// <returns>True if configuration is for Self-Service, otherwise false.</returns>
        private static bool IsSelfServiceConfigurationType(string configurationName)
        {
            // This uses a case-insensitive substring match with the current culture.
            return configurationName.IndexOf(selfServiceConfigName, StringComparison.CurrentCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Indicates if current configuration is for Admin.
        /// </summary>
        /// <param name="configurationName">Configuration name.</param>
        /// <returns>True if configuration is for Admin, otherwise false.</returns>
        private static bool IsAdminConfigurationType(string configurationName)
        {
            // This uses the same substring rule as IsSelfServiceConfigurationType. It is also used
            // with the display name, not the source name.
            return configurationName.IndexOf(adminConfigName, StringComparison.CurrentCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// Gets added object classes depending on configuration.
        /// </summary>
        /// <param name="isSelfServiceConfig">Indicates whether configuration is for Self-service.</param>
        /// <returns>Added object classes.</returns>
        private static string[] GetAddedObjectClasses(bool isSelfServiceConfig)
        {
            // Self-service gets no new mailbox classes. Callers must handle the null.
            if (isSelfServiceConfig)
            {
                return null;
            }
            // The order of these classes sets the order in which browsing types and forms are
            // appended.
            return new[]
                       {
                           "adm-LinkedMailbox",
                           "adm-RoomMailbox",
                           "adm-EquipmentMailbox"
                       };
        }

        /// <summary>
        /// Indicates whether given browsing object type settings contain User object class.
        /// </summary>
        /// <param name="browsingObjectTypeSettings">Browsing object type settings.</param>
        /// <returns>True if settings already contain User object type, otherwise false.</returns>
        private static bool IsContainUserObjectClass(IAdmWebUIBrowsingObjectTypeSettings[] browsingObjectTypeSettings)
        {
            foreach (IAdmWebUIBrowsingObjectTypeSettings objectTypeSettings in
                browsingObjectTypeSettings)
            {
                // The comparison ignores case, so "User" also matches.
                if (objectTypeSettings.ObjectType.Equals("user", StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets Exchange properties recipient types by object type.
        /// For users and My Account: Mailbox, User and My Account. For contacts only Mail user. For groups only Distribution list. For other objects none.
        /// </summary>
        /// <param name="objectType">Object type.</param>
        /// <returns>Exchange properties recipient types.</returns>
        private static ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] GetExchPropRecipientTypes(string objectType)
        {
            // Users and My Account share three recipient types. The order Mailbox, User, My
            // Account becomes the order of the recipient type settings.
            if (objectType.Equals("user", StringComparison.CurrentCultureIgnoreCase) || objectType.Equals("adm-WebUIMyAccount", StringComparison.CurrentCultureIgnoreCase))
            {
                return new[]
                           {
                               ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILBOX,
                               ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_USER,
                               ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MY_ACCOUNT
                           };
            } 
            
            if (objectType.Equals("contact", StringComparison.CurrentCultureIgnoreCase))
            {
                return new[]
                           {
                               ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAIL_USER
                           };
            }
            if (objectType.Equals("group", StringComparison.CurrentCultureIgnoreCase))
            {
                return new[]
                           {
                               ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_DISTRIBUTIONLIST
                           };
            }
            // The empty array means no recipient type settings are added for this object type.
            return new ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[0];
        }

        /// <summary>
        /// Indicates whether given collection contains forms views config for User.
        /// </summary>
        /// <param name="objectTypes">Object type collection.</param>
        /// <returns>True if config for User type already exists, otherwise false.</returns>
        private static bool HasUserFormsViewsConfig(IAdmWebUIObjectTypeConfigurationsCollection objectTypes)
        {
            foreach (IAdmWebUIObjectTypeConfiguration objectTypeFormsViewsConfig in objectTypes)
            {
                if (objectTypeFormsViewsConfig.ObjectType.Equals("user", StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets forms views config for given object class from container.
        /// </summary>
        /// <param name="objectClass">Object class.</param>
        /// <param name="objectTypes">Object types configs container.</param>
        /// <returns>Form views config or null if not exists.</returns>
        private static IAdmWebUIObjectTypeConfiguration GetFormsViewsConfig(string objectClass, IAdmWebUIObjectTypeConfigurationsCollection objectTypes)
        {
            foreach (IAdmWebUIObjectTypeConfiguration objectTypeFormsViewsConfig in objectTypes)
            {
                if (objectTypeFormsViewsConfig.ObjectType.Equals(objectClass, StringComparison.CurrentCultureIgnoreCase))
                {
                    return objectTypeFormsViewsConfig;
                }
            }
            return null;
        }

        /// <summary>
        /// Normalizes forms views config from built-in configuration (Exchange properties settings of all recipient types).
        /// </summary>
        /// <param name="formsViewsBuiltinConfig">FormsViews config from built-in configuration.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void NormalizeFormsViewsConfig(IAdmWebUIObjectTypeConfiguration formsViewsBuiltinConfig, bool isSelfServiceConfig)
        {
            // The built-in forms for the new classes are expected to carry an Exchange properties
            // section that is already split by recipient type. Every recipient type is normalized
            // here, not just users.
            IAdmWebUIExchangePropertiesSection exchangePropertiesSection = GetExchangePropertiesSection(formsViewsBuiltinConfig.DetailsView.Sections);
            IAdmWebUIExchangePropertiesSection2 exchangePropertiesSection2 = (IAdmWebUIExchangePropertiesSection2)exchangePropertiesSection;
            foreach (IAdmWebUIExchangePropertiesSettingsRecipientType recipientTypeSettings in exchangePropertiesSection2.RecipientTypeSettings)
            {
                NormalizeExchangePropertiesSettings(recipientTypeSettings.ExchangePropertiesSettings, isSelfServiceConfig);
            }
        }

        #endregion Management FormsViews settings ENDS

        #region Management Operations EditExchangeProperties settings STARTS

        /// <summary>
        /// Upgrades Management Operations EditExchangeProperties settings to 2019.1 version.
        /// </summary>
        /// <param name="configuration">WebUI type configuration.</param>
        /// <param name="addedObjectClasses">New object classes.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void UpgradeEditExchangePropertiesOperationSettingsTo20191(IAdmWebUITypeConfiguration configuration, string[] addedObjectClasses, bool isSelfServiceConfig)
        {
            IAdmWebUIManagementOperationsSettings operationsSettins =
                configuration.ManagementOperationsSettings;
            // The Exchange tasks operation is looked up by type, and its edit settings are
            // normalized like the action and form settings.
            IAdmWebUIExchangeTasksOperation exchangeTasksOperation =
                (IAdmWebUIExchangeTasksOperation)
                operationsSettins.GetOperation(ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_TASKS);
            IAdmWebUIExchangePropertiesSettings exchangePropertiesSettings =
                exchangeTasksOperation.EditExchangePropertiesSettings;
            NormalizeExchangePropertiesSettings(exchangePropertiesSettings, isSelfServiceConfig);
            IAdmWebUIExchangePropertiesSettings2 exchangePropertiesSettings2 =
                (IAdmWebUIExchangePropertiesSettings2)exchangePropertiesSettings;
            IAdmWebUIExchangeGeneralPropertiesSettings2 generalSettings =
                (IAdmWebUIExchangeGeneralPropertiesSettings2)exchangePropertiesSettings.General;
            // Extra general and booking settings are enabled per new mailbox class. For
            // self-service the array is null and only the common normalization applies.
            if (addedObjectClasses != null)
            {
                foreach (string addedObjectClass in addedObjectClasses)
                {
                    switch (addedObjectClass)
                    {
                        // A linked mailbox needs its master account visible.
                        case "adm-LinkedMailbox":
                            generalSettings.LinkedMasterAccountEnabled = true;
                            break;
                        // Room and equipment mailboxes share the same settings: address book
                        // policy, capacity, booking delegates and booking policies. Running both
                        // cases sets the same flags twice with the same result.
                        case "adm-RoomMailbox":
                        case "adm-EquipmentMailbox":
                            generalSettings.AddressBookPolicyEnabled = true;
                            generalSettings.CapacityEnabled = true;
                            exchangePropertiesSettings2.BookingDelegates.DelegatesEnabled = true;
                            exchangePropertiesSettings2.BookingDelegates.BookingRequestsEnabled = true;
                            exchangePropertiesSettings2.BookingDelegates.OutOfPolicyRequestsEnabled = true;
                            exchangePropertiesSettings2.BookingPolicies.Enabled = true;
                            break;
                    }
                }
            }
            // The edited settings are assigned to the operation, and then the operation settings
            // are assigned to the configuration.
            exchangeTasksOperation.EditExchangePropertiesSettings = exchangePropertiesSettings;
            configuration.ManagementOperationsSettings = operationsSettins;
        }

        #endregion Management Operations EditExchangeProperties settings ENDS

        #region Browsing Columns settings STARTS

        /// <summary>
        /// Upgrades Browsing Columns section settings to 2019.2 version.
        /// </summary>
        /// <param name="configuration">WebUI type configuration.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void UpgradeBrowsingColumnsSettingsTo20192(IAdmWebUITypeConfiguration configuration, bool isSelfServiceConfig)
        {
            IAdmWebUIBrowsingColumnsSettings2 browsingColumnsSettings2 =
                (IAdmWebUIBrowsingColumnsSettings2)configuration.BrowsingColumnsSettings;
            // The legacy columns are read before AvailableColumns is cleared. The converter then
            // fills AvailableColumns from them only.
            IAdmWebUIGridViewColumnSettings[] legacyColumns =
                configuration.BrowsingColumnsSettings.Columns;
            browsingColumnsSettings2.AvailableColumns = new string[0];
            AdmWebUIBrowsingColumnsSettingsConverter.ConvertFromLegacy(
                browsingColumnsSettings2, legacyColumns);
            List<string> availableColumns =
                browsingColumnsSettings2.AvailableColumns.ToList();
            // The type column may already come from the legacy conversion, so it is added only
            // when missing.
            if (!availableColumns.Contains("adm-VirtualColumnType"))
            {
                availableColumns.Add("adm-VirtualColumnType");
            }
            if(!isSelfServiceConfig)
            {
                // The authenticator apps column is added only outside self-service and without a
                // presence check.
                availableColumns.Add("adm-VirtualColumnAuthenticatorApps");
            }
            browsingColumnsSettings2.AvailableColumns = availableColumns.ToArray();
            configuration.BrowsingColumnsSettings = browsingColumnsSettings2;
        }

        /// <summary>
        /// Upgrades HomePageCards section settings to 2019.2 version.
        /// </summary>
        /// <param name="configuration">WebUI type configuration.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void UpgradeHomePageCardsSettingsTo20192(IAdmWebUITypeConfiguration configuration, bool isSelfServiceConfig)
        {
            IAdmWebUIHomePageCardsSettings2 homePageCardsSettings2 =
                (IAdmWebUIHomePageCardsSettings2)configuration.HomePageCardsSettings;
            // The multifactor pane is switched on for self-service and switched off for every
            // other interface, whatever its previous state.
            homePageCardsSettings2.MultifactorAuthenticationPane.Enabled = isSelfServiceConfig;
            configuration.HomePageCardsSettings = homePageCardsSettings2;
        }

        /// <summary>
        /// Upgrades Operations section settings to 2019.2 version.
        /// </summary>
        /// <param name="configuration">WebUI type configuration.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void UpgradeOperationsSettingsTo20192(IAdmWebUITypeConfiguration configuration, bool isSelfServiceConfig)
        {
            IAdmWebUIManagementOperationsSettings operationsSettings = configuration.ManagementOperationsSettings;
            ADM_WEBUI_OPERATION_TYPE_ENUM operationTypeEnum = ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_USER_ENROLL_AUTHENTICATOR_APPS;
            IAdmWebUIOperation enrollAuthenticatorAppsOperation = operationsSettings.GetOperation(operationTypeEnum);
            // The operation may be absent. Outside self-service it is enabled and marked
            // persisted, so the setting is kept. Nothing is assigned back when the branch is
            // skipped.
            if (enrollAuthenticatorAppsOperation != null && !isSelfServiceConfig)
            {
                enrollAuthenticatorAppsOperation.Enabled = true;
                ((IAdmWebUIOperation2)enrollAuthenticatorAppsOperation).IsPersisted = true;
                configuration.ManagementOperationsSettings = operationsSettings;
            }
        }
        
        #endregion Browsing Columns settings ENDS
                                 
        #region Management FormsViews settings STARTS
        
        /// <summary>
        /// Upgrades Management FormsViews section settings to 2020.1 version.
        /// </summary>
        /// <param name="configuration">WebUI type configuration.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void UpgradeManagementFormsViewsSettingsTo20201(IAdmWebUITypeConfiguration configuration, bool isSelfServiceConfig)
        {
            IAdmWebUIManagementFormsViewsSettings managementFormsViewsSettings =
                    configuration.ManagementFormsViewsSettings;
            foreach (IAdmWebUIObjectTypeConfiguration objectTypeFormsViewsConfig in managementFormsViewsSettings.ObjectTypes)
            {
                // Unlike the other type checks, this comparison is case-sensitive, so only the
                // exact "group" is upgraded.
                if (objectTypeFormsViewsConfig.ObjectType == "group")
                {
                    // Both the details view and the modify view of groups get the rule-based
                    // membership settings.
                    UpgradeMembersSectionToTo20201(objectTypeFormsViewsConfig.DetailsView.Sections, isSelfServiceConfig);
                    UpgradeMembersSectionToTo20201(objectTypeFormsViewsConfig.ModifyView.Sections, isSelfServiceConfig);
                }
            }
            configuration.ManagementFormsViewsSettings = managementFormsViewsSettings;
        }

        /// <summary>
        /// Upgrades Members section settings to 2020.1 version.
        /// </summary>
        /// <param name="sections">WebUI sections.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void UpgradeMembersSectionToTo20201(IAdmWebUIDirectoryObjectViewSectionCollection sections, bool isSelfServiceConfig)
        {
            IAdmWebUIMembersSection membersSection = (IAdmWebUIMembersSection)GetSection(sections, ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_MEMBERS);
            if (membersSection != null)
            {
                IAdmWebUIManageGroupMembersSettings3 manageGroupMembersSettings = (IAdmWebUIManageGroupMembersSettings3)membersSection.ManageMembersSettings;
                // Rule-based membership gets true for the first argument in every interface. The
                // second argument is true only outside self-service. Any earlier rule-based
                // settings are replaced.
                manageGroupMembersSettings.RuleBasedMembershipSettings = new AdmWebUIRuleBasedMembershipSettings(true, !isSelfServiceConfig);
                membersSection.ManageMembersSettings = (IAdmWebUIManageGroupMembersSettings)manageGroupMembersSettings;
            }
        }
        
        /// <summary>
        /// Upgrades browsing columns settings to 2020.1 version.
        /// </summary>
        /// <param name="configuration">WebUI type configuration.</param>
        /// <param name="isSelfServiceConfig">Indicates if configuration is for Self-service.</param>
        private static void UpgradeBrowsingColumnsSettingsTo20201(IAdmWebUITypeConfiguration configuration, bool isSelfServiceConfig)
        {
            // The group membership columns and password-flag search properties are added only
            // outside self-service.
            if (!isSelfServiceConfig)
            {
                IAdmWebUIBrowsingColumnsSettings2 browsingColumnsSettings2 = (IAdmWebUIBrowsingColumnsSettings2)configuration.BrowsingColumnsSettings;
                List<string> availableColumns = browsingColumnsSettings2.AvailableColumns.ToList();
                // These columns are appended without a presence check. This relies on the earlier
                // 2019.2 step having rebuilt the list from legacy columns.
                availableColumns.Add("adm-VirtualColumnGroupMembershipType");
                availableColumns.Add("adm-VirtualColumnGroupMembershipUpdateSchedule");
                availableColumns.Add("adm-VirtualColumnGroupMembershipLastUpdateDuration");
                availableColumns.Add("adm-GroupMembershipLastUpdateDate");                
                browsingColumnsSettings2.AvailableColumns = availableColumns.ToArray();
                configuration.BrowsingColumnsSettings = browsingColumnsSettings2;

                string[] additionalProperties =
                {
                    "adm-SearchAttrAccountDisabled",
                    "adm-SearchAttrChangePasswordAtLogon",
                    "adm-SearchAttrPasswordNeverExpires",
                    "adm-SearchAttrPasswordNotRequired",
                    "adm-SearchAttrReversiblePasswordEncryption",
                    "adm-SearchAttrSmartCardRequired"
                };
                
                IAdmWebUISearchSettings searchSettings = configuration.SearchSettings;
                string[] advancedSearchProperties = searchSettings.AdvancedSearchProperties;
                // Concat keeps the existing properties first and appends the six new ones without
                // removing duplicates.
                searchSettings.AdvancedSearchProperties = advancedSearchProperties.Concat(additionalProperties).ToArray();
                configuration.SearchSettings = searchSettings;
            }
        }

        #endregion Management FormsViews settings ENDS
        
        #region Components settings STARTS

        /// <summary>
        /// Applies to every interface kind and makes the generate, spell-out and password policy
        /// links visible in password self-service.
        /// </summary>
        private static void UpgradeComponentsSettingsTo20211(IAdmWebUITypeConfiguration configuration)
        {
            IAdmWebUIComponentsSettings2 componentsSettings = (IAdmWebUIComponentsSettings2)configuration.ComponentsSettings;
            IAdmWebUIPasswordSelfServiceComponentSettings passwordSelfServiceSettings = componentsSettings.PasswordSelfServiceSettings;
            passwordSelfServiceSettings.IsGenerateLinkVisible = true;
            passwordSelfServiceSettings.IsSpelloutLinkVisible = true;
            passwordSelfServiceSettings.IsViewPasswordPolicyLinkVisible = true;
            componentsSettings.PasswordSelfServiceSettings = passwordSelfServiceSettings;
            configuration.ComponentsSettings = (IAdmWebUIComponentsSettings)componentsSettings;
        }
        
        #endregion

        #region Operations settings STARTS
        
        /// <summary>
        /// Sets the default enabled state of custom command operations to true, but only for admin
        /// interfaces.
        /// </summary>
        private static void UpgradeOperationsSettingsTo20211(IAdmWebUITypeConfiguration configuration)
        {
            // The display name is matched here, not the source name, so a renamed configuration
            // may be classified differently than in the other steps.
            if (!IsAdminConfigurationType(configuration.DisplayName))
            {
                return;
            }
            
            IAdmWebUIManagementOperationsSettings operationsSettings = configuration.ManagementOperationsSettings;
            ((IAdmWebUICustomCommandOperationCollection2)operationsSettings.CustomCommandOperations).DefaultEnabledState = true;
            configuration.ManagementOperationsSettings = operationsSettings;
        }
        
        #endregion

        /// <summary>
        /// Gets section by type from sections collection.
        /// </summary>
        /// <param name="sections">Sections collection.</param>
        /// <param name="type">Section type requested.</param>
        /// <returns>Section or null if not exists.</returns>
        private static IAdmWebUIDirectoryObjectViewSection GetSection(IAdmWebUIDirectoryObjectViewSectionCollection sections, ADM_WEBUI_SECTION_TYPE_ENUM type)
        {
            // Only the first section of the requested type is returned. It returns null when there
            // is none.
            foreach (IAdmWebUIDirectoryObjectViewSection section in sections)
            {
                if (section.SectionType == type)
                {
                    return section;
                }
            }
            return null;
        }
    }
}
