/*
 * Fills in defaults on a web interface configuration snapshot in place, leaving every other
 * configuration type untouched. It walks enabled actions, both top-level ones and those inside
 * enabled groups, and all four views of every object type. In each view it turns on multiple
 * selection in member and member-of management where that is unset. It also rebuilds Exchange
 * property sections so they hold exactly the recipient types that fit the object type. Create,
 * modify, copy and view actions reach this view logic only when their customization overrides the
 * defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions.CustomizeOperation;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface.Provider
{
	public class ViewPropertiesModifier : WebUIConfigurationSnapshotModifier
	{
		private const string Identifier = "ViewPropertiesModifier";

		public override string Id => Identifier;

		public override void ModifyConfiguration(WebInterfaceConfigurationBase configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			// Any other configuration type returns unchanged; the cast below relies on this check.
			if (configuration.Type != WebInterfaceConfigurationType.WebInterface)
			{
				return;
			}

			var webInterfaceConfiguration = (WebInterfaceConfiguration)configuration;
			ApplyModificationsToActions(webInterfaceConfiguration.Actions);
			ApplyModificationsToFormsAndViews(webInterfaceConfiguration.FormsAndViews);
		}

		private static void ApplyModificationsToActions(ActionsSettingsDto actionsSettings)
		{
			if (actionsSettings.Actions != null)
			{
				foreach (var action in actionsSettings.Actions)
				{
					ProcessAction(action);
				}
			}

			if (actionsSettings.Groups != null)
			{
				foreach (var group in actionsSettings.Groups)
				{
					// A disabled group is skipped as a whole, even if some of its actions are
					// enabled.
					if (group.Enabled)
					{
						foreach (var action in group.Actions)
						{
							ProcessAction(action);
						}
					}
				}
			}
		}

		private static void ApplyModificationsToFormsAndViews(FormsAndViewsSettingsDto settings)
		{
			foreach (var objectType in settings.ObjectTypes)
			{
				// The object type name goes with each view because it decides which Exchange
				// recipient types that view's sections keep.
				InitViewCustomization(objectType.ObjectView, objectType.ObjectType);
				InitViewCustomization(objectType.CreateForm, objectType.ObjectType);
				InitViewCustomization(objectType.ModifyForm, objectType.ObjectType);
				InitViewCustomization(objectType.RenameForm, objectType.ObjectType);
			}
		}

		private static void ProcessAction(ActionDtoBase actionBase)
		{
			ViewCustomizationDto formCustomization = null;
			string objectType = null;

			// Disabled actions are left exactly as they are.
			if (!actionBase.Enabled)
			{
				return;
			}

			// Create, Modify, Copy and View yield a view plus an object type for the shared step
			// after the switch, while ManageGroupMembers is handled entirely inside its case; any
			// other action type leaves formCustomization null, so nothing changes.
			switch (actionBase.Type)
			{
				case ActionType.Create:
					var createAction = (CreateObjectActionDto)actionBase;
					formCustomization = createAction.FormCustomization;
					objectType = createAction.ObjectType;
					break;

				case ActionType.Modify:
					var modifyAction = (ModifyObjectActionDto)actionBase;
					formCustomization = modifyAction.FormCustomization;
					objectType = modifyAction.ObjectType;
					break;

				case ActionType.Copy:
					var copyAction = (CopyObjectActionDto)actionBase;
					formCustomization = copyAction.FormCustomization;
					objectType = copyAction.ObjectType;
					break;

				case ActionType.View:

					var viewAction = (ViewObjectActionDto)actionBase;
					formCustomization = viewAction.ViewCustomization;
					objectType = viewAction.ObjectType;
					break;

				case ActionType.ManageGroupMembers:

					var mgmAction = (ManageGroupMembersActionDto)actionBase;
					var memberManagement = mgmAction.MemberManagementCustomization?.CustomizedValue;
					// Only an unset value becomes true; an explicit false chosen in the
					// configuration is kept. The same rule applies to the sections below.
					if (memberManagement != null && memberManagement.MultipleSelectionEnabled == null)
					{
						memberManagement.MultipleSelectionEnabled = true;
					}
					break;
			}

			// A customization that does not override the defaults is left untouched.
			if (formCustomization != null && formCustomization.OverrideDefaults)
			{
				InitViewCustomization(formCustomization.CustomizedView, objectType);
			}
		}

		private static void InitViewCustomization(DirectoryObjectViewDto view, string objectType)
		{
			// Default sections are always processed; the Azure and OnPrem variants only when they
			// are present.
			InitViewCustomizationSections(view.Default.Sections, objectType);

			if (view.Azure != null)
			{
				InitViewCustomizationSections(view.Azure.Sections, objectType);
			}

			if (view.OnPrem != null)
			{
				InitViewCustomizationSections(view.OnPrem.Sections, objectType);
			}
		}

		private static void InitViewCustomizationSections(IEnumerable<DirectoryObjectViewSectionDtoBase> sections, string objectType)
		{
			foreach (var section in sections)
			{
				switch (section.Type)
				{
					case SectionType.ExchangeProperties:
						var exchangeSection = (ExchangePropertiesSectionDto)section;
						// The section's array is replaced by a new one rather than edited in
						// place.
						exchangeSection.RecipientTypeSettings = GetObjectTypeRecipientTypeOnly(objectType, exchangeSection.RecipientTypeSettings);
						break;

					case SectionType.Members:

						var membersSection = (MembersSectionDto)section;
						if (membersSection.MemberManagement.MultipleSelectionEnabled == null)
						{
							membersSection.MemberManagement.MultipleSelectionEnabled = true;
						}
						break;

					case SectionType.MemberOf:

						var memberOfSection = (MemberOfSectionDto)section;
						if (memberOfSection.ManageMemberOfSettings.MultipleSelectionEnabled == null)
						{
							memberOfSection.ManageMemberOfSettings.MultipleSelectionEnabled = true;
						}
						break;
				}
			}
		}

		private static ExchangePropertiesSettingsRecipientTypeDto[] GetObjectTypeRecipientTypeOnly(
			string objectType,
			ExchangePropertiesSettingsRecipientTypeDto[] recipientTypeSettings)
		{
			var recipientTypeMap = new Dictionary<ExchangePropertiesRecipientType, ExchangePropertiesSettingsRecipientTypeDto>(recipientTypeSettings.Length);
			foreach (var settings in recipientTypeSettings)
			{
				// Dictionary.Add throws ArgumentException if two entries share a recipient type.
				recipientTypeMap.Add(settings.RecipientType, settings);
			}

			var recipientTypes = GetRecipientTypesForObjectType(objectType);

			var result = new List<ExchangePropertiesSettingsRecipientTypeDto>();
			// The result follows the order of the type list, not of the input, and drops any input
			// entry whose type is not in that list. For example, for "group" with entries for
			// UserMailbox and MailEnabledGroup, only the MailEnabledGroup entry remains; with no
			// such entry, a new disabled one with default settings is added instead.
			foreach (var recipientType in recipientTypes)
			{
				if (!recipientTypeMap.TryGetValue(recipientType, out ExchangePropertiesSettingsRecipientTypeDto settings))
				{
					settings = new ExchangePropertiesSettingsRecipientTypeDto
					{
						Enabled = false,
						RecipientType = recipientType,
						ExchangePropertiesSettings = ExchangePropertiesSettingsDto.CreateDefault()
					};
				}
				result.Add(settings);
			}

			return result.ToArray();
		}

		private static ExchangePropertiesRecipientType[] GetRecipientTypesForObjectType(string objectType)
		{
			var result = new List<ExchangePropertiesRecipientType>();
			// Matching ignores case. A null or unrecognised object type falls through every branch
			// and yields an empty array, which leaves the Exchange section with no recipient type
			// settings.
			if (string.Equals(objectType, "user", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(objectType, "inetOrgPerson", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(objectType, "adm-WebUIMyAccount", StringComparison.OrdinalIgnoreCase))
			{
				result.AddRange(
					new[]
					{
						ExchangePropertiesRecipientType.UserMailbox,
						ExchangePropertiesRecipientType.MailEnabledUser,
						ExchangePropertiesRecipientType.UserMailboxErrors
					});
			}
			else if (string.Equals(objectType, "contact", StringComparison.OrdinalIgnoreCase))
			{
				result.Add(ExchangePropertiesRecipientType.MailEnabledContact);
			}
			else if (string.Equals(objectType, "group", StringComparison.OrdinalIgnoreCase))
			{
				result.Add(ExchangePropertiesRecipientType.MailEnabledGroup);
			}
			else if (string.Equals(objectType, "adm-RoomMailbox", StringComparison.OrdinalIgnoreCase))
			{
				result.Add(ExchangePropertiesRecipientType.RoomMailbox);
			}
			else if (string.Equals(objectType, "adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase))
			{
				result.Add(ExchangePropertiesRecipientType.EquipmentMailbox);
			}
			else if (string.Equals(objectType, "adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase))
			{
				result.Add(ExchangePropertiesRecipientType.LinkedMailbox);
			}

			return result.ToArray();
		}
	}
}
