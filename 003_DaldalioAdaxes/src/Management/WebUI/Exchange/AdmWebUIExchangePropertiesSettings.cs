/*
 * Holds the per-section display switches of an Exchange properties view and round-trips them
 * through XmlSerializer. Each of the fifteen sections lives in one private field that two
 * properties share. Callers use a get-only, interface-typed property marked XmlIgnore.
 * XmlSerializer reads and writes the element through a concrete-typed *Internal property with a
 * setter. Because both properties read the same field, a change made through the interface shows
 * up in the next serialization. AdmWebUIExchangePropertiesSettingsRecipientType pairs one such
 * settings object with a recipient type and an enabled flag, and stores the enum as an integer
 * attribute.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using Daldalio.Adaxes.Management.WebUI.Exchange.Parts;
using System.Xml.Serialization;
using System;

namespace Daldalio.Adaxes.Management.WebUI.Exchange
{
    /// <summary>
    /// Serializable lets runtime serializers copy the private fields directly, which bypasses the
    /// property setters and their null handling.
    /// </summary>
    [Serializable]
    public class AdmWebUIExchangePropertiesSettings : IAdmWebUIExchangePropertiesSettings, IAdmWebUIExchangePropertiesSettings2
    {
        /// <summary>
        /// Every section field starts as a new instance. The only other writes go through the
        /// *Internal setters, which swap null for a new instance, so these fields are never null
        /// and the interface getters need no null check. When the XML lacks an element,
        /// XmlSerializer does not call that setter and the initializer's instance stays.
        /// </summary>
        private AdmWebUIExchangeGeneralPropertiesSettings general = new AdmWebUIExchangeGeneralPropertiesSettings();
        private AdmWebUIExchangeEmailAddressesSettings emailAddresses = new AdmWebUIExchangeEmailAddressesSettings();
        private AdmWebUIExchangeMailboxUsageSettings mailboxUsage = new AdmWebUIExchangeMailboxUsageSettings();
        private AdmWebUIExchangeMailTipSettings mailTip = new AdmWebUIExchangeMailTipSettings();
        private AdmWebUIExchangeDelegationSettings delegation = new AdmWebUIExchangeDelegationSettings();
        private AdmWebUIExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictions = new AdmWebUIExchangeMessageDeliveryRestrictionsSettings();
        private AdmWebUIExchangeMessageApprovalSettings messageApproval = new AdmWebUIExchangeMessageApprovalSettings();
        private AdmWebUIExchangeMailFlowSettings mailFlow = new AdmWebUIExchangeMailFlowSettings();
        private AdmWebUIExchangeCalendarSettings calendar = new AdmWebUIExchangeCalendarSettings();
        private AdmWebUIExchangeAutomaticRepliesSettings automaticReplies = new AdmWebUIExchangeAutomaticRepliesSettings();
        private AdmWebUIExchangeMailboxFeaturesSettings mailboxFeatures = new AdmWebUIExchangeMailboxFeaturesSettings();
        private AdmWebUIExchangeBookingDelegatesSettings bookingDelegates = new AdmWebUIExchangeBookingDelegatesSettings();
        private AdmWebUIExchangeBookingPoliciesSettings bookingPolicies = new AdmWebUIExchangeBookingPoliciesSettings();
        private AdmWebUIExchangeCalendarPermissionsSettings calendarPermissions = new AdmWebUIExchangeCalendarPermissionsSettings();
        private AdmWebUIExchangeMembersSettings members = new AdmWebUIExchangeMembersSettings();

        /// <summary>
        /// Interface-typed and get-only, so XmlSerializer could not round-trip it. XmlIgnore keeps
        /// it out, and GeneralInternal carries the same object instead; every interface property
        /// below follows this pattern.
        /// </summary>
        [XmlIgnore]
        public IAdmWebUIExchangeGeneralPropertiesSettings General
        {
            get { return general; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeEmailAddressesSettings EmailAddresses
        {
            get { return emailAddresses; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeMailboxUsageSettings MailboxUsage
        {
            get { return mailboxUsage; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeMailTipSettings MailTip
        {
            get { return mailTip; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeDelegationSettings Delegation
        {
            get { return delegation; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictions
        {
            get { return messageDeliveryRestrictions; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeMessageApprovalSettings MessageApproval
        {
            get { return messageApproval; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeMailFlowSettings MailFlow
        {
            get { return mailFlow; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeCalendarSettings Calendar
        {
            get { return calendar; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeAutomaticRepliesSettings AutomaticReplies
        {
            get { return automaticReplies; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeMailboxFeaturesSettings MailboxFeatures
        {
            get { return mailboxFeatures; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeMembersSettings Members
        {
            get { return members; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeBookingDelegatesSettings BookingDelegates
        {
            get { return bookingDelegates; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeBookingPoliciesSettings BookingPolicies
        {
            get { return bookingPolicies; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangeCalendarPermissionsSettings CalendarPermissions
        {
            get { return calendarPermissions; }
        }

        /// <summary>
        /// The element name and namespace strings define the stored XML format. Renaming the C#
        /// property is harmless, but changing a string means existing documents no longer fill that
        /// section, and it loads as a newly constructed object; the same holds for every *Internal
        /// element below.
        /// </summary>
        [XmlElement("general", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeGeneralPropertiesSettings GeneralInternal
        {
            get { return general; }
            // A nil element or a caller assigning null yields a newly constructed section rather
            // than a null field: after GeneralInternal = null, General still returns a usable
            // object.
            set { general = value ?? new AdmWebUIExchangeGeneralPropertiesSettings(); }
        }

        [XmlElement("emailAddresses", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeEmailAddressesSettings EmailAddressesInternal
        {
            get { return emailAddresses; }
            set { emailAddresses = value ?? new AdmWebUIExchangeEmailAddressesSettings(); }
        }

        [XmlElement("mailboxUsage", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeMailboxUsageSettings MailboxUsageInternal
        {
            get { return mailboxUsage; }
            set { mailboxUsage = value ?? new AdmWebUIExchangeMailboxUsageSettings(); }
        }

        [XmlElement("mailTip", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeMailTipSettings MailTipInternal
        {
            get { return mailTip; }
            set { mailTip = value ?? new AdmWebUIExchangeMailTipSettings(); }
        }

        [XmlElement("delegation", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeDelegationSettings DelegationInternal
        {
            get { return delegation; }
            set { delegation = value ?? new AdmWebUIExchangeDelegationSettings(); }
        }

        [XmlElement("messageDeliveryRestrictions", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictionsInternal
        {
            get { return messageDeliveryRestrictions; }
            set { messageDeliveryRestrictions = value ?? new AdmWebUIExchangeMessageDeliveryRestrictionsSettings(); }
        }

        [XmlElement("messageApproval", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeMessageApprovalSettings MessageApprovalInternal
        {
            get { return messageApproval; }
            set { messageApproval = value ?? new AdmWebUIExchangeMessageApprovalSettings(); }
        }

        [XmlElement("mailFlow", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeMailFlowSettings MailFlowInternal
        {
            get { return mailFlow; }
            set { mailFlow = value ?? new AdmWebUIExchangeMailFlowSettings(); }
        }

        [XmlElement("calendar", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeCalendarSettings CalendarInternal
        {
            get { return calendar; }
            set { calendar = value ?? new AdmWebUIExchangeCalendarSettings(); }
        }

        [XmlElement("automaticReplies", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeAutomaticRepliesSettings AutomaticRepliesInternal
        {
            get { return automaticReplies; }
            set { automaticReplies = value ?? new AdmWebUIExchangeAutomaticRepliesSettings(); }
        }

        [XmlElement("mailboxFeatures", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeMailboxFeaturesSettings MailboxFeaturesInternal
        {
            get { return mailboxFeatures; }
            set { mailboxFeatures = value ?? new AdmWebUIExchangeMailboxFeaturesSettings(); }
        }

        [XmlElement("bookingDelegates", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeBookingDelegatesSettings BookingDelegatesInternal
        {
            get { return bookingDelegates; }
            set { bookingDelegates = value ?? new AdmWebUIExchangeBookingDelegatesSettings(); }
        }

        [XmlElement("bookingPolicies", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeBookingPoliciesSettings BookingPoliciesInternal
        {
            get { return bookingPolicies; }
            set { bookingPolicies = value ?? new AdmWebUIExchangeBookingPoliciesSettings(); }
        }

        [XmlElement("calendarPermissions", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeCalendarPermissionsSettings CalendarPermissionsInternal
        {
            get { return calendarPermissions; }
            set { calendarPermissions = value ?? new AdmWebUIExchangeCalendarPermissionsSettings(); }
        }

        [XmlElement("members", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangeMembersSettings MembersInternal
        {
            get { return members; }
            set { members = value ?? new AdmWebUIExchangeMembersSettings(); }
        }
    }

    /// <summary>
    /// Links one Exchange properties settings object to a recipient type and an enabled switch,
    /// serialized as two attributes plus one nested element.
    /// </summary>
    [Serializable]
    public class AdmWebUIExchangePropertiesSettingsRecipientType :
        IAdmWebUIExchangePropertiesSettingsRecipientType
    {
        private bool enabled;
        private ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType;
        private AdmWebUIExchangePropertiesSettings exchangePropertiesSettings;

        /// <summary>
        /// Parameterless constructor needed by XmlSerializer. It leaves enabled false, the
        /// recipient type at the enum's zero value and the settings field null.
        /// </summary>
        public AdmWebUIExchangePropertiesSettingsRecipientType()
        {
        }

        public AdmWebUIExchangePropertiesSettingsRecipientType(
            bool enabled,
            ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM recipientType,
            IAdmWebUIExchangePropertiesSettings exchangePropertiesSettings)
        {
            this.enabled = enabled;
            this.recipientType = recipientType;
            // The argument must be an AdmWebUIExchangePropertiesSettings or null; any other
            // implementation of the interface makes this cast throw InvalidCastException.
            this.exchangePropertiesSettings = (AdmWebUIExchangePropertiesSettings)exchangePropertiesSettings;
        }

        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Kept out of XML because the enum is written through RecipientTypeInternal as an integer.
        /// </summary>
        [XmlIgnore]
        public ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM RecipientType
        {
            get { return recipientType; }
            set { recipientType = value; }
        }

        [XmlIgnore]
        public IAdmWebUIExchangePropertiesSettings ExchangePropertiesSettings
        {
            // While the field is null, this returns a new object on each call without storing it.
            // The field, and so ExchangePropertiesSettingsInternal, stays null until a value is
            // assigned.
            get { return exchangePropertiesSettings ?? new AdmWebUIExchangePropertiesSettings(); }
            // Same cast as the constructor: only the concrete class or null is accepted.
            set { exchangePropertiesSettings = (AdmWebUIExchangePropertiesSettings)value; }
        }

        [XmlAttribute("recipientType")]
        public int RecipientTypeInternal
        {
            // Casts without a range check, so any integer in the XML loads into the enum even if
            // no named member has that value, and it is written back unchanged.
            get { return (int)RecipientType; }
            set { RecipientType = (ADM_WEBUI_EXCHPROPS_RECIPIENT_TYPE_ENUM)value; }
        }

        [XmlElement("exchangePropertiesSettings", Namespace = "http://vendor.example/settings")]
        public AdmWebUIExchangePropertiesSettings ExchangePropertiesSettingsInternal
        {
            // Returns the raw field, unlike ExchangePropertiesSettings, so XmlSerializer sees null
            // and leaves the element out. The setter stores null as given.
            get { return exchangePropertiesSettings; }
            set { exchangePropertiesSettings = value; }
        }
    }
}
