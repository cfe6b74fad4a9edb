/*
 * Rewrites stored web interface settings objects in place through override hooks of
 * WebInterfaceUpgrade; each hook returns true when it changed something, and results are merged
 * with |= so a later false never clears an earlier true. Most overrides call the base version
 * first and then apply their own changes. Actions and form views share the properties-section
 * helpers, so a view action's embedded form is upgraded the same way as a stand-alone Modify form.
 * Several steps run only when context.IsAdminConfigurationType() is true, chiefly adding service
 * account types to browsing, forms, search and columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Models.Parameters;
using Daldalio.Adaxes.Models.WebApp;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Browsing;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.HomePage;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Management.WebInterface.Upgrades {

	/// <summary>
	/// Holds no state; every method works only on the DTO and context passed in, so the hooks can
	/// run in any order.
	/// </summary>
	internal class WebInterfaceUpgrade2025 : WebInterfaceUpgrade
	{

		#region UpgradeSignInSettingsAsync

		/// <summary>
		/// Sign-in settings keys handled by this upgrade; both also appear in the web interface
		/// list below.
		/// </summary>
		protected override string[] GetCommonSignInElementsToUpgrade()
			=> ["colors", "bruteForceProtection"];

		#endregion

		#region UpgradeWebInterfaceSettings

		/// <summary>
		/// Settings group keys for the web interface; each key is paired with an Upgrade… override
		/// in this class.
		/// </summary>
		protected override string[] GetWebUIElementsToUpgrade()
			=> ["actions", "components", "browsingFilter", "formsAndViews", "operations", "search", "colors", "columns"
			, "bruteForceProtection", "homePageCharts"];

		/// <summary>
		/// Dispatches on action.Type after the base upgrade has run; the casts assume each Type
		/// value always comes with its matching DTO class, and types without a case get only the
		/// base changes.
		/// </summary>
		protected override bool UpgradeAction(ActionDtoBase action, UpgradeContext context)
		{
			bool upgraded = base.UpgradeAction(action, context);
			switch (action.Type)
			{
				case ActionType.ConvertMailbox:
					ConvertMailboxActionDto convertMailbox = (ConvertMailboxActionDto)action;
					upgraded |= UpgradeConvertMailboxAction(convertMailbox);
					break;
				case ActionType.Url:
					UrlActionDto url = (UrlActionDto)action;
					upgraded |= UpgradeUrlAction(url);
					break;
				case ActionType.SendSms:
					SendSmsActionDto sendSmsActionDto = (SendSmsActionDto)action;
					upgraded |= UpgradeSendSmsAction(sendSmsActionDto);
					break;
				case ActionType.Create:
					CreateObjectActionDto createObjectActionDto = (CreateObjectActionDto)action;
					upgraded |= UpdateCreateObjectAction(createObjectActionDto);
					break;
				case ActionType.Copy:
					CopyObjectActionDto copyObjectActionDto = (CopyObjectActionDto)action;
					upgraded |= UpdateCopyObjectAction(copyObjectActionDto);
					break;
				case ActionType.View:
					ViewObjectActionDto viewObjectActionDto = (ViewObjectActionDto)action;
					upgraded |= UpdateViewObjectAction(viewObjectActionDto);
					break;
			}

			return upgraded;
		}

		/// <summary>
		/// Unlike most overrides this does not call the base. It resets the accent color to the
		/// current default only when it still equals the exact RGB value built from 0x02, 0x88 and
		/// 0xD1, so a color the user picked is kept.
		/// </summary>
		protected override bool UpgradeColors(ColorsSettingsDto config, UpgradeContext context)
		{
			int defaultPrimaryColor = Transform.CreateRgbColorValue(0x02, 0x88, 0xD1);
			if (config.AccentColor.Equals(defaultPrimaryColor))
			{
				config.AccentColor = ColorsSettingsDto.GetDefaultAccentColor();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Moves the old single MailboxType choice into the customization's SpecificTypes list and
		/// always reports a change. Any mailbox type other than
		/// ADM_MAILBOXTYPEFORCONVERSION_NOTAREMOTEMAILBOX maps to Regular, that one maps to Shared;
		/// AllTypes is turned off so the specific list is what applies.
		/// </summary>
		private static bool UpgradeConvertMailboxAction(ConvertMailboxActionDto config)
		{
			var settingsCustomization = config.SettingsCustomization;
			settingsCustomization.OverrideDefaults = true;
			settingsCustomization.CustomizedValue.AllTypes = false;
			var mailboxType = config.MailboxType;
			if (mailboxType != ADM_MAILBOXTYPEFORCONVERSION_ENUM.ADM_MAILBOXTYPEFORCONVERSION_NOTAREMOTEMAILBOX)
			{
				settingsCustomization.CustomizedValue.SpecificTypes = [ConvertMailboxType.Regular];
			}
			else
			{
				settingsCustomization.CustomizedValue.SpecificTypes = [ConvertMailboxType.Shared];
			}
			// Clearing the old field leaves the customization as the only source of the choice.
			config.MailboxType = null;
			return true;
		}

		/// <summary>
		/// Swaps one icon index for another only when the action still has icon 161, so an icon
		/// chosen by the user is left alone.
		/// </summary>
		private static bool UpgradeUrlAction(UrlActionDto config)
		{
			if (config.IconIndex == 161)
			{
				config.IconIndex = 212;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same pattern as the URL action: only icon 158 is replaced, with 211.
		/// </summary>
		private static bool UpgradeSendSmsAction(SendSmsActionDto config)
		{
			if (config.IconIndex == 158)
			{
				config.IconIndex = 211;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Applies only to create actions for the container object type (case-insensitive) that
		/// still use icon 132.
		/// </summary>
		private static bool UpdateCreateObjectAction(CreateObjectActionDto config)
		{
			if (config.IconIndex == 132
				&& StringComparer.OrdinalIgnoreCase.Equals(config.ObjectType, "container"))
			{
				config.IconIndex = 131;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Always reports a change. User copy actions get visible, default-on M365 license options
		/// with app selection; any other object type gets them hidden and off. Both branches turn
		/// on preview-and-select for group membership and group members.
		/// </summary>
		private static bool UpdateCopyObjectAction(CopyObjectActionDto config)
		{
			if(StringComparer.OrdinalIgnoreCase.Equals(config.ObjectType, "user"))
			{
				config.CopyObjectSettings.M365Licenses = new CheckboxDisplayOptionsM365Dto { DefaultValue = true, Visible = true, PreviewAndSelect = true, SelectApps = true };
				config.CopyObjectSettings.GroupMembership.PreviewAndSelect = true;
				config.CopyObjectSettings.GroupMembers.PreviewAndSelect = true;
			}
			else
			{
				config.CopyObjectSettings.M365Licenses = new CheckboxDisplayOptionsM365Dto { DefaultValue = false, Visible = false, PreviewAndSelect = false, SelectApps = false };
				config.CopyObjectSettings.GroupMembership.PreviewAndSelect = true;
				config.CopyObjectSettings.GroupMembers.PreviewAndSelect = true;
			}

			return true;
		}

		/// <summary>
		/// Each of the Default, Azure and OnPrem customized views is upgraded on its own as a
		/// Modify form; a null view or a null variant is skipped, and no customization at all
		/// returns false.
		/// </summary>
		private bool UpdateViewObjectAction(ViewObjectActionDto config)
		{
			bool upgraded = false;
			var view = config.ViewCustomization.CustomizedView;
			if (view != null)
			{
				if (view.Default != null)
				{
					upgraded |= UpdateActionFormCustomization(view.Default, config.ObjectType, FormViewType.Modify);
				}
				if (view.Azure != null)
				{
					upgraded |= UpdateActionFormCustomization(view.Azure, config.ObjectType, FormViewType.Modify);
				}
				if (view.OnPrem != null)
				{
					upgraded |= UpdateActionFormCustomization(view.OnPrem, config.ObjectType, FormViewType.Modify);
				}
			}

			return upgraded;
		}
		/// <summary>
		/// Sends each Properties section to the Modify or Create helper that the stand-alone form
		/// upgrade also uses; sections of other types are left unchanged.
		/// </summary>
		private bool UpdateActionFormCustomization(DirectoryObjectViewSettingsDto config, string objectType, FormViewType viewType)
		{
			bool updated = false;

			foreach (var section in config.Sections)
			{
				if (viewType == FormViewType.Modify && section.Type == SectionType.Properties)
				{
					updated |= UpgradeViewPropertiesSettingsSection((DirectoryPropertiesSectionDto)section, objectType);
				}
				else if (viewType == FormViewType.Create && section.Type == SectionType.Properties)
				{
					updated |= UpgradeCreatePropertiesSettingsSection((DirectoryPropertiesSectionDto)section, objectType);
				}
			}
			return updated;
		}

		#endregion

		#region UpgradeHomePageSettingsAsync

		/// <summary>
		/// Replaces any chart's report arguments whose PreloadDataForChart is false with a new
		/// ReportArgumentsDto. The new instance keeps scope, columns and the value-refs flag, takes
		/// the parameters as a fresh array, and passes true in the fourth position. Charts without
		/// arguments are skipped.
		/// </summary>
		protected override bool UpgradeHomePageCharts(HomePageChartsSettingsDto config, UpgradeContext context)
		{
			bool upgraded = false;

			foreach (HomePageChartItemDto chartItem in config.Charts)
			{
				ReportArgumentsDto? args = chartItem.ReportArguments;
				if (args != null && !args.PreloadDataForChart)
				{
					chartItem.ReportArguments = new ReportArgumentsDto(
						args.Scope
						, args.Parameters.ToArray()
						, args.Columns
						, true
						, args.ValueRefsAllowed
					);
					upgraded = true;
				}
			}

			return upgraded;
		}

		#endregion

		#region UpgradeBrowsingFilterSettingsAsync

		/// <summary>
		/// Admin configurations only: appends each service account type that the browsing filter
		/// does not list yet. The HashSet ignores case, so an existing "MsDS-…" entry still counts
		/// as present.
		/// </summary>
		protected override bool UpgradeBrowsingFilter(BrowsingFilterSettingsDto config, UpgradeContext context)
		{
			bool upgraded = base.UpgradeBrowsingFilter(config, context);
			if (context.IsAdminConfigurationType())
			{
				var serviceAccountTypes = new HashSet<string>(ObjectClassNames.ServiceAccountTypes, StringComparer.OrdinalIgnoreCase);
				if (config.ObjectTypes != null)
				{
					foreach (var objectTypeCfg in config.ObjectTypes)
					{
						// Removing configured types leaves only the missing ones; a null
						// ObjectTypes array leaves the whole set to be added.
						serviceAccountTypes.Remove(objectTypeCfg.ObjectType);
					}
				}

				if (serviceAccountTypes.Count != 0)
				{
					List<BrowsingObjectTypeSettingsDto> objectTypesConfigs = new List<BrowsingObjectTypeSettingsDto>();
					if (config.ObjectTypes != null)
					{
						// Existing entries keep their order and the new ones go at the end, each
						// with IconIndex -1.
						objectTypesConfigs.AddRange(config.ObjectTypes);
					}
					foreach (var type in serviceAccountTypes)
					{
						objectTypesConfigs.Add(new BrowsingObjectTypeSettingsDto { ObjectType = type, IconIndex = -1 });
					}

					config.ObjectTypes = objectTypesConfigs.ToArray();
					upgraded = true;
				}
			}
			return upgraded;
		}

		#endregion

		#region UpgradeOperationsSettingsAsync

		/// <summary>
		/// First pass: finds the operations that take part in paired merges. If an operation type
		/// appears more than once, the last one in the list is the one used.
		/// </summary>
		protected override bool UpgradeOperations(OperationsSettingsDto config, UpgradeContext context)
		{
			bool upgraded = base.UpgradeOperations(config, context);

			ConvertMailboxOperationDto? convertMailBoxDto = null;
			SimpleOperationDto? convertToSharedDto = null;
			SimpleOperationDto? convertToRegularDto = null;
			AddMembersOperationDto? addMembersDto = null;
			RemoveMembersOperationDto? removeMembersDto = null;
			AddToGroupOperationDto? addToGroupDto = null;
			RemoveFromGroupOperationDto? removeFromGroupDto = null;

			foreach (var operation in config.Operations)
			{
				switch (operation.Type)
				{
					case OperationType.ConvertMailbox:
						convertMailBoxDto = (ConvertMailboxOperationDto)operation;
						break;
					case OperationType.ConvertToSharedMailbox:
						convertToSharedDto = (SimpleOperationDto)operation;
						break;
					case OperationType.ConvertToRegularMailbox:
						convertToRegularDto = (SimpleOperationDto)operation;
						break;
					case OperationType.AddMembers:
						addMembersDto = (AddMembersOperationDto)operation;
						break;
					case OperationType.RemoveMembers:
						removeMembersDto = (RemoveMembersOperationDto)operation;
						break;
					case OperationType.AddToGroup:
						addToGroupDto = (AddToGroupOperationDto)operation;
						break;
					case OperationType.RemoveFromGroup:
						removeFromGroupDto = (RemoveFromGroupOperationDto)operation;
						break;
					default:
						break;
				}
			}

			// The three merges run after the scan because each needs both members of its pair;
			// each returns false when a partner is missing.
			upgraded |= UpgradeConvertMailboxOperation(convertMailBoxDto, convertToSharedDto, convertToRegularDto);
			upgraded |= UpgradeRemoveMembersOperation(removeMembersDto, addMembersDto);
			upgraded |= UpgradeRemoveFromGroupOperation(removeFromGroupDto, addToGroupDto);

			return upgraded;
		}

		/// <summary>
		/// Per-operation hook. Copy and AdvancedParameters operations get extra changes after the
		/// base upgrade; the casts rely on Type matching the DTO class.
		/// </summary>
		protected override bool UpgradeOperation(OperationDtoBase config, UpgradeContext context)
		{
			bool upgraded = base.UpgradeOperation(config, context);
			if (config.Type == OperationType.Copy)
			{
				upgraded |= UpgradeCopyOperation((CopyOperationDto)config);
			}
			else if (config.Type == OperationType.AdvancedParameters)
			{
				upgraded |= UpgradeEditUserAdvancedParametersOperation((EditUserAdvancedParametersOperationDto)config);
			}
			return upgraded;
		}

		/// <summary>
		/// Always reports a change. Preview-and-select is turned on for group copying, and M365
		/// license options become visible, off by default, with app selection.
		/// </summary>
		private static bool UpgradeCopyOperation(CopyOperationDto config)
		{
			config.CopyObjectSettings.GroupMembers.PreviewAndSelect = true;
			config.CopyObjectSettings.GroupMembership.PreviewAndSelect = true;
			config.CopyObjectSettings.M365Licenses = new CheckboxDisplayOptionsM365Dto { Visible = true, DefaultValue = false, PreviewAndSelect = true, SelectApps = true };
			return true;
		}

		/// <summary>
		/// Switches advanced parameters to show every section and always returns true.
		/// </summary>
		private static bool UpgradeEditUserAdvancedParametersOperation(EditUserAdvancedParametersOperationDto config)
		{
			config.Settings.AllSections = true;
			return true;
		}

		/// <summary>
		/// Merges the two legacy convert operations into the single ConvertMailbox operation. Both
		/// enabled gives all types with the regular operation's grid and object type
		/// customizations. Only convert-to-shared enabled limits the targets to Regular mailboxes
		/// and takes its customizations. Only convert-to-regular enabled limits them to Shared and
		/// takes its customizations. Neither enabled disables the merged operation with AllTypes
		/// on.
		/// </summary>
		private static bool UpgradeConvertMailboxOperation(ConvertMailboxOperationDto? convertMailBoxDto, SimpleOperationDto? convertToSharedDto, SimpleOperationDto? convertToRegularDto)
		{
			if (convertMailBoxDto == null || convertToSharedDto == null || convertToRegularDto == null)
			{
				return false;
			}
			if (convertToSharedDto.Enabled && convertToRegularDto.Enabled)
			{
				convertMailBoxDto.Enabled = true;
				convertMailBoxDto.Settings.AllTypes = true;
				convertMailBoxDto.GridViewCustomizations = convertToRegularDto.GridViewCustomizations;
				convertMailBoxDto.ObjectTypeCustomizations = convertToRegularDto.ObjectTypeCustomizations;
			}
			else if (convertToSharedDto.Enabled)
			{
				convertMailBoxDto.Enabled = true;
				convertMailBoxDto.Settings.AllTypes = false;
				convertMailBoxDto.Settings.SpecificTypes = [ConvertMailboxType.Regular];
				convertMailBoxDto.GridViewCustomizations = convertToSharedDto.GridViewCustomizations;
				convertMailBoxDto.ObjectTypeCustomizations = convertToSharedDto.ObjectTypeCustomizations;
			}
			else if (convertToRegularDto.Enabled)
			{
				convertMailBoxDto.Enabled = true;
				convertMailBoxDto.Settings.AllTypes = false;
				convertMailBoxDto.Settings.SpecificTypes = [ConvertMailboxType.Shared];
				convertMailBoxDto.GridViewCustomizations = convertToRegularDto.GridViewCustomizations;
				convertMailBoxDto.ObjectTypeCustomizations = convertToRegularDto.ObjectTypeCustomizations;
			}
			else
			{
				convertMailBoxDto.Enabled = false;
				convertMailBoxDto.Settings.AllTypes = true;
			}

			return true;
		}

		/// <summary>
		/// Makes remove-members match add-members for enabled state, object types, grid view and
		/// criteria, whatever their values were before.
		/// </summary>
		private static bool UpgradeRemoveMembersOperation(RemoveMembersOperationDto? removeMembersDto, AddMembersOperationDto? addMembersDto)
		{
			if (removeMembersDto == null || addMembersDto == null)
			{
				return false;
			}

			removeMembersDto.Enabled = addMembersDto.Enabled;
			removeMembersDto.ObjectTypeCustomizations = addMembersDto.ObjectTypeCustomizations;
			removeMembersDto.GridViewCustomizations = addMembersDto.GridViewCustomizations;
			removeMembersDto.CriteriaSettings = addMembersDto.CriteriaSettings;

			return true;
		}

		/// <summary>
		/// Same alignment as for members: remove-from-group takes enabled state, customizations and
		/// criteria from add-to-group.
		/// </summary>
		private static bool UpgradeRemoveFromGroupOperation(RemoveFromGroupOperationDto? removeFromGroupDto, AddToGroupOperationDto? addToGroupDto)
		{
			if (removeFromGroupDto == null || addToGroupDto == null)
			{
				return false;
			}

			removeFromGroupDto.Enabled = addToGroupDto.Enabled;
			removeFromGroupDto.ObjectTypeCustomizations = addToGroupDto.ObjectTypeCustomizations;
			removeFromGroupDto.GridViewCustomizations = addToGroupDto.GridViewCustomizations;
			removeFromGroupDto.Criteria = addToGroupDto.Criteria;

			return true;
		}

		#endregion

		#region FormsAndViewsSettingsAsync

		/// <summary>
		/// Admin configurations only: adds a default object type configuration for each service
		/// account type the forms list does not already cover. The match ignores case, and a null
		/// list counts as empty.
		/// </summary>
		protected override bool UpgradeFormsAndViews(FormsAndViewsSettingsDto config, UpgradeContext context)
		{
			bool upgraded = base.UpgradeFormsAndViews(config, context);

			if (context.IsAdminConfigurationType())
			{
				var serviceAccountTypes = new HashSet<string>(ObjectClassNames.ServiceAccountTypes, StringComparer.OrdinalIgnoreCase);
				var objectTypesConfig = config.ObjectTypes ?? [];

				serviceAccountTypes.ExceptWith(objectTypesConfig.Select(x => x.ObjectType));
				if (serviceAccountTypes.Count != 0)
				{
					// Sized up front for the existing entries plus the missing types; existing
					// entries keep their order ahead of the new ones.
					List<ObjectTypeConfigurationDto> objectTypesConfigs = new(objectTypesConfig.Length + serviceAccountTypes.Count);
					objectTypesConfigs.AddRange(objectTypesConfig);
					objectTypesConfigs.AddRange(serviceAccountTypes.Select(AdminWebInterfaceConfigurationCreator.CreateObjectTypeConfigForServiceAccount));

					config.ObjectTypes = objectTypesConfigs.ToArray();
					upgraded = true;
				}
			}
			return upgraded;
		}

		/// <summary>
		/// The non-short-circuit | makes the computer join-field replacement run even when the base
		/// upgrade already returned true.
		/// </summary>
		protected override bool UpgradeFormsAndViews(DirectoryObjectViewSettingsDto config, string objectType, FormViewType viewType, DirectoryType directoryType, UpgradeContext context)
		{
			return base.UpgradeFormsAndViews(config, objectType, viewType, directoryType, context)
				| ReplacePrincipalCanJoinComputerWkfield(config.Sections, objectType, viewType);
		}

		/// <summary>
		/// Per-section upgrade. MemberOf and Members sections always get indirect-membership
		/// preview-and-select and always report a change; Azure group and Properties sections go to
		/// their own helpers.
		/// </summary>
		protected override bool UpgradeFormsAndViews(DirectoryObjectViewSectionDtoBase config, string objectType, FormViewType viewType, DirectoryType directoryType, UpgradeContext context)
		{
			bool upgraded = base.UpgradeFormsAndViews(config, objectType, viewType, directoryType, context);
			switch (config.Type)
			{
				case SectionType.MemberOf:
					((MemberOfSectionDto)config).ManageMemberOfSettings.IndirectMembershipOptions.PreviewAndSelect = true;
					upgraded = true;
					break;
				case SectionType.Members:
					((MembersSectionDto)config).MemberManagement.IndirectMembershipOptions.PreviewAndSelect = true;
					upgraded = true;
					break;
			}

			if (config.Type == SectionType.AzureGroupSettings)
			{
				upgraded |= UpgradeAzureGroupSettingsSection((AzureGroupSettingsSectionDto)config, viewType);
			}

			// A Properties section goes to the Modify or Create helper depending on the form type;
			// other view types get neither.
			if (viewType == FormViewType.Modify && config.Type == SectionType.Properties)
			{
				upgraded |= UpgradeViewPropertiesSettingsSection((DirectoryPropertiesSectionDto)config, objectType);
			}

			if (viewType == FormViewType.Create && config.Type == SectionType.Properties)
			{
				upgraded |= UpgradeCreatePropertiesSettingsSection((DirectoryPropertiesSectionDto)config, objectType);
			}

			return upgraded;
		}

		/// <summary>
		/// Only for domainDns forms: every item named msDS-Behavior-Version, compared without case,
		/// is renamed in place to wkfield-domainFunctionalLevel.
		/// </summary>
		private bool UpgradeViewPropertiesSettingsSection(DirectoryPropertiesSectionDto config, string objectType)
		{
			bool upgraded = false;
			if (string.Equals(objectType, "domainDns", StringComparison.OrdinalIgnoreCase))
			{
				for (int i = 0; i < config.Items.Length; ++i)
				{
					if (string.Equals(config.Items[i].Name, "msDS-Behavior-Version", StringComparison.OrdinalIgnoreCase))
					{
						config.Items[i].Name = "wkfield-domainFunctionalLevel";
						upgraded = true;
					}
				}
			}

			return upgraded;
		}

		/// <summary>
		/// Create forms drop a field that is no longer shown: wkfield-createComputerOptions for
		/// computer, wkfield-showCreateMailboxForm for user and inetOrgPerson. Every matching item
		/// is filtered out, not just the first. The Items array is replaced only when something was
		/// removed, so an untouched section keeps its original array.
		/// </summary>
		private bool UpgradeCreatePropertiesSettingsSection(DirectoryPropertiesSectionDto config, string objectType)
		{
			bool upgraded = false;
			if (string.Equals(objectType, "computer", StringComparison.OrdinalIgnoreCase))
			{
				List<DirectoryPropertiesSectionItemDto> items = new(config.Items.Length);
				for (int i = 0; i < config.Items.Length; ++i)
				{
					if (string.Equals(config.Items[i].Name, "wkfield-createComputerOptions", StringComparison.OrdinalIgnoreCase))
					{
						upgraded = true;
					}
					else
					{
						items.Add(config.Items[i]);
					}
				}

				if (upgraded)
				{
					config.Items = items.ToArray();
				}
			}
			else if (string.Equals(objectType, "user", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(objectType, "inetOrgPerson", StringComparison.OrdinalIgnoreCase))
			{
				List<DirectoryPropertiesSectionItemDto> items = new(config.Items.Length);
				for (int i = 0; i < config.Items.Length; ++i)
				{
					if (string.Equals(config.Items[i].Name, "wkfield-showCreateMailboxForm", StringComparison.OrdinalIgnoreCase))
					{
						upgraded = true;
					}
					else
					{
						items.Add(config.Items[i]);
					}
				}

				if (upgraded)
				{
					config.Items = items.ToArray();
				}
			}
			return upgraded;
		}

		/// <summary>
		/// A null GroupSettings array returns false. Modify forms turn on role assignability for
		/// every Security and Microsoft365 group setting. Create forms do the same for
		/// Microsoft365, but for Security only when Privacy is exactly true; false or null is left
		/// unchanged.
		/// </summary>
		private bool UpgradeAzureGroupSettingsSection(AzureGroupSettingsSectionDto config, FormViewType viewType)
		{
			if (config.GroupSettings == null)
			{
				return false;
			}

			bool upgraded = false;
			if (viewType == FormViewType.Modify)
			{
				foreach (var groupSetting in config.GroupSettings)
				{
					if (groupSetting.GroupType == AzureADGroupType.Security)
					{
						groupSetting.IsAssignableToRole = true;
						upgraded = true;
					}
					else if (groupSetting.GroupType == AzureADGroupType.Microsoft365)
					{
						groupSetting.IsAssignableToRole = true;
						upgraded = true;
					}
				}
			}
			else if (viewType == FormViewType.Create)
			{
				foreach (var groupSetting in config.GroupSettings)
				{
					if (groupSetting.GroupType == AzureADGroupType.Security)
					{
						if (groupSetting.Privacy == true)
						{
							groupSetting.IsAssignableToRole = true;
							upgraded = true;
						}
					}
					else if (groupSetting.GroupType == AzureADGroupType.Microsoft365)
					{
						groupSetting.IsAssignableToRole = true;
						upgraded = true;
					}
				}
			}
			return upgraded;
		}

		// In 2025.1 msDS-PrincipalCanJoinComputerToDomain attribute isn't used to check if user can join computer to domain and
		// "User or group that can join computer to domain" property is replaced by "Principal can join computer" property.
		// But on edit view "Principal can join computer" isn't visible because targetType=computer.
		private bool ReplacePrincipalCanJoinComputerWkfield(DirectoryObjectViewSectionDtoBase[] config, string objectType, FormViewType viewType)
		{
			// Applies only to Create forms of the computer object type; everything else returns
			// false straight away.
			if (viewType != FormViewType.Create || !string.Equals(objectType, "computer", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

			// If a Properties section already holds adm-UserOrGroupThatCanJoinComputerToDomain,
			// renaming the wkfield item would duplicate it, so in that case the item is only
			// removed.
			bool justRemove = IsExistPropertyInSections(config, "adm-UserOrGroupThatCanJoinComputerToDomain");
			return ReplaceOrDeletePropertyInSections(config, "wkfield-principalCanJoinComputer", "adm-UserOrGroupThatCanJoinComputerToDomain", justRemove);
		}

		/// <summary>
		/// Case-insensitive search across all Properties sections; returns on the first match, and
		/// a form with no Properties sections gives false.
		/// </summary>
		private bool IsExistPropertyInSections(DirectoryObjectViewSectionDtoBase[] config, string property)
		{
			foreach (var section in config)
			{
				if (section.Type == SectionType.Properties)
				{
					foreach (var sectionItem in ((DirectoryPropertiesSectionDto)section).Items)
					{
						if (string.Equals(sectionItem.Name, property, StringComparison.OrdinalIgnoreCase))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Rebuilds each Properties section's items without the matched name, or with that item
		/// renamed in place when justRemove is false. Other items keep their order. A section's
		/// array is replaced only if it held a match.
		/// </summary>
		private bool ReplaceOrDeletePropertyInSections(DirectoryObjectViewSectionDtoBase[] config, string propToReplace, string propReplaceWith, bool justRemove)
		{
			bool upgraded = false;
			foreach (var section in config)
			{
				if (section.Type == SectionType.Properties)
				{
					bool sectionUpgraded = false;
					DirectoryPropertiesSectionDto directoryPropertiesSection = (DirectoryPropertiesSectionDto)section;
					List<DirectoryPropertiesSectionItemDto> items = new(directoryPropertiesSection.Items.Length);
					for (int i = 0; i < directoryPropertiesSection.Items.Length; ++i)
					{
						if (string.Equals(directoryPropertiesSection.Items[i].Name, propToReplace, StringComparison.OrdinalIgnoreCase))
						{
							if (!justRemove)
							{
								directoryPropertiesSection.Items[i].Name = propReplaceWith;
								items.Add(directoryPropertiesSection.Items[i]);
							}
							sectionUpgraded = true;
						}
						else
						{
							items.Add(directoryPropertiesSection.Items[i]);
						}
					}

					if (sectionUpgraded)
					{
						upgraded = true;
						directoryPropertiesSection.Items = items.ToArray();
					}

				}
			}
			return upgraded;
		}

		#endregion

		#region UpgradeComponentsSettingsAsync

		/// <summary>
		/// Admin configurations always get the My menu all-requests entry and report a change. Any
		/// configuration with approvals enabled also gets the approvals dropdown.
		/// </summary>
		protected override bool UpgradeComponents(ComponentsSettingsDto config, UpgradeContext context)
		{
			bool upgraded = base.UpgradeComponents(config, context);
			if (context.IsAdminConfigurationType())
			{
				config.MyMenuAllRequestsEnabled = true;
				upgraded = true;
			}
			if (config.ApprovalsEnabled)
			{
				config.ApprovalsDropdownEnabled = true;
				upgraded = true;
			}
			return upgraded;
		}

		#endregion

		#region UpgradeSearchSettingsAsync

		/// <summary>
		/// Quick search gets the service account entry visible and searched by default only when
		/// IsAdminConfigurationType() is true. Advanced search gets it with the same visibility but
		/// never as a default.
		/// </summary>
		protected override bool UpgradeSearch(SearchSettingsDto config, UpgradeContext context)
		{
			bool upgraded = base.UpgradeSearch(config, context);
			bool isAdminOrSelfService = context.IsAdminConfigurationType();
			bool visible = isAdminOrSelfService;
			bool searchByDefault = isAdminOrSelfService;

			SearchObjectTypeDto[] quickSearchObjectTypes = config.QuickSearchObjectTypes ?? [];
			config.QuickSearchObjectTypes = EnsureServiceAccountTypeAdded(quickSearchObjectTypes, visible, searchByDefault);
			// EnsureServiceAccountTypeAdded returns the same array when nothing is added, so a
			// reference comparison tells whether anything changed. A null setting becomes an empty
			// array, which always gains the entry.
			if (config.QuickSearchObjectTypes != quickSearchObjectTypes)
			{
				upgraded = true;
			}

			SearchObjectTypeDto[] advancedSearchObjectTypes = config.AdvancedSearchObjectTypes ?? [];
			config.AdvancedSearchObjectTypes = EnsureServiceAccountTypeAdded(advancedSearchObjectTypes, visible, false);
			if (config.AdvancedSearchObjectTypes != advancedSearchObjectTypes)
			{
				upgraded = true;
			}

			return upgraded;
		}

		/// <summary>
		/// Returns value unchanged if any entry already lists a service account type. Otherwise it
		/// builds one entry holding all service account types and inserts it right after the first
		/// entry that lists computer (case-insensitive), or at the end. Example: [user],
		/// [computer], [group] becomes [user], [computer], [service accounts], [group].
		/// </summary>
		private static SearchObjectTypeDto[] EnsureServiceAccountTypeAdded(
			SearchObjectTypeDto[] value, bool visible, bool searchByDefault)
		{
			if (Array.Exists(value,
				t => (t.ObjectTypes ?? []).Any(name => ObjectClassNames.ServiceAccountTypes.Contains(name))))
			{
				return value;
			}

			var list = new List<SearchObjectTypeDto>(value);
			int idx = list.FindIndex(
				t => (t.ObjectTypes ?? []).Any(name => StringComparer.OrdinalIgnoreCase.Equals(name, "computer")));
			var item = new SearchObjectTypeDto
			{
				ObjectTypes = [.. ObjectClassNames.ServiceAccountTypes],
				Visible = visible,
				Default = searchByDefault
			};
			if (idx >= 0)
				list.Insert(idx + 1, item);
			else
				list.Add(item);

			return list.ToArray();
		}

		#endregion

		#region UpgradeColumnsSettingsAsync

		/// <summary>
		/// The grid of not-yet-approved membership requests is reset to the single visible column
		/// "name" unless it already is exactly that; the check is case-sensitive. SortBy and
		/// GroupBy are carried over. Example: ["name", "mail"] becomes ["name"].
		/// </summary>
		protected override bool UpgradeColumns(BrowsingColumnsSettingsDto config, UpgradeContext context)
		{
			bool upgraded = base.UpgradeColumns(config, context);

			foreach (var componentColumnsSettings in config.ComponentColumns)
			{
				if (componentColumnsSettings.Component == GridViewComponent.GroupMembershipRequestNotApproved)
				{
					if (componentColumnsSettings.Columns.VisibleColumns.Length != 1
						|| componentColumnsSettings.Columns.VisibleColumns[0] != "name")
					{
						componentColumnsSettings.Columns = new Models.Common.ColumnsDto(["name"], componentColumnsSettings.Columns.SortBy, componentColumnsSettings.Columns.GroupBy);
						upgraded = true;
					}
				}
			}

			if (context.IsAdminConfigurationType())
			{
				upgraded |= UpgradeAvailableColumns(config);
			}

			return upgraded;
		}

		/// <summary>
		/// Appends, in fixed order, whichever of the three Exchange recipient attributes are not
		/// yet among the available columns, compared without case. Example: if only
		/// msExchRecipientDisplayType is present, msExchRemoteRecipientType and
		/// msExchRecipientTypeDetails are added after the existing entries.
		/// </summary>
		private static bool UpgradeAvailableColumns(BrowsingColumnsSettingsDto config)
		{
			bool upgraded = false;
			var columnsToAdd = new List<string>(3);
			if (Array.FindIndex(config.AvailableColumns, c => c.Equals("msExchRemoteRecipientType", StringComparison.OrdinalIgnoreCase)) == -1)
			{
				columnsToAdd.Add("msExchRemoteRecipientType");
			}
			if (Array.FindIndex(config.AvailableColumns, c => c.Equals("msExchRecipientDisplayType", StringComparison.OrdinalIgnoreCase)) == -1)
			{
				columnsToAdd.Add("msExchRecipientDisplayType");
			}
			if (Array.FindIndex(config.AvailableColumns, c => c.Equals("msExchRecipientTypeDetails", StringComparison.OrdinalIgnoreCase)) == -1)
			{
				columnsToAdd.Add("msExchRecipientTypeDetails");
			}
			if (columnsToAdd.Count > 0)
			{
				config.AvailableColumns = config.AvailableColumns.Concat(columnsToAdd.ToArray()).ToArray();
				upgraded = true;
			}
			return upgraded;
		}

		#endregion

		#region UpgradeBruteForceProtectionSettingsAsync

		/// <summary>
		/// CAPTCHA is switched on only when protection is enabled and CaptchaEnabled is explicitly
		/// false; the pattern does not match any other value, so only that case is changed.
		/// </summary>
		protected override bool UpgradeBruteForceProtection(BruteForceProtectionSettingsDto config, UpgradeContext context)
		{
			bool upgraded = base.UpgradeBruteForceProtection(config, context);

			if (config.Enabled && config.CaptchaEnabled is false)
			{
				config.CaptchaEnabled = true;
				upgraded = true;
			}

			return upgraded;
		}

		#endregion
	}
}
