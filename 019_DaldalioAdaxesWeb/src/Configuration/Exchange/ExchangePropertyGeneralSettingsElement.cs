/*
 * Switches for the general Exchange settings, such as alias, display name, address-list
 * visibility, databases, administrative group, expansion server, reporting options, rich text
 * format and custom attributes. Every property is a bool stored under its own attribute name and
 * defaulting to true. An element missing from the file, or missing any attribute, therefore leaves
 * that setting enabled. Only the attributes written as false switch settings off.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class ExchangePropertyGeneralSettingsElement : ConfigurationElement
    {
        [ConfigurationProperty("aliasEnabled", DefaultValue = true)]
        public bool AliasEnabled
        {
            get
            {
                return (bool)this["aliasEnabled"];
            }
            set
            {
                this["aliasEnabled"] = value;
            }
        }

        [ConfigurationProperty("simpleDisplayNameEnabled", DefaultValue = true)]
        public bool SimpleDisplayNameEnabled
        {
            get
            {
                return (bool)this["simpleDisplayNameEnabled"];
            }
            set
            {
                this["simpleDisplayNameEnabled"] = value;
            }
        }

        /// <summary>
        /// The attribute name abbreviates Exchange as Ex, and the file must spell it that way.
        /// </summary>
        [ConfigurationProperty("hideFromExAddressListEnabled", DefaultValue = true)]
        public bool HideFromExAddressListEnabled
        {
            get
            {
                return (bool)this["hideFromExAddressListEnabled"];
            }
            set
            {
                this["hideFromExAddressListEnabled"] = value;
            }
        }

        [ConfigurationProperty("mailboxDatabaseEnabled", DefaultValue = true)]
        public bool MailboxDatabaseEnabled
        {
            get
            {
                return (bool)this["mailboxDatabaseEnabled"];
            }
            set
            {
                this["mailboxDatabaseEnabled"] = value;
            }
        }

        [ConfigurationProperty("administrativeGroupEnabled", DefaultValue = true)]
        public bool AdministrativeGroupEnabled
        {
            get
            {
                return (bool)this["administrativeGroupEnabled"];
            }
            set
            {
                this["administrativeGroupEnabled"] = value;
            }
        }

        [ConfigurationProperty("expansionServerEnabled", DefaultValue = true)]
        public bool ExpansionServerEnabled
        {
            get
            {
                return (bool)this["expansionServerEnabled"];
            }
            set
            {
                this["expansionServerEnabled"] = value;
            }
        }

        /// <summary>
        /// Oof is written this way in both the attribute and the property name, so the file must
        /// use sendOofMsgToOriginatorEnabled exactly.
        /// </summary>
        [ConfigurationProperty("sendOofMsgToOriginatorEnabled", DefaultValue = true)]
        public bool SendOofMsgToOriginatorEnabled
        {
            get
            {
                return (bool)this["sendOofMsgToOriginatorEnabled"];
            }
            set
            {
                this["sendOofMsgToOriginatorEnabled"] = value;
            }
        }

        [ConfigurationProperty("sendDeliveryReportsEnabled", DefaultValue = true)]
        public bool SendDeliveryReportsEnabled
        {
            get
            {
                return (bool)this["sendDeliveryReportsEnabled"];
            }
            set
            {
                this["sendDeliveryReportsEnabled"] = value;
            }
        }

        [ConfigurationProperty("mapiRichTextFormatEnabled", DefaultValue = true)]
        public bool MapiRichTextFormatEnabled
        {
            get
            {
                return (bool)this["mapiRichTextFormatEnabled"];
            }
            set
            {
                this["mapiRichTextFormatEnabled"] = value;
            }
        }

        /// <summary>
        /// Unlike its siblings, this attribute and property have no Enabled suffix, so the file
        /// must use plain archiveDatabase. The value still works the same way, true by default.
        /// </summary>
        [ConfigurationProperty("archiveDatabase", DefaultValue = true)]
        public bool ArchiveDatabase
        {
            get
            {
                return (bool)this["archiveDatabase"];
            }
            set
            {
                this["archiveDatabase"] = value;
            }
        }

        /// <summary>
        /// As with the other switches, leaving customAttributesEnabled out keeps it on, and only an
        /// explicit false disables it.
        /// </summary>
        [ConfigurationProperty("customAttributesEnabled", DefaultValue = true)]
        public bool CustomAttributesEnabled
        {
            get
            {
                return (bool)this["customAttributesEnabled"];
            }
            set
            {
                this["customAttributesEnabled"] = value;
            }
        }
    }
}
