/*
 * Maps a configuration element's boolean attributes onto typed properties, one flag per attribute,
 * each defaulting to true. System.Configuration fills the element's keyed property bag when the
 * enclosing section is deserialized. Each getter casts the stored value out of that bag and each
 * setter writes back into it, so no backing fields exist and the bag is the only state.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Migration.LegacyConfiguration.Exchange
{
    /// <summary>
    /// An element that carries none of these attributes still reads every flag as true, because
    /// each declared default fills the bag.
    /// </summary>
    public class ExchangePropertyFeaturesSettingsElement : ConfigurationElement
    {
        /// <summary>
        /// The attribute name here must match the indexer key in both accessors exactly; the
        /// compiler does not check this, and a mismatched key would not find this declared
        /// property.
        /// </summary>
        [ConfigurationProperty("outlookWebAppEnabled", DefaultValue = true)]
        public bool OutlookWebAppEnabled
        {
            get
            {
                // The unboxing cast holds because the declared bool type makes the loader convert
                // the attribute text to bool, and text that is not a boolean fails while the
                // section loads, before any getter runs.
                return (bool)this["outlookWebAppEnabled"];
            }
            set
            {
                // Writes go into the same bag; on an element loaded read-only from configuration,
                // System.Configuration rejects the assignment with an exception.
                this["outlookWebAppEnabled"] = value;
            }
        }

        [ConfigurationProperty("exchangeActiveSyncEnabled", DefaultValue = true)]
        public bool ExchangeActiveSyncEnabled
        {
            get
            {
                return (bool)this["exchangeActiveSyncEnabled"];
            }
            set
            {
                this["exchangeActiveSyncEnabled"] = value;
            }
        }

        [ConfigurationProperty("unifiedMessagingEnabled", DefaultValue = true)]
        public bool UnifiedMessagingEnabled
        {
            get
            {
                return (bool)this["unifiedMessagingEnabled"];
            }
            set
            {
                this["unifiedMessagingEnabled"] = value;
            }
        }

        [ConfigurationProperty("mapiEnabled", DefaultValue = true)]
        public bool MapiEnabled
        {
            get
            {
                return (bool)this["mapiEnabled"];
            }
            set
            {
                this["mapiEnabled"] = value;
            }
        }

        [ConfigurationProperty("pop3Enabled", DefaultValue = true)]
        public bool Pop3Enabled
        {
            get
            {
                return (bool)this["pop3Enabled"];
            }
            set
            {
                this["pop3Enabled"] = value;
            }
        }

        [ConfigurationProperty("imapEnabled", DefaultValue = true)]
        public bool ImapEnabled
        {
            get
            {
                return (bool)this["imapEnabled"];
            }
            set
            {
                this["imapEnabled"] = value;
            }
        }

        [ConfigurationProperty("archivingEnabled", DefaultValue = true)]
        public bool ArchivingEnabled
        {
            get
            {
                return (bool)this["archivingEnabled"];
            }
            set
            {
                this["archivingEnabled"] = value;
            }
        }

        [ConfigurationProperty("outlookMobileAccessEnabled", DefaultValue = true)]
        public bool OutlookMobileAccessEnabled
        {
            get
            {
                return (bool)this["outlookMobileAccessEnabled"];
            }
            set
            {
                this["outlookMobileAccessEnabled"] = value;
            }
        }

        /// <summary>
        /// Configuration attribute names are case-sensitive, so the config file must spell this key
        /// exactly as written here.
        /// </summary>
        [ConfigurationProperty("userInitiatedSynchEnabled", DefaultValue = true)]
        public bool UserInitiatedSynchEnabled
        {
            get
            {
                return (bool)this["userInitiatedSynchEnabled"];
            }
            set
            {
                this["userInitiatedSynchEnabled"] = value;
            }
        }

        [ConfigurationProperty("upToDateNotificationsEnabled", DefaultValue = true)]
        public bool UpToDateNotificationsEnabled
        {
            get
            {
                return (bool)this["upToDateNotificationsEnabled"];
            }
            set
            {
                this["upToDateNotificationsEnabled"] = value;
            }
        }

        [ConfigurationProperty("retentionHoldEnabled", DefaultValue = true)]
        public bool RetentionHoldEnabled
        {
            get
            {
                return (bool)this["retentionHoldEnabled"];
            }
            set
            {
                this["retentionHoldEnabled"] = value;
            }
        }

        [ConfigurationProperty("litigationHoldEnabled", DefaultValue = true)]
        public bool LitigationHoldEnabled
        {
            get
            {
                return (bool)this["litigationHoldEnabled"];
            }
            set
            {
                this["litigationHoldEnabled"] = value;
            }
        }
        /// <summary>
        /// Follows the same pattern as every flag above: default true, and one key shared by the
        /// attribute and both accessors.
        /// </summary>
        [ConfigurationProperty("owaForDevicesEnabled", DefaultValue = true)]
        public bool OwaForDevicesEnabled
        {
            get
            {
                return (bool)this["owaForDevicesEnabled"];
            }
            set
            {
                this["owaForDevicesEnabled"] = value;
            }
        }
    }
}
