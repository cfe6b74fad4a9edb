/*
 * Gathers fifteen per-area Exchange settings parts into one aggregate, and also defines a fixed
 * record of mailbox-move options. The aggregate either builds every part itself or receives all of
 * them, none null, from Json.NET. Its part fields are readonly, so the part objects never change
 * after construction; only their contents can change. Merging, MakeReadOnly and the any-enabled
 * check each run over all fifteen parts in declaration order. A new part therefore has to be added
 * to the fields, both constructors, MergeWithCore, MakeReadOnly, isAtLeastOneSettingsEnabled and a
 * getter. MoveExchangeMailboxSettings stands apart: it is filled once by its constructor and only
 * read afterwards.
 */
using System;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;

namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange
{
    [Serializable]
    public class ExchangePropertiesSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Each readonly part field below is assigned exactly once, in one of the two constructors.
        /// Once construction finishes, none of them is null, so the other members call into them
        /// without checking.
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
        /// Creates a fresh, separate instance of every part through the part's own parameterless
        /// constructor. It passes false to the base constructor, where the JSON constructor passes
        /// true.
        /// </summary>
        public ExchangePropertiesSettings()
            : base(false)
        {
            this.general = new ExchangeGeneralPropertiesSettings();
            this.mailboxUsage = new ExchangeMailboxUsageSettings();
            this.emailAddresses = new ExchangeEmailAddressesSettings();
            this.mailboxFeatures = new ExchangeMailboxFeaturesSettings();
            this.mailFlow = new ExchangeMailFlowSettings();
            this.messageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettings();
            this.messageApproval = new ExchangeMessageApprovalSettings();
            this.calendar = new ExchangeCalendarSettings();
            this.mailTip = new ExchangeMailTipSettings();
            this.delegation = new ExchangeDelegationSettings();
            this.automaticReplies = new ExchangeAutomaticRepliesSettings();
            this.bookingDelegates = new ExchangeBookingDelegatesSettings();
            this.bookingPolicies = new ExchangeBookingPoliciesSettings();
            this.calendarPermissions = new ExchangeCalendarPermissionsSettings();
            this.members = new ExchangeMembersSettings();
        }

        /// <summary>
        /// Json.NET calls this constructor when deserializing. It fills each parameter from the
        /// JSON property with the same name, ignoring case, so renaming a parameter changes which
        /// JSON key feeds it. A section absent from the JSON arrives as null and is rejected by the
        /// checks below.
        /// </summary>
        [JsonConstructor]
        public ExchangePropertiesSettings(
            ExchangeGeneralPropertiesSettings general,
            ExchangeMailboxUsageSettings mailboxUsage,
            ExchangeEmailAddressesSettings emailAddresses,
            ExchangeMailboxFeaturesSettings mailboxFeatures,
            ExchangeMailFlowSettings mailFlow,
            ExchangeMessageDeliveryRestrictionsSettings messageDeliveryRestrictions,
            ExchangeMessageApprovalSettings messageApproval,
            ExchangeCalendarSettings calendar,
            ExchangeMailTipSettings mailTip,
            ExchangeDelegationSettings delegation,
            ExchangeAutomaticRepliesSettings automaticReplies,
            ExchangeBookingDelegatesSettings bookingDelegates,
            ExchangeBookingPoliciesSettings bookingPolicies,
            ExchangeCalendarPermissionsSettings calendarPermissions,
            ExchangeMembersSettings members
        )
            : base(true)
        {
            // Every argument is checked before any field is assigned, in parameter order. The
            // exception names the first null one: if both calendar and members are null, it
            // reports calendar.
            if (general == null)
            {
                throw new ArgumentNullException("general");
            }

            if (mailboxUsage == null)
            {
                throw new ArgumentNullException("mailboxUsage");
            }

            if (emailAddresses == null)
            {
                throw new ArgumentNullException("emailAddresses");
            }

            if (mailboxFeatures == null)
            {
                throw new ArgumentNullException("mailboxFeatures");
            }

            if (mailFlow == null)
            {
                throw new ArgumentNullException("mailFlow");
            }

            if (messageDeliveryRestrictions == null)
            {
                throw new ArgumentNullException("messageDeliveryRestrictions");
            }

            if (messageApproval == null)
            {
                throw new ArgumentNullException("messageApproval");
            }

            if (calendar == null)
            {
                throw new ArgumentNullException("calendar");
            }

            if (mailTip == null)
            {
                throw new ArgumentNullException("mailTip");
            }

            if (delegation == null)
            {
                throw new ArgumentNullException("delegation");
            }

            if (automaticReplies == null)
            {
                throw new ArgumentNullException("automaticReplies");
            }

            if (bookingDelegates == null)
            {
                throw new ArgumentNullException("bookingDelegates");
            }

            if (bookingPolicies == null)
            {
                throw new ArgumentNullException("bookingPolicies");
            }

            if (calendarPermissions == null)
            {
                throw new ArgumentNullException("calendarPermissions");
            }

            if (members == null)
            {
                throw new ArgumentNullException("members");
            }

            // Parts are stored by reference, so a later merge into this aggregate changes the very
            // objects the caller passed in.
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
        /// Merges another aggregate into this one, part by part. Each part of this instance
        /// receives the matching part of the other through that part's MergeWith.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // This is a direct cast, so a container of any other type throws InvalidCastException
            // here, before any part is touched.
            ExchangePropertiesSettings targetInstance = (ExchangePropertiesSettings)instance;

            // Parts are merged one after another in declaration order. If one merge throws, the
            // parts before it stay merged and the parts after it are left as they were.
            this.general.MergeWith(targetInstance.General);
            this.mailboxUsage.MergeWith(targetInstance.MailboxUsage);
            this.emailAddresses.MergeWith(targetInstance.EmailAddresses);
            this.mailboxFeatures.MergeWith(targetInstance.MailboxFeatures);
            this.mailFlow.MergeWith(targetInstance.MailFlow);
            this.messageDeliveryRestrictions.MergeWith(targetInstance.MessageDeliveryRestrictions);
            this.messageApproval.MergeWith(targetInstance.MessageApproval);
            this.calendar.MergeWith(targetInstance.Calendar);
            this.mailTip.MergeWith(targetInstance.MailTip);
            this.delegation.MergeWith(targetInstance.Delegation);
            this.automaticReplies.MergeWith(targetInstance.AutomaticReplies);
            this.bookingDelegates.MergeWith(targetInstance.BookingDelegates);
            this.bookingPolicies.MergeWith(targetInstance.BookingPolicies);
            this.calendarPermissions.MergeWith(targetInstance.CalendarPermissions);
            // This line reads the other instance's field directly rather than its Members getter;
            // both return the same object.
            this.members.MergeWith(targetInstance.members);
        }

        /// <summary>
        /// Calls MakeReadOnly on each of the fifteen parts and only then on the base. If any part's
        /// call throws, the base call is never reached.
        /// </summary>
        public override void MakeReadOnly()
        {
            this.general.MakeReadOnly();
            this.mailboxUsage.MakeReadOnly();
            this.emailAddresses.MakeReadOnly();
            this.mailboxFeatures.MakeReadOnly();
            this.mailFlow.MakeReadOnly();
            this.messageDeliveryRestrictions.MakeReadOnly();
            this.messageApproval.MakeReadOnly();
            this.calendar.MakeReadOnly();
            this.mailTip.MakeReadOnly();
            this.delegation.MakeReadOnly();
            this.automaticReplies.MakeReadOnly();
            this.bookingDelegates.MakeReadOnly();
            this.bookingPolicies.MakeReadOnly();
            this.calendarPermissions.MakeReadOnly();
            this.members.MakeReadOnly();

            base.MakeReadOnly();
        }

        /// <summary>
        /// The || chain stops at the first part that returns true; when General reports true, no
        /// other part is asked. The result is false only when all fifteen parts return false. The
        /// base implementation is not consulted.
        /// </summary>
        public override bool isAtLeastOneSettingsEnabled()
        {
            return this.general.isAtLeastOneSettingsEnabled() ||
                this.mailboxUsage.isAtLeastOneSettingsEnabled() ||
                this.emailAddresses.isAtLeastOneSettingsEnabled() ||
                this.mailboxFeatures.isAtLeastOneSettingsEnabled() ||
                this.mailFlow.isAtLeastOneSettingsEnabled() ||
                this.messageDeliveryRestrictions.isAtLeastOneSettingsEnabled() ||
                this.messageApproval.isAtLeastOneSettingsEnabled() ||
                this.calendar.isAtLeastOneSettingsEnabled() ||
                this.mailTip.isAtLeastOneSettingsEnabled() ||
                this.delegation.isAtLeastOneSettingsEnabled() ||
                this.automaticReplies.isAtLeastOneSettingsEnabled() ||
                this.bookingDelegates.isAtLeastOneSettingsEnabled() ||
                this.bookingPolicies.isAtLeastOneSettingsEnabled() ||
                this.calendarPermissions.isAtLeastOneSettingsEnabled() ||
                this.members.isAtLeastOneSettingsEnabled();
        }

        /// <summary>
        /// These getters return the live part objects, not copies. A merge run on a returned part
        /// therefore changes this aggregate's state as well.
        /// </summary>
        public ExchangeGeneralPropertiesSettings General
        {
            get
            {
                return this.general;
            }
        }

        public ExchangeMailboxUsageSettings MailboxUsage
        {
            get
            {
                return this.mailboxUsage;
            }
        }

        public ExchangeEmailAddressesSettings EmailAddresses
        {
            get
            {
                return this.emailAddresses;
            }
        }

        public ExchangeMailboxFeaturesSettings MailboxFeatures
        {
            get
            {
                return this.mailboxFeatures;
            }
        }

        public ExchangeMailFlowSettings MailFlow
        {
            get
            {
                return this.mailFlow;
            }
        }

        public ExchangeMessageDeliveryRestrictionsSettings MessageDeliveryRestrictions
        {
            get
            {
                return this.messageDeliveryRestrictions;
            }
        }

        public ExchangeMessageApprovalSettings MessageApproval
        {
            get
            {
                return this.messageApproval;
            }
        }

        public ExchangeCalendarSettings Calendar
        {
            get
            {
                return this.calendar;
            }
        }

        public ExchangeMailTipSettings MailTip
        {
            get
            {
                return this.mailTip;
            }
        }

        public ExchangeDelegationSettings Delegation
        {
            get
            {
                return this.delegation;
            }
        }

        public ExchangeAutomaticRepliesSettings AutomaticReplies
        {
            get
            {
                return this.automaticReplies;
            }
        }

        public ExchangeBookingDelegatesSettings BookingDelegates
        {
            get
            {
                return this.bookingDelegates;
            }
        }

        public ExchangeBookingPoliciesSettings BookingPolicies
        {
            get
            {
                return this.bookingPolicies;
            }
        }

        public ExchangeCalendarPermissionsSettings CalendarPermissions
        {
            get
            {
                return this.calendarPermissions;
            }
        }

        public ExchangeMembersSettings Members
        {
            get
            {
                return this.members;
            }
        }
    }

    /// <summary>
    /// Fixed set of mailbox-move options in which each value has a matching Hidden flag. All values
    /// are set by the constructor and exposed through getters only. The class does not derive from
    /// the settings container, so it takes no part in merging or read-only handling.
    /// </summary>
    [Serializable]
    public class MoveExchangeMailboxSettings
    {
        /// <summary>
        /// Each Hidden field below belongs to the value field declared just before it.
        /// </summary>
        private readonly ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM moveMailboxMode;
        private readonly bool moveMailboxModeHidden;
        private readonly string targetMailboxDBId;
        private readonly bool targetMailboxDBHidden;
        private readonly string targetArchiveDBId;
        private readonly bool targetArchiveDBHidden;
        private readonly int badItemLimit;
        private readonly bool badItemLimitHidden;
        private readonly int largeItemLimit;
        private readonly bool largeItemLimitHidden;

        /// <summary>
        /// The parameter order differs from the field order. The archive database id comes before
        /// the mailbox database id, and each limit's Hidden flag comes before the limit itself. For
        /// example, (mode, false, "A", false, "M", false, ...) sets TargetArchiveDBId to "A" and
        /// TargetMailboxDBId to "M". Values are stored as given: the ids are not checked for null
        /// and the limits have no range check.
        /// </summary>
        public MoveExchangeMailboxSettings(ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM moveMailboxMode, bool moveMailboxModeHidden, string targetArchiveDBId, bool targetArchiveDBHidden, string targetMailboxDBId, bool targetMailboxDBHidden, bool badItemLimitHidden, int badItemLimit, bool largeItemLimitHidden, int largeItemLimit)
        {
            this.badItemLimit = badItemLimit;
            this.badItemLimitHidden = badItemLimitHidden;
            this.largeItemLimit = largeItemLimit;
            this.largeItemLimitHidden = largeItemLimitHidden;
            this.moveMailboxMode = moveMailboxMode;
            this.moveMailboxModeHidden = moveMailboxModeHidden;
            this.targetArchiveDBHidden = targetArchiveDBHidden;
            this.targetArchiveDBId = targetArchiveDBId;
            this.targetMailboxDBHidden = targetMailboxDBHidden;
            this.targetMailboxDBId = targetMailboxDBId;
        }

        public ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM MoveMailboxMode
        {
            get
            {
                return this.moveMailboxMode;
            }
        }

        public bool MoveMailboxModeHidden
        {
            get
            {
                return this.moveMailboxModeHidden;
            }
        }

        public string TargetMailboxDBId
        {
            get
            {
                return this.targetMailboxDBId;
            }
        }

        public bool TargetMailboxDBHidden
        {
            get
            {
                return this.targetMailboxDBHidden;
            }
        }

        public string TargetArchiveDBId
        {
            get
            {
                return this.targetArchiveDBId;
            }
        }

        public bool TargetArchiveDBHidden
        {
            get
            {
                return this.targetArchiveDBHidden;
            }
        }

        public int BadItemLimit
        {
            get
            {
                return this.badItemLimit;
            }
        }

        public bool BadItemLimitHidden
        {
            get
            {
                return this.badItemLimitHidden;
            }
        }

        public int LargeItemLimit
        {
            get
            {
                return this.largeItemLimit;
            }
        }

        public bool LargeItemLimitHidden
        {
            get
            {
                return this.largeItemLimitHidden;
            }
        }
    }
}
