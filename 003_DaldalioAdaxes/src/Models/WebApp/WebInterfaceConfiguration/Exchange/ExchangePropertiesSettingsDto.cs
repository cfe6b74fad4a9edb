/*
 * Aggregates fifteen Exchange property sections into one settings object. CreateDefault fills
 * every section with a new instance. Merging and the enabled check go through the sections one by
 * one, calling the matching section of this instance and, for merging, passing the other
 * instance's counterpart. Both walks dereference every section of this instance, so an instance
 * built without CreateDefault needs all sections assigned before MergeWith or
 * IsAtLeastOneSettingsEnabled is called.
 */
using System;
using System.Globalization;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
	public class ExchangePropertiesSettingsDto : ExchangePropertiesSettingsContainer
	{
		public ExchangeGeneralPropertiesSettingsDto General { get; set; }
		public ExchangeMailboxUsageSettingsDto MailboxUsage { get; set; }
		public ExchangeEmailAddressesSettingsDto EmailAddresses { get; set; }
		public ExchangeMailboxFeaturesSettingsDto MailboxFeatures { get; set; }
		public ExchangeMailFlowSettingsDto MailFlow { get; set; }
		public ExchangeMessageDeliveryRestrictionsSettingsDto MessageDeliveryRestrictions { get; set; }
		public ExchangeMessageApprovalSettingsDto MessageApproval { get; set; }
		public ExchangeCalendarSettingsDto Calendar { get; set; }
		public ExchangeMailTipSettingsDto MailTip { get; set; }
		public ExchangeDelegationSettingsDto Delegation { get; set; }
		public ExchangeAutomaticRepliesSettingsDto AutomaticReplies { get; set; }
		public ExchangeBookingDelegatesSettingsDto BookingDelegates { get; set; }
		public ExchangeBookingPoliciesSettingsDto BookingPolicies { get; set; }
		public ExchangeCalendarPermissionsSettingsDto CalendarPermissions { get; set; }
		public ExchangeMembersSettingsDto Members { get; set; }

		/// <summary>
		/// Returns an instance with every section present, which MergeWithCore and
		/// IsAtLeastOneSettingsEnabled rely on; each section's starting values come from its
		/// constructor.
		/// </summary>
		public static ExchangePropertiesSettingsDto CreateDefault()
		{
			return new ExchangePropertiesSettingsDto
			{
				General = new ExchangeGeneralPropertiesSettingsDto(),
				MailboxUsage = new ExchangeMailboxUsageSettingsDto(),
				EmailAddresses = new ExchangeEmailAddressesSettingsDto(),
				MailboxFeatures = new ExchangeMailboxFeaturesSettingsDto(),
				MailFlow = new ExchangeMailFlowSettingsDto(),
				MessageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettingsDto(),
				MessageApproval = new ExchangeMessageApprovalSettingsDto(),
				Calendar = new ExchangeCalendarSettingsDto(),
				MailTip = new ExchangeMailTipSettingsDto(),
				Delegation = new ExchangeDelegationSettingsDto(),
				AutomaticReplies = new ExchangeAutomaticRepliesSettingsDto(),
				BookingDelegates = new ExchangeBookingDelegatesSettingsDto(),
				BookingPolicies = new ExchangeBookingPoliciesSettingsDto(),
				CalendarPermissions = new ExchangeCalendarPermissionsSettingsDto(),
				Members = new ExchangeMembersSettingsDto()
			};
		}

		protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
		{
			if (instance == null)
			{
				throw new ArgumentNullException("instance");
			}

			// The cast requires another ExchangePropertiesSettingsDto; any other container type
			// throws InvalidCastException.
			ExchangePropertiesSettingsDto instanceCasted = (ExchangePropertiesSettingsDto)instance;

			// Each section merges with its counterpart in place, so the result accumulates in this
			// instance's sections.
			General.MergeWith(instanceCasted.General);
			MailboxUsage.MergeWith(instanceCasted.MailboxUsage);
			EmailAddresses.MergeWith(instanceCasted.EmailAddresses);
			MailboxFeatures.MergeWith(instanceCasted.MailboxFeatures);
			MailFlow.MergeWith(instanceCasted.MailFlow);
			MessageDeliveryRestrictions.MergeWith(instanceCasted.MessageDeliveryRestrictions);
			MessageApproval.MergeWith(instanceCasted.MessageApproval);
			Calendar.MergeWith(instanceCasted.Calendar);
			MailTip.MergeWith(instanceCasted.MailTip);
			Delegation.MergeWith(instanceCasted.Delegation);
			AutomaticReplies.MergeWith(instanceCasted.AutomaticReplies);
			BookingDelegates.MergeWith(instanceCasted.BookingDelegates);
			BookingPolicies.MergeWith(instanceCasted.BookingPolicies);
			CalendarPermissions.MergeWith(instanceCasted.CalendarPermissions);
			Members.MergeWith(instanceCasted.Members);
		}

		/// <summary>
		/// Checks the sections rather than this object's own dictionary, and stops at the first
		/// section that reports an enabled switch.
		/// </summary>
		public override bool IsAtLeastOneSettingsEnabled()
		{
			return
				General.IsAtLeastOneSettingsEnabled() ||
				MailboxUsage.IsAtLeastOneSettingsEnabled() ||
				EmailAddresses.IsAtLeastOneSettingsEnabled() ||
				MailboxFeatures.IsAtLeastOneSettingsEnabled() ||
				MailFlow.IsAtLeastOneSettingsEnabled() ||
				MessageDeliveryRestrictions.IsAtLeastOneSettingsEnabled() ||
				MessageApproval.IsAtLeastOneSettingsEnabled() ||
				Calendar.IsAtLeastOneSettingsEnabled() ||
				MailTip.IsAtLeastOneSettingsEnabled() ||
				Delegation.IsAtLeastOneSettingsEnabled() ||
				AutomaticReplies.IsAtLeastOneSettingsEnabled() ||
				BookingDelegates.IsAtLeastOneSettingsEnabled() ||
				BookingPolicies.IsAtLeastOneSettingsEnabled() ||
				CalendarPermissions.IsAtLeastOneSettingsEnabled() ||
				Members.IsAtLeastOneSettingsEnabled();
		}

		/// <summary>
		/// Formats the GUID with the invariant culture as hex digits in hyphen-separated groups of
		/// 8-4-4-4-12; a null input gives null rather than an empty string.
		/// </summary>
		public static string IdToString(Guid? guid) =>
			guid.HasValue
				? guid.Value.ToString("D", CultureInfo.InvariantCulture)
				: null;
	}
}
