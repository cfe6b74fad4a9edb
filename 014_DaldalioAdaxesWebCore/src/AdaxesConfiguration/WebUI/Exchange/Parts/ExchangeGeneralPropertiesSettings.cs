/*
 * Holds on/off flags for the general Exchange properties, one bool per property. Each flag is
 * stored in the base container under a string key rather than in a field of its own. Instances
 * come either from the parameterless constructor, which passes false to the base and sets no flag,
 * or from JSON through the annotated constructor, which passes true and sets every flag.
 * MergeWithCore folds another instance into this one by OR-ing every flag, so a flag enabled on
 * either side stays enabled. All setters are private, so flags change only during construction and
 * merging.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    public class ExchangeGeneralPropertiesSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// These are the keys under which GetSettings and SetSettings keep each flag. They equal
        /// the JSON constructor parameter names, and renaming one changes which stored entry its
        /// property reads.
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

        /// <summary>
        /// Passes false to the base and assigns no flag itself.
        /// </summary>
        public ExchangeGeneralPropertiesSettings() : base(false)
        {
        }

        /// <summary>
        /// Newtonsoft.Json uses this constructor when deserializing and matches JSON property names
        /// to parameter names without regard to case. A flag missing from the JSON arrives as
        /// false. The parameter order differs from the order of the key constants, so binding is by
        /// name, not position.
        /// </summary>
        [JsonConstructor]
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
            bool linkedMailboxEnabled) : base(true)
        {
            // Assigns through the private setters, so each value goes into the base key store
            // rather than into a field.
            AliasEnabled = aliasEnabled;
            ArchiveDatabaseEnabled = archiveDatabaseEnabled;
            CustomAttributesEnabled = customAttributesEnabled;
            ExpansionServerEnabled = expansionServerEnabled;
            HideFromExAddressListEnabled = hideFromExAddressListEnabled;
            MailboxDatabaseEnabled = mailboxDatabaseEnabled;
            MapiRichTextFormatEnabled = mapiRichTextFormatEnabled;
            SendDeliveryReportsEnabled = sendDeliveryReportsEnabled;
            SendOofMsgToOriginatorEnabled = sendOofMsgToOriginatorEnabled;
            SimpleDisplayNameEnabled = simpleDisplayNameEnabled;
            CapacityEnabled = capacityEnabled;
            AddressBookPolicyEnabled = addressBookPolicyEnabled;
            LinkedMasterAccountEnabled = linkedMasterAccountEnabled;
            LinkedMailboxEnabled = linkedMailboxEnabled;
        }

        /// <summary>
        /// Performs a union merge in which each flag becomes this OR other. For example,
        /// AliasEnabled false here and true in instance gives true. A flag that is true here stays
        /// true whatever instance holds, so merging never turns a flag off.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                // A null instance is rejected before the cast.
                throw new ArgumentNullException("instance");
            }

            // An instance of another container subclass throws InvalidCastException here, before
            // any flag changes.
            var i = (ExchangeGeneralPropertiesSettings)instance;
            // Each compound assignment reads through GetSettings and writes back through the
            // private setter, so the result lands in the base key store.
            AliasEnabled |= i.AliasEnabled;
            ArchiveDatabaseEnabled |= i.ArchiveDatabaseEnabled;
            CustomAttributesEnabled |= i.CustomAttributesEnabled;
            ExpansionServerEnabled |= i.ExpansionServerEnabled;
            HideFromExAddressListEnabled |= i.HideFromExAddressListEnabled;
            MailboxDatabaseEnabled |= i.MailboxDatabaseEnabled;
            MapiRichTextFormatEnabled |= i.MapiRichTextFormatEnabled;
            SendDeliveryReportsEnabled |= i.SendDeliveryReportsEnabled;
            SendOofMsgToOriginatorEnabled |= i.SendOofMsgToOriginatorEnabled;
            SimpleDisplayNameEnabled |= i.SimpleDisplayNameEnabled;
            CapacityEnabled |= i.CapacityEnabled;
            AddressBookPolicyEnabled |= i.AddressBookPolicyEnabled;
            LinkedMasterAccountEnabled |= i.LinkedMasterAccountEnabled;
            LinkedMailboxEnabled |= i.LinkedMailboxEnabled;
        }

        /// <summary>
        /// Each property reads and writes its flag through GetSettings/SetSettings with its own key
        /// constant. The private setter limits writes to the constructor and MergeWithCore.
        /// </summary>
        public bool AliasEnabled
        {
            get { return GetSettings(aliasEnabledKey); }
            private set { SetSettings(aliasEnabledKey, value); }
        }

        public bool SimpleDisplayNameEnabled
        {
            get { return GetSettings(simpleDisplayNameEnabledKey); }
            private set { SetSettings(simpleDisplayNameEnabledKey, value); }
        }

        public bool HideFromExAddressListEnabled
        {
            get { return GetSettings(hideFromExAddressListEnabledKey); }
            private set { SetSettings(hideFromExAddressListEnabledKey, value); }
        }

        public bool MailboxDatabaseEnabled
        {
            get { return GetSettings(mailboxDatabaseEnabledKey); }
            private set { SetSettings(mailboxDatabaseEnabledKey, value); }
        }

        public bool ExpansionServerEnabled
        {
            get { return GetSettings(expansionServerEnabledKey); }
            private set { SetSettings(expansionServerEnabledKey, value); }
        }

        public bool SendOofMsgToOriginatorEnabled
        {
            get { return GetSettings(sendOofMsgToOriginatorEnabledKey); }
            private set { SetSettings(sendOofMsgToOriginatorEnabledKey, value); }
        }

        public bool SendDeliveryReportsEnabled
        {
            get { return GetSettings(sendDeliveryReportsEnabledKey); }
            private set { SetSettings(sendDeliveryReportsEnabledKey, value); }
        }

        public bool MapiRichTextFormatEnabled
        {
            get { return GetSettings(mapiRichTextFormatEnabledKey); }
            private set { SetSettings(mapiRichTextFormatEnabledKey, value); }
        }

        public bool ArchiveDatabaseEnabled
        {
            get { return GetSettings(archiveDatabaseEnabledKey); }
            private set { SetSettings(archiveDatabaseEnabledKey, value); }
        }

        public bool CustomAttributesEnabled
        {
            get { return GetSettings(customAttributesEnabledKey); }
            private set { SetSettings(customAttributesEnabledKey, value); }
        }

        public bool CapacityEnabled
        {
            get { return GetSettings(capacityEnabledKey); }
            private set { SetSettings(capacityEnabledKey, value); }
        }

        public bool AddressBookPolicyEnabled
        {
            get { return GetSettings(addressBookPolicyEnabledKey); }
            private set { SetSettings(addressBookPolicyEnabledKey, value); }
        }

        public bool LinkedMasterAccountEnabled
        {
            get { return GetSettings(linkedMasterAccountEnabledKey); }
            private set { SetSettings(linkedMasterAccountEnabledKey, value); }
        }

        public bool LinkedMailboxEnabled
        {
            get { return GetSettings(linkedMailboxEnabledKey); }
            private set { SetSettings(linkedMailboxEnabledKey, value); }
        }
    }
}
