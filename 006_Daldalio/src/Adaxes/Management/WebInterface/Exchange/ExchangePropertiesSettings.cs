/*
 * Keeps one settings object for each group of recipient properties and moves them between XML
 * configuration, DTOs and an enabled check. Each group lives in a private field that is returned
 * by two properties: a read-only public property and an XML-mapped "Internal" property. Code and
 * serializer therefore work on the same instances. ToDto builds a DTO from every group and passes
 * the recipient type to the groups that take it. FromDto pushes the non-null sections of a DTO
 * back into the existing group objects. The static helpers work on DTOs alone and decide whether a
 * recipient type counts as enabled, based on which of its groups report at least one enabled
 * setting.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using System;
using System.Xml.Serialization;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
	public class ExchangePropertiesSettings
	{
		/// <summary>
		/// Every group field starts as a default instance, so a loaded document that omits a
		/// group's element leaves that default in place rather than null, because XmlSerializer
		/// does not call a setter for an absent element.
		/// </summary>
		private ExchangeGeneralPropertiesSettings general = new ExchangeGeneralPropertiesSettings();

		private ExchangeEmailAddressesSettings emailAddresses = new ExchangeEmailAddressesSettings();

		private ExchangeMailboxUsageSettings mailboxUsage = new ExchangeMailboxUsageSettings();

		private ExchangeMailTipSettings mailTip = new ExchangeMailTipSettings();
		
		private ExchangeDelegationSettings delegation = new ExchangeDelegationSettings();

		private ExchangeMessageDeliveryRestrictionsSettings deliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettings();

		private ExchangeMessageApprovalSettings messageApproval = new ExchangeMessageApprovalSettings();

		private ExchangeMailFlowSettings mailFlow = new ExchangeMailFlowSettings();

		private ExchangeCalendarSettings calendar = new ExchangeCalendarSettings();

		private ExchangeAutomaticRepliesSettings automaticReplies = new ExchangeAutomaticRepliesSettings();

		private ExchangeMailboxFeaturesSettings mailboxFeatures = new ExchangeMailboxFeaturesSettings();

		private ExchangeBookingDelegatesSettings bookingDelegates = new ExchangeBookingDelegatesSettings();

		private ExchangeBookingPoliciesSettings bookingPolicies = new ExchangeBookingPoliciesSettings();

		private ExchangeCalendarPermissionsSettings calendarPermissions = new ExchangeCalendarPermissionsSettings();

		private ExchangeMembersSettings members = new ExchangeMembersSettings();

		/// <summary>
		/// The public accessors are read-only and hidden from the serializer. XmlSerializer only
		/// maps non-collection properties it can both read and write, so the matching Internal
		/// properties below carry the element names and the setters.
		/// </summary>
		[XmlIgnore]
		public ExchangeGeneralPropertiesSettings General
		{
			get
			{
				return general;
			}
		}

		[XmlIgnore]
		public ExchangeEmailAddressesSettings EmailAddresses
		{
			get
			{
				return emailAddresses;
			}
		}

		[XmlIgnore]
		public ExchangeMailboxUsageSettings MailboxUsage
		{
			get
			{
				return mailboxUsage;
			}
		}

		[XmlIgnore]
		public ExchangeMailTipSettings MailTip
		{
			get
			{
				return mailTip;
			}
		}

		[XmlIgnore]
		public ExchangeDelegationSettings Delegation 
		{
			get
			{
				return delegation;
			}
		}
		
		[XmlIgnore]
		public ExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictions
		{
			get
			{
				return deliveryRestrictions;
			}
		}

		[XmlIgnore]
		public ExchangeMessageApprovalSettings MessageApproval
		{
			get
			{
				return messageApproval;
			}
		}

		[XmlIgnore]
		public ExchangeMailFlowSettings MailFlow
		{
			get
			{
				return mailFlow;
			}
		}

		[XmlIgnore]
		public ExchangeCalendarSettings Calendar
		{
			get
			{
				return calendar;
			}
		}

		[XmlIgnore]
		public ExchangeAutomaticRepliesSettings AutomaticReplies
		{
			get
			{
				return automaticReplies;
			}
		}

		[XmlIgnore]
		public ExchangeMailboxFeaturesSettings MailboxFeatures
		{
			get
			{
				return mailboxFeatures;
			}
		}

		[XmlIgnore]
		public ExchangeMembersSettings Members
		{
			get { return members; }
		}

		[XmlIgnore]
		public ExchangeBookingDelegatesSettings BookingDelegates
		{
			get { return bookingDelegates; }
		}

		[XmlIgnore]
		public ExchangeBookingPoliciesSettings BookingPolicies
		{
			get { return bookingPolicies; }
		}

		[XmlIgnore]
		public ExchangeCalendarPermissionsSettings CalendarPermissions
		{
			get { return calendarPermissions; }
		}

		#region Internal serialization properties

		/// <summary>
		/// Assigning null stores a fresh default instance instead, so these setters never leave a
		/// group field null.
		/// </summary>
		[XmlElement("general", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeGeneralPropertiesSettings GeneralInternal
		{
			get
			{
				return general;
			}
			set
			{
				general = value ?? new ExchangeGeneralPropertiesSettings();
			}
		}

		[XmlElement("emailAddresses", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeEmailAddressesSettings EmailAddressesInternal
		{
			get
			{
				return emailAddresses;
			}
			set
			{
				emailAddresses = value ?? new ExchangeEmailAddressesSettings();
			}
		}

		[XmlElement("mailboxUsage", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeMailboxUsageSettings MailboxUsageInternal
		{
			get
			{
				return mailboxUsage;
			}
			set
			{
				mailboxUsage = value ?? new ExchangeMailboxUsageSettings();
			}
		}

		[XmlElement("mailTip", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeMailTipSettings MailTipInternal
		{
			get
			{
				return mailTip;
			}
			set
			{
				mailTip = value ?? new ExchangeMailTipSettings();
			}
		}

		[XmlElement("delegation", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeDelegationSettings DelegationInternal
		{
			get
			{
				return delegation;
			}
			set
			{
				delegation = value ?? new ExchangeDelegationSettings();
			}
		}

		[XmlElement("messageDeliveryRestrictions", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictionsInternal
		{
			get
			{
				return deliveryRestrictions;
			}
			set
			{
				deliveryRestrictions = value ?? new ExchangeMessageDeliveryRestrictionsSettings();
			}
		}

		[XmlElement("messageApproval", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeMessageApprovalSettings MessageApprovalInternal
		{
			get
			{
				return messageApproval;
			}
			set
			{
				messageApproval = value ?? new ExchangeMessageApprovalSettings();
			}
		}

		[XmlElement("mailFlow", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeMailFlowSettings MailFlowInternal
		{
			get
			{
				return mailFlow;
			}
			set
			{
				mailFlow = value ?? new ExchangeMailFlowSettings();
			}
		}

		[XmlElement("calendar", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeCalendarSettings CalendarInternal
		{
			get
			{
				return calendar;
			}
			set
			{
				calendar = value ?? new ExchangeCalendarSettings();
			}
		}

		[XmlElement("automaticReplies", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeAutomaticRepliesSettings AutomaticRepliesInternal
		{
			get
			{
				return automaticReplies;
			}
			set
			{
				automaticReplies = value ?? new ExchangeAutomaticRepliesSettings();
			}
		}

		[XmlElement("mailboxFeatures", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeMailboxFeaturesSettings MailboxFeaturesInternal
		{
			get
			{
				return mailboxFeatures;
			}
			set
			{
				mailboxFeatures = value ?? new ExchangeMailboxFeaturesSettings();
			}
		}

		/// <summary>
		/// The booking, calendar-permission and member groups follow the same null-to-default rule
		/// as the groups above.
		/// </summary>
		[XmlElement("bookingDelegates", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeBookingDelegatesSettings BookingDelegatesInternal
		{
			get { return bookingDelegates; }
			set
			{
				bookingDelegates = value ?? new ExchangeBookingDelegatesSettings();
			}
		}

		[XmlElement("bookingPolicies", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeBookingPoliciesSettings BookingPoliciesInternal
		{
			get { return bookingPolicies; }
			set
			{
				bookingPolicies = value ?? new ExchangeBookingPoliciesSettings();
			}
		}

		[XmlElement("calendarPermissions", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeCalendarPermissionsSettings CalendarPermissionsInternal
		{
			get { return calendarPermissions; }
			set
			{
				calendarPermissions = value ?? new ExchangeCalendarPermissionsSettings();
			}
		}

		[XmlElement("members", Namespace = "http://daldalio.com/adaxes")]
		public ExchangeMembersSettings MembersInternal
		{
			get { return members; }
			set { members = value ?? new ExchangeMembersSettings(); }
		}

		#endregion // Internal serialization properties

		/// <summary>
		/// Builds a new DTO from every group. General and MailboxFeatures receive the recipient
		/// type through ToDto, MailFlow receives it through ToNotMailboxDto, and the other groups
		/// convert without it. For the last four groups, a null group would be replaced by an empty
		/// DTO of its type instead of calling ToDto.
		/// </summary>
		public ExchangePropertiesSettingsDto ToDto(ExchangePropertiesRecipientType recipientType)
		{
			return new ExchangePropertiesSettingsDto()
			{
				General = General.ToDto(recipientType),
				MailboxUsage = MailboxUsage.ToDto(),
				EmailAddresses = EmailAddresses.ToDto(),
				MailboxFeatures = MailboxFeatures.ToDto(recipientType),
				MailFlow = MailFlow.ToNotMailboxDto(recipientType),
				MessageDeliveryRestrictions = MessageDeliveryRestrictions.ToDto(),
				MessageApproval = MessageApproval.ToDto(),
				Calendar = Calendar.ToDto(),
				MailTip = MailTip.ToDto(),
				Delegation = Delegation.ToDto(),
				AutomaticReplies = AutomaticReplies.ToDto(),
				BookingDelegates = BookingDelegates != null ? BookingDelegates.ToDto() : new ExchangeBookingDelegatesSettingsDto(),
				BookingPolicies = BookingPolicies != null ? BookingPolicies.ToDto() : new ExchangeBookingPoliciesSettingsDto(),
				CalendarPermissions = CalendarPermissions != null ? CalendarPermissions.ToDto() : new ExchangeCalendarPermissionsSettingsDto(),
				Members = Members != null ? Members.ToDto() : new ExchangeMembersSettingsDto()
			};
		}

		/// <summary>
		/// Applies a DTO section by section onto the existing group objects. A null section leaves
		/// that group untouched, so a DTO that carries only, say, MailTip changes only MailTip. The
		/// group instances are kept, and each group's own FromDto decides what changes inside it.
		/// </summary>
		public void FromDto(ExchangePropertiesSettingsDto dto)
		{
			if (dto.General != null)
			{
				General.FromDto(dto.General);
			}

			if (dto.EmailAddresses != null)
			{
				EmailAddresses.FromDto(dto.EmailAddresses);
			}

			if (dto.MailboxUsage != null)
			{
				MailboxUsage.FromDto(dto.MailboxUsage);
			}

			if (dto.MailTip != null)
			{
				MailTip.FromDto(dto.MailTip);
			}

			if (dto.Delegation != null)
			{
				Delegation.FromDto(dto.Delegation);
			}

			if (dto.MessageDeliveryRestrictions != null)
			{
				MessageDeliveryRestrictions.FromDto(dto.MessageDeliveryRestrictions);
			}

			if (dto.MessageApproval != null)
			{
				MessageApproval.FromDto(dto.MessageApproval);
			}

			if (dto.MailFlow != null)
			{
				MailFlow.FromDto(dto.MailFlow);
			}

			if (dto.Calendar != null)
			{
				Calendar.FromDto(dto.Calendar);
			}

			if (dto.AutomaticReplies != null)
			{
				AutomaticReplies.FromDto(dto.AutomaticReplies);
			}

			if (dto.MailboxFeatures != null)
			{
				MailboxFeatures.FromDto(dto.MailboxFeatures);
			}

			if (dto.BookingDelegates != null)
			{
				BookingDelegates.FromDto(dto.BookingDelegates);
			}

			if (dto.BookingPolicies != null)
			{
				BookingPolicies.FromDto(dto.BookingPolicies);
			}

			if (dto.CalendarPermissions != null)
			{
				CalendarPermissions.FromDto(dto.CalendarPermissions);
			}

			if (dto.Members != null)
			{
				Members.FromDto(dto.Members);
			}
		}

		/// <summary>
		/// Wraps a settings DTO with its recipient type and an Enabled flag. The incoming flag can
		/// only be lowered: true is replaced by the group check's result, while false stays false
		/// whatever the groups hold. Example: enabled = true for MailEnabledContact, where only
		/// MailboxUsage has an enabled setting, gives Enabled = false, because the contact case
		/// never looks at MailboxUsage.
		/// </summary>
		public static ExchangePropertiesSettingsRecipientTypeDto CreateExchangeSettingsRecipientType(
			 bool enabled, ExchangePropertiesRecipientType recipientType, ExchangePropertiesSettingsDto settingsDto)
		{
			// Checked first because the group check below reads the sections of settingsDto.
			if (settingsDto == null)
			{
				throw new ArgumentNullException(nameof(settingsDto));
			}

			if (enabled)
			{
				enabled = IsExchangeSettingsRecipientTypeEnabled(recipientType, settingsDto);
			}

			return new ExchangePropertiesSettingsRecipientTypeDto()
			{
				Enabled = enabled,
				RecipientType = recipientType,
				ExchangePropertiesSettings = settingsDto,
			};
		}

		/// <summary>
		/// Maps each recipient type to the groups that matter for it and returns true as soon as
		/// one of them reports an enabled setting, since each || chain stops at the first true. A
		/// recipient type not listed in the switch falls through to false, and so does an integer
		/// cast to the enum that has no named member.
		/// </summary>
		private static bool IsExchangeSettingsRecipientTypeEnabled(ExchangePropertiesRecipientType recipientType,
			ExchangePropertiesSettingsDto propertiesSettings)
		{
			switch (recipientType)
			{
				// User and room mailboxes use the shared mailbox group set, while equipment
				// mailboxes also count Members.
				case ExchangePropertiesRecipientType.UserMailbox:
				case ExchangePropertiesRecipientType.RoomMailbox:
					return IsExchangeSettingsMailboxUserEnabled(propertiesSettings);
				case ExchangePropertiesRecipientType.EquipmentMailbox:
					return IsExchangeSettingsMailboxUserEnabled(propertiesSettings)
						|| propertiesSettings.Members.IsAtLeastOneSettingsEnabled();
				// Mail-enabled users and contacts check the general, address, calendar, mail tip,
				// delegation and both booking groups. They do not check mailbox usage, mailbox
				// features, mail flow or automatic replies.
				case ExchangePropertiesRecipientType.MailEnabledUser:
				case ExchangePropertiesRecipientType.MailEnabledContact:
					return propertiesSettings.General.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.EmailAddresses.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.Calendar.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.MailTip.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.Delegation.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.BookingDelegates.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.BookingPolicies.IsAtLeastOneSettingsEnabled();
				// The three distribution-type cases check only General, EmailAddresses, MailFlow
				// and MailTip.
				case ExchangePropertiesRecipientType.MailEnabledGroup:
				case ExchangePropertiesRecipientType.DynamicDistributionGroup:
				case ExchangePropertiesRecipientType.MailUniversalDistributionGroup:
					return propertiesSettings.General.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.EmailAddresses.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.MailFlow.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.MailTip.IsAtLeastOneSettingsEnabled();
				// Security groups check the same four groups as distribution groups, plus
				// Delegation, MessageDeliveryRestrictions and MessageApproval.
				case ExchangePropertiesRecipientType.MailUniversalSecurityGroup:
					return propertiesSettings.General.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.EmailAddresses.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.MailFlow.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.MailTip.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.Delegation.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.MessageDeliveryRestrictions.IsAtLeastOneSettingsEnabled()
						|| propertiesSettings.MessageApproval.IsAtLeastOneSettingsEnabled();
			}

			return false;
		}

		/// <summary>
		/// Shared by the three mailbox cases and covers eight groups. Four of them (MailboxUsage,
		/// MailboxFeatures, AutomaticReplies and CalendarPermissions) are consulted by no
		/// non-mailbox case.
		/// </summary>
		private static bool IsExchangeSettingsMailboxUserEnabled(ExchangePropertiesSettingsDto settings)
		{
			return settings.General.IsAtLeastOneSettingsEnabled()
						|| settings.MailboxUsage.IsAtLeastOneSettingsEnabled()
						|| settings.EmailAddresses.IsAtLeastOneSettingsEnabled()
						|| settings.MailboxFeatures.IsAtLeastOneSettingsEnabled()
						|| settings.MailTip.IsAtLeastOneSettingsEnabled()
						|| settings.Delegation.IsAtLeastOneSettingsEnabled()
						|| settings.AutomaticReplies.IsAtLeastOneSettingsEnabled()
						|| settings.CalendarPermissions.IsAtLeastOneSettingsEnabled();
		}
	}
}
