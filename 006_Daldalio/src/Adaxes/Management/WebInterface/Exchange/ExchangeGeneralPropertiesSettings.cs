/*
 * Holds which general Exchange properties are enabled, fourteen flags in all, and turns them into
 * a DTO filtered by recipient type. The stored flags cover every recipient type at once. For each
 * type, ToDto picks which flags pass through and forces the rest to false, so one stored set
 * serves users, groups, contacts and the others. FromDto goes the other way without any filtering
 * and copies all fourteen flags back. Alias, custom attributes and address-list hiding pass
 * through for every named type.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
    public class ExchangeGeneralPropertiesSettings
    {
        private bool aliasEnabled;
        private bool simpleDisplayNameEnabled;
        private bool hideFromExAddressListEnabled;
        private bool mailboxDatabaseEnabled;
        private bool expansionServerEnabled;
        private bool sendOofMsgToOriginatorEnabled;
        private bool sendDeliveryReportsEnabled;
        private bool mapiRichTextFormatEnabled;
        private bool archiveDatabaseEnabled;
        private bool customAttributesEnabled;
        private bool capacityEnabled;
        private bool addressBookPolicyEnabled;
        private bool linkedMasterAccountEnabled;
        private bool linkedMailboxEnabled;

        [XmlAttribute("aliasEnabled")]
        public bool AliasEnabled
        {
            get { return aliasEnabled; }
            set { aliasEnabled = value; }
        }

        [XmlAttribute("simpleDisplayNameEnabled")]
        public bool SimpleDisplayNameEnabled
        {
            get { return simpleDisplayNameEnabled; }
            set { simpleDisplayNameEnabled = value; }
        }

        [XmlAttribute("hideFromExAddressListEnabled")]
        public bool HideFromExAddressListEnabled
        {
            get { return hideFromExAddressListEnabled; }
            set { hideFromExAddressListEnabled = value; }
        }

        [XmlAttribute("mailboxDatabaseEnabled")]
        public bool MailboxDatabaseEnabled
        {
            get { return mailboxDatabaseEnabled; }
            set { mailboxDatabaseEnabled = value; }
        }

        [XmlAttribute("expansionServerEnabled")]
        public bool ExpansionServerEnabled
        {
            get { return expansionServerEnabled; }
            set { expansionServerEnabled = value; }
        }

        [XmlAttribute("sendOofMsgToOriginatorEnabled")]
        public bool SendOofMsgToOriginatorEnabled
        {
            get { return sendOofMsgToOriginatorEnabled; }
            set { sendOofMsgToOriginatorEnabled = value; }
        }

        [XmlAttribute("sendDeliveryReportsEnabled")]
        public bool SendDeliveryReportsEnabled
        {
            get { return sendDeliveryReportsEnabled; }
            set { sendDeliveryReportsEnabled = value; }
        }

        [XmlAttribute("mapiRichTextFormatEnabled")]
        public bool MapiRichTextFormatEnabled
        {
            get { return mapiRichTextFormatEnabled; }
            set { mapiRichTextFormatEnabled = value; }
        }

        [XmlAttribute("archiveDatabaseEnabled")]
        public bool ArchiveDatabaseEnabled
        {
            get { return archiveDatabaseEnabled; }
            set { archiveDatabaseEnabled = value; }
        }

        [XmlAttribute("customAttributesEnabled")]
        public bool CustomAttributesEnabled
        {
            get { return customAttributesEnabled; }
            set { customAttributesEnabled = value; }
        }

        [XmlAttribute("capacityEnabled")]
        public bool CapacityEnabled
        {
            get { return capacityEnabled; }
            set { capacityEnabled = value; }
        }

        [XmlAttribute("addressBookPolicyEnabled")]
        public bool AddressBookPolicyEnabled
        {
            get { return addressBookPolicyEnabled; }
            set { addressBookPolicyEnabled = value; }
        }

        /// <summary>
        /// With no XmlAttribute, XmlSerializer writes this property and LinkedMailboxEnabled as
        /// child elements named after the property, not as attributes like the other twelve flags.
        /// </summary>
        public bool LinkedMasterAccountEnabled
        {
            get { return linkedMasterAccountEnabled; }
            set { linkedMasterAccountEnabled = value; }
        }

        public bool LinkedMailboxEnabled
        {
            get { return linkedMailboxEnabled; }
            set { linkedMailboxEnabled = value; }
        }

        /// <summary>
        /// Each case builds a fresh DTO and leaves this object unchanged; every flag a case does
        /// not copy is set to false. Example: with CapacityEnabled true, ToDto(User) yields
        /// CapacityEnabled false, while ToDto(MailEnabledGroup) yields true.
        /// </summary>
        public ExchangeGeneralPropertiesSettingsDto ToDto(ExchangePropertiesRecipientType recipientType)
        {
            switch (recipientType)
            {
                // Users and linked mailboxes get alias, archive and mailbox database, custom
                // attributes, address-list hiding, simple display name and both linked-account
                // flags. Expansion server, rich text, delivery and out-of-office reports, capacity
                // and address book policy are forced off.
                case ExchangePropertiesRecipientType.User:
                case ExchangePropertiesRecipientType.LinkedMailbox:
                    return new ExchangeGeneralPropertiesSettingsDto
                    {
                        AliasEnabled = AliasEnabled,
                        ArchiveDatabaseEnabled = ArchiveDatabaseEnabled,
                        CustomAttributesEnabled = CustomAttributesEnabled,
                        ExpansionServerEnabled = false,
                        HideFromExAddressListEnabled = HideFromExAddressListEnabled,
                        MailboxDatabaseEnabled = MailboxDatabaseEnabled,
                        MapiRichTextFormatEnabled = false,
                        SendDeliveryReportsEnabled = false,
                        SendOofMsgToOriginatorEnabled = false,
                        SimpleDisplayNameEnabled = SimpleDisplayNameEnabled,
                        CapacityEnabled = false,
                        AddressBookPolicyEnabled = false,
                        LinkedMasterAccountEnabled = LinkedMasterAccountEnabled,
                        LinkedMailboxEnabled = LinkedMailboxEnabled
                    };
                // Same as the user case except that both linked-account flags are forced off, so a
                // stored LinkedMasterAccountEnabled of true still yields false here.
                case ExchangePropertiesRecipientType.MailEnabledUser:
                    return new ExchangeGeneralPropertiesSettingsDto
                    {
                        AliasEnabled = AliasEnabled,
                        ArchiveDatabaseEnabled = ArchiveDatabaseEnabled,
                        CustomAttributesEnabled = CustomAttributesEnabled,
                        ExpansionServerEnabled = false,
                        HideFromExAddressListEnabled = HideFromExAddressListEnabled,
                        MailboxDatabaseEnabled = MailboxDatabaseEnabled,
                        MapiRichTextFormatEnabled = false,
                        SendDeliveryReportsEnabled = false,
                        SendOofMsgToOriginatorEnabled = false,
                        SimpleDisplayNameEnabled = SimpleDisplayNameEnabled,
                        CapacityEnabled = false,
                        AddressBookPolicyEnabled = false,
                        LinkedMasterAccountEnabled = false,
                        LinkedMailboxEnabled = false
                    };
                // Both group types drop archive database, simple display name and the linked
                // flags. They pass mailbox database, plus capacity and address book policy, which
                // no other case passes through.
                case ExchangePropertiesRecipientType.MailEnabledGroup:
                case ExchangePropertiesRecipientType.MailUniversalDistributionGroup:
                    return new ExchangeGeneralPropertiesSettingsDto
                    {
                        AliasEnabled = AliasEnabled,
                        ArchiveDatabaseEnabled = false,
                        CustomAttributesEnabled = CustomAttributesEnabled,
                        ExpansionServerEnabled = false,
                        HideFromExAddressListEnabled = HideFromExAddressListEnabled,
                        MailboxDatabaseEnabled = MailboxDatabaseEnabled,
                        MapiRichTextFormatEnabled = false,
                        SendDeliveryReportsEnabled = false,
                        SendOofMsgToOriginatorEnabled = false,
                        SimpleDisplayNameEnabled = false,
                        CapacityEnabled = CapacityEnabled,
                        AddressBookPolicyEnabled = AddressBookPolicyEnabled,
                        LinkedMasterAccountEnabled = false,
                        LinkedMailboxEnabled = false
                    };
                // Contacts, organizational units and public folders pass only alias, custom
                // attributes, address-list hiding and MAPI rich text format. This is the only case
                // where MapiRichTextFormatEnabled passes through.
                case ExchangePropertiesRecipientType.MailEnabledContact:
                case ExchangePropertiesRecipientType.OrganizationalUnit:
                case ExchangePropertiesRecipientType.PublicFolder:
                    return new ExchangeGeneralPropertiesSettingsDto
                    {
                        AliasEnabled = AliasEnabled,
                        ArchiveDatabaseEnabled = false,
                        CustomAttributesEnabled = CustomAttributesEnabled,
                        ExpansionServerEnabled = false,
                        HideFromExAddressListEnabled = HideFromExAddressListEnabled,
                        MailboxDatabaseEnabled = false,
                        MapiRichTextFormatEnabled = MapiRichTextFormatEnabled,
                        SendDeliveryReportsEnabled = false,
                        SendOofMsgToOriginatorEnabled = false,
                        SimpleDisplayNameEnabled = false,
                        CapacityEnabled = false,
                        AddressBookPolicyEnabled = false,
                        LinkedMasterAccountEnabled = false,
                        LinkedMailboxEnabled = false
                    };
                // Dynamic distribution groups are the only type that passes expansion server and
                // the delivery-report and out-of-office flags. They also keep simple display name
                // but drop archive and mailbox database.
                case ExchangePropertiesRecipientType.DynamicDistributionGroup:
                    return new ExchangeGeneralPropertiesSettingsDto
                    {
                        AliasEnabled = AliasEnabled,
                        ArchiveDatabaseEnabled = false,
                        CustomAttributesEnabled = CustomAttributesEnabled,
                        ExpansionServerEnabled = ExpansionServerEnabled,
                        HideFromExAddressListEnabled = HideFromExAddressListEnabled,
                        MailboxDatabaseEnabled = false,
                        MapiRichTextFormatEnabled = false,
                        SendDeliveryReportsEnabled = SendDeliveryReportsEnabled,
                        SendOofMsgToOriginatorEnabled = SendOofMsgToOriginatorEnabled,
                        SimpleDisplayNameEnabled = SimpleDisplayNameEnabled,
                        CapacityEnabled = false,
                        AddressBookPolicyEnabled = false,
                        LinkedMasterAccountEnabled = false,
                        LinkedMailboxEnabled = false
                    };
                // Any other recipient type value gets a DTO from its parameterless constructor,
                // with none of the stored flags copied into it.
                default:
                    return new ExchangeGeneralPropertiesSettingsDto();
            }
        }

        /// <summary>
        /// dto must not be null. All fourteen flags are copied without regard to recipient type, so
        /// feeding back a DTO made by ToDto clears the flags that type forced off. For example,
        /// after ToDto(User), CapacityEnabled comes back false even if it was true before.
        /// </summary>
        public void FromDto(ExchangeGeneralPropertiesSettingsDto dto)
        {
            AliasEnabled = dto.AliasEnabled;
            SimpleDisplayNameEnabled = dto.SimpleDisplayNameEnabled;
            HideFromExAddressListEnabled = dto.HideFromExAddressListEnabled;
            MailboxDatabaseEnabled = dto.MailboxDatabaseEnabled;
            ExpansionServerEnabled = dto.ExpansionServerEnabled;
            SendOofMsgToOriginatorEnabled = dto.SendOofMsgToOriginatorEnabled;
            SendDeliveryReportsEnabled = dto.SendDeliveryReportsEnabled;
            MapiRichTextFormatEnabled = dto.MapiRichTextFormatEnabled;
            ArchiveDatabaseEnabled = dto.ArchiveDatabaseEnabled;
            CustomAttributesEnabled = dto.CustomAttributesEnabled;
            CapacityEnabled = dto.CapacityEnabled;
            AddressBookPolicyEnabled = dto.AddressBookPolicyEnabled;
            LinkedMasterAccountEnabled = dto.LinkedMasterAccountEnabled;
            LinkedMailboxEnabled = dto.LinkedMailboxEnabled;
        }
    }
}
