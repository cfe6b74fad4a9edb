namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    using System;
    using Newtonsoft.Json;

    public class ExchangeFeaturesSettings : ExchangePropertiesSettingsContainer
    {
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
        /// Kept as a field outside the dictionary, so isAtLeastOneSettingsEnabled on this object
        /// reflects only the eleven flags and none of the nested ones.
        /// </summary>
        private readonly ExchangeMobileDevicesSettings mobileDevicesSettings;

        public ExchangeFeaturesSettings()
            : base(false)
        {
            // Created here so that a fresh instance has a nested object for MergeWithCore to merge
            // into.
            this.mobileDevicesSettings = new ExchangeMobileDevicesSettings();
        }

        /// <summary>
        /// Newtonsoft.Json matches these parameters to JSON properties by name. The instance is
        /// read-only from base(true); its private setters still fill the dictionary because
        /// SetSettings ignores that flag. Merging into it throws InvalidOperationException.
        /// </summary>
        [JsonConstructor]
        public ExchangeFeaturesSettings(bool unifiedMessagingEnabled,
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
            // The check runs before any flag is written, so a null nested object throws
            // ArgumentNullException before any flag is stored.
            if (mobileDevicesSettings == null)
            {
                throw new ArgumentNullException("mobileDevicesSettings");
            }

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
            this.mobileDevicesSettings = mobileDevicesSettings;
        }

        /// <summary>
        /// Reached through MergeWith after the read-only check. A null argument throws
        /// ArgumentNullException, and any other container type throws InvalidCastException at the
        /// cast.
        /// </summary>
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            ExchangeFeaturesSettings otherSettings = (ExchangeFeaturesSettings)instance;

            // Example: if this has Imap true and Pop3 false and the other has Imap false and Pop3
            // true, both end up true. All eleven keys are written even when both sides are false.
            this.UnifiedMessagingEnabled |= otherSettings.UnifiedMessagingEnabled;
            this.ExchangeActiveSyncEnabled |= otherSettings.ExchangeActiveSyncEnabled;
            this.OwaForDevicesEnabled |= otherSettings.OwaForDevicesEnabled;
            this.OutlookWebAppEnabled |= otherSettings.OutlookWebAppEnabled;
            this.ImapEnabled |= otherSettings.ImapEnabled;
            this.Pop3Enabled |= otherSettings.Pop3Enabled;
            this.MapiEnabled |= otherSettings.MapiEnabled;
            this.RetentionHoldEnabled |= otherSettings.RetentionHoldEnabled;
            this.LitigationHoldEnabled |= otherSettings.LitigationHoldEnabled;
            this.ArchivingEnabled |= otherSettings.ArchivingEnabled;
            this.ArchivingEnabled |= otherSettings.ArchivingEnabled;
            this.MobileDevicesEnabled |= otherSettings.MobileDevicesEnabled;
            // Runs after every outer flag is merged, so a failure here leaves those flags already
            // changed. The nested MergeWith checks the nested object's own read-only state, which
            // is separate from this object's.
            this.mobileDevicesSettings.MergeWith(otherSettings.MobileDevicesSettings);
        }

        public bool UnifiedMessagingEnabled
        {
            get { return this.GetSettings(unifiedMessagingEnabledKey); }
            private set { this.SetSettings(unifiedMessagingEnabledKey, value); }
        }

        public bool ExchangeActiveSyncEnabled
        {
            get { return this.GetSettings(exchangeActiveSyncEnabledKey); }
            private set { this.SetSettings(exchangeActiveSyncEnabledKey, value); }
        }

        public bool OwaForDevicesEnabled
        {
            get { return this.GetSettings(owaForDevicesEnabledKey); }
            private set { this.SetSettings(owaForDevicesEnabledKey, value); }
        }

        public bool OutlookWebAppEnabled
        {
            get { return this.GetSettings(outlookWebAppEnabledKey); }
            private set { this.SetSettings(outlookWebAppEnabledKey, value); }
        }

        public bool ImapEnabled
        {
            get { return this.GetSettings(imapEnabledKey); }
            private set { this.SetSettings(imapEnabledKey, value); }
        }

        public bool Pop3Enabled
        {
            get { return this.GetSettings(pop3EnabledKey); }
            private set { this.SetSettings(pop3EnabledKey, value); }
        }

        public bool MapiEnabled
        {
            get { return this.GetSettings(mapiEnabledKey); }
            private set { this.SetSettings(mapiEnabledKey, value); }
        }

        public bool RetentionHoldEnabled
        {
            get { return this.GetSettings(retentionHoldEnabledKey); }
            private set { this.SetSettings(retentionHoldEnabledKey, value); }
        }

        public bool LitigationHoldEnabled
        {
            get { return this.GetSettings(litigationHoldEnabledKey); }
            private set { this.SetSettings(litigationHoldEnabledKey, value); }
        }

        public bool ArchivingEnabled
        {
            get { return this.GetSettings(archivingEnabledKey); }
            private set { this.SetSettings(archivingEnabledKey, value); }
        }

        public bool MobileDevicesEnabled
        {
            get { return this.GetSettings(mobileDevicesEnabledKey); }
            private set { this.SetSettings(mobileDevicesEnabledKey, value); }
        }

        public ExchangeMobileDevicesSettings MobileDevicesSettings
        {
            get
            {
                return this.mobileDevicesSettings;
            }
        }
    }
}
