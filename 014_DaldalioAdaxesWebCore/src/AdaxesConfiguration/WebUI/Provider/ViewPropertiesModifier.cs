/*
 * Post-processes a web interface configuration snapshot so that forms and views carry complete
 * settings. It walks the enabled actions (top-level ones and those in enabled groups) and, for
 * each create, modify, copy or view action that overrides default forms, visits that form's
 * sections. It does the same for the details, create, modify and rename views of every object
 * type. In each visited view, it fills in missing parameters of known DN-valued directory
 * properties and narrows Exchange recipient-type settings to the types that fit the object type.
 * Snapshots of any other configuration type are left alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Actions.Parts;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider
{
	public class ViewPropertiesModifier : WebUIConfigurationSnapshotModifier
	{
		/// <summary>
		/// Returned by Id; the provider uses it as the key for this modifier's entry in the
		/// modifiers cache.
		/// </summary>
		private const string id = "ViewPropertiesModifier";

		public override string Id
		{
			get { return id; }
		}

		public override void ModifyConfiguration(WebUIConfigurationSnapshot configuration)
		{
			if (configuration == null) throw new ArgumentNullException("configuration");
			// Only the web interface type configuration has actions and forms; any other
			// configuration type passes through unchanged.
			if (configuration.ConfigurationType != WebUIConfigurationType.WebUIType) return;

			// Valid only because of the ConfigurationType check above.
			var configurationSnapshot = (WebUITypeConfigurationSnapshot) configuration;

			ApplyModificationsToActions(configurationSnapshot.ActionsSettings);
			ApplyModificationsToFormsAndViews(configurationSnapshot.ManagementFormsViewsSettings);
		}

		/// <summary>
		/// Top-level actions are always handed to ProcessAction, which skips disabled ones itself.
		/// Grouped actions are reached only when their group is enabled.
		/// </summary>
		private static void ApplyModificationsToActions(ActionsSettings actionsSettings)
		{
			foreach (var action in actionsSettings.Actions) ProcessAction(action);

			foreach (var actionGroup in actionsSettings.Groups)
			{
				if (actionGroup.Enabled)
				{
					foreach (var action in actionGroup.Actions) ProcessAction(action);
				}
			}
		}

		/// <summary>
		/// Each object type's four views are processed with that type's own name, so the Exchange
		/// recipient filtering matches the object being shown.
		/// </summary>
		private static void ApplyModificationsToFormsAndViews(ManagementFormsViewsSettings settings)
		{
			foreach (ObjectTypeConfiguration typeConfiguration in settings.ObjectTypes)
			{
				InitViewCustomization(typeConfiguration.DetailsView.Sections, typeConfiguration.ObjectType);
				InitViewCustomization(typeConfiguration.CreateView.Sections, typeConfiguration.ObjectType);
				InitViewCustomization(typeConfiguration.ModifyView.Sections, typeConfiguration.ObjectType);
				InitViewCustomization(typeConfiguration.RenameView.Sections, typeConfiguration.ObjectType);
			}
		}

		/// <summary>
		/// Finds the form customization and object type of a single enabled action and initialises
		/// that form's sections. It does this only when the customization overrides the defaults.
		/// </summary>
		private static void ProcessAction(WebUIAction action)
		{
			ViewCustomization viewCustomization = null;
			string objectType = null;

			if (!action.Enabled) return;

			// Action types not listed here leave viewCustomization null, so nothing further
			// happens for them.
			switch (action.ActionType)
			{
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_CREATE_OBJECT:
					var createAction = (CreateObjectAction)action;
					viewCustomization = createAction.FormCustomization;
					objectType = createAction.ObjectType;
					break;
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_MODIFY_OBJECT:
					var modifyAction = (ModifyObjectAction)action;
					viewCustomization = modifyAction.FormCustomization;
					objectType = modifyAction.ObjectType;
					break;
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_COPY_OBJECT:
					var copyAction = (CopyObjectAction)action;
					viewCustomization = copyAction.FormCustomization;
					objectType = copyAction.ObjectType;
					break;
				case ADM_WEBUI_ACTION_TYPE_ENUM.ADM_WEBUI_ACTION_TYPE_VIEW_OBJECT:
					var viewAction = (ViewObjectAction)action;
					viewCustomization = viewAction.ViewCustomization;
					objectType = viewAction.ObjectType;
					break;
			}

			// Forms that do not override defaults have no customized view of their own to adjust,
			// so they are skipped.
			if (viewCustomization != null && viewCustomization.OverrideDefaults)
			{
				InitViewCustomization(viewCustomization.CustomizedView.Sections, objectType);
			}
		}

		/// <summary>
		/// Visits every section of one view. Directory-properties sections get missing DN
		/// parameters filled in. Exchange-properties sections have their recipient-type settings
		/// replaced by the list filtered for objectType. Other section types are left as they are.
		/// </summary>
		private static void InitViewCustomization(
			ReadOnlyCollection<DirectoryObjectViewSection> sections, string objectType)
		{
			foreach (var section in sections)
			{
				switch (section.SectionType)
				{
					case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_DIRECTORY_PROPERTIES:
						InitDefaultParameters(((DirectoryPropertiesSection)section).Items);
						break;
					case ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_EXCHANGE_PROPERTIES:
						var p = (ExchangePropertiesSection)section;
						// The section's array is replaced, not edited in place, with the result of
						// the filtering.
						p.RecipientTypeSettings = GetObjectTypeRecipientTypeOnly(objectType, p.RecipientTypeSettings);
						break;
				}
			}
		}

		/// <summary>
		/// Returns one settings entry per recipient type that suits objectType, in the order
		/// GetRecipientTypesForObjectType gives. A stored entry is reused when one exists;
		/// otherwise a new entry is made with its first flag false and empty Exchange settings.
		/// Stored entries for types that do not fit are dropped. Example: for "user" with only a
		/// MAILBOX entry stored, the result is the stored MAILBOX entry, then new MAIL_USER and
		/// LINKED_USER entries. For an unknown object type, the result is empty.
		/// </summary>
		private static ExchangePropertiesSettingsRecipientType[] GetObjectTypeRecipientTypeOnly(
			string objectType, 
			ExchangePropertiesSettingsRecipientType[] recipientTypeSettings)
		{
			var customizations = new Dictionary<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM, ExchangePropertiesSettingsRecipientType>(
				recipientTypeSettings.Length);
			foreach (var item in recipientTypeSettings)
			{
				// Dictionary.Add throws ArgumentException if two stored entries share a recipient
				// type.
				customizations.Add(item.RecipientType, item);
			}

			var recipientTypesForObjectType = GetRecipientTypesForObjectType(objectType);

			var result = new List<ExchangePropertiesSettingsRecipientType>();
			foreach (var recipientType in recipientTypesForObjectType)
			{
				ExchangePropertiesSettingsRecipientType resultItem;
				if (!customizations.TryGetValue(recipientType, out resultItem))
				{
					resultItem = new ExchangePropertiesSettingsRecipientType(false, recipientType, new ExchangePropertiesSettings());
				}

				result.Add(resultItem);
			}

			return result.ToArray();
		}

		/// <summary>
		/// Supplies default DN-property parameters to items that have none. Items whose Parameters
		/// are already set are never touched. Names are matched case-sensitively, and names not
		/// listed here keep null Parameters.
		/// </summary>
		private static void InitDefaultParameters(ReadOnlyCollection<DirectoryPropertiesSectionItem> items)
		{
			foreach (var item in items)
			{
				if (item.Parameters == null)
				{
					// Each item gets its own customization instance; none is shared between items.
					var customization = new ColumnSettingsCustomization(false, null);
					switch (item.Name)
					{
						case "manager":
						case "assistant":
						case "secretary":
						case "directReports":
							item.Parameters = new DirectoryPropertiesSectionItemDNParams(
								false, null, true,
								true, true, false, false, true, false,
								new string[]{}, false, null, true, customization);
							break;
						case "homeMDB":
							item.Parameters = new DirectoryPropertiesSectionItemDNParams(
								false, null, true,
								false, false, false, false, false, false,
								new[] {"msExchPrivateMDB"}, false, null, true, customization);
							break;
						case "memberOf":
						case "defaultGroup":
							item.Parameters = new DirectoryPropertiesSectionItemDNParams(
								false, null, true,
								false, false, true, true, false, false,
								new string[]{}, false, null, true, customization);
							break;
						case "managedBy":
							item.Parameters = new DirectoryPropertiesSectionItemDNParams(
								false, null, true,
								true, true, true, true, false, false,
								new string[]{}, false, null, true, customization);
							break;
						case "member":
							item.Parameters = new DirectoryPropertiesSectionItemDNParams(
								false, null, true,
								true, true, true, true, true, true,
								new string[]{}, false, null, true, customization);
							break;
						case "seeAlso":
						case "managedObjects":
							item.Parameters = new DirectoryPropertiesSectionItemDNParams(
								false, null, true,
								true, true, true, true, true, true,
								new[] {"organizationalUnit"}, false, null, true, customization);
							break;
						case "physicalLocationObject":
							item.Parameters = new DirectoryPropertiesSectionItemDNParams(
								false, null, true,
								false, false, false, false, false, false,
								new[] {"physicalLocation"}, false, null, true, customization);
							break;
						case "domainID":
							item.Parameters = new DirectoryPropertiesSectionItemDNParams(
								false, null, true,
								false, false, false, false, false, false,
								new[] {"domain"}, false, null, true, customization);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Maps an object type name, compared case-insensitively, to the recipient types it
		/// supports. "user", "inetOrgPerson" and "adm-WebUIMyAccount" get three types; the contact,
		/// group, room, equipment and linked-mailbox types get one each. A null or unlisted name
		/// matches no branch and yields an empty array.
		/// </summary>
		private static ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] GetRecipientTypesForObjectType(string objectType)
		{
			var result = new List<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM>();
			if (string.Equals(objectType, "user", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(objectType, "inetOrgPerson", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(objectType, "adm-WebUIMyAccount", StringComparison.OrdinalIgnoreCase))
			{
				result.AddRange(new[]
				{
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILBOX,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAIL_USER,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_LINKED_USER,
				});
			}
			else if (string.Equals(objectType, "contact", StringComparison.OrdinalIgnoreCase))
			{
				result.Add(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAIL_CONTACT);
			}
			else if (string.Equals(objectType, "group", StringComparison.OrdinalIgnoreCase))
			{
				result.Add(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAIL_GROUP);
			}
			else if (string.Equals(objectType, "adm-RoomMailbox", StringComparison.OrdinalIgnoreCase))
			{
				result.Add(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ROOM);
			}
			else if (string.Equals(objectType, "adm-EquipmentMailbox", StringComparison.OrdinalIgnoreCase))
			{
				result.Add(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_EQUIPMENT);
			}
			else if (string.Equals(objectType, "adm-LinkedMailbox", StringComparison.OrdinalIgnoreCase))
			{
				result.Add(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_LINKED_MBOX);
			}

			return result.ToArray();
		}
	}
}
