/*
 * Exposes eleven mailbox-feature flags, each stored in the base container under its camel-case
 * name through GetSettings and SetSettings. It also holds a nested
 * ExchangeMobileDevicesSettingsDto. MergeWithCore ORs every flag from another instance of this
 * type into this one, so enabled features accumulate and none is cleared. It then hands the other
 * instance's mobile-device object to this one's MobileDevicesSettings.MergeWith for a merge one
 * level down.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeFeaturesSettingsDto : ExchangePropertiesSettingsContainer {
        /// <summary>
        /// Every property follows the same pattern: getter and setter share one string key, and a
        /// mismatch between them would make a written value unreadable through the property.
        /// </summary>
        public bool UnifiedMessagingEnabled {
            get
            {
                return GetSettings("unifiedMessagingEnabled");
            }
            set
            {
                SetSettings("unifiedMessagingEnabled", value);
            }
        }
        public bool ExchangeActiveSyncEnabled {
            get
            {
                return GetSettings("exchangeActiveSyncEnabled");
            }
            set
            {
                SetSettings("exchangeActiveSyncEnabled", value);
            }
        }
        public bool OwaForDevicesEnabled {
            get
            {
                return GetSettings("owaForDevicesEnabled");
            }
            set
            {
                SetSettings("owaForDevicesEnabled", value);
            }
        }
        public bool OutlookWebAppEnabled {
            get
            {
                return GetSettings("outlookWebAppEnabled");
            }
            set
            {
                SetSettings("outlookWebAppEnabled", value);
            }
        }
        public bool ImapEnabled {
            get
            {
                return GetSettings("imapEnabled");
            }
            set
            {
                SetSettings("imapEnabled", value);
            }
        }
        public bool Pop3Enabled {
            get
            {
                return GetSettings("pop3Enabled");
            }
            set
            {
                SetSettings("pop3Enabled", value);
            }
        }
        public bool MapiEnabled {
            get
            {
                return GetSettings("mapiEnabled");
            }
            set
            {
                SetSettings("mapiEnabled", value);
            }
        }
        public bool RetentionHoldEnabled {
            get
            {
                return GetSettings("retentionHoldEnabled");
            }
            set
            {
                SetSettings("retentionHoldEnabled", value);
            }
        }
        public bool LitigationHoldEnabled {
            get
            {
                return GetSettings("litigationHoldEnabled");
            }
            set
            {
                SetSettings("litigationHoldEnabled", value);
            }
        }
        public bool ArchivingEnabled {
            get
            {
                return GetSettings("archivingEnabled");
            }
            set
            {
                SetSettings("archivingEnabled", value);
            }
        }
        public bool MobileDevicesEnabled {
            get
            {
                return GetSettings("mobileDevicesEnabled");
            }
            set
            {
                SetSettings("mobileDevicesEnabled", value);
            }
        }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            // Checked before the cast because a null cast succeeds and would only fail at the
            // first flag read.
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            // Throws InvalidCastException for any container that is not an
            // ExchangeFeaturesSettingsDto.
            ExchangeFeaturesSettingsDto dtoInstance = (ExchangeFeaturesSettingsDto)instance;
            // Example: IMAP on here and off there stays on; POP3 off here and on there becomes on.
            UnifiedMessagingEnabled |= dtoInstance.UnifiedMessagingEnabled;
            ExchangeActiveSyncEnabled |= dtoInstance.ExchangeActiveSyncEnabled;
            OwaForDevicesEnabled |= dtoInstance.OwaForDevicesEnabled;
            OutlookWebAppEnabled |= dtoInstance.OutlookWebAppEnabled;
            ImapEnabled |= dtoInstance.ImapEnabled;
            Pop3Enabled |= dtoInstance.Pop3Enabled;
            MapiEnabled |= dtoInstance.MapiEnabled;
            RetentionHoldEnabled |= dtoInstance.RetentionHoldEnabled;
            LitigationHoldEnabled |= dtoInstance.LitigationHoldEnabled;
            ArchivingEnabled |= dtoInstance.ArchivingEnabled;
            ArchivingEnabled |= dtoInstance.ArchivingEnabled;
            MobileDevicesEnabled |= dtoInstance.MobileDevicesEnabled;
            // The nested merge runs last and updates the mobile-device object owned by this
            // instance.
            MobileDevicesSettings.MergeWith(dtoInstance.MobileDevicesSettings);
        }
        /// <summary>
        /// Built with the instance so the merge above has a nested object to call into.
        /// </summary>
        public ExchangeMobileDevicesSettingsDto MobileDevicesSettings { get; set; } = new ExchangeMobileDevicesSettingsDto();
    }
}
