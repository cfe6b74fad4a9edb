/*
 * Builds the web UI's directory object view model from interop configuration objects.
 * CreateDirectoryObjectView walks a view's section collection and hands each item to a
 * CreateSection overload, and each overload reads its section's fields through the factory helpers
 * in the parts region. Later interface versions (the "2" interfaces) are reached by casts: some
 * are probed with a Ping call inside try/catch so that an object lacking them falls back to
 * defaults, while others are cast directly. Column customizations are converted through
 * Context.AdsiConvert, the only instance state used here, which is why those helpers and their
 * callers are instance methods.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.O365;
using Daldalio.Adaxes.Web.Common.Configuration.Sections;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Common.Directory;
using ExchangePropertiesSection = Daldalio.Adaxes.Web.Common.Configuration.Sections.ExchangePropertiesSection;
using MemberOfSection = Daldalio.Adaxes.Web.Common.Configuration.Sections.MemberOfSection;
using MembersSection = Daldalio.Adaxes.Web.Common.Configuration.Sections.MembersSection;
using O365PropertiesSection = Daldalio.Adaxes.Web.Common.Configuration.Sections.O365PropertiesSection;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
	{
		#region object sections

		/// <summary>
		/// Maps a member-of section to a MemberOfSection, keeping its id, title, description and
		/// hidden-by-default flag, with settings built by CreateManageMemberOfSettings.
		/// </summary>
		private DirectoryObjectViewSection CreateSection(IAdmWebUIMemberOfSection admSection)
		{
			var settings = CreateManageMemberOfSettings(admSection.ManageMemberOfSettings);
			return new MemberOfSection(admSection.Id, admSection.Title, admSection.Description,
				admSection.HiddenByDefault, settings);
		}

		/// <summary>
		/// Collects the add/remove group switches, the indirect membership checkbox options, the
		/// group filter and an optional column customization into one ManageMemberOfSettings.
		/// </summary>
		private ManageMemberOfSettings CreateManageMemberOfSettings(IAdmWebUIManageMemberOfSettings admSettings)
		{
			var indirectMembershipOptions = CreateDisplayCheckboxOptions(admSettings.IndirectMembershipOptions);
			var filterSettings = CreateGroupFilterSettings(admSettings.FilterSettings);
			// A direct cast with no probe, so the settings object must implement the second
			// interface version or an InvalidCastException escapes to the caller.
			var customization = (IAdmWebUIManageMemberOfSettings2)admSettings;

			// Stays null when no column customization is configured, and ManageMemberOfSettings
			// receives null in that case.
			ColumnSettingsCustomization columnsCustomization = null;

			if (customization.ColumnsCustomization != null)
				columnsCustomization = CreateColumnSettingsCustomization(customization.ColumnsCustomization);

			return new ManageMemberOfSettings(admSettings.IsAddGroupEnabled, admSettings.AddGroupAutoStartSearchEnabled,
				admSettings.IsRemoveGroupEnabled, indirectMembershipOptions, filterSettings, columnsCustomization);
		}

		/// <summary>
		/// Maps a members section to a MembersSection, building its settings with
		/// CreateManageGroupMembersSettings.
		/// </summary>
		private DirectoryObjectViewSection CreateSection(IAdmWebUIMembersSection admSection)
		{
			var settings = CreateManageGroupMembersSettings(admSection.ManageMembersSettings);
			return new MembersSection(admSection.Id, admSection.Title, admSection.Description,
				admSection.HiddenByDefault, settings);
		}

		/// <summary>
		/// Builds one ExchangePropertiesSettingsRecipientType per recipient type, taken either from
		/// the per-type settings of the second interface version or, if that cannot be read, from
		/// the section's single Parameters object for every listed type.
		/// </summary>
		private static DirectoryObjectViewSection CreateSection(IAdmWebUIExchangePropertiesSection admSection)
		{
			IAdmWebUIExchangePropertiesSettingsRecipientType[] settings = null;

			// Any failure while casting, pinging or reading RecipientTypeSettings is swallowed and
			// leaves settings null, which selects the fallback branch below.
			try
			{
				var admSection2 = (IAdmWebUIExchangePropertiesSection2)admSection;
				admSection2.PingIAdmWebUIExchangePropertiesSection2();

				settings = admSection2.RecipientTypeSettings;
			}
			catch (Exception)
			{
			}

			var list = new List<ExchangePropertiesSettingsRecipientType>();

			if (settings != null)
			{
				// Each configured entry keeps its own Enabled flag and builds its Exchange
				// settings from its own ExchangePropertiesSettings.
				foreach (var admType in settings)
				{
					var exchangeSettings = CreateExchangeProperties(admType.ExchangePropertiesSettings, admType.RecipientType);
					list.Add(CreateExchangeSettingsRecipientType(admType.Enabled, admType.RecipientType, exchangeSettings));
				}
			}
			else
			{
				// Fallback: the same admSection.Parameters is applied to each of these eight
				// recipient types, and every resulting entry is marked enabled.
				var superCollection = new[]
				{
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILUSER,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILCONTACT,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_USER,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_CONTACT,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_EQUIPMENTMAILBOX,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ROOMMAILBOX,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_USERMAILBOX,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_SHAREDMAILBOX
				};

				foreach (var recipientType in superCollection)
				{
					var exchangeSettings = CreateExchangeProperties(admSection.Parameters, recipientType);
					list.Add(CreateExchangeSettingsRecipientType(true, recipientType, exchangeSettings));
				}
			}

			// The list is copied to an array, so its order (configured order, or the order of the
			// fallback array) is the order the section receives.
			return new ExchangePropertiesSection(admSection.Id, admSection.Title, admSection.Description,
				admSection.HiddenByDefault, admSection.IsEditable, list.ToArray());
		}

		/// <summary>
		/// Maps an Office 365 properties section; CreateO365PropertiesSettings may set flags on
		/// admSection.Parameters before reading them.
		/// </summary>
		private static DirectoryObjectViewSection CreateSection(IAdmWebUIO365PropertiesSection admSection)
		{
			var settings = CreateO365PropertiesSettings(admSection.Parameters);
			return new O365PropertiesSection(admSection.Id, admSection.Title, admSection.Description, admSection.HiddenByDefault,
				admSection.IsEditable, settings);
		}

		/// <summary>
		/// Maps a child objects section, adding column customization only when the second interface
		/// version is available and responds to its probe.
		/// </summary>
		private DirectoryObjectViewSection CreateSection(IAdmWebUIChildObjectsSection admSection)
		{
			var filterSettings = CreateChildObjectsFilterSettings(admSection.FilterSettings);
			// The soft cast yields null when the interface is not implemented, and the Ping inside
			// the try clears it to null on any exception, so both cases end with no column
			// customization.
			var customization = admSection as IAdmWebUIChildObjectsSection2;

			if (customization != null)
			{
				try
				{
					customization.PingIAdmWebUIChildObjectsSection2();
				}
				catch (Exception)
				{
					customization = null;
				}
			}

			ColumnSettingsCustomization columnsCustomization = null;

			// Here ColumnsCustomization is checked for null, like the member and member-of
			// settings.
			if (customization != null && customization.ColumnsCustomization != null)
				columnsCustomization = CreateColumnSettingsCustomization(customization.ColumnsCustomization);

			return new ChildObjectsSection(admSection.Id, admSection.Title, admSection.Description,
				admSection.HiddenByDefault, filterSettings, columnsCustomization);
		}
		#endregion

		/// <summary>
		/// Builds the view by converting each section in index order from 0 to Count - 1; a null
		/// result from CreateSection is skipped, so the resulting array can be shorter than the
		/// source collection.
		/// </summary>
		private DirectoryObjectView CreateDirectoryObjectView(IAdmWebUIDirectoryObjectView admSettings)
		{
			var admCollection = admSettings.Sections;
			var count = admCollection.Count;
			var list = new List<DirectoryObjectViewSection>();

			for (var i = 0; i < count; i++)
			{
				var section = CreateSection(admCollection.GetItem(i));

				if (section != null)
					list.Add(section);
			}

			return new DirectoryObjectView(admSettings.NavigationLinksEnabled, list.ToArray());
		}

		#region parts

		/// <summary>
		/// Wraps converted Office 365 settings together with the flag that says whether they
		/// override the defaults.
		/// </summary>
		private static O365PropertiesSettingsCustomization
			CreateO365PropertiesSettingsCustomization(IAdmWebUIO365PropertiesSettingsCustomization admSettings)
		{
			var settings = CreateO365PropertiesSettings(admSettings.CustomizedValue);
			return new O365PropertiesSettingsCustomization(admSettings.OverrideDefaults, settings);
		}
		/// <summary>
		/// Converts Office 365 property settings, including license settings and per-SKU service
		/// settings, into an O365PropertiesSettings.
		/// </summary>
		private static O365PropertiesSettings CreateO365PropertiesSettings(IAdmWebUIO365PropertiesSettings admSettings)
		{
			var licenseSettings = (IAdmWebUIO365LicensesSettings2)admSettings.Licenses;

			// When the source is not restricted to specific fields, the tenant, location, sign-in
			// status and license flags are written back to the source objects as true, so both the
			// values read below and the source itself show them enabled.
			if (!admSettings.DisplayOnlySpecificFields)
			{
				admSettings.TenantEnabled = true;
				admSettings.LocationEnabled = true;
				admSettings.SignInStatusEnabled = true;
				licenseSettings.Enabled = true;
			}

			var skus = licenseSettings.CustomizedSkus;
			// Starts with room for every customized SKU but stays empty when services modification
			// is not supported, so the licenses settings then get an empty SKU array.
			var skuList = new List<O365SkuSettings>(skus.Length);

			if (licenseSettings.ServicesModificationSupported)
			{
				// Each SKU keeps its part number, and each of its services keeps its name, default
				// state and visibility, in source order.
				foreach (var skuSetting in skus)
				{
					var services = skuSetting.Services;
					var serviceList = new List<O365ServiceSettings>(services.Length);

					foreach (var serviceSettings in services)
					{
						var serviceSettingsWrapper = new O365ServiceSettings(serviceSettings.ServiceName,
							serviceSettings.DefaultState, serviceSettings.Visible);

						serviceList.Add(serviceSettingsWrapper);
					}

					var skuSettingWrapper = new O365SkuSettings(skuSetting.SkuPartNumber, serviceList.ToArray());
					skuList.Add(skuSettingWrapper);
				}
			}

			// licenseSettings.Enabled is read after the forced update above, so it is true
			// whenever DisplayOnlySpecificFields is false.
			var licensesSettings = new O365LicensesSettings(licenseSettings.Enabled, licenseSettings.VisibleLicensesFilter,
				licenseSettings.VisibleLicenses, licenseSettings.ServicesModificationAllowed, licenseSettings.DisplayLicenseCount,
				skuList.ToArray());

			// A direct cast to the second interface version, which is needed only for the last
			// directory sync time flag.
			var admSettings2 = (IAdmWebUIO365PropertiesSettings2)admSettings;
			return new O365PropertiesSettings(admSettings.TenantEnabled, admSettings.LocationEnabled,
				admSettings.SignInStatusEnabled, licensesSettings, admSettings2.LastDirSyncTimeEnabled);
		}

		/// <summary>
		/// Collects the add/remove member switches, the indirect membership options, the members
		/// filter and an optional column customization, with the same pattern as the member-of
		/// settings.
		/// </summary>
		private ManageGroupMembersSettings CreateManageGroupMembersSettings(IAdmWebUIManageGroupMembersSettings admSettings)
		{
			var indirectMembershipOptions = CreateDisplayCheckboxOptions(admSettings.IndirectMembershipOptions);
			var filterSettings = CreateMembersFilterSettings(admSettings.FilterSettings);
			// A direct cast, so the settings must implement the second interface version.
			var customization = (IAdmWebUIManageGroupMembersSettings2)admSettings;

			ColumnSettingsCustomization columnsCustomization = null;

			if (customization.ColumnsCustomization != null)
				columnsCustomization = CreateColumnSettingsCustomization(customization.ColumnsCustomization);

			return new ManageGroupMembersSettings(admSettings.IsAddMemberEnabled,
				admSettings.AddMemberAutoStartSearchEnabled, admSettings.IsRemoveMemberEnabled, indirectMembershipOptions,
				filterSettings, columnsCustomization);
		}

		/// <summary>
		/// Combines the base search and LDAP filter switches with the mailbox kind switches from
		/// the second interface version, reached by a direct cast.
		/// </summary>
		private static MembersFilterSettings CreateMembersFilterSettings(IAdmWebUIMembersFilterSettings admSettings)
		{
			var filterSettings = (IAdmWebUIMembersFilterSettings2)admSettings;

			return new MembersFilterSettings(admSettings.SelectionFilterEnabled, admSettings.UsersSearchEnabled,
				admSettings.DisabledUsersSearchEnabled, admSettings.EnabledUsersSearchEnabled, admSettings.GroupsSearchEnabled,
				admSettings.ContactsSearchEnabled, admSettings.ComputersSearchEnabled, admSettings.LdapFilterEnabled,
				admSettings.LdapFilter, filterSettings.MailboxesEnabled, filterSettings.LinkedMailboxesEnabled,
				filterSettings.RoomMailboxesEnabled, filterSettings.EquipmentMailboxesEnabled);
		}

		/// <summary>
		/// Copies the object type, indirect children and LDAP filter options into a
		/// ChildObjectsFilterSettings.
		/// </summary>
		private static ChildObjectsFilterSettings CreateChildObjectsFilterSettings(IAdmWebUIChildObjectsFilterSettings admSettings)
		{
			return new ChildObjectsFilterSettings(
				admSettings.ObjectTypesEnabled, admSettings.ObjectTypes,
				admSettings.ShowIndirectChildrenEnabled,
				admSettings.LdapFilterEnabled, admSettings.LdapFilter);
		}

		/// <summary>
		/// Converts column settings through Context.AdsiConvert. When there is no customized value,
		/// or the conversion returns null, the result is a non-overriding customization with null
		/// columns, whatever OverrideDefaults holds.
		/// </summary>
		private ColumnSettingsCustomization CreateColumnSettingsCustomization(IAdmWebUIColumnSettingsCustomization admSettings)
		{
			ListViewColumns columns = null;

			if (admSettings.CustomizedValue != null)
				columns = Context.AdsiConvert.FromAdmColumnSettings(admSettings.CustomizedValue);

			if (columns == null)
				return new ColumnSettingsCustomization(false, null);

			return new ColumnSettingsCustomization(admSettings.OverrideDefaults, columns);
		}

		/// <summary>
		/// Builds the full Exchange properties settings for one recipient type. General settings,
		/// mail flow and mailbox features go through helpers that also receive the recipient type,
		/// while the other groups copy their flags straight from the source.
		/// </summary>
		private static ExchangePropertiesSettings CreateExchangeProperties(IAdmWebUIExchangePropertiesSettings admSettings, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
		{
			var adm = CreateGeneralSettings(admSettings.General, recipientType);

			var admAddresses = admSettings.EmailAddresses;
			var addresses = new ExchangeEmailAddressesSettings(
				admAddresses.AutoUpdateBasedOnPolicyEnabled, admAddresses.EmailAddressesEnabled);

			var admMailbox = admSettings.MailboxUsage;
			var mailbox = new ExchangeMailboxUsageSettings(
				admMailbox.DeletedItemsRetentionEnabled, admMailbox.LastLogonEnabled,
				admMailbox.StorageQuotasEnabled, admMailbox.UsageInfoEnabled);

			var help = new ExchangeMailTipSettings(admSettings.MailTip.Enabled);

			var admDelegation = admSettings.Delegation;
			// A direct cast, needed for the full access settings passed to
			// CreateFullAccessSettings.
			var admDelegation2 = (IAdmWebUIExchangeDelegationSettings2)admDelegation;
			var delegation = new ExchangeDelegationSettings(admDelegation.FullAccessEnabled,
				admSettings.Delegation.SendAsEnabled, admDelegation.SendOnBehalfOfEnabled, CreateFullAccessSettings(admDelegation2.FullAccessSettings));

			var deliveryRestrictions = admSettings.MessageDeliveryRestrictions;
			var restrictions = new ExchangeMessageDeliveryRestrictionsSettings(
				deliveryRestrictions.AcceptMessagesFromEnabled, deliveryRestrictions.RejectMessagesFromEnabled);

			var admSendApproval = admSettings.MessageApproval;
			var sendApproval = new ExchangeMessageApprovalSettings(
				admSendApproval.ModerationSwitchEnabled, admSendApproval.ModeratorsEnabled,
				admSendApproval.DoNotRequireMsgApprovalEnabled, admSendApproval.NotificationsEnabled);

			var mailFlow = CreateExchangePropertyMailFlow(admSettings.MailFlow, recipientType);

			var calendar = new ExchangeCalendarSettings(admSettings.Calendar.Enabled);

			var admAutoReplies = admSettings.AutomaticReplies;
			// The second interface version supplies the calendar blocking and meeting decline
			// switches.
			var admAutoReplies2 = (IAdmWebUIExchangeAutomaticRepliesSettings2)admAutoReplies;
			var autoReplies = new ExchangeAutomaticRepliesSettings(
				admAutoReplies.AutomaticRepliesSwitchEnabled,
				admAutoReplies.InsideMyOrganizationEnabled,
				admAutoReplies.OutsideMyOrganizationEnabled,
				admAutoReplies.TimePeriodEnabled,
				admAutoReplies2.BlockCalendarEnabled,
				admAutoReplies2.AutoDeclineNewInvitationsEnabled,
				admAutoReplies2.DeclineAllMeetingsEnabled);

			var mailboxFeatures = CreateExchangePropertyMailboxFeatures(admSettings.MailboxFeatures, recipientType);
			// A direct cast, so booking delegates, booking policies, calendar permissions and
			// members settings require the second interface version.
			var admSettings2 = (IAdmWebUIExchangePropertiesSettings2)admSettings;
			var delegates = CreateBookingDelegatesSettings(admSettings2.BookingDelegates);
			var policies = CreateBookingPoliciesSettings(admSettings2.BookingPolicies);
			var calendarPermissions = CreateCalendarPermissionsSettings(admSettings2.CalendarPermissions);
			var members = CreateMembersSettings(admSettings2.Members);

			return new ExchangePropertiesSettings(adm, mailbox, addresses, mailboxFeatures, mailFlow, restrictions, sendApproval,
				calendar, help, delegation, autoReplies, delegates, policies, calendarPermissions, members);
		}

		/// <summary>
		/// Only mail users, user mailboxes and shared mailboxes get mail flow settings read from
		/// the source; any other type, for example a room mailbox, gets a default-constructed
		/// ExchangeMailFlowSettings.
		/// </summary>
		private static ExchangeMailFlowSettings CreateExchangeMailboxFeaturesMailFlow(IAdmWebUIExchangeMailFlowSettings admSettings, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType)
		{
			if (recipientType != ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILUSER
				&& recipientType != ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_USERMAILBOX
				&& recipientType != ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_SHAREDMAILBOX)
			{
				return new ExchangeMailFlowSettings();
			}

			// Delivery options, delivery restrictions and message size limits are each copied as a
			// pair of enabled flags.
			var admDeliveryOptions = admSettings.DeliveryOptions;
			var deliveryOptions = new ExchangeDeliveryOptionsSettings(
				admDeliveryOptions.ForwardingAddressEnabled, admDeliveryOptions.RecipientsLimitsEnabled);

			var deliveryRestrictions = admSettings.MessageDeliveryRestrictions;
			var restrictions = new ExchangeMessageDeliveryRestrictionsSettings(
				deliveryRestrictions.AcceptMessagesFromEnabled, deliveryRestrictions.RejectMessagesFromEnabled);

			var admMessageLimits = admSettings.MessageSizeRestrictions;
			var messageLimits = new ExchangeMessageSizeRestrictionsSettings(
				admMessageLimits.MaxReceivingMessageSizeEnabled, admMessageLimits.MaxSendingMessageSizeEnabled);

			return new ExchangeMailFlowSettings(deliveryOptions, restrictions, messageLimits);
		}
		#endregion
	}
}
