/*
 * Holds fourteen on/off flags for general mailbox properties in the inherited key-based store,
 * with no nested containers. An instance comes either from the parameterless constructor, which
 * leaves the store as the base class sets it up, or from the Newtonsoft constructor, which takes
 * every flag by parameter name. MergeWithCore folds another instance into this one by ORing each
 * pair of flags, so a flag in the result is on whenever either side had it on. Anyone can read the
 * flags, but only code inside the class can write them.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    using System;

    [Serializable]
    public class ExchangeGeneralPropertiesSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Keys into the base store; each is used by exactly one property's getter and setter. Each
        /// is spelled like the matching JSON constructor parameter, and renaming one changes which
        /// stored entry the property reads.
        /// </summary>
        private const string aliasEnabledKey = "aliasEnabled";
        private const string simpleDisplayNameEnabledKey = "simpleDisplayNameEnabled";
        private const string hideFromExAddressListEnabledKey = "hideFromExAddressListEnabled";
        private const string mailboxDatabaseEnabledKey = "mailboxDatabaseEnabled";
        private const string expansionServerEnabledKey = "expansionServerEnabled";
        private const string sendOofMsgToOriginatorEnabledKey = "sendOofMsgToOriginatorEnabled";
        private const string sendDeliveryReportsEnabledKey = "sendDeliveryReportsEnabled";
        private const string mapiRichTextFormatEnabledKey = "mapiRichTextFormatEnabled";
        private const string archiveDatabaseEnabledKey = "archiveDatabaseEnabled";
        private const string customAttributesEnabledKey = "customAttributesEnabled";
        private const string capacityEnabledKey = "capacityEnabled";
        private const string addressBookPolicyEnabledKey = "addressBookPolicyEnabled";
        private const string linkedMasterAccountEnabledKey = "linkedMasterAccountEnabled";
        private const string linkedMailboxEnabledKey = "linkedMailboxEnabled";

        public ExchangeGeneralPropertiesSettings()
            : base(false)
        {
        }

        /// <summary>
        /// The first ten parameters are in alphabetical order, then the last four follow.
        /// Newtonsoft binds by name, so the field order in the JSON does not matter. Code that
        /// calls this constructor directly must follow this order.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ExchangeGeneralPropertiesSettings(
            bool aliasEnabled,
            bool archiveDatabaseEnabled,
            bool customAttributesEnabled,
            bool expansionServerEnabled,
            bool hideFromExAddressListEnabled,
            bool mailboxDatabaseEnabled,
            bool mapiRichTextFormatEnabled,
            bool sendDeliveryReportsEnabled,
            bool sendOofMsgToOriginatorEnabled,
            bool simpleDisplayNameEnabled,
            bool capacityEnabled,
            bool addressBookPolicyEnabled,
            bool linkedMasterAccountEnabled,
            bool linkedMailboxEnabled)
            : base(true)
        {
            // Every flag goes through its private setter, so each value is in the base store under
            // its key before construction ends.
            this.AliasEnabled = aliasEnabled;
            this.ArchiveDatabaseEnabled = archiveDatabaseEnabled;
            this.CustomAttributesEnabled = customAttributesEnabled;
            this.ExpansionServerEnabled = expansionServerEnabled;
            this.HideFromExAddressListEnabled = hideFromExAddressListEnabled;
            this.MailboxDatabaseEnabled = mailboxDatabaseEnabled;
            this.MapiRichTextFormatEnabled = mapiRichTextFormatEnabled;
            this.SendDeliveryReportsEnabled = sendDeliveryReportsEnabled;
            this.SendOofMsgToOriginatorEnabled = sendOofMsgToOriginatorEnabled;
            this.SimpleDisplayNameEnabled = simpleDisplayNameEnabled;
            this.CapacityEnabled = capacityEnabled;
            this.AddressBookPolicyEnabled = addressBookPolicyEnabled;
            this.LinkedMasterAccountEnabled = linkedMasterAccountEnabled;
            this.LinkedMailboxEnabled = linkedMailboxEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            // Null is rejected up front; a non-null argument of another container type fails at
            // the cast below with InvalidCastException.
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeGeneralPropertiesSettings castedInstance = (ExchangeGeneralPropertiesSettings)instance;

            // Bool | evaluates both sides. For example, AliasEnabled true here and false in the
            // other instance stays true, and false on both sides stays false.
            AliasEnabled = AliasEnabled | castedInstance.AliasEnabled;
            ArchiveDatabaseEnabled = ArchiveDatabaseEnabled | castedInstance.ArchiveDatabaseEnabled;
            CustomAttributesEnabled = CustomAttributesEnabled | castedInstance.CustomAttributesEnabled;
            ExpansionServerEnabled = ExpansionServerEnabled | castedInstance.ExpansionServerEnabled;
            HideFromExAddressListEnabled = HideFromExAddressListEnabled | castedInstance.HideFromExAddressListEnabled;
            MailboxDatabaseEnabled = MailboxDatabaseEnabled | castedInstance.MailboxDatabaseEnabled;
            MapiRichTextFormatEnabled = MapiRichTextFormatEnabled | castedInstance.MapiRichTextFormatEnabled;
            SendDeliveryReportsEnabled = SendDeliveryReportsEnabled | castedInstance.SendDeliveryReportsEnabled;
            SendOofMsgToOriginatorEnabled = SendOofMsgToOriginatorEnabled | castedInstance.SendOofMsgToOriginatorEnabled;
            SimpleDisplayNameEnabled = SimpleDisplayNameEnabled | castedInstance.SimpleDisplayNameEnabled;
            CapacityEnabled = CapacityEnabled | castedInstance.CapacityEnabled;
            AddressBookPolicyEnabled = AddressBookPolicyEnabled | castedInstance.AddressBookPolicyEnabled;
            LinkedMasterAccountEnabled = LinkedMasterAccountEnabled | castedInstance.LinkedMasterAccountEnabled;
            LinkedMailboxEnabled = LinkedMailboxEnabled | castedInstance.LinkedMailboxEnabled;
        }

        /// <summary>
        /// Reads and writes the aliasEnabled entry of the base store; the setter is private, so
        /// outside code can only read it.
        /// </summary>
        public bool AliasEnabled
        {
            get
            {
                return GetSettings(aliasEnabledKey);
            }

            private set
            {
                SetSettings(aliasEnabledKey, value);
            }
        }

        /// <summary>
        /// Backed by simpleDisplayNameEnabled; set only by the JSON constructor and MergeWithCore.
        /// </summary>
        public bool SimpleDisplayNameEnabled
        {
            get
            {
                return GetSettings(simpleDisplayNameEnabledKey);
            }

            private set
            {
                SetSettings(simpleDisplayNameEnabledKey, value);
            }
        }

        /// <summary>
        /// Backed by the hideFromExAddressListEnabled key; after a merge it is true if either
        /// instance had it.
        /// </summary>
        public bool HideFromExAddressListEnabled
        {
            get
            {
                return GetSettings(hideFromExAddressListEnabledKey);
            }

            private set
            {
                SetSettings(hideFromExAddressListEnabledKey, value);
            }
        }

        /// <summary>
        /// Backed by mailboxDatabaseEnabled, separate from ArchiveDatabaseEnabled, which has its
        /// own key.
        /// </summary>
        public bool MailboxDatabaseEnabled
        {
            get
            {
                return GetSettings(mailboxDatabaseEnabledKey);
            }

            private set
            {
                SetSettings(mailboxDatabaseEnabledKey, value);
            }
        }

        /// <summary>
        /// Backed by expansionServerEnabled. What GetSettings returns for a key that was never set
        /// is up to the base class.
        /// </summary>
        public bool ExpansionServerEnabled
        {
            get
            {
                return GetSettings(expansionServerEnabledKey);
            }

            private set
            {
                SetSettings(expansionServerEnabledKey, value);
            }
        }

        /// <summary>
        /// Backed by sendOofMsgToOriginatorEnabled, a key distinct from sendDeliveryReportsEnabled
        /// below.
        /// </summary>
        public bool SendOofMsgToOriginatorEnabled
        {
            get
            {
                return GetSettings(sendOofMsgToOriginatorEnabledKey);
            }

            private set
            {
                SetSettings(sendOofMsgToOriginatorEnabledKey, value);
            }
        }

        public bool SendDeliveryReportsEnabled
        {
            get
            {
                return GetSettings(sendDeliveryReportsEnabledKey);
            }

            private set
            {
                SetSettings(sendDeliveryReportsEnabledKey, value);
            }
        }

        /// <summary>
        /// Backed by mapiRichTextFormatEnabled; callers can only read it, as with every flag here.
        /// </summary>
        public bool MapiRichTextFormatEnabled
        {
            get
            {
                return GetSettings(mapiRichTextFormatEnabledKey);
            }

            private set
            {
                SetSettings(mapiRichTextFormatEnabledKey, value);
            }
        }

        /// <summary>
        /// Backed by archiveDatabaseEnabled; the JSON constructor sets it right after AliasEnabled,
        /// following the parameter order.
        /// </summary>
        public bool ArchiveDatabaseEnabled
        {
            get
            {
                return GetSettings(archiveDatabaseEnabledKey);
            }

            private set
            {
                SetSettings(archiveDatabaseEnabledKey, value);
            }
        }

        public bool CustomAttributesEnabled
        {
            get
            {
                return GetSettings(customAttributesEnabledKey);
            }

            private set
            {
                SetSettings(customAttributesEnabledKey, value);
            }
        }

        /// <summary>
        /// Backed by capacityEnabled. This property and the three after it come last in the JSON
        /// constructor's parameter list.
        /// </summary>
        public bool CapacityEnabled
        {
            get
            {
                return GetSettings(capacityEnabledKey);
            }

            private set
            {
                SetSettings(capacityEnabledKey, value);
            }
        }

        /// <summary>
        /// Backed by addressBookPolicyEnabled and merged with OR like the rest.
        /// </summary>
        public bool AddressBookPolicyEnabled
        {
            get
            {
                return GetSettings(addressBookPolicyEnabledKey);
            }

            private set
            {
                SetSettings(addressBookPolicyEnabledKey, value);
            }
        }

        /// <summary>
        /// Backed by linkedMasterAccountEnabled, independent of LinkedMailboxEnabled; merging one
        /// does not affect the other.
        /// </summary>
        public bool LinkedMasterAccountEnabled
        {
            get
            {
                return GetSettings(linkedMasterAccountEnabledKey);
            }

            private set
            {
                SetSettings(linkedMasterAccountEnabledKey, value);
            }
        }

        /// <summary>
        /// Backed by linkedMailboxEnabled, the last key and the last parameter of the JSON
        /// constructor.
        /// </summary>
        public bool LinkedMailboxEnabled
        {
            get
            {
                return GetSettings(linkedMailboxEnabledKey);
            }

            private set
            {
                SetSettings(linkedMailboxEnabledKey, value);
            }
        }
    }
}
