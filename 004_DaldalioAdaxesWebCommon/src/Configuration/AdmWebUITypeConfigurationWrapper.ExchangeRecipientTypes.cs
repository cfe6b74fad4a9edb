/*
 * Decides, for each Exchange recipient type, whether Exchange properties editing is enabled, based
 * on which property sections have at least one enabled setting.
 * CreateExchangeSettingsRecipientType is the entry point: it combines the caller's enabled flag
 * with the per-type test in IsExchangeSettingsRecipientTypeEnabled. That test reuses
 * IsExchangeSettingsMailboxUserEnabled for mailbox-like types. Two static lists name the same six
 * recipient types, one as a set for membership lookups and one as an ordered array.
 */
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Configuration.Actions;
using Daldalio.Adaxes.Web.Common.Configuration.Actions.Parts;
using Daldalio.Adaxes.Web.Common.Configuration.Base;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange;
using Daldalio.Adaxes.Web.Common.Configuration.Search;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Interop.Adsi.Management;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
	public partial class AdmWebUITypeConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUITypeConfigurationWrapper
	{
		/// <summary>
		/// Lookup set of six recipient types. It lists exactly the same values as
		/// defaultEditExchangePropertiesRecipientTypes, which holds them in a fixed order instead.
		/// </summary>
		static readonly HashSet<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM> editExchangePropertiesAllowedRecipientType =
			new HashSet<ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM>()
			{
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILBOX_USER,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILBOX_FOR_PUBLIC_FOLDER,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAIL_UNIVERSAL_DISTRIBUTION_GROUP,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_DISTRIBUTION_GROUP,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_UNIVERSAL_DISTRIBUTION_GROUP,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ROOM
			};

		static readonly ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM[] defaultEditExchangePropertiesRecipientTypes =
			new[]
			{
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILBOX_USER,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILBOX_FOR_PUBLIC_FOLDER,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAIL_UNIVERSAL_DISTRIBUTION_GROUP,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_DISTRIBUTION_GROUP,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_UNIVERSAL_DISTRIBUTION_GROUP,
					ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ROOM
			};

		/// <summary>
		/// A false flag is final and skips the section checks. A true flag survives only if the
		/// recipient type has some enabled section. For example, enabled = true for MAIL_USER with
		/// only Delegation settings enabled yields a disabled entry, because Delegation is not
		/// among that type's sections. The settings object is passed on either way.
		/// </summary>
		static ExchangePropertiesSettingsRecipientType CreateExchangeSettingsRecipientType(bool enabled, ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType, ExchangePropertiesSettings propertiesSettings)
		{
			if (enabled)
			{
				enabled = IsExchangeSettingsRecipientTypeEnabled(recipientType, propertiesSettings);
			}

			return new ExchangePropertiesSettingsRecipientType(enabled, recipientType, propertiesSettings);
		}

		static bool IsExchangeSettingsRecipientTypeEnabled(ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType, ExchangePropertiesSettings propertiesSettings)
		{
			// Each case ORs the isAtLeastOneSettingsEnabled results of the sections relevant to
			// that type, and evaluation stops at the first section that reports true. Types
			// without a case are treated as disabled.
			switch (recipientType)
			{
				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILBOX_USER:
				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_LINKED_MAILBOX_USER:
					return IsExchangeSettingsMailboxUserEnabled(propertiesSettings);
				// A room counts as enabled if any mailbox-user section is enabled or if the
				// Members section is. Members alone is therefore enough for rooms but not for
				// mailbox users.
				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ROOM:
					return
						IsExchangeSettingsMailboxUserEnabled(propertiesSettings)
						|| propertiesSettings.Members.isAtLeastOneSettingsEnabled();
				// Distribution groups use the Calendar and booking sections but not MailFlow,
				// unlike the mail-enabled types below.
				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_DISTRIBUTION_GROUP:
				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_UNIVERSAL_DISTRIBUTION_GROUP:
					return
						 propertiesSettings.General.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.EmailAddresses.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.Calendar.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.MailTip.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.Delegation.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.BookingDelegates.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.BookingPolicies.isAtLeastOneSettingsEnabled();
				case ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAIL_USER:
				case (ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAIL_UNIVERSAL_SECURITY_GROUP):
				case (ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAIL_UNIVERSAL_DISTRIBUTION_GROUP):
					return
						propertiesSettings.General.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.EmailAddresses.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.MailFlow.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.MailTip.isAtLeastOneSettingsEnabled();
				// Public folder mailboxes add Delegation, MessageDeliveryRestrictions and
				// MessageApproval to the mail user sections.
				case (ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM.ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_MAILBOX_FOR_PUBLIC_FOLDER):
					return
						propertiesSettings.General.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.EmailAddresses.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.MailFlow.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.MailTip.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.Delegation.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.MessageDeliveryRestrictions.isAtLeastOneSettingsEnabled()
							|| propertiesSettings.MessageApproval.isAtLeastOneSettingsEnabled();
				default:
					return false;
			}
		}

		/// <summary>
		/// Shared by mailbox users, linked mailbox users and rooms: true when any of these eight
		/// sections has an enabled setting. A null propertiesSettings fails with
		/// NullReferenceException on the first section access.
		/// </summary>
		static bool IsExchangeSettingsMailboxUserEnabled(ExchangePropertiesSettings propertiesSettings)
		{
			return
				propertiesSettings.General.isAtLeastOneSettingsEnabled()
					|| propertiesSettings.MailboxUsage.isAtLeastOneSettingsEnabled()
					|| propertiesSettings.EmailAddresses.isAtLeastOneSettingsEnabled()
					|| propertiesSettings.MailboxFeatures.isAtLeastOneSettingsEnabled()
					|| propertiesSettings.MailTip.isAtLeastOneSettingsEnabled()
					|| propertiesSettings.Delegation.isAtLeastOneSettingsEnabled()
					|| propertiesSettings.AutomaticReplies.isAtLeastOneSettingsEnabled()
					|| propertiesSettings.CalendarPermissions.isAtLeastOneSettingsEnabled();
		}
	}
}
