/*
 * Holds a set of on/off flags for Exchange mailbox features plus a nested mobile-device settings
 * object, in a shape that XmlSerializer maps to XML. Each flag becomes an attribute under the
 * given name, and the nested object becomes a child element. A missing attribute leaves its flag
 * at false, the default for bool. The class is also marked Serializable.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;

namespace Daldalio.Adaxes.Management.WebUI.Exchange.Parts
{
    [System.Serializable]
    public class AdmWebUIExchangeFeaturesSettings : IAdmWebUIExchangeFeaturesSettings2
    {
        /// <summary>
        /// Backing field shared by both mobile-device properties. It starts as a default instance
        /// so readers never see null, and the setter below keeps it that way.
        /// </summary>
        private AdmWebUIExchangeMobileDevicesSettings mobileDevicesSettings = new AdmWebUIExchangeMobileDevicesSettings();

        #region IAdmWebUIExchangeFeaturesSettings Members

        [XmlAttribute("outlookWebAppEnabled")]
        public bool OutlookWebAppEnabled
        {
            get;
            set;
        }

        [XmlAttribute("exchangeActiveSyncEnabled")]
        public bool ExchangeActiveSyncEnabled
        {
            get;
            set;
        }

        [XmlAttribute("owaForDevicesEnabled")]
        public bool OwaForDevicesEnabled
        {
            get;
            set;
        }

        [XmlAttribute("unifiedMessagingEnabled")]
        public bool UnifiedMessagingEnabled
        {
            get;
            set;
        }

        [XmlAttribute("mapiEnabled")]
        public bool MapiEnabled
        {
            get;
            set;
        }

        [XmlAttribute("pop3Enabled")]
        public bool Pop3Enabled
        {
            get;
            set;
        }

        [XmlAttribute("imapEnabled")]
        public bool ImapEnabled
        {
            get;
            set;
        }

        [XmlAttribute("archivingEnabled")]
        public bool ArchivingEnabled
        {
            get;
            set;
        }

        [XmlAttribute("outlookMobileAccessEnabled")]
        public bool OutlookMobileAccessEnabled
        {
            get;
            set;
        }

        [XmlAttribute("userInitiatedSyncEnabled")]
        public bool UserInitiatedSyncEnabled
        {
            get;
            set;
        }

        [XmlAttribute("upToDateNotificationsEnabled")]
        public bool UpToDateNotificationsEnabled
        {
            get;
            set;
        }

        [XmlAttribute("retentionHoldEnabled")]
        public bool RetentionHoldEnabled
        {
            get;
            set;
        }

        [XmlAttribute("litigationHoldEnabled")]
        public bool LitigationHoldEnabled
        {
            get;
            set;
        }

        [XmlAttribute("mobileDevicesEnabled")]
        public bool MobileDevicesEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only interface view of the nested settings. XmlIgnore leaves serialization to
        /// MobileDevicesSettingsInternal, which exposes the same object with a concrete type and a
        /// setter.
        /// </summary>
        [XmlIgnore]
        public IAdmWebUIExchangeMobileDevicesSettings MobileDevicesSettings
        {
            get
            {
                return mobileDevicesSettings;
            }
        }

        /// <summary>
        /// The property XmlSerializer reads and writes for the nested element. A null assigned here
        /// is replaced by a fresh default instance, so MobileDevicesSettings never returns null.
        /// </summary>
        [XmlElement("mobileDevicesSettings", Namespace = "http://daldalio.com/adaxes")]
        public AdmWebUIExchangeMobileDevicesSettings MobileDevicesSettingsInternal
        {
            get
            {
                return mobileDevicesSettings;
            }
            set
            {
                mobileDevicesSettings = value ?? new AdmWebUIExchangeMobileDevicesSettings();
            }
        }

        #endregion
    }
}
