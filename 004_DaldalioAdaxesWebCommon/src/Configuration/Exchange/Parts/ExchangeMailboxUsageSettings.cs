/*
 * Holds four on/off flags about mailbox usage in the inherited key-based store. An instance is
 * created empty by the parameterless constructor or filled from JSON by the Newtonsoft
 * constructor, and can absorb another instance's flags through MergeWithCore. Anyone can read the
 * flags, but only code inside the class writes them, through setters that store under fixed keys.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Exchange.Parts
{
    using System;

    [Serializable]
    public class ExchangeMailboxUsageSettings : ExchangePropertiesSettingsContainer
    {
        /// <summary>
        /// Store keys, one per property; each is spelled like the matching JSON constructor
        /// parameter.
        /// </summary>
        private const string usageInfoEnabledKey = "usageInfoEnabled";
        private const string lastLogonEnabledKey = "lastLogonEnabled";
        private const string storageQuotasEnabledKey = "storageQuotasEnabled";
        private const string deletedItemsRetentionEnabledKey = "deletedItemsRetentionEnabled";

        public ExchangeMailboxUsageSettings()
            : base(false)
        {
        }

        /// <summary>
        /// The parameters are in alphabetical order, unlike the key constants. Newtonsoft matches
        /// them by name, so the property order in the JSON is irrelevant.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public ExchangeMailboxUsageSettings(
            bool deletedItemsRetentionEnabled,
            bool lastLogonEnabled,
            bool storageQuotasEnabled,
            bool usageInfoEnabled)
            : base(true)
        {
            this.DeletedItemsRetentionEnabled = deletedItemsRetentionEnabled;
            this.LastLogonEnabled = lastLogonEnabled;
            this.StorageQuotasEnabled = storageQuotasEnabled;
            this.UsageInfoEnabled = usageInfoEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // A non-null argument of any other container type throws InvalidCastException here.
            ExchangeMailboxUsageSettings castedInstance = (ExchangeMailboxUsageSettings)instance;

            // ORs each flag. For example, StorageQuotasEnabled false here and true in the other
            // ends true; a true flag is never cleared.
            DeletedItemsRetentionEnabled = DeletedItemsRetentionEnabled | castedInstance.DeletedItemsRetentionEnabled;
            LastLogonEnabled = LastLogonEnabled | castedInstance.LastLogonEnabled;
            StorageQuotasEnabled = StorageQuotasEnabled | castedInstance.StorageQuotasEnabled;
            UsageInfoEnabled = UsageInfoEnabled | castedInstance.UsageInfoEnabled;
        }

        /// <summary>
        /// The getter and the private setter both use usageInfoEnabled, so they address the same
        /// entry of the base store.
        /// </summary>
        public bool UsageInfoEnabled
        {
            get
            {
                return GetSettings(usageInfoEnabledKey);
            }

            private set
            {
                SetSettings(usageInfoEnabledKey, value);
            }
        }

        public bool LastLogonEnabled
        {
            get
            {
                return GetSettings(lastLogonEnabledKey);
            }

            private set
            {
                SetSettings(lastLogonEnabledKey, value);
            }
        }

        public bool StorageQuotasEnabled
        {
            get
            {
                return GetSettings(storageQuotasEnabledKey);
            }

            private set
            {
                SetSettings(storageQuotasEnabledKey, value);
            }
        }

        public bool DeletedItemsRetentionEnabled
        {
            get
            {
                return GetSettings(deletedItemsRetentionEnabledKey);
            }

            private set
            {
                SetSettings(deletedItemsRetentionEnabledKey, value);
            }
        }
    }
}
