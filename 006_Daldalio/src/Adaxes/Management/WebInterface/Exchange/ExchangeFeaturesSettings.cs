/*
 * Holds which mailbox features are switched on: eleven flags written as XML attributes and one
 * nested mobile-device block written as an XML element. The nested block sits in one field shared
 * by two properties: MobileDevicesSettings, which code reads, and MobileDevicesSettingsInternal,
 * which the XML serializer reads and sets. ToDto copies every flag and converts the nested block
 * with that block's own ToDto. FromDto copies the flags back and passes the nested DTO to the
 * existing object, so that object is kept and changed in place rather than replaced.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Management.WebInterface.Exchange
{
    public class ExchangeFeaturesSettings
    {
        private bool outlookWebAppEnabled;
        private bool exchangeActiveSyncEnabled;
        private bool owaForDevicesEnabled;
        private bool unifiedMessagingEnabled;
        private bool mapiEnabled;
        private bool pop3Enabled;
        private bool imapEnabled;
        private bool archivingEnabled;
        private bool retentionHoldEnabled;
        private bool litigationHoldEnabled;
        private bool mobileDevicesEnabled;
        /// <summary>
        /// Created at construction so the nested block exists even when the XML has no
        /// mobileDevicesSettings element.
        /// </summary>
        private ExchangeMobileDevicesSettings mobileDevicesSettings = new ExchangeMobileDevicesSettings();

        [XmlAttribute("outlookWebAppEnabled")]
        public bool OutlookWebAppEnabled
        {
            get { return outlookWebAppEnabled; }
            set { outlookWebAppEnabled = value; }
        }

        [XmlAttribute("exchangeActiveSyncEnabled")]
        public bool ExchangeActiveSyncEnabled
        {
            get { return exchangeActiveSyncEnabled; }
            set { exchangeActiveSyncEnabled = value; }
        }

        [XmlAttribute("owaForDevicesEnabled")]
        public bool OwaForDevicesEnabled
        {
            get { return owaForDevicesEnabled; }
            set { owaForDevicesEnabled = value; }
        }

        [XmlAttribute("unifiedMessagingEnabled")]
        public bool UnifiedMessagingEnabled
        {
            get { return unifiedMessagingEnabled; }
            set { unifiedMessagingEnabled = value; }
        }

        [XmlAttribute("mapiEnabled")]
        public bool MapiEnabled
        {
            get { return mapiEnabled; }
            set { mapiEnabled = value; }
        }

        [XmlAttribute("pop3Enabled")]
        public bool Pop3Enabled
        {
            get { return pop3Enabled; }
            set { pop3Enabled = value; }
        }

        [XmlAttribute("imapEnabled")]
        public bool ImapEnabled
        {
            get { return imapEnabled; }
            set { imapEnabled = value; }
        }

        [XmlAttribute("archivingEnabled")]
        public bool ArchivingEnabled
        {
            get { return archivingEnabled; }
            set { archivingEnabled = value; }
        }

        [XmlAttribute("retentionHoldEnabled")]
        public bool RetentionHoldEnabled
        {
            get { return retentionHoldEnabled; }
            set { retentionHoldEnabled = value; }
        }

        [XmlAttribute("litigationHoldEnabled")]
        public bool LitigationHoldEnabled
        {
            get { return litigationHoldEnabled; }
            set { litigationHoldEnabled = value; }
        }

        [XmlAttribute("mobileDevicesEnabled")]
        public bool MobileDevicesEnabled
        {
            get { return mobileDevicesEnabled; }
            set { mobileDevicesEnabled = value; }
        }

        /// <summary>
        /// Marked XmlIgnore so the shared field is serialized once, through
        /// MobileDevicesSettingsInternal. Having no setter, it gives code the instance but no way
        /// to swap it.
        /// </summary>
        [XmlIgnore]
        public ExchangeMobileDevicesSettings MobileDevicesSettings
        {
            get { return mobileDevicesSettings; }
        }

        [XmlElement("mobileDevicesSettings", Namespace = "http://vendor.example/product")]
        public ExchangeMobileDevicesSettings MobileDevicesSettingsInternal
        {
            get { return mobileDevicesSettings; }
            // Swaps null for a new default instance, so a null from deserialization or from a
            // caller still leaves MobileDevicesSettings usable by ToDto and FromDto.
            set { mobileDevicesSettings = value ?? new ExchangeMobileDevicesSettings(); }
        }

        /// <summary>
        /// The flags are copied one to one. The nested DTO comes from the mobile-device object's
        /// ToDto, and an empty DTO is used if the field is null.
        /// </summary>
        public ExchangeFeaturesSettingsDto ToDto()
        {
            return new ExchangeFeaturesSettingsDto
            {
                UnifiedMessagingEnabled = UnifiedMessagingEnabled,
                ExchangeActiveSyncEnabled = ExchangeActiveSyncEnabled,
                OwaForDevicesEnabled = OwaForDevicesEnabled,
                OutlookWebAppEnabled = OutlookWebAppEnabled,
                ImapEnabled = ImapEnabled,
                Pop3Enabled = Pop3Enabled,
                MapiEnabled = MapiEnabled,
                RetentionHoldEnabled = RetentionHoldEnabled,
                LitigationHoldEnabled = LitigationHoldEnabled,
                ArchivingEnabled = ArchivingEnabled,
                MobileDevicesEnabled = MobileDevicesEnabled,
                MobileDevicesSettings = MobileDevicesSettings == null ? new ExchangeMobileDevicesSettingsDto() : MobileDevicesSettings.ToDto()
            };
        }

        /// <summary>
        /// dto must not be null. All eleven flags are overwritten on every call, while a null
        /// dto.MobileDevicesSettings leaves the current mobile-device values untouched.
        /// </summary>
        public void FromDto(ExchangeFeaturesSettingsDto dto)
        {
            OutlookWebAppEnabled = dto.OutlookWebAppEnabled;
            ExchangeActiveSyncEnabled = dto.ExchangeActiveSyncEnabled;
            OwaForDevicesEnabled = dto.OwaForDevicesEnabled;
            UnifiedMessagingEnabled = dto.UnifiedMessagingEnabled;
            MapiEnabled = dto.MapiEnabled;
            Pop3Enabled = dto.Pop3Enabled;
            ImapEnabled = dto.ImapEnabled;
            ArchivingEnabled = dto.ArchivingEnabled;
            RetentionHoldEnabled = dto.RetentionHoldEnabled;
            LitigationHoldEnabled = dto.LitigationHoldEnabled;
            MobileDevicesEnabled = dto.MobileDevicesEnabled;

            if (dto.MobileDevicesSettings != null)
                MobileDevicesSettings.FromDto(dto.MobileDevicesSettings);
        }
    }
}
