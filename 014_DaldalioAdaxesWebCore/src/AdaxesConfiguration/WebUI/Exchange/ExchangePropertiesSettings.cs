/*
 * Groups fifteen Exchange property sections into one settings object and passes each whole-object
 * operation on to every section. The parameterless constructor builds a default instance of each
 * section and passes false to the base container. The JSON constructor passes true and requires
 * all fifteen sections. MergeWithCore merges each section with the matching section of another
 * instance, MakeReadOnly freezes each section before calling the base, and
 * isAtLeastOneSettingsEnabled reports whether any section has an enabled setting. The fields are
 * readonly, so the section objects never change after construction and every operation acts on
 * them in place.
 */
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange
{
    using System;
    using Newtonsoft.Json;

    public class ExchangePropertiesSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// One field per section. Merging and freezing call into these objects rather than
        /// replacing them, so a section reference handed out by a property stays the live one.
        /// </summary>
        private readonly ExchangeGeneralPropertiesSettings general;
        private readonly ExchangeMailboxUsageSettings mailboxUsage;
        private readonly ExchangeEmailAddressesSettings emailAddresses;
        private readonly ExchangeMailboxFeaturesSettings mailboxFeatures;
        private readonly ExchangeMailFlowSettings mailFlow;
        private readonly ExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictions;
        private readonly ExchangeMessageApprovalSettings messageApproval;
        private readonly ExchangeCalendarSettings calendar;
        private readonly ExchangeMailTipSettings mailTip;
        private readonly ExchangeDelegationSettings delegation;
        private readonly ExchangeAutomaticRepliesSettings automaticReplies;
        private readonly ExchangeBookingDelegatesSettings bookingDelegates;
        private readonly ExchangeBookingPoliciesSettings bookingPolicies;
        private readonly ExchangeCalendarPermissionsSettings calendarPermissions;
        private readonly ExchangeMembersSettings members;

        /// <summary>
        /// Starts every section from its own parameterless constructor, so no field is ever null on
        /// this path.
        /// </summary>
        public ExchangePropertiesSettings()
            : base(false)
        {
            general = new ExchangeGeneralPropertiesSettings();
            mailboxUsage = new ExchangeMailboxUsageSettings();
            emailAddresses = new ExchangeEmailAddressesSettings();
            mailboxFeatures = new ExchangeMailboxFeaturesSettings();
            mailFlow = new ExchangeMailFlowSettings();
            messageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettings();
            messageApproval = new ExchangeMessageApprovalSettings();
            calendar = new ExchangeCalendarSettings();
            mailTip = new ExchangeMailTipSettings();
            delegation = new ExchangeDelegationSettings();
            automaticReplies = new ExchangeAutomaticRepliesSettings();
            bookingDelegates = new ExchangeBookingDelegatesSettings();
            bookingPolicies = new ExchangeBookingPoliciesSettings();
            calendarPermissions = new ExchangeCalendarPermissionsSettings();
            members = new ExchangeMembersSettings();
        }

        /// <summary>
        /// Newtonsoft.Json deserializes through this constructor, matching JSON members to
        /// parameters by name. A payload that omits a section yields null for that parameter, which
        /// the checks below reject. The base receives true here and false in the parameterless
        /// constructor.
        /// </summary>
        [JsonConstructor]
        public ExchangePropertiesSettings(ExchangeGeneralPropertiesSettings general, ExchangeMailboxUsageSettings mailboxUsage, ExchangeEmailAddressesSettings emailAddresses, ExchangeMailboxFeaturesSettings mailboxFeatures, ExchangeMailFlowSettings mailFlow, ExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictions, ExchangeMessageApprovalSettings messageApproval, ExchangeCalendarSettings calendar, ExchangeMailTipSettings mailTip, ExchangeDelegationSettings delegation, ExchangeAutomaticRepliesSettings automaticReplies, ExchangeBookingDelegatesSettings bookingDelegates, ExchangeBookingPoliciesSettings bookingPolicies, ExchangeCalendarPermissionsSettings calendarPermissions, ExchangeMembersSettings members) : base(true)
        {
            // Sections are checked in parameter order, so the exception names the first missing
            // one. For example, if both mailFlow and calendar are null, the exception names
            // mailFlow. Nothing is assigned until all fifteen checks pass.
            if (general == null)
            {
                throw new ArgumentNullException(nameof(general));
            }

            if (mailboxUsage == null)
            {
                throw new ArgumentNullException(nameof(mailboxUsage));
            }

            if (emailAddresses == null)
            {
                throw new ArgumentNullException(nameof(emailAddresses));
            }

            if (mailboxFeatures == null)
            {
                throw new ArgumentNullException(nameof(mailboxFeatures));
            }

            if (mailFlow == null)
            {
                throw new ArgumentNullException(nameof(mailFlow));
            }

            if (messageDeliveryRestrictions == null)
            {
                throw new ArgumentNullException(nameof(messageDeliveryRestrictions));
            }

            if (messageApproval == null)
            {
                throw new ArgumentNullException(nameof(messageApproval));
            }

            if (calendar == null)
            {
                throw new ArgumentNullException(nameof(calendar));
            }

            if (mailTip == null)
            {
                throw new ArgumentNullException(nameof(mailTip));
            }

            if (delegation == null)
            {
                throw new ArgumentNullException(nameof(delegation));
            }

            if (automaticReplies == null)
            {
                throw new ArgumentNullException(nameof(automaticReplies));
            }

            if (bookingDelegates == null)
            {
                throw new ArgumentNullException(nameof(bookingDelegates));
            }

            if (bookingPolicies == null)
            {
                throw new ArgumentNullException(nameof(bookingPolicies));
            }

            if (calendarPermissions == null)
            {
                throw new ArgumentNullException(nameof(calendarPermissions));
            }

            if (members == null)
            {
                throw new ArgumentNullException(nameof(members));
            }

            this.general = general;
            this.mailboxUsage = mailboxUsage;
            this.emailAddresses = emailAddresses;
            this.mailboxFeatures = mailboxFeatures;
            this.mailFlow = mailFlow;
            this.messageDeliveryRestrictions = messageDeliveryRestrictions;
            this.messageApproval = messageApproval;
            this.calendar = calendar;
            this.mailTip = mailTip;
            this.delegation = delegation;
            this.automaticReplies = automaticReplies;
            this.bookingDelegates = bookingDelegates;
            this.bookingPolicies = bookingPolicies;
            this.calendarPermissions = calendarPermissions;
            this.members = members;
        }

        /// <summary>
        /// Merges section by section, each with the same-named section of the other instance, in
        /// the order the sections are declared.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            // The cast throws InvalidCastException if instance is a different
            // ExchangePropertiesSettingsContainer subtype, so only two ExchangePropertiesSettings
            // can be merged.
            var other = (ExchangePropertiesSettings)instance;

            general.MergeWith(other.General);
            mailboxUsage.MergeWith(other.MailboxUsage);
            emailAddresses.MergeWith(other.EmailAddresses);
            mailboxFeatures.MergeWith(other.MailboxFeatures);
            mailFlow.MergeWith(other.MailFlow);
            messageDeliveryRestrictions.MergeWith(other.MessageDeliveryRestrictions);
            messageApproval.MergeWith(other.MessageApproval);
            calendar.MergeWith(other.Calendar);
            mailTip.MergeWith(other.MailTip);
            delegation.MergeWith(other.Delegation);
            automaticReplies.MergeWith(other.AutomaticReplies);
            bookingDelegates.MergeWith(other.BookingDelegates);
            bookingPolicies.MergeWith(other.BookingPolicies);
            calendarPermissions.MergeWith(other.CalendarPermissions);
            // Reads the private field of the other instance, which holds the same object the
            // Members property returns.
            members.MergeWith(other.members);
        }

        /// <summary>
        /// Freezes every section before base.MakeReadOnly runs, so the container is marked
        /// read-only only after all its parts are.
        /// </summary>
        public override void MakeReadOnly()
        {
            general.MakeReadOnly();
            mailboxUsage.MakeReadOnly();
            emailAddresses.MakeReadOnly();
            mailboxFeatures.MakeReadOnly();
            mailFlow.MakeReadOnly();
            messageDeliveryRestrictions.MakeReadOnly();
            messageApproval.MakeReadOnly();
            calendar.MakeReadOnly();
            mailTip.MakeReadOnly();
            delegation.MakeReadOnly();
            automaticReplies.MakeReadOnly();
            bookingDelegates.MakeReadOnly();
            bookingPolicies.MakeReadOnly();
            calendarPermissions.MakeReadOnly();
            members.MakeReadOnly();

            base.MakeReadOnly();
        }

        /// <summary>
        /// The OR short-circuits: it stops at the first section that reports true, so later
        /// sections are not queried. It returns false only when all fifteen report false. A fresh
        /// default instance answers whatever the default sections answer.
        /// </summary>
        public override bool isAtLeastOneSettingsEnabled()
        {
            return general.isAtLeastOneSettingsEnabled() || mailboxUsage.isAtLeastOneSettingsEnabled()
                   || emailAddresses.isAtLeastOneSettingsEnabled() || mailboxFeatures.isAtLeastOneSettingsEnabled()
                   || mailFlow.isAtLeastOneSettingsEnabled() || messageDeliveryRestrictions.isAtLeastOneSettingsEnabled()
                   || messageApproval.isAtLeastOneSettingsEnabled() || calendar.isAtLeastOneSettingsEnabled()
                   || mailTip.isAtLeastOneSettingsEnabled() || delegation.isAtLeastOneSettingsEnabled()
                   || automaticReplies.isAtLeastOneSettingsEnabled() || bookingDelegates.isAtLeastOneSettingsEnabled()
                   || bookingPolicies.isAtLeastOneSettingsEnabled() || calendarPermissions.isAtLeastOneSettingsEnabled()
                   || members.isAtLeastOneSettingsEnabled();
        }

        /// <summary>
        /// Each property returns the section object itself, not a copy.
        /// </summary>
        public ExchangeGeneralPropertiesSettings General => general;

        public ExchangeMailboxUsageSettings MailboxUsage => mailboxUsage;

        public ExchangeEmailAddressesSettings EmailAddresses => emailAddresses;

        public ExchangeMailboxFeaturesSettings MailboxFeatures => mailboxFeatures;

        public ExchangeMailFlowSettings MailFlow => mailFlow;

        public ExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictions => messageDeliveryRestrictions;

        public ExchangeMessageApprovalSettings MessageApproval => messageApproval;

        public ExchangeCalendarSettings Calendar => calendar;

        public ExchangeMailTipSettings MailTip => mailTip;

        public ExchangeDelegationSettings Delegation => delegation;

        public ExchangeAutomaticRepliesSettings AutomaticReplies => automaticReplies;

        public ExchangeBookingDelegatesSettings BookingDelegates => bookingDelegates;

        public ExchangeBookingPoliciesSettings BookingPolicies => bookingPolicies;

        public ExchangeCalendarPermissionsSettings CalendarPermissions => calendarPermissions;

        public ExchangeMembersSettings Members => members;
    }
}
