/*
 * Holds eleven on/off flags in the inherited key-based store, plus a nested mobile devices
 * settings container that it owns as a readonly field. The parameterless constructor creates an
 * empty nested container. The Newtonsoft constructor receives the flags and the nested container
 * by parameter name and refuses a null container. A merge ORs each flag with the other instance's
 * flag and then passes the other instance's nested container to this one's MergeWith, so the
 * nested settings combine under their own rules. The nested container is exposed only through a
 * getter and is never replaced after construction.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    using System;

    [Serializable]
    public class ExchangeFeaturesSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Keys into the base store, one per flag property; each is spelled like the matching JSON
        /// constructor parameter.
        /// </summary>
        private const string unifiedMessagingEnabledKey = "unifiedMessagingEnabled";
        private const string exchangeActiveSyncEnabledKey = "exchangeActiveSyncEnabled";
        private const string owaForDevicesEnabledKey = "owaForDevicesEnabled";
        private const string outlookWebAppEnabledKey = "outlookWebAppEnabled";
        private const string imapEnabledKey = "imapEnabled";
        private const string pop3EnabledKey = "pop3Enabled";
        private const string mapiEnabledKey = "mapiEnabled";
        private const string retentionHoldEnabledKey = "retentionHoldEnabled";
        private const string litigationHoldEnabledKey = "litigationHoldEnabled";
        private const string archivingEnabledKey = "archivingEnabled";
        private const string mobileDevicesEnabledKey = "mobileDevicesEnabled";

        /// <summary>
        /// Readonly and assigned in both constructors, so MobileDevicesSettings returns the same
        /// non-null object for the whole life of the instance.
        /// </summary>
        private readonly ExchangeMobileDevicesSettings mobileDevicesSettings;

        public ExchangeFeaturesSettings()
            : base(false)
        {
            // Created here so that a default instance still has a nested container for MergeWith
            // and the MobileDevicesSettings getter to use.
            this.mobileDevicesSettings = new ExchangeMobileDevicesSettings();
        }

        [Newtonsoft.Json.JsonConstructor]
        public ExchangeFeaturesSettings(
            bool unifiedMessagingEnabled,
            bool exchangeActiveSyncEnabled,
            bool owaForDevicesEnabled,
            bool outlookWebAppEnabled,
            bool imapEnabled,
            bool pop3Enabled,
            bool mapiEnabled,
            bool retentionHoldEnabled,
            bool litigationHoldEnabled,
            bool archivingEnabled,
            bool mobileDevicesEnabled,
            ExchangeMobileDevicesSettings mobileDevicesSettings)
            : base(true)
        {
            // When the JSON has no mobileDevicesSettings property, Newtonsoft passes null here, so
            // deserializing that JSON fails with this exception instead of leaving a null field.
            if (mobileDevicesSettings == null)
            {
                throw new ArgumentNullException("mobileDevicesSettings");
            }

            // Each assignment goes through a private setter into the base store, under the key for
            // that flag.
            this.UnifiedMessagingEnabled = unifiedMessagingEnabled;
            this.ExchangeActiveSyncEnabled = exchangeActiveSyncEnabled;
            this.OwaForDevicesEnabled = owaForDevicesEnabled;
            this.OutlookWebAppEnabled = outlookWebAppEnabled;
            this.ImapEnabled = imapEnabled;
            this.Pop3Enabled = pop3Enabled;
            this.MapiEnabled = mapiEnabled;
            this.RetentionHoldEnabled = retentionHoldEnabled;
            this.LitigationHoldEnabled = litigationHoldEnabled;
            this.ArchivingEnabled = archivingEnabled;
            this.MobileDevicesEnabled = mobileDevicesEnabled;
            // The caller's object is stored by reference, so later changes made through
            // MobileDevicesSettings reach that same object.
            this.mobileDevicesSettings = mobileDevicesSettings;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // A direct cast, so an argument of another container type throws InvalidCastException.
            ExchangeFeaturesSettings castedInstance = (ExchangeFeaturesSettings)instance;

            // Non-short-circuit OR on bools: each flag ends up true if it is true here or in the
            // other instance. For example, ImapEnabled false here and true there becomes true.
            UnifiedMessagingEnabled = UnifiedMessagingEnabled | castedInstance.UnifiedMessagingEnabled;
            ExchangeActiveSyncEnabled = ExchangeActiveSyncEnabled | castedInstance.ExchangeActiveSyncEnabled;
            OwaForDevicesEnabled = OwaForDevicesEnabled | castedInstance.OwaForDevicesEnabled;
            OutlookWebAppEnabled = OutlookWebAppEnabled | castedInstance.OutlookWebAppEnabled;
            ImapEnabled = ImapEnabled | castedInstance.ImapEnabled;
            Pop3Enabled = Pop3Enabled | castedInstance.Pop3Enabled;
            MapiEnabled = MapiEnabled | castedInstance.MapiEnabled;
            RetentionHoldEnabled = RetentionHoldEnabled | castedInstance.RetentionHoldEnabled;
            LitigationHoldEnabled = LitigationHoldEnabled | castedInstance.LitigationHoldEnabled;
            ArchivingEnabled = ArchivingEnabled | castedInstance.ArchivingEnabled;
            ArchivingEnabled = ArchivingEnabled | castedInstance.ArchivingEnabled;
            MobileDevicesEnabled = MobileDevicesEnabled | castedInstance.MobileDevicesEnabled;

            // Runs after the flags are merged. The argument is non-null because every constructor
            // of this class sets that field.
            this.mobileDevicesSettings.MergeWith(castedInstance.MobileDevicesSettings);
        }

        /// <summary>
        /// The getter reads the base store under this flag's key. The setter is private, so only
        /// the JSON constructor and MergeWithCore write it.
        /// </summary>
        public bool UnifiedMessagingEnabled
        {
            get
            {
                return GetSettings(unifiedMessagingEnabledKey);
            }

            private set
            {
                SetSettings(unifiedMessagingEnabledKey, value);
            }
        }

        public bool ExchangeActiveSyncEnabled
        {
            get
            {
                return GetSettings(exchangeActiveSyncEnabledKey);
            }

            private set
            {
                SetSettings(exchangeActiveSyncEnabledKey, value);
            }
        }

        public bool OwaForDevicesEnabled
        {
            get
            {
                return GetSettings(owaForDevicesEnabledKey);
            }

            private set
            {
                SetSettings(owaForDevicesEnabledKey, value);
            }
        }

        public bool OutlookWebAppEnabled
        {
            get
            {
                return GetSettings(outlookWebAppEnabledKey);
            }

            private set
            {
                SetSettings(outlookWebAppEnabledKey, value);
            }
        }

        public bool ImapEnabled
        {
            get
            {
                return GetSettings(imapEnabledKey);
            }

            private set
            {
                SetSettings(imapEnabledKey, value);
            }
        }

        public bool Pop3Enabled
        {
            get
            {
                return GetSettings(pop3EnabledKey);
            }

            private set
            {
                SetSettings(pop3EnabledKey, value);
            }
        }

        public bool MapiEnabled
        {
            get
            {
                return GetSettings(mapiEnabledKey);
            }

            private set
            {
                SetSettings(mapiEnabledKey, value);
            }
        }

        public bool RetentionHoldEnabled
        {
            get
            {
                return GetSettings(retentionHoldEnabledKey);
            }

            private set
            {
                SetSettings(retentionHoldEnabledKey, value);
            }
        }

        public bool LitigationHoldEnabled
        {
            get
            {
                return GetSettings(litigationHoldEnabledKey);
            }

            private set
            {
                SetSettings(litigationHoldEnabledKey, value);
            }
        }

        public bool ArchivingEnabled
        {
            get
            {
                return GetSettings(archivingEnabledKey);
            }

            private set
            {
                SetSettings(archivingEnabledKey, value);
            }
        }

        /// <summary>
        /// This flag lives in the base store, separate from the nested container that
        /// MobileDevicesSettings returns.
        /// </summary>
        public bool MobileDevicesEnabled
        {
            get
            {
                return GetSettings(mobileDevicesEnabledKey);
            }

            private set
            {
                SetSettings(mobileDevicesEnabledKey, value);
            }
        }

        /// <summary>
        /// Returns the owned nested container itself, not a copy, so merging into it or making it
        /// read-only through this getter changes this instance's state.
        /// </summary>
        public ExchangeMobileDevicesSettings MobileDevicesSettings
        {
            get
            {
                return this.mobileDevicesSettings;
            }
        }
    }
}
