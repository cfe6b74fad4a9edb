/*
 * Holds on/off flags for the general mailbox properties section, one bool per property. Thirteen
 * of them carry XmlAttribute names, so XmlSerializer writes them as attributes of the element and
 * leaves any missing one at false. The class is also marked Serializable.
 */
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangeGeneralPropertiesSettings : IAdmWebUIExchangeGeneralPropertiesSettings2
    {
        #region IAdmWebUIExchangeGeneralPropertiesSettings Members

        [XmlAttribute("aliasEnabled")]
        public bool AliasEnabled
        {
            get;
            set;
        }

        [XmlAttribute("simpleDisplayNameEnabled")]
        public bool SimpleDisplayNameEnabled
        {
            get;
            set;
        }

        [XmlAttribute("hideFromExAddressListEnabled")]
        public bool HideFromExAddressListEnabled
        {
            get;
            set;
        }

        [XmlAttribute("mailboxDatabaseEnabled")]
        public bool MailboxDatabaseEnabled
        {
            get;
            set;
        }

        [XmlAttribute("administrativeGroupEnabled")]
        public bool AdministrativeGroupEnabled
        {
            get;
            set;
        }

        [XmlAttribute("expansionServerEnabled")]
        public bool ExpansionServerEnabled
        {
            get;
            set;
        }

        [XmlAttribute("sendOofMsgToOriginatorEnabled")]
        public bool SendOofMsgToOriginatorEnabled
        {
            get;
            set;
        }

        [XmlAttribute("sendDeliveryReportsEnabled")]
        public bool SendDeliveryReportsEnabled
        {
            get;
            set;
        }

        [XmlAttribute("mapiRichTextFormatEnabled")]
        public bool MapiRichTextFormatEnabled
        {
            get;
            set;
        }

        [XmlAttribute("archiveDatabaseEnabled")]
        public bool ArchiveDatabaseEnabled
        {
            get;
            set;
        }

        [XmlAttribute("customAttributesEnabled")]
        public bool CustomAttributesEnabled
        {
            get;
            set;
        }

        [XmlAttribute("capacityEnabled")]
        public bool CapacityEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// This flag uses the same attribute name as the address book flag in the policies settings
        /// class, but the two are separate properties on separate elements.
        /// </summary>
        [XmlAttribute("addressBookPolicyEnabled")]
        public bool AddressBookPolicyEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike the properties above, this one and LinkedMailboxEnabled have no XmlAttribute.
        /// XmlSerializer therefore applies its default rule for public read/write properties and
        /// writes each as a child element named after the property, not as an attribute. Renaming
        /// either property changes the XML it reads and writes.
        /// </summary>
        public bool LinkedMasterAccountEnabled
        {
            get;
            set;
        }

        public bool LinkedMailboxEnabled
        {
            get;
            set;
        }

        #endregion
    }
}
