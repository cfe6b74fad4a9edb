/*
 * Brings stored web interface configurations up to date when the service starts. Init first makes
 * sure the well-known container for these configurations exists and is registered. It then runs a
 * fixed chain of step methods in order, and each step does nothing unless the
 * InitializationContext reports its own version marker. The hand-written steps share one pattern:
 * enumerate every configuration in the container, LoadConfig selected JSON elements into a DTO,
 * rewrite parts of that DTO in place through the helper methods, and SaveConfig it back as JSON.
 * Some steps also fetch the built-in configuration a custom one was created from and copy settings
 * out of it, while the last steps hand over to separate upgrade classes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Management.WebInterface;
using Daldalio.Adaxes.Management.WebInterface.Browsing;
using Daldalio.Adaxes.Management.WebInterface.Upgrades;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.Json;

namespace Daldalio.Adaxes.Management.WebInterface
{
	/// <summary>
	/// Keeps no state besides its constants. Every step reads from and writes to the backend
	/// directly through the configuration container, so running a step has effects beyond the DTOs
	/// it builds.
	/// </summary>
	internal static class WebInterfaceInitializer
	{
		/// <summary>
		/// Searched for in a configuration's display name only when the configuration has no
		/// InitialBuiltInId; see IsConfigurationType.
		/// </summary>
		private const string selfServiceConfigName = "selfservice";

		/// <summary>
		/// Display-name fallback for the admin type, used the same way as selfServiceConfigName.
		/// </summary>
		private const string adminConfigName = "admin";

		/// <summary>
		/// Icon index given to every browsing object type that UpgradeBrowsingSettingsTo20191
		/// appends.
		/// </summary>
		private const int defaultIconIndex = -1;

		/// <summary>
		/// Container setup always runs first, because every upgrade step below enumerates
		/// configurations through WebUIConfigurationHelper.GetConfigurationContainer and needs the
		/// container to be there.
		/// </summary>
		public static void Init(InitializationContext initContext)
		{
			try
			{
				// The container path comes from the backend's list of well-known containers,
				// looked up under the same key that is passed again as the registration name.
				AdsPath wellKnownContainerPath = BackendInfo.GetContainerPath("WebUIConfigurationContainer");
				WellKnownContainerManager.EnsureExistsAndRegistered(wellKnownContainerPath, "adm-WebUIConfigurationContainer", BackendStrings.BackendContainerDescriptionWebUIContainer, "WebUIConfigurationContainer");
			}
			catch (COMException ex)
			{
				// Only COMException is turned into an InitializationException here, with a message
				// naming the container. Any other exception from the two calls above propagates
				// unchanged.
				throw new InitializationException(
					string.Format(
						CultureInfo.CurrentCulture,
						Resources.Strings.ErrorFailedToCreateContainerTemplate,
						FormattedMessageUtils.EncloseConfigObjectName("CN=WebUI Configuration")), 
					ex);
			}

			// When the context reports this marker, Init ends after container setup and none of
			// the upgrade steps below runs.
			if (initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20181))
			{
				return;
			}

			// The steps run oldest first, and the order matters. Later steps read values that
			// earlier ones write, such as the columns filled in by UpgradeTo20192 that
			// UpgradeTo20201 and UpgradeTo2022 then extend. Each step decides on its own, through
			// its own IsItStartingAfterUpgrade check, whether to do anything.
			UpgradeTo20191(initContext);
			UpgradeTo20192(initContext);
			UpgradeTo20201(initContext);
			UpgradeTo20211(initContext);
			UpgradeTo2022(initContext);
			UpgradeTo2023(initContext);
			UpgradeTo2024(initContext);
			UpgradeTo20261(initContext);
			UpgradeTo20262(initContext);
		}

		/// <summary>
		/// Adds the linked, room and equipment mailbox classes to browsing, actions, search, forms
		/// and the Exchange properties operation of every configuration, then saves each
		/// configuration.
		/// </summary>
		private static void UpgradeTo20191(InitializationContext initContext)
		{
			if (!initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20191))
			{
				return;
			}

			// Fetched once so that the loop can both enumerate configurations and ask the same
			// container for built-in configuration JSON.
			IAdmWebInterfaceConfigurationContainer configContainer = WebUIConfigurationHelper.GetConfigurationContainer();
			foreach (IAdmWebInterfaceConfiguration admConfig in configContainer.GetAllWebInterfaceConfigs())
			{
				// Only the listed elements are requested. displayName and initialBuiltInId are
				// included because IsConfigurationType reads them to tell self-service
				// configurations from the others.
				WebInterfaceConfigurationDto config = LoadConfig<WebInterfaceConfigurationDto>(
					admConfig, 
					new[] { "displayName", "initialBuiltInId", "browsingFilter", "actions", "search", "formsAndViews", "operations" });
				// A configuration whose JSON deserializes to null is skipped and not saved.
				if (config == null)
				{
					continue;
				}
				// Null for self-service configurations. Each helper below that receives this array
				// then adds no new object classes.
				string[] addedObjectClasses = GetAddedObjectClasses(config);

				if (config.BrowsingFilter != null && addedObjectClasses != null)
				{
					// The returned array replaces ObjectTypes as a whole: either the same array or
					// a longer copy with the mailbox classes added.
					config.BrowsingFilter.ObjectTypes = UpgradeBrowsingSettingsTo20191(config, addedObjectClasses);
				}
				if (config.Actions != null)
				{
					UpgradeActionsSettingsTo20191(config);
				}
				if (config.Search != null)
				{
					UpgradeSearchSettingsTo20191(config);
				}
				if (config.FormsAndViews != null)
				{
					// A missing or empty InitialBuiltInId falls back to the admin built-in
					// configuration, so custom configurations without a recorded origin take their
					// new forms from the admin one.
					var jsonParams = new WebInterfaceConfigContainerJsonParams
					{
						BuiltinConfigId = config.InitialBuiltInId != null &&
						                    config.InitialBuiltInId != Guid.Empty
							? config.InitialBuiltInId.Value
							: WebInterfaceConstants.AdminBuiltInConfigurationId
					};
					// The container is asked for the built-in configuration as JSON and the result
					// is deserialized into the same DTO type. If the result is null, forms and
					// views are left unchanged.
					WebInterfaceConfigurationDto builtinConfig =
						JsonSerializationHelper.Deserialize<WebInterfaceConfigurationDto>(((IAdmConfigObjectJson)configContainer).ToJson(jsonParams.ToJson()));
					if (builtinConfig != null)
					{
						UpgradeFormsViewsSettingsTo20191(config, builtinConfig, addedObjectClasses);
					}
				}
				if (config.Operations != null)
				{
					UpgradeEditExchangePropertiesOperationSettingsTo20191(config, addedObjectClasses);
				}

				// Saved even when none of the branches above changed anything.
				SaveConfig(admConfig, config);
			}
		}

		/// <summary>
		/// Updates multifactor authentication related settings, the home page card and browsing
		/// columns for every configuration.
		/// </summary>
		private static void UpgradeTo20192(InitializationContext initContext)
		{
			if (!initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20192))
			{
				return;
			}

			foreach (IAdmWebInterfaceConfiguration admConfig in WebUIConfigurationHelper.GetConfigurationContainer().GetAllWebInterfaceConfigs())
			{
				// Loads the elements that UpgradeOperationsSettingsTo20192,
				// UpgradeHomePageCardsSettingsTo20192 and the columns upgrade read, plus the two
				// used for the configuration type check.
				var config = LoadConfig<WebInterfaceConfigurationDto>(
					admConfig,
					new[] { "displayName", "initialBuiltInId", "operations", "homePageCards", "columns" });
				if (config == null)
				{
					continue;
				}

				if (config.Operations != null)
				{
					UpgradeOperationsSettingsTo20192(config);
				}
				if (config.HomePageCards != null)
				{
					UpgradeHomePageCardsSettingsTo20192(config);
				}
				if (config.Columns != null)
				{
					// Legacy grid column settings are read from the stored object itself. They are
					// used only if the JSON column list turns out to be empty.
					GridViewColumnSettings[] legacyColumnSettings = WebInterfaceConfigHelper
						.GetColumns((IAdmObject)admConfig)
						.Columns;
					UpgradeBrowsingColumnsSettingsTo20192(config, legacyColumnSettings);
				}

				SaveConfig(admConfig, config);
			}
		}

		/// <summary>
		/// Adds rule-based membership options to group forms and group-membership columns to
		/// non-self-service browsing.
		/// </summary>
		private static void UpgradeTo20201(InitializationContext initContext)
		{
			if (!initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20201))
			{
				return;
			}

			foreach (IAdmWebInterfaceConfiguration admConfig in WebUIConfigurationHelper.GetConfigurationContainer().GetAllWebInterfaceConfigs())
			{
				var config = LoadConfig<WebInterfaceConfigurationDto>(
					admConfig,
					new[] { "displayName", "initialBuiltInId", "columns", "formsAndViews" });
				if (config == null)
				{
					continue;
				}

				if (config.FormsAndViews != null)
				{
					UpgradeFormsViewsSettingsTo20201(config);
				}
				// Self-service configurations keep their browsing columns unchanged in this step.
				if (!IsSelfServiceConfigurationType(config) && config.Columns != null)
				{
					UpgradeBrowsingColumnsSettingsTo20201(config);
				}
				SaveConfig(admConfig, config);
			}
		}

		/// <summary>
		/// Sets up password self-service generation and spell-out options, both on the shared
		/// sign-in configuration and in each web interface configuration, and enables custom
		/// commands by default for admin configurations.
		/// </summary>
		private static void UpgradeTo20211(InitializationContext initContext)
		{
			if (!initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20211))
			{
				return;
			}

			IAdmWebInterfaceConfigurationContainer configContainer = WebUIConfigurationHelper.GetConfigurationContainer();
			// The sign-in configuration is a single object shared by all web interfaces. It is
			// upgraded and saved once, before the per-configuration loop.
			IAdmCommonSignInConfiguration signInConfiguration = configContainer.GetCommonSignInConfig();

			// LoadConfig accepts this DTO type as well, because it only needs a
			// WebInterfaceConfigurationDtoBase.
			var signInConfig = LoadConfig<CommonSignInConfigurationDto>(
				signInConfiguration,
				new[] { "signInPasswordSelfService" });

			if (signInConfig != null)
			{
				UpgradePasswordSelfServiceSettingsTo20211(signInConfig);
				SaveConfig(signInConfiguration, signInConfig);
			}

			// Only the components and operations elements change here. displayName and
			// initialBuiltInId are loaded for the admin type check in
			// UpgradeOperationsSettingsTo20211.
			foreach (IAdmWebInterfaceConfiguration admConfig in configContainer.GetAllWebInterfaceConfigs())
			{
				var config = LoadConfig<WebInterfaceConfigurationDto>(
					admConfig,
					new[] { "displayName", "initialBuiltInId", "components", "operations" });

				if (config == null)
				{
					continue;
				}

				if (config.Components != null)
				{
					UpgradeComponentsSettingsTo20211(config);
				}
				if (config.Operations != null)
				{
					UpgradeOperationsSettingsTo20211(config);
				}
				SaveConfig(admConfig, config);
			}
		}

		/// <summary>
		/// Renames managedBy to adm-ManagedByList, moves sign-in name fields toward
		/// userPrincipalName, copies Azure form layouts from the built-in configuration, replaces
		/// the groupType column and expands legacy search attributes.
		/// </summary>
		private static void UpgradeTo2022(InitializationContext initContext)
		{
			if (!initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes2022))
			{
				return;
			}

			IAdmWebInterfaceConfigurationContainer configContainer = WebUIConfigurationHelper.GetConfigurationContainer();
			foreach (IAdmWebInterfaceConfiguration admConfig in configContainer.GetAllWebInterfaceConfigs())
			{
				var config = LoadConfig<WebInterfaceConfigurationDto>(admConfig,
					new[] { "displayName", "initialBuiltInId", "actions", "formsAndViews", "columns", "operations", "search" });
				if (config == null)
				{
					continue;
				}
				// Same fallback as in UpgradeTo20191: a null or empty InitialBuiltInId means the
				// admin built-in configuration.
				var builtInConfigJsonParams = new WebInterfaceConfigContainerJsonParams()
				{
					BuiltinConfigId = config.InitialBuiltInId != null &&
					                  config.InitialBuiltInId != Guid.Empty
						? config.InitialBuiltInId.Value
						: WebInterfaceConstants.AdminBuiltInConfigurationId
				};

				// The result is not checked for null here. UpgradeActionsTo2022 tolerates a null
				// builtinConfig when it copies Azure layouts.
				var builtinConfig = JsonSerializationHelper.Deserialize<WebInterfaceConfigurationDto>(
					((IAdmConfigObjectJson)configContainer).ToJson(builtInConfigJsonParams.ToJson()));
				if (config.Actions != null)
				{
					UpgradeActionsTo2022(config, builtinConfig);
				}
				if (config.FormsAndViews != null)
				{
					UpgradeFormsViewsSettingsTo2022(config, builtinConfig);
				}
				// Both Columns and its AvailableColumns list must be present. Otherwise the
				// groupType replacement across actions and forms does not happen either, since
				// that runs inside UpgradeAvailableColumnsTo2022.
				if (config.Columns?.AvailableColumns != null)
				{
					UpgradeAvailableColumnsTo2022(config);
				}
				if (config.Search != null)
				{
					UpgradeSearchSettingsTo2022(config);
				}
				
				SaveConfig(admConfig, config);
			}
		}

		/// <summary>
		/// Turns phone number properties in object views into clickable tel: links. The marker
		/// checked here differs from the one in this method's name.
		/// </summary>
		private static void UpgradeTo2023(InitializationContext initContext)
		{
			if (!initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20232))
			{
				return;
			}

			IAdmWebInterfaceConfigurationContainer configContainer = WebUIConfigurationHelper.GetConfigurationContainer();
			foreach (IAdmWebInterfaceConfiguration admConfig in configContainer.GetAllWebInterfaceConfigs())
			{
				// Only actions and formsAndViews are loaded. That is enough because nothing in
				// this step calls the self-service or admin type checks, which need displayName
				// and initialBuiltInId.
				var config = LoadConfig<WebInterfaceConfigurationDto>(admConfig,
					new[] { "actions", "formsAndViews" });
				if (config == null)
				{
					continue;
				}
				
				if (config.Actions != null)
				{
					UpgradeActionsTo2023(config);
				}
				if (config.FormsAndViews != null)
				{
					UpgradeFormsViewsSettingsTo2023(config);
				}
				
				SaveConfig(admConfig, config);
			}
		}

		/// <summary>
		/// Hands all work for this marker to WebInterfaceUpgrade2025, which does its own loading
		/// and saving.
		/// </summary>
		private static void UpgradeTo2024(InitializationContext initContext)
		{
			if (!initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes2024))
			{
				return;
			}

			var adxesUpgrade = new WebInterfaceUpgrade2025();
			adxesUpgrade.Upgrade();
		}

		/// <summary>
		/// Hands all work for this marker to WebInterfaceUpgrade20261.
		/// </summary>
		private static void UpgradeTo20261(InitializationContext initContext)
		{
			if (!initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20261))
			{
				return;
			}

			var adxesUpgrade = new WebInterfaceUpgrade20261();
			adxesUpgrade.Upgrade();
		}

		/// <summary>
		/// Hands all work for this marker to WebInterfaceUpgrade20262.
		/// </summary>
		private static void UpgradeTo20262(InitializationContext initContext)
		{
			if (!initContext.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20262))
			{
				return;
			}

			var adxesUpgrade = new WebInterfaceUpgrade20262();
			adxesUpgrade.Upgrade();
		}

		/// <summary>
		/// The cast assumes obj also implements IAdmConfigObjectJson. If it does not, an
		/// InvalidCastException is thrown. The JSON that ToJson returns is deserialized into T, and
		/// the result can be null.
		/// </summary>
		private static T LoadConfig<T>(IAdmTop obj, string[] elements)
			where T: WebInterfaceConfigurationDtoBase
		{
			var adsiObj =
				(IAdmConfigObjectJson) obj;
			// Elements names the parts of the configuration to return. References to unavailable
			// objects are also requested, so they are part of the DTO that SaveConfig later writes
			// back.
			WebInterfaceConfigJsonParams jsonParams = new WebInterfaceConfigJsonParams
			{
				Elements = elements,
				ReturnReferencesToUnavailableObjects = true
			};
			return JsonSerializationHelper.Deserialize<T>(
				adsiObj.ToJson(jsonParams.ToJson()));
		}

		/// <summary>
		/// Serializes the whole DTO and hands it to FromJson with a null first argument. Only the
		/// elements that were loaded into the DTO carry values to write.
		/// </summary>
		private static void SaveConfig(IAdmTop obj, WebInterfaceConfigurationDtoBase config)
		{
			var adsiObj =
				(IAdmConfigObjectJson) obj;
			string serializedConfig = JsonSerializationHelper.Serialize(config);
			adsiObj.FromJson(null, serializedConfig);
		}

		/// <summary>
		/// Linked, room and equipment mailbox classes are added to every non-self-service
		/// configuration. Self-service gets null, which the callers treat as nothing to add.
		/// </summary>
		private static string[] GetAddedObjectClasses(WebInterfaceConfigurationDto config)
		{
			if (!IsSelfServiceConfigurationType(config))
			{
				return new[] 
				{
					"adm-LinkedMailbox",
					"adm-RoomMailbox",
					"adm-EquipmentMailbox"
				};
			}
			return null;
		}

		private static bool IsSelfServiceConfigurationType(
			WebInterfaceConfigurationDto config)
		{
			// Example: a configuration with no InitialBuiltInId and display name "MySelfService"
			// matches, because the name contains "selfservice" under a case-insensitive
			// current-culture search.
			return IsConfigurationType(
				config,
				WebInterfaceConstants.SelfServiceBuiltInConfigurationId,
				selfServiceConfigName);
		}

		private static bool IsAdminConfigurationType(
			WebInterfaceConfigurationDto config)
		{
			return IsConfigurationType(
				config,
				WebInterfaceConstants.AdminBuiltInConfigurationId,
				adminConfigName);
		}

		/// <summary>
		/// A recorded InitialBuiltInId always wins over the display name, even when it is
		/// Guid.Empty; such a configuration matches neither built-in type. Only when the id is null
		/// does the code look for configName as a case-insensitive substring of DisplayName.
		/// </summary>
		private static bool IsConfigurationType(
			WebInterfaceConfigurationDto config,
			Guid builtInConfigurationId,
			string configName)
		{
			return config.InitialBuiltInId != null
				? (config.InitialBuiltInId == builtInConfigurationId)
				: (config.DisplayName.IndexOf(
					configName, 
					StringComparison.CurrentCultureIgnoreCase) != -1);
		}

		/// <summary>
		/// New classes are appended only when the filter already lists "user". Example: a filter of
		/// [user, group] becomes [user, group, adm-LinkedMailbox, adm-RoomMailbox,
		/// adm-EquipmentMailbox], while a filter of [group] is returned as is.
		/// </summary>
		private static BrowsingObjectTypeSettingsDto[] UpgradeBrowsingSettingsTo20191(
			WebInterfaceConfigurationDto config, string[] addedObjectTypes)
		{
			if (config.BrowsingFilter == null)
			{
				return null;
			}

			// An empty or null filter is returned untouched, so configurations without a browsing
			// filter gain no entries.
			if (config.BrowsingFilter.ObjectTypes.IsNullOrEmpty())
			{
				return config.BrowsingFilter.ObjectTypes;
			}

			BrowsingObjectTypeSettingsDto[] filterSettins = config.BrowsingFilter.ObjectTypes;
			if (addedObjectTypes.IsNullOrEmpty())
			{
				return filterSettins;
			}
			if (!ContainsObjectClass(
					"user", filterSettins))
			{
				return filterSettins;
			}

			// The copy keeps the original entries in their order. The original array is only read,
			// and the caller stores the new array.
			List<BrowsingObjectTypeSettingsDto> newSettings = new List<BrowsingObjectTypeSettingsDto>(filterSettins);

			foreach (string objectClass in addedObjectTypes)
			{
				// The check runs against the original settings and ignores case, so a class
				// already listed in any casing is not added twice.
				if (!ContainsObjectClass(objectClass, filterSettins))
				{
					newSettings.Add(new BrowsingObjectTypeSettingsDto
					{
						ObjectType = objectClass,
						IconIndex = defaultIconIndex,
						IsContainer = false
					});
				}
			}

			return newSettings.ToArray();
		}

		/// <summary>
		/// Both quick and advanced search lists gain the new mailbox entries. Neither list may be
		/// null, because GetNormalizedSearchObjectTypes copies its input into a List.
		/// </summary>
		private static void UpgradeSearchSettingsTo20191(WebInterfaceConfigurationDto config)
		{
			bool selfServiceConfig = IsSelfServiceConfigurationType(config);
			config.Search.AdvancedSearchObjectTypes =
				GetNormalizedSearchObjectTypes(config.Search.AdvancedSearchObjectTypes, selfServiceConfig);
			config.Search.QuickSearchObjectTypes =
				GetNormalizedSearchObjectTypes(config.Search.QuickSearchObjectTypes, selfServiceConfig);
		}

		/// <summary>
		/// Top-level actions and the actions of every group are normalized. Groups must not be null
		/// here, because it is enumerated without a check.
		/// </summary>
		private static void UpgradeActionsSettingsTo20191(WebInterfaceConfigurationDto config)
		{
			bool selfServiceConfig = IsSelfServiceConfigurationType(config);
			NormalizeActions(config.Actions.Actions, selfServiceConfig);
			foreach (ActionGroupDto group in config.Actions.Groups)
			{
				NormalizeActions(group.Actions, selfServiceConfig);
			}
		}

		/// <summary>
		/// Only actions that edit Exchange properties for the user mailbox recipient type are
		/// changed. Every other action is left as is.
		/// </summary>
		private static void NormalizeActions(
			ActionDtoBase[] actions, bool selfServiceConfig)
		{
			if (actions == null)
			{
				return;
			}
			foreach (ActionDtoBase action in actions)
			{
				if (action.Type == ActionType.EditExchangeProperties)
				{
					var modifyExchangePropertiesAction = (ModifyExchangePropertiesActionDto)action;
					if (modifyExchangePropertiesAction.RecipientType == ExchangePropertiesRecipientType.UserMailbox)
					{
						NormalizeExchangePropertiesSettings(
							modifyExchangePropertiesAction.Parameters, selfServiceConfig);
					}
				}
			}
		}

		/// <summary>
		/// Only the first ResetMfa operation is updated. It is enabled for every configuration
		/// except self-service ones, whatever its previous state.
		/// </summary>
		private static void UpgradeOperationsSettingsTo20192(WebInterfaceConfigurationDto config)
		{
			if (config.Operations?.Operations == null)
			{
				return;
			}
			OperationDtoBase resetMultifactorAuthenticationOperation = config.Operations.Operations.FirstOrDefault(
				operation => operation.Type == OperationType.ResetMfa);
			if (resetMultifactorAuthenticationOperation == null)
			{
				return;
			}
			
			bool selfServiceConfig = IsSelfServiceConfigurationType(config);
			resetMultifactorAuthenticationOperation.Enabled = !selfServiceConfig;
		}

		/// <summary>
		/// Applies only to entries whose ObjectType is exactly "group"; this comparison is
		/// case-sensitive, unlike the other object type checks in this class. Both the object view
		/// and the modify form must have a Default with sections.
		/// </summary>
		private static void UpgradeFormsViewsSettingsTo20201(
			WebInterfaceConfigurationDto config)
		{
			bool selfServiceConfig = IsSelfServiceConfigurationType(config);
			foreach (ObjectTypeConfigurationDto formsViewsConfig in config.FormsAndViews.ObjectTypes)
			{
				if (formsViewsConfig.ObjectType != "group")
				{
					continue;
				}
				UpgradeMembersSectionToTo20201(
					formsViewsConfig.ObjectView.Default.Sections, selfServiceConfig);
				UpgradeMembersSectionToTo20201(
					formsViewsConfig.ModifyForm.Default.Sections, selfServiceConfig);
			}
		}

		/// <summary>
		/// Every Members section gets the last update time shown, and manual rule-based updates are
		/// allowed everywhere except in self-service configurations. Null sections are skipped.
		/// </summary>
		private static void UpgradeMembersSectionToTo20201(
			DirectoryObjectViewSectionDtoBase[] sections,	bool isSelfServiceConfig)
		{
			foreach (DirectoryObjectViewSectionDtoBase section in sections)
			{
				if (section == null)
				{
					continue;
				}
				if (section.Type == SectionType.Members)
				{
					var membersSection = (MembersSectionDto) section;
					membersSection.MemberManagement.RuleBasedMembershipSettings.DisplayLastUpdateTime = true;
					membersSection.MemberManagement.RuleBasedMembershipSettings.AllowManualUpdate = !isSelfServiceConfig;
				}
			}
		}

		/// <summary>
		/// The four group-membership columns are appended to the existing list as they are, without
		/// looking at what is already there.
		/// </summary>
		private static void UpgradeBrowsingColumnsSettingsTo20201(WebInterfaceConfigurationDto config)
		{
			List<string> availableColumns = config.Columns.AvailableColumns.ToList();
			availableColumns.Add("adm-GroupMembershipLastUpdateDate");
			availableColumns.Add("adm-VirtualColumnGroupMembershipType");
			availableColumns.Add("adm-VirtualColumnGroupMembershipUpdateSchedule");
			availableColumns.Add("adm-VirtualColumnGroupMembershipLastUpdateDuration");
			config.Columns.AvailableColumns = availableColumns.ToArray();
		}

		/// <summary>
		/// Existing settings are kept but overwritten. Generation and spell-out are switched on and
		/// the custom message is replaced with a new, empty text object.
		/// </summary>
		private static void UpgradeComponentsSettingsTo20211(WebInterfaceConfigurationDto config)
		{
			ComponentsSettingsDto components = config.Components;
			components.PasswordSelfServiceSettings ??= new PasswordSelfServiceComponentSettingsDto();
			config.Components.PasswordSelfServiceSettings.GenerateEnabled = true;
			config.Components.PasswordSelfServiceSettings.SpelloutEnabled = true;
			config.Components.PasswordSelfServiceSettings.CustomMessage = new ConfigurableTextDto();
		}

		/// <summary>
		/// Both levels of the sign-in DTO are created when missing before the same three values are
		/// set as in UpgradeComponentsSettingsTo20211.
		/// </summary>
		private static void UpgradePasswordSelfServiceSettingsTo20211(CommonSignInConfigurationDto config)
		{
			config.SignInPasswordSelfService ??= new PasswordSelfServiceSettingsDto();
			config.SignInPasswordSelfService.Settings ??= new PasswordSelfServiceComponentSettingsDto();
			config.SignInPasswordSelfService.Settings.GenerateEnabled = true;
			config.SignInPasswordSelfService.Settings.SpelloutEnabled = true;
			config.SignInPasswordSelfService.Settings.CustomMessage = new ConfigurableTextDto();
		}

		/// <summary>
		/// Only admin configurations change. Custom command settings are created if missing and new
		/// commands default to enabled.
		/// </summary>
		private static void UpgradeOperationsSettingsTo20211(WebInterfaceConfigurationDto config)
		{
			if (IsAdminConfigurationType(config))
			{
				config.Operations.CustomCommands ??= new CustomCommandsSettingsDto();
				config.Operations.CustomCommands.DefaultEnabledState = true;
			}
		}

		/// <summary>
		/// Any existing multifactor authentication card is replaced by a new one. It is enabled for
		/// self-service configurations and disabled for all others.
		/// </summary>
		private static void UpgradeHomePageCardsSettingsTo20192(WebInterfaceConfigurationDto config)
		{
			config.HomePageCards.MultifactorAuthenticationPane = new HomePageCardDto
			{
				Enabled = IsSelfServiceConfigurationType(config)
			};
		}

		/// <summary>
		/// An empty or missing column list means the configuration still uses the legacy layout. In
		/// that case the whole Columns object is rebuilt from the legacy settings before the new
		/// columns are added to it.
		/// </summary>
		private static void UpgradeBrowsingColumnsSettingsTo20192(
			WebInterfaceConfigurationDto config, GridViewColumnSettings[] legacySettings)
		{
			config.Columns.AvailableColumns ??= Array.Empty<string>();
			if (config.Columns.AvailableColumns.Length == 0)
			{
				config.Columns = BrowsingColumnsSettingsConverter.ConvertFromLegacy(legacySettings);
			}
			var availableColumns = config.Columns.AvailableColumns.ToList();
			// The type column is added only if the exact string is absent, since List.Contains
			// compares case-sensitively.
			if (!availableColumns.Contains("adm-VirtualColumnType"))
			{
				availableColumns.Add("adm-VirtualColumnType");
			}
			if (!IsSelfServiceConfigurationType(config))
			{
				availableColumns.Add("adm-VirtualColumnAuthenticatorApps");
			}
			config.Columns.AvailableColumns = availableColumns.ToArray();
		}

		/// <summary>
		/// Two new entries are always appended. The room and equipment mailbox entry is visible and
		/// selected by default except in self-service configurations. The linked mailbox entry is
		/// always hidden and not selected by default.
		/// </summary>
		private static SearchObjectTypeDto[] GetNormalizedSearchObjectTypes(
			SearchObjectTypeDto[] searchObjectTypes, bool isSelfServiceConfig)
		{
			var newSearchObjectTypes = new List<SearchObjectTypeDto>(searchObjectTypes);

			bool showResources = !isSelfServiceConfig;
			bool defaultShowResources = !isSelfServiceConfig;
			newSearchObjectTypes.Add(new SearchObjectTypeDto
			{
				ObjectTypes = new[]
				{
					"adm-RoomMailbox",
					"adm-EquipmentMailbox"
				},
				Visible = showResources,
				Default = defaultShowResources
			});

			newSearchObjectTypes.Add(new SearchObjectTypeDto
			{
				ObjectTypes = new[]
				{
					"adm-LinkedMailbox"
				},
				Visible = false,
				Default = false
			});

			return newSearchObjectTypes.ToArray();
		}

		/// <summary>
		/// Updates Exchange properties sections in existing object views, then copies forms and
		/// views for the new mailbox classes from the built-in configuration when the configuration
		/// already has "user" forms. Both configurations must have FormsAndViews, or nothing
		/// changes.
		/// </summary>
		private static void UpgradeFormsViewsSettingsTo20191(WebInterfaceConfigurationDto config,
			WebInterfaceConfigurationDto builtinConfig, string[] addedObjectClasses)
		{
			if (config.FormsAndViews == null)
			{
				return;
			}
			if (builtinConfig.FormsAndViews == null)
			{
				return;
			}

			bool selfServiceConfig = IsSelfServiceConfigurationType(config);
			foreach (ObjectTypeConfigurationDto objectTypeFormsAndViews in config.FormsAndViews.ObjectTypes)
			{
				if (objectTypeFormsAndViews?.ObjectView?.Default.Sections == null)
				{
					continue;
				}
				foreach (DirectoryObjectViewSectionDtoBase section in objectTypeFormsAndViews.ObjectView.Default.Sections)
				{
					if (section == null || section.Type != SectionType.ExchangeProperties)
					{
						continue;
					}
					
					// Only object types whose recipient types include the user mailbox kinds, that
					// is "user" and "adm-WebUIMyAccount", have their Exchange sections normalized.
					// Other types get an empty or non-matching list.
					ExchangePropertiesRecipientType [] recipientTypes = GetExchangeRecipientTypes(
						objectTypeFormsAndViews.ObjectType);
					var exchangePropertiesSection = (ExchangePropertiesSectionDto) section;
					foreach (ExchangePropertiesRecipientType recipientType in recipientTypes)
					{
						// For "user" this is true twice, for UserMailbox and for
						// UserMailboxErrors, so the section is normalized twice. The second pass
						// sets the same values again and leaves the same result.
						bool isRecipientType = (recipientType == ExchangePropertiesRecipientType.UserMailbox || recipientType == ExchangePropertiesRecipientType.UserMailboxErrors);
						if (isRecipientType)
						{
							foreach (ExchangePropertiesSettingsRecipientTypeDto exchangePropertiesSettings in exchangePropertiesSection.RecipientTypeSettings)
							{
								if (exchangePropertiesSettings != null)
								{
									NormalizeExchangePropertiesSettings(
										exchangePropertiesSettings.ExchangePropertiesSettings, selfServiceConfig);
								}
							}
						}
					}
				}
			}

			// addedObjectClasses is null for self-service configurations, so forms are appended
			// only to other configurations, where selfServiceConfig is always false.
			if (addedObjectClasses != null 
			    && ContainsObjectClass("user", config.FormsAndViews.ObjectTypes))
			{
				foreach (string addedObjectClass in addedObjectClasses)
				{
					if (!ContainsObjectClass(addedObjectClass, config.FormsAndViews.ObjectTypes))
					{
						// The forms come from the freshly deserialized built-in DTO, so
						// normalizing and appending them changes only this run's copy. A class
						// that the built-in configuration does not have is silently skipped.
						ObjectTypeConfigurationDto newFormsViewsConfig = GetFormsViewsConfig(addedObjectClass,
																					builtinConfig.FormsAndViews.ObjectTypes);
						if (newFormsViewsConfig != null)
						{
							NormalizeFormsViewsConfig(newFormsViewsConfig, selfServiceConfig);
							// The array is rebuilt for each added class, so the
							// ContainsObjectClass check on the next iteration sees classes already
							// appended.
							config.FormsAndViews.ObjectTypes = config.FormsAndViews.ObjectTypes
								.Concat(new [] {newFormsViewsConfig}).ToArray();
						}
					}
				}
			}
		}

		/// <summary>
		/// Finds the first Edit Exchange Properties operation, normalizes every recipient type
		/// entry, and for non-self-service configurations also switches on the settings used by the
		/// new mailbox classes.
		/// </summary>
		private static void UpgradeEditExchangePropertiesOperationSettingsTo20191(
			WebInterfaceConfigurationDto config, string[] addedObjectClasses)
		{
			if (config.Operations?.Operations == null)
			{
				return;
			}

			EditExchangePropertiesOperationDto editExchangePropertiesOperation = null;
			foreach (OperationDtoBase operation in config.Operations.Operations)
			{
				if (operation.Type == OperationType.EditExchangeProperties)
				{
					editExchangePropertiesOperation = (EditExchangePropertiesOperationDto)operation;
					break;
				}
			}
			if (editExchangePropertiesOperation == null 
				|| editExchangePropertiesOperation.RecipientTypeSettings.IsNullOrEmpty())
			{
				return;
			}

			bool selfServiceConfig = IsSelfServiceConfigurationType(config);
			foreach (ExchangePropertiesSettingsRecipientTypeDto recipientTypeSetting 
				in editExchangePropertiesOperation.RecipientTypeSettings)
			{
				ExchangePropertiesSettingsDto exchangePropertiesSettings = 
					recipientTypeSetting.ExchangePropertiesSettings;
				if (exchangePropertiesSettings != null)
				{
					NormalizeExchangePropertiesSettings(exchangePropertiesSettings, selfServiceConfig);
					
					// The flags below are set on every recipient type entry of the operation, not
					// only on entries for the new mailbox kinds.
					if (addedObjectClasses != null)
					{
						foreach (string objectClass in addedObjectClasses)
						{
							switch (objectClass)
							{
								// A linked mailbox class needs only the linked master account
								// setting in the General settings.
								case "adm-LinkedMailbox":
									ExchangeGeneralPropertiesSettingsDto generalSettings =
										exchangePropertiesSettings.General;
									if (generalSettings != null)
									{
										generalSettings.LinkedMasterAccountEnabled = true;
									}
									break;
								// Room and equipment mailboxes share one set of changes: address
								// book policy and capacity in General, all booking delegate
								// options, and booking policies. Each group is changed only if it
								// is present.
								case "adm-RoomMailbox":
								case "adm-EquipmentMailbox":
									if (exchangePropertiesSettings.General != null)
									{
										exchangePropertiesSettings.General.AddressBookPolicyEnabled = true;
										exchangePropertiesSettings.General.CapacityEnabled = true;
									}

									if (exchangePropertiesSettings.BookingDelegates != null)
									{
										exchangePropertiesSettings.BookingDelegates.DelegatesEnabled = true;
										exchangePropertiesSettings.BookingDelegates.BookingRequestsEnabled = true;
										exchangePropertiesSettings.BookingDelegates.OutOfPolicyRequestsEnabled = true;
									}
									if (exchangePropertiesSettings.BookingPolicies != null)
									{
										exchangePropertiesSettings.BookingPolicies.Enabled = true;
									}
									break;
								// Any other class name leaves the settings unchanged and the loop
								// moves to the next class.
								default:
									continue;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Matches object types ignoring case. Each entry's ObjectType must not be null, because
		/// Equals is called on it.
		/// </summary>
		private static bool ContainsObjectClass(
			string objectClass, IEnumerable<BrowsingObjectTypeSettingsDto> settings)
		{
			return settings.Any(typeSettings => 
				typeSettings.ObjectType.Equals(objectClass, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Returns the first entry whose object type equals objectClass ignoring case, or null when
		/// none does.
		/// </summary>
		private static ObjectTypeConfigurationDto GetFormsViewsConfig(string objectClass, 
			IEnumerable<ObjectTypeConfigurationDto> objectTypes)
		{
			return objectTypes.FirstOrDefault(type => 
				type.ObjectType.Equals(objectClass, StringComparison.OrdinalIgnoreCase));
		}

		private static bool ContainsObjectClass(string objectType,
			IEnumerable<ObjectTypeConfigurationDto> objectTypes)
		{
			return objectTypes.Any(type =>
				type.ObjectType.Equals(objectType, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Only the last Exchange properties section in the default object view is used, because
		/// the loop keeps overwriting propertiesSection and does not stop early. Every recipient
		/// type entry of that section is then normalized.
		/// </summary>
		private static void NormalizeFormsViewsConfig(ObjectTypeConfigurationDto config, bool isSelfServiceConfig)
		{
			if (config.ObjectView?.Default.Sections == null)
			{
				return;
			}
			ExchangePropertiesSectionDto propertiesSection = null;
			foreach (DirectoryObjectViewSectionDtoBase section in config.ObjectView.Default.Sections)
			{
				if (section.Type == SectionType.ExchangeProperties)
				{
					propertiesSection = (ExchangePropertiesSectionDto)section;
				}
			}
			if (propertiesSection?.RecipientTypeSettings != null)
			{
				foreach (ExchangePropertiesSettingsRecipientTypeDto recipientTypeSettings 
					in propertiesSection.RecipientTypeSettings)
				{
					NormalizeExchangePropertiesSettings(
						recipientTypeSettings.ExchangePropertiesSettings, isSelfServiceConfig);
				}
			}
		}

		/// <summary>
		/// Switches on the Exchange options a configuration needs for the new mailbox kinds. Linked
		/// mailbox options and member settings are given only to non-self-service configurations.
		/// Automatic reply options are switched on everywhere, and the auto-mapping option follows
		/// the full access flag.
		/// </summary>
		private static void NormalizeExchangePropertiesSettings(
			ExchangePropertiesSettingsDto settings, bool selfServiceConfig)
		{
			if (settings == null)
			{
				return;
			}
			if (!selfServiceConfig && settings.General != null)
			{
				settings.General.LinkedMailboxEnabled = true;
				settings.General.LinkedMasterAccountEnabled = true;
			}

			if (settings.AutomaticReplies != null)
			{
				settings.AutomaticReplies.BlockCalendarEnabled = true;
				settings.AutomaticReplies.AutoDeclineNewInvitationsEnabled = true;
				settings.AutomaticReplies.DeclineAllMeetingsEnabled = true;
			}
			
			if (settings.Delegation?.FullAccessSettings != null)
			{
				// Copies the current value of FullAccessEnabled rather than forcing true, so
				// auto-mapping control is offered only where full access is already offered.
				settings.Delegation.FullAccessSettings.AllowControlAutoMappingFeatureEnabled = 
					settings.Delegation.FullAccessEnabled;
			}
			if (!selfServiceConfig)
			{
				// Any existing member settings are replaced by a new object that has only Enabled
				// set.
				settings.Members = new ExchangeMembersSettingsDto
				{
					Enabled = true
				};
			}
		}

		/// <summary>
		/// Returns the Exchange recipient types a form for the given object type can show. Types
		/// not listed here get an empty array, which makes the caller's loop do nothing.
		/// </summary>
		private static ExchangePropertiesRecipientType[] GetExchangeRecipientTypes(string objectType)
		{
			if (objectType.Equals("user", StringComparison.OrdinalIgnoreCase)
				|| objectType.Equals("adm-WebUIMyAccount", StringComparison.OrdinalIgnoreCase))
			{
				return new[]
				{
					ExchangePropertiesRecipientType.User,
					ExchangePropertiesRecipientType.UserMailbox,
					ExchangePropertiesRecipientType.UserMailboxErrors
				};
			}
			if (objectType.Equals("contact", StringComparison.OrdinalIgnoreCase))
			{
				return new[]
				{
					ExchangePropertiesRecipientType.MailEnabledContact
				};
			}
			if (objectType.Equals("group", StringComparison.OrdinalIgnoreCase))
			{
				return new[]
				{
					ExchangePropertiesRecipientType.MailEnabledGroup
				};
			}
			return Array.Empty<ExchangePropertiesRecipientType>();
		}

		/// <summary>
		/// Runs the 2022 action upgrade on top-level actions and then on each group's actions.
		/// Groups must not be null here.
		/// </summary>
		private static void UpgradeActionsTo2022(WebInterfaceConfigurationDto config, WebInterfaceConfigurationDto builtinConfig)
		{
			UpgradeActionsTo2022(config.Actions.Actions, builtinConfig);
			foreach (ActionGroupDto actionGroup in config.Actions.Groups)
			{
				UpgradeActionsTo2022(actionGroup.Actions, builtinConfig);
			}
		}

		/// <summary>
		/// For Create, Modify and Copy actions, predefined field names are updated and then the
		/// customized form layout. View actions only have their layout updated. A Copy action is
		/// matched with the built-in Create form, because FormType.Create selects which Azure
		/// layout is copied.
		/// </summary>
		private static void UpgradeActionsTo2022(ActionDtoBase[] actions, WebInterfaceConfigurationDto builtinConfig)
		{
			if (actions == null)
			{
				return;
			}
			
			foreach (ActionDtoBase action in actions)
			{
				if (action.Type == ActionType.Create)
				{
					var createAction = (CreateObjectActionDto)action;
					UpgradePredefinedFieldsTo2022(createAction.ObjectType, createAction.FormCustomization?.PredefinedFields);
					UpgradeFormsAndViewsTo2022(createAction.ObjectType, createAction.FormCustomization?.CustomizedView, builtinConfig, FormType.Create);
				}
				if (action.Type == ActionType.Modify)
				{
					var modifyAction = (ModifyObjectActionDto)action;
					UpgradePredefinedFieldsTo2022(modifyAction.ObjectType, modifyAction.FormCustomization?.PredefinedFields);
					UpgradeFormsAndViewsTo2022(modifyAction.ObjectType, modifyAction.FormCustomization?.CustomizedView, builtinConfig, FormType.Modify);
				}
				if (action.Type == ActionType.Copy)
				{
					var copyAction = (CopyObjectActionDto)action;
					UpgradePredefinedFieldsTo2022(copyAction.ObjectType, copyAction.FormCustomization?.PredefinedFields);
					UpgradeFormsAndViewsTo2022(copyAction.ObjectType, copyAction.FormCustomization?.CustomizedView, builtinConfig, FormType.Create);
				}
				if (action.Type == ActionType.View)
				{
					var viewobjectAction = (ViewObjectActionDto)action;
					UpgradeFormsAndViewsTo2022(viewobjectAction.ObjectType, viewobjectAction.ViewCustomization?.CustomizedView, builtinConfig, FormType.View);
				}
			}
		}

		/// <summary>
		/// managedBy is renamed for every object type. For user and mailbox types, when a
		/// sAMAccountName field exists and no userPrincipalName field does, every sAMAccountName
		/// field is renamed. Example: [sAMAccountName, givenName] becomes [userPrincipalName,
		/// givenName], while [sAMAccountName, userPrincipalName] stays unchanged.
		/// </summary>
		private static void UpgradePredefinedFieldsTo2022(string objectType, PredefinedFieldDto[] predefinedFields)
		{
			if (predefinedFields.IsNullOrEmpty())
			{
				return; 
			}

			bool isUserOrMailbox = IsUserOrMailbox(objectType);
			bool isFoundSamAccountName = false;
			bool isFoundUserPrincipalName = false;
			foreach (PredefinedFieldDto predefinedField in predefinedFields)
			{
				var propertyName = predefinedField?.PropertyName;
				if (string.IsNullOrEmpty(propertyName))
				{
					continue;
				}
				// A field renamed here is not counted in the sign-in name checks, because the user
				// and mailbox branch is an else branch.
				if (propertyName.Equals("managedBy", StringComparison.OrdinalIgnoreCase))
				{
					predefinedField.PropertyName = "adm-ManagedByList";
				}
				else if (isUserOrMailbox)
				{
					if (!isFoundSamAccountName
					    && propertyName.Equals("sAMAccountName", StringComparison.OrdinalIgnoreCase))
					{
						isFoundSamAccountName = true;
					}
					else if (!isFoundUserPrincipalName &&
							 propertyName.Equals("userPrincipalName", StringComparison.OrdinalIgnoreCase))
					{
						isFoundUserPrincipalName = true;
					}
				}
			}
			if (isUserOrMailbox && isFoundSamAccountName && !isFoundUserPrincipalName)
			{
				// A second pass is needed because the rename depends on whether userPrincipalName
				// appears anywhere in the array, which is only known after the first loop.
				foreach (PredefinedFieldDto predefinedField in predefinedFields)
				{
					var propertyName = predefinedField?.PropertyName;
					if (!string.IsNullOrEmpty(propertyName)
					    && propertyName.Equals("sAMAccountName", StringComparison.OrdinalIgnoreCase))
					{
						predefinedField.PropertyName = "userPrincipalName";
					}
				}
			}
		}

		/// <summary>
		/// Tells UpgradeFormsAndViewsTo2022 which built-in form to copy the Azure layout from.
		/// </summary>
		private enum FormType
		{
			View,
			Create,
			Modify,
			Rename
		}

		/// <summary>
		/// Upgrades all four forms of every object type with the matching FormType. The
		/// null-conditional access passes null for a null entry, and the callee returns at once.
		/// builtinConfig must not be null here.
		/// </summary>
		private static void UpgradeFormsViewsSettingsTo2022(WebInterfaceConfigurationDto config, WebInterfaceConfigurationDto builtinConfig)
		{
			if (config.FormsAndViews == null)
			{
				return;
			}
			if (builtinConfig.FormsAndViews == null)
			{
				return;
			}

			foreach (ObjectTypeConfigurationDto objectTypeFormsAndViews in config.FormsAndViews.ObjectTypes)
			{
				UpgradeFormsAndViewsTo2022(
					objectTypeFormsAndViews?.ObjectType, objectTypeFormsAndViews?.ObjectView, builtinConfig, FormType.View);
				UpgradeFormsAndViewsTo2022(
					objectTypeFormsAndViews?.ObjectType, objectTypeFormsAndViews?.CreateForm, builtinConfig, FormType.Create);
				UpgradeFormsAndViewsTo2022(
					objectTypeFormsAndViews?.ObjectType, objectTypeFormsAndViews?.ModifyForm, builtinConfig, FormType.Modify);
				UpgradeFormsAndViewsTo2022(
					objectTypeFormsAndViews?.ObjectType, objectTypeFormsAndViews?.RenameForm, builtinConfig, FormType.Rename);
			}
		}

		/// <summary>
		/// Works section by section on the Default layout. managedBy items are renamed, and in user
		/// and mailbox views the sign-in name items are rearranged. Afterwards, if the view has no
		/// Azure layout, one is copied from the built-in form of the same object type and form
		/// kind.
		/// </summary>
		private static void UpgradeFormsAndViewsTo2022(string objectType, DirectoryObjectViewDto view, WebInterfaceConfigurationDto builtinConfig, FormType formType)
		{
			if (view == null || string.IsNullOrEmpty(objectType))
			{
				return;
			}

			bool isUserOrMailbox = IsUserOrMailbox(objectType);
			bool isGroup = objectType.Equals("group", StringComparison.OrdinalIgnoreCase);

			// Without default sections both the renames and the Azure copy are skipped, because
			// this return comes before the Azure step.
			if (view.Default.Sections == null)
			{
				return;
			}

			foreach (DirectoryObjectViewSectionDtoBase section in view.Default.Sections)
			{
				if (section == null || section.Type != SectionType.Properties)
				{
					continue;
				}

				var propertiesSection = section as DirectoryPropertiesSectionDto;
				if (propertiesSection == null || propertiesSection.Items.IsNullOrEmpty()) 
				{
					continue; 
				}

				// Positions are tracked per section, and only the first occurrence of each name
				// counts, so the two cases below look at a single section at a time.
				int sAMAccountNamePosition = -1;
				int userPrincipalNamePosition = -1;
				for (int n = 0; n < propertiesSection.Items.Length; n++)
				{
					DirectoryPropertiesSectionItemDto propertyItem = propertiesSection.Items[n];
					if (string.IsNullOrEmpty(propertyItem?.Name))
					{
						continue;
					}
					if (propertyItem.Name.Equals("managedBy", StringComparison.OrdinalIgnoreCase))
					{
						propertyItem.Name = "adm-ManagedByList";
					}
					else if (isUserOrMailbox)
					{
						if (sAMAccountNamePosition == -1 &&
							propertyItem.Name.Equals("sAMAccountName", StringComparison.OrdinalIgnoreCase))
						{
							sAMAccountNamePosition = n;
						}
						if (userPrincipalNamePosition == -1 &&
							propertyItem.Name.Equals("userPrincipalName", StringComparison.OrdinalIgnoreCase))
						{
							userPrincipalNamePosition = n;
						}
					}
				}

				// Swaps the two names when sAMAccountName comes first. Example: [cn,
				// sAMAccountName, mail, userPrincipalName] gives positions 1 and 3 and becomes
				// [cn, userPrincipalName, mail, sAMAccountName]. If userPrincipalName already
				// comes first, nothing changes.
				if (sAMAccountNamePosition >= 0 &&
					userPrincipalNamePosition >= 0 &&
					sAMAccountNamePosition < userPrincipalNamePosition)
				{
					// replace value for first sAMAccountName to userPrincipalName
					propertiesSection.Items[sAMAccountNamePosition].Name = "userPrincipalName";

					// replace value for first userPrincipalName to sAMAccountName
					propertiesSection.Items[userPrincipalNamePosition].Name = "sAMAccountName";
				}
				else if (sAMAccountNamePosition >= 0 &&
					userPrincipalNamePosition == -1 &&
					GetSectionContainingProperty(view.Default.Sections, "userPrincipalName") == null)
				{
					// replace value for first sAMAccountName to userPrincipalName
					propertiesSection.Items[sAMAccountNamePosition].Name = "userPrincipalName";
				}
			}

			// Only user, mailbox and group views get an Azure layout, and an existing one is never
			// overwritten. When builtinConfig or its object types are missing, nothing is copied.
			if (view.Azure == null && (isUserOrMailbox || isGroup))
			{
				if (builtinConfig?.FormsAndViews?.ObjectTypes != null)
				{
					foreach (ObjectTypeConfigurationDto builtinconfig in builtinConfig.FormsAndViews.ObjectTypes)
					{
						// Every matching built-in entry is applied in turn, so if several match,
						// the last one wins. The copied layout may itself be null.
						if (builtinconfig.ObjectType.Equals(objectType, StringComparison.OrdinalIgnoreCase))
						{
							switch (formType)
							{
								case FormType.View:
									view.Azure = builtinconfig.ObjectView?.Azure;
									break;
								case FormType.Create:
									view.Azure = builtinconfig.CreateForm?.Azure;
									break;
								case FormType.Modify:
									view.Azure = builtinconfig.ModifyForm?.Azure;
									break;
								case FormType.Rename:
									view.Azure = builtinconfig.RenameForm?.Azure;
									break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Replaces the groupType column everywhere, adds manager-related and cloud columns to the
		/// available list, and drops case-insensitive duplicates. An empty or missing available
		/// list stops the whole method, so the replacement in actions and forms is then skipped
		/// too.
		/// </summary>
		private static void UpgradeAvailableColumnsTo2022(WebInterfaceConfigurationDto config)
		{
			if (config.Columns?.AvailableColumns == null || config.Columns.AvailableColumns.IsNullOrEmpty())
			{
				return;
			}

			// Replacement runs before the set is built, so groupType is already gone from
			// AvailableColumns and never reaches the set under its old name.
			var replacer = new ColumnsReplacer(new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
			{
				{ "groupType", "adm-VirtualColumnGroupTypeAndScope" }
			});
			replacer.Replace(config);

			// Ignoring case means that a column already present in any casing is not added again.
			var availableColumns = new HashSet<string>(config.Columns.AvailableColumns, StringComparer.OrdinalIgnoreCase);
			
			// managedBy stays in the list, and the two new columns are added next to it.
			if (availableColumns.Contains("managedBy"))
			{
				availableColumns.Add("adm-ManagedByList");
				availableColumns.Add("adm-Owners");
			}

			// The self-service list is a shorter variant of the other one. It has no on-premises,
			// cloud id, renewed date, authenticator apps, directory type or group membership
			// schedule columns.
			string[] columnsToAdd = IsSelfServiceConfigurationType(config)
				? new[]
				{
					"ageGroup",
					"birthday",
					"employeeHireDate",
					"employeeLeaveDateTime",
					"interests",
					"pastProjects",
					"schools",
					"skills",
					"allowExternalSenders",
					"autoSubscribeNewMembers",
					"hideFromOutlookClients",
					"responsibilities",
					"theme",
					"adm-AzureDynamicMembership",
					"adm-VirtualColumnVisibility",
					"adm-VirtualColumnGuest"
				}
				: new[]
				{
					"ageGroup",
					"birthday",
					"employeeHireDate",
					"employeeLeaveDateTime",
					"interests",
					"pastProjects",
					"schools",
					"skills",
					"allowExternalSenders",
					"autoSubscribeNewMembers",
					"hideFromOutlookClients",
					"renewedDateTime",
					"responsibilities",
					"theme",
					"adm-AzureId",
					"onPremisesDomainName",
					"onPremisesLastSyncDateTime",
					"adm-AzureDynamicMembership",
					"onPremisesSecurityIdentifier",
					"onPremisesImmutableId",
					"onPremisesObjectGuid",
					"onPremisesSyncEnabled",
					"adm-VirtualColumnAuthenticatorApps",
					"adm-VirtualColumnGroupMembershipType",
					"adm-VirtualColumnGroupMembershipUpdateSchedule",
					"adm-VirtualColumnGroupMembershipLastUpdateDuration",
					"adm-VirtualColumnVisibility",
					"adm-VirtualColumnDirectoryType",
					"adm-VirtualColumnGuest"
				};

			foreach (string columnToAdd in columnsToAdd)
			{
				availableColumns.Add(columnToAdd);
			}

			config.Columns.AvailableColumns = availableColumns.ToArray();
		}

		/// <summary>
		/// Each legacy advanced search attribute that has a mapping is replaced by its set of new
		/// search attributes. Unmapped names are kept as they are. Example: [memberOf, department]
		/// becomes {adm-SearchAttrMemberOf, adm-SearchAttrDirectMemberOf, department} plus the
		/// attributes that are always added below.
		/// </summary>
		private static void UpgradeSearchSettingsTo2022(WebInterfaceConfigurationDto config)
		{
			var legacyAttributeMapping = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
			{
				{
					"userAccountControl",
					new[]
					{
						"adm-SearchAttrAccountDisabled",
						"adm-SearchAttrSmartCardRequired",
						"adm-SearchAttrPasswordNotRequired",
						"adm-SearchAttrPasswordNeverExpires",
						"adm-SearchAttrChangePasswordAtLogon",
						"adm-SearchAttrReversiblePasswordEncryption",
						"adm-SearchAttrHomeDirectoryRequired",
						"adm-SearchAttrLockout",
						"adm-SearchAttrMNSLogonAccount",
						"adm-SearchAttrTrustedForDelegation",
						"adm-SearchAttrComputerType",
						"adm-SearchAttrNotDelegated",
						"adm-SearchAttrUseDesKeyOnly",
						"adm-SearchAttrDoNotRequirePreAuthentication",
						"adm-SearchAttrTrustedToAuthenticateForDelegation",
						"adm-SearchAttrTemporaryDuplicateAccount",
						"adm-SearchAttrPacMustNotBeIncluded"
					}
				},
				{ "member", new[]
					{
						"adm-SearchAttrMembers",
						"adm-SearchAttrDirectMembers",
					}
				},
				{ "memberOf", new[]
					{
						"adm-SearchAttrMemberOf",
						"adm-SearchAttrDirectMemberOf"
					}
				},
				{ "directReports", new[]
					{
						"directReports",
						"adm-SearchAttrSubordinates"
					}
				},
				{ "manager", new[]
					{
						"manager",
						"adm-SearchAttrAllManagers"
					}
				},
				{ "managedBy", new[]
					{
						"adm-SearchAttrOwners",
						"adm-SearchAttrDirectOwners",
						"adm-SearchAttrManagedByPrimary",
						"adm-SearchAttrDirectManagedByPrimary"
					}
				},
				{ "managedObjects", new[]
					{
						"adm-SearchAttrManagedObjects",
						"adm-SearchAttrDirectManagedObjects",
						"adm-SearchAttrManagedObjectsPrimary",
						"adm-SearchAttrDirectManagedObjectsPrimary"
					}
				},
				{ "groupType", new[]
					{
						"adm-SearchAttrGroupType"
					}
				},
				{
					"lastLogon",
					new[] { "lastLogonTimestamp" }
				},
			};

			// The set ignores case, so names that arrive through several mappings, or that were
			// already present, appear once in the result.
			var mergedAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			
			// With no advanced search properties, the result holds only the attributes added
			// below.
			if (config.Search.AdvancedSearchProperties != null)
			{
				foreach (string attributeName in config.Search.AdvancedSearchProperties)
				{
					if (legacyAttributeMapping.TryGetValue(attributeName, out string[] mappedSearchAttributes))
					{
						mergedAttributes.UnionWith(mappedSearchAttributes);
					}
					else
					{
						mergedAttributes.Add(attributeName);
					}
				}
			}

			// These five are added for every configuration. The Exchange feature attributes in the
			// next block are added only outside self-service.
			mergedAttributes.Add("adm-SearchAttrMailEnabled");
			mergedAttributes.Add("adm-SearchAttrMailboxType");
			mergedAttributes.Add("adm-SearchAttrMembershipType");
			mergedAttributes.Add("adm-SearchAttrDirectoryType");
			mergedAttributes.Add("adm-SearchAttrGuest");
			if (!IsSelfServiceConfigurationType(config))
			{
				mergedAttributes.Add("adm-SearchAttrActiveSyncEnabled");
				mergedAttributes.Add("adm-SearchAttrLitigationHoldEnabled");
				mergedAttributes.Add("adm-SearchAttrOwaForDevicesEnabled");
				mergedAttributes.Add("adm-SearchAttrRetentionHoldEnabled");
				mergedAttributes.Add("adm-SearchAttrUnifiedMessagingEnabled");
			}
			
			config.Search.AdvancedSearchProperties = mergedAttributes.ToArray();
		}

		/// <summary>
		/// Runs the 2023 phone link upgrade on top-level actions and then on each group's actions.
		/// Groups must not be null here.
		/// </summary>
		private static void UpgradeActionsTo2023(WebInterfaceConfigurationDto config)
		{
			UpgradeActionsTo2023(config.Actions.Actions);
			foreach (ActionGroupDto actionGroup in config.Actions.Groups)
			{
				UpgradeActionsTo2023(actionGroup.Actions);
			}
		}
		
		/// <summary>
		/// Only View actions carry a customized object view that this step changes. All other
		/// action types are left as they are.
		/// </summary>
		private static void UpgradeActionsTo2023(ActionDtoBase[] actions)
		{
			if (actions == null)
			{
				return;
			}
			
			foreach (ActionDtoBase action in actions)
			{
				if (action.Type == ActionType.View)
				{
					var viewobjectAction = (ViewObjectActionDto)action;
					UpgradeFormsAndViewsTo2023(viewobjectAction.ViewCustomization?.CustomizedView);
				}
			}
		}
		
		/// <summary>
		/// The Default, Azure and OnPrem layouts are each upgraded. Any of them may be null.
		/// </summary>
		private static void UpgradeFormsAndViewsTo2023(DirectoryObjectViewDto view)
		{
			if (view == null)
			{
				return;
			}
			UpgradeDirectoryObjectViewSettingsTo2023(view.Default);
			UpgradeDirectoryObjectViewSettingsTo2023(view.Azure);
			UpgradeDirectoryObjectViewSettingsTo2023(view.OnPrem);
		}

		/// <summary>
		/// Phone properties whose parameters are of the primary/secondary type get phone parameters
		/// instead. The DisplaySecondaryProperty choice is kept and a tel: link prefix is added.
		/// Items with other parameter types are left unchanged.
		/// </summary>
		private static void UpgradeDirectoryObjectViewSettingsTo2023(DirectoryObjectViewSettingsDto viewSettings)
		{
			if (viewSettings?.Sections == null)
			{
				return;
			}
			
			foreach (DirectoryObjectViewSectionDtoBase section in viewSettings.Sections)
			{
				if (section == null || section.Type != SectionType.Properties)
				{
					continue;
				}
				
				var propertiesSection = section as DirectoryPropertiesSectionDto;
				if (propertiesSection == null || propertiesSection.Items.IsNullOrEmpty())
				{
					continue;
				}

				// Names are compared ignoring case, so "Mobile" and "mobile" are both converted.
				var phoneProperties = new HashSet<string>(new[]
				{
					"telephoneNumber", "homePhone", "pager", "mobile", "facsimileTelephoneNumber", "ipPhone"
				}, StringComparer.OrdinalIgnoreCase);
				
				foreach (DirectoryPropertiesSectionItemDto propertyItem in propertiesSection.Items)
				{
					if (string.IsNullOrEmpty(propertyItem?.Name))
					{
						continue;
					}
					if (propertyItem.Parameters is DirectoryPropertiesSectionItemPrimarySecondaryParamsDto primarySecondaryParams 
						&& phoneProperties.Contains(propertyItem.Name))
					{
						propertyItem.Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto()
						{
							DisplaySecondaryProperty = primarySecondaryParams.DisplaySecondaryProperty,
							LinkPrefix = "tel:"
						};
					}
				}
			}
		}
		
		/// <summary>
		/// Only the object view of each object type is upgraded. Create, modify and rename forms
		/// keep their parameters.
		/// </summary>
		private static void UpgradeFormsViewsSettingsTo2023(WebInterfaceConfigurationDto config)
		{
			if (config.FormsAndViews == null)
			{
				return;
			}

			foreach (ObjectTypeConfigurationDto objectTypeFormsAndViews in config.FormsAndViews.ObjectTypes)
			{
				UpgradeFormsAndViewsTo2023(objectTypeFormsAndViews?.ObjectView);
			}
		}
		
		/// <summary>
		/// Returns the first Properties section that holds an item with the given name, ignoring
		/// case, or null. Sections of other types are never returned.
		/// </summary>
		private static DirectoryObjectViewSectionDtoBase GetSectionContainingProperty(
			DirectoryObjectViewSectionDtoBase[] sections, string propertyName)
		{
			if (sections.IsNullOrEmpty())
			{
				return null;
			}
			foreach (DirectoryObjectViewSectionDtoBase section in sections)
			{
				if (section == null || section.Type != SectionType.Properties)
				{
					continue;
				}

				var propertiesSection = section as DirectoryPropertiesSectionDto;
				if (propertiesSection == null || propertiesSection.Items.IsNullOrEmpty())
				{
					continue;
				}

				foreach (DirectoryPropertiesSectionItemDto propertyItem in propertiesSection.Items)
				{
					if (!string.IsNullOrEmpty(propertyItem?.Name)
					    && propertyItem.Name.Equals(propertyName, StringComparison.OrdinalIgnoreCase))
					{
						return section;
					}
				} 
			}
			return null;
		}

		/// <summary>
		/// Counts "user", the web interface's own account type and the four mailbox classes as
		/// user-like. A null or empty type is not user-like.
		/// </summary>
		private static bool IsUserOrMailbox(string objectType)
		{
			if (objectType.IsNullOrEmpty())
			{
				return false;
			}
			const StringComparison comparison = StringComparison.OrdinalIgnoreCase;
			return objectType.Equals("adm-WebUIMyAccount", comparison)
				   || objectType.Equals("user", comparison)
				   || objectType.Equals("adm-RoomMailbox", comparison)
				   || objectType.Equals("adm-EquipmentMailbox", comparison)
				   || objectType.Equals("adm-LinkedMailbox", comparison)
				   || objectType.Equals("adm-PublicFolderMailbox", comparison);
		}

		/// <summary>
		/// Renames browsing columns throughout one configuration according to a case-insensitive
		/// map of old name to new name. An empty or null new name removes the column, or the
		/// sorting or grouping that uses it. Arrays that need no change keep their identity, and
		/// changed ones are rebuilt and assigned back.
		/// </summary>
		private class ColumnsReplacer
		{
			/// <summary>
			/// Lookups follow the map's comparer; UpgradeAvailableColumnsTo2022 passes one that
			/// ignores case.
			/// </summary>
			private IDictionary<string, string> replacements;

			public ColumnsReplacer(IDictionary<string, string> replacements)
			{
				this.replacements = replacements;
			}

			/// <summary>
			/// Walks browsing columns, actions, forms and views, and management operations. Each of
			/// them may be null.
			/// </summary>
			public void Replace(WebInterfaceConfigurationDto config)
			{
				ReplaceInBrowsingColumns(config.Columns);
				ReplaceInActions(config.Actions);
				ReplaceInFormsAndViews(config.FormsAndViews);
				ReplaceInManagementOperations(config.Operations);
			}

			private void ReplaceInBrowsingColumns(BrowsingColumnsSettingsDto source)
			{
				if (source == null)
				{
					return;
				}
				if (source.ComponentColumns != null)
				{
					foreach (ComponentColumnsDto columns in source.ComponentColumns)
					{
						// The result is stored back, because ReplaceInListViewColumns returns a
						// new ColumnsDto instead of changing the old one.
						columns.Columns = ReplaceInListViewColumns(columns.Columns);
					}
				}
				source.AvailableColumns = Replace(source.AvailableColumns);
			}

			private void ReplaceInActions(ActionsSettingsDto configActions)
			{
				if (configActions == null)
				{
					return;
				}

				// Group actions are handled first and then the top-level actions. Both lists get
				// the same treatment.
				if (configActions.Groups != null)
				{
					foreach (ActionGroupDto actionGroup in configActions.Groups)
					{
						ReplaceInActions(actionGroup.Actions);
					}
				}

				ReplaceInActions(configActions.Actions);
			}

			private void ReplaceInActions(ActionDtoBase[] actions)
			{
				if (actions == null)
				{
					return;
				}

				// The first matching branch wins, so an action that matches several of these types
				// is handled only by the earliest branch. Each branch lists the column settings of
				// the object, group or location pickers used by that kind of action.
				foreach (ActionDtoBase action in actions)
				{
					if (action is CreateObjectActionDto createObjectAction)
					{
						ReplaceInColumnsCustomization(
							createObjectAction.LocationSelection?.ColumnsSettings);
						ReplaceInViewCustomization(createObjectAction.FormCustomization);
					}
					else if (action is CopyObjectActionDto copyObjectAction)
					{
						ReplaceInColumnsCustomization(copyObjectAction.ObjectSelection?.ColumnsSettings);
						ReplaceInColumnsCustomization(copyObjectAction.LocationSelection?.ColumnsSettings);
						ReplaceInViewCustomization(copyObjectAction.FormCustomization);
					}
					else if (action is ModifyObjectActionDto modifyObjectAction)
					{
						ReplaceInColumnsCustomization(modifyObjectAction.ObjectSelection?.ColumnsSettings);
						ReplaceInViewCustomization(modifyObjectAction.FormCustomization);
					}
					else if (action is ViewObjectActionDto viewObjectAction)
					{
						ReplaceInColumnsCustomization(viewObjectAction.ObjectSelection?.ColumnsSettings);
						ReplaceInViewCustomization(viewObjectAction.ViewCustomization);
					}
					else if (action is RestoreDeletedObjectActionDto restoreDeletedObjectAction)
					{
						ReplaceInColumnsCustomization(
							restoreDeletedObjectAction.ObjectSelection?.ColumnsSettings);
						ReplaceInRestoreObjectSettings(
							restoreDeletedObjectAction.SettingsCustomization?.CustomizedValue);
					}
					else if (action is ManageGroupMembersActionDto manageGroupMembersAction)
					{
						ReplaceInColumnsCustomization(manageGroupMembersAction.GroupSelection?.ColumnsSettings);
						ReplaceInManageGroupMembersSettings(
							manageGroupMembersAction.MemberManagementCustomization?.CustomizedValue);
					}
					else if (action is TargetObjectGroupActionDtoBase targetObjectGroupAction)
					{
						ReplaceInColumnsCustomization(targetObjectGroupAction.ObjectSelection?.ColumnsSettings);
						ReplaceInColumnsCustomization(targetObjectGroupAction.GroupSelection?.ColumnsSettings);
					}
					else if (action is TargetObjectContainerActionDtoBase targetObjectContainerAction)
					{
						ReplaceInColumnsCustomization(targetObjectContainerAction.ObjectSelection?.ColumnsSettings);
						ReplaceInColumnsCustomization(targetObjectContainerAction.LocationSelection?.ColumnsSettings);
					}
					else if (action is TargetObjectActionDtoBase targetObjectAction)
					{
						ReplaceInColumnsCustomization(
							targetObjectAction.ObjectSelection?.ColumnsSettings);
					}
				}
			}

			/// <summary>
			/// Nothing happens unless the customization actually holds a customized view.
			/// </summary>
			private void ReplaceInViewCustomization(ViewCustomizationDto source)
			{
				if (source == null)
				{
					return;
				}
				if (source.CustomizedView == null)
				{
					return;
				}
				ReplaceInDirectoryObjectView(source.CustomizedView);
			}

			private void ReplaceInFormsAndViews(FormsAndViewsSettingsDto source)
			{
				if (source == null)
				{
					return;
				}

				if (source.ObjectTypes != null)
				{
					// All four forms of each object type are processed, and each form's Azure,
					// OnPrem and Default layouts in turn.
					foreach (ObjectTypeConfigurationDto formAndView in source.ObjectTypes)
					{
						ReplaceInDirectoryObjectView(formAndView.CreateForm);
						ReplaceInDirectoryObjectView(formAndView.ModifyForm);
						ReplaceInDirectoryObjectView(formAndView.ObjectView);
						ReplaceInDirectoryObjectView(formAndView.RenameForm);
					}
				}
			}

			private void ReplaceInDirectoryObjectView(DirectoryObjectViewDto source)
			{
				if (source == null)
				{
					return;
				}
				ReplaceInDirectoryObjectView(source.Azure);
				ReplaceInDirectoryObjectView(source.OnPrem);
				ReplaceInDirectoryObjectView(source.Default);
			}

			/// <summary>
			/// Only child object, member of, members and property sections hold column settings.
			/// Other section types are skipped. Sections must not be null here.
			/// </summary>
			private void ReplaceInDirectoryObjectView(DirectoryObjectViewSettingsDto source)
			{
				if (source == null)
				{
					return;
				}
				foreach (DirectoryObjectViewSectionDtoBase section in source.Sections)
				{
					if (section is ChildObjectsSectionDto childObjectsSection)
					{
						ReplaceInColumnsCustomization(childObjectsSection.ColumnsSettings);
					}
					else if (section is MemberOfSectionDto memberOfSection)
					{
						ReplaceInManageMemberOfSettings(memberOfSection.ManageMemberOfSettings);
					}
					else if (section is MembersSectionDto membersSection)
					{
						ReplaceInManageGroupMembersSettings(membersSection.MemberManagement);
					}
					else if (section is DirectoryPropertiesSectionDto directoryPropertiesSection)
					{
						ReplaceInDirectoryPropertiesSection(directoryPropertiesSection);
					}
				}
			}

			/// <summary>
			/// Only items that pick directory objects, through DN parameters, carry column settings
			/// to update.
			/// </summary>
			private void ReplaceInDirectoryPropertiesSection(DirectoryPropertiesSectionDto propertiesSection)
			{
				if (propertiesSection == null)
				{
					return;
				}
				if (propertiesSection.Items == null)
				{
					return;
				}

				foreach (DirectoryPropertiesSectionItemDto item in propertiesSection.Items)
				{
					if (item.Parameters is DirectoryPropertiesSectionItemDnParamsDto dnParamsItem)
					{
						ReplaceInColumnsCustomization(dnParamsItem.ColumnsSettings);
					}
				}
			}

			/// <summary>
			/// Restore operations are the only operations with a location picker whose columns are
			/// replaced.
			/// </summary>
			private void ReplaceInManagementOperations(OperationsSettingsDto source)
			{
				if (source == null)
				{
					return;
				}
				if (source.Operations != null)
				{
					foreach (OperationDtoBase operation in source.Operations)
					{
						if (operation is RestoreObjectOperationDto restoreObjectOperation)
						{
							ReplaceInRestoreObjectSettings(restoreObjectOperation.Parameters);
						}
					}
				}
			}

			/// <summary>
			/// Returns the same instance when no sort column, group column or visible column has a
			/// replacement. Otherwise it returns a new ColumnsDto built from the replaced values,
			/// so callers must store the result.
			/// </summary>
			private ColumnsDto ReplaceInListViewColumns(ColumnsDto source)
			{
				if (source == null)
				{
					return null;
				}
				if (!HasColumnsToReplace(source))
				{
					return source;
				}
				string[] visibleColumns = Replace(source.VisibleColumns);
				SortByDto sortBy = ReplaceInSortBy(source.SortBy);
				var groupBy = ReplaceInGroupBy(source.GroupBy);
				return new ColumnsDto(visibleColumns.ToArray(), sortBy, groupBy);
			}

			/// <summary>
			/// A replacement that is empty drops the sorting and returns null. Otherwise the sort
			/// keeps its direction under the new column name.
			/// </summary>
			private SortByDto ReplaceInSortBy(SortByDto source)
			{
				if (source == null)
				{
					return null;
				}
				if (replacements.TryGetValue(source.Column, out string replacement))
				{
					if (string.IsNullOrEmpty(replacement))
					{
						return null; // remove sorting
					}
					return new SortByDto(replacement, source.Direction);
				}
				return source;
			}

			/// <summary>
			/// An empty grouping is normalized to null. An empty replacement removes the grouping.
			/// </summary>
			private string ReplaceInGroupBy(string source)
			{
				if (string.IsNullOrEmpty(source))
				{
					return null;
				}
				if (replacements.TryGetValue(source, out string replacement))
				{
					if (string.IsNullOrEmpty(replacement))
					{
						return null; // remove grouping
					}
					return replacement;			
				}
				return source;
			}

			/// <summary>
			/// A quick scan that lets ReplaceInListViewColumns avoid building a new object when no
			/// column needs replacing.
			/// </summary>
			private bool HasColumnsToReplace(ColumnsDto source)
			{
				if (source.SortBy?.Column != null && replacements.ContainsKey(source.SortBy.Column))
				{
					return true;
				}
				if (source.GroupBy != null && replacements.ContainsKey(source.GroupBy))
				{
					return true;
				}

				foreach (string column in source.VisibleColumns)
				{
					if (replacements.ContainsKey(column))
					{
						return true;
					}
				}
				return false;
			}

			private void ReplaceInRestoreObjectSettings(RestoreObjectSettingsDto source)
			{
				if (source == null)
				{
					return;
				}
				ReplaceInColumnsCustomization(source.LocationSelection?.ColumnsSettings);
			}

			private void ReplaceInManageGroupMembersSettings(ManageGroupMembersSettingsDto source)
			{
				if (source == null)
				{
					return;
				}
				ReplaceInColumnsCustomization(source.ColumnsSettings);
				ReplaceInColumnsCustomization(source.AddMemberColumnsSettings);
			}

			private void ReplaceInManageMemberOfSettings(ManageMemberOfSettingsDto source)
			{
				if (source == null)
				{
					return;
				}
				ReplaceInColumnsCustomization(source.ColumnsSettings);
				ReplaceInColumnsCustomization(source.AddGroupColumnsSettings);
			}

			private void ReplaceInColumnsCustomization(ColumnsCustomizationDto source)
			{
				if (source == null)
				{
					return;
				}
				if (source.CustomizedValue == null)
				{
					return;
				}
				source.CustomizedValue = ReplaceInListViewColumns(source.CustomizedValue);
			}

			/// <summary>
			/// Returns the input array itself when no column has a replacement, so unchanged arrays
			/// keep their identity. A null input stays null.
			/// </summary>
			private string[] Replace(string[] columns)
			{
				if (columns == null)
				{
					return null;
				}
				bool doesColumnsContainReplacements = false;
				foreach (string column in columns)
				{
					if (replacements.ContainsKey(column))
					{
						doesColumnsContainReplacements = true;
						break;
					}
				}
				if (!doesColumnsContainReplacements)
				{
					return columns; // no changes
				}
				return Replace((IList<string>)columns).ToArray();
			}

			/// <summary>
			/// Builds a new list in source order. Replaced values are substituted, removed ones are
			/// dropped, and repeats are dropped ignoring case, keeping the first. Example with
			/// groupType mapped to adm-VirtualColumnGroupTypeAndScope: [groupType,
			/// adm-VirtualColumnGroupTypeAndScope, name] becomes
			/// [adm-VirtualColumnGroupTypeAndScope, name].
			/// </summary>
			private List<string> Replace(IList<string> source)
			{
				var sourceSet = new HashSet<string>(source.Count, StringComparer.OrdinalIgnoreCase);
				var replacementList = new List<string>(source.Count);
				foreach (string sourceValue in source)
				{
					string replacement; 
					string valueToAdd;
					if (replacements.TryGetValue(sourceValue, out replacement))
					{
						if (string.IsNullOrEmpty(replacement))
						{
							continue; // remove from set
						}
						valueToAdd = replacement;
					}
					else
					{
						valueToAdd = sourceValue;
					}
					// The set ensures that a replacement matching a column already in the list is
					// not added a second time.
					if (sourceSet.Add(valueToAdd))
					{
						replacementList.Add(valueToAdd);
					}
				}
				return replacementList;
			}
		}
	}
}
