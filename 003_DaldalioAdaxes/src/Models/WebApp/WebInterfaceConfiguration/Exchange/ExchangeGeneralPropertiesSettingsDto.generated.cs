/*
 * Exposes fourteen general-property flags for Exchange objects, each kept in the base container
 * under its camel-case key through GetSettings and SetSettings. MergeWithCore takes another
 * instance of the same type and ORs each flag into this one. The result is the union of what
 * either side enabled; no flag is ever turned off by a merge.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeGeneralPropertiesSettingsDto : ExchangePropertiesSettingsContainer {
        /// <summary>
        /// All properties here share one pattern: the key equals the property name with a lowercase
        /// first letter, and getter and setter must use the identical string.
        /// </summary>
        public bool AliasEnabled {
            get
            {
                return GetSettings("aliasEnabled");
            }
            set
            {
                SetSettings("aliasEnabled", value);
            }
        }
        public bool SimpleDisplayNameEnabled {
            get
            {
                return GetSettings("simpleDisplayNameEnabled");
            }
            set
            {
                SetSettings("simpleDisplayNameEnabled", value);
            }
        }
        public bool HideFromExAddressListEnabled {
            get
            {
                return GetSettings("hideFromExAddressListEnabled");
            }
            set
            {
                SetSettings("hideFromExAddressListEnabled", value);
            }
        }
        public bool MailboxDatabaseEnabled {
            get
            {
                return GetSettings("mailboxDatabaseEnabled");
            }
            set
            {
                SetSettings("mailboxDatabaseEnabled", value);
            }
        }
        public bool ExpansionServerEnabled {
            get
            {
                return GetSettings("expansionServerEnabled");
            }
            set
            {
                SetSettings("expansionServerEnabled", value);
            }
        }
        public bool SendOofMsgToOriginatorEnabled {
            get
            {
                return GetSettings("sendOofMsgToOriginatorEnabled");
            }
            set
            {
                SetSettings("sendOofMsgToOriginatorEnabled", value);
            }
        }
        public bool SendDeliveryReportsEnabled {
            get
            {
                return GetSettings("sendDeliveryReportsEnabled");
            }
            set
            {
                SetSettings("sendDeliveryReportsEnabled", value);
            }
        }
        public bool MapiRichTextFormatEnabled {
            get
            {
                return GetSettings("mapiRichTextFormatEnabled");
            }
            set
            {
                SetSettings("mapiRichTextFormatEnabled", value);
            }
        }
        public bool ArchiveDatabaseEnabled {
            get
            {
                return GetSettings("archiveDatabaseEnabled");
            }
            set
            {
                SetSettings("archiveDatabaseEnabled", value);
            }
        }
        public bool CustomAttributesEnabled {
            get
            {
                return GetSettings("customAttributesEnabled");
            }
            set
            {
                SetSettings("customAttributesEnabled", value);
            }
        }
        public bool CapacityEnabled {
            get
            {
                return GetSettings("capacityEnabled");
            }
            set
            {
                SetSettings("capacityEnabled", value);
            }
        }
        public bool AddressBookPolicyEnabled {
            get
            {
                return GetSettings("addressBookPolicyEnabled");
            }
            set
            {
                SetSettings("addressBookPolicyEnabled", value);
            }
        }
        public bool LinkedMasterAccountEnabled {
            get
            {
                return GetSettings("linkedMasterAccountEnabled");
            }
            set
            {
                SetSettings("linkedMasterAccountEnabled", value);
            }
        }
        public bool LinkedMailboxEnabled {
            get
            {
                return GetSettings("linkedMailboxEnabled");
            }
            set
            {
                SetSettings("linkedMailboxEnabled", value);
            }
        }
        /// <summary>
        /// Called with another instance of this exact type; it mutates this object in place and
        /// leaves the argument unchanged.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            // Null would pass the cast below as null and then fail on the first property read, so
            // it is rejected here with the argument's name.
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            // A container of any other subtype makes this cast throw InvalidCastException.
            ExchangeGeneralPropertiesSettingsDto dtoInstance = (ExchangeGeneralPropertiesSettingsDto)instance;
            // Example: alias off here and on there ends on; capacity on here and off there stays
            // on; both off stays off.
            AliasEnabled |= dtoInstance.AliasEnabled;
            ArchiveDatabaseEnabled |= dtoInstance.ArchiveDatabaseEnabled;
            CustomAttributesEnabled |= dtoInstance.CustomAttributesEnabled;
            // The lines follow no fixed order relative to the property declarations; each flag is
            // handled on its own, so reordering them changes nothing.
            ExpansionServerEnabled |= dtoInstance.ExpansionServerEnabled;
            HideFromExAddressListEnabled |= dtoInstance.HideFromExAddressListEnabled;
            MailboxDatabaseEnabled |= dtoInstance.MailboxDatabaseEnabled;
            MapiRichTextFormatEnabled |= dtoInstance.MapiRichTextFormatEnabled;
            SendDeliveryReportsEnabled |= dtoInstance.SendDeliveryReportsEnabled;
            SendOofMsgToOriginatorEnabled |= dtoInstance.SendOofMsgToOriginatorEnabled;
            SimpleDisplayNameEnabled |= dtoInstance.SimpleDisplayNameEnabled;
            CapacityEnabled |= dtoInstance.CapacityEnabled;
            AddressBookPolicyEnabled |= dtoInstance.AddressBookPolicyEnabled;
            LinkedMasterAccountEnabled |= dtoInstance.LinkedMasterAccountEnabled;
            LinkedMailboxEnabled |= dtoInstance.LinkedMailboxEnabled;
        }
    }
}
