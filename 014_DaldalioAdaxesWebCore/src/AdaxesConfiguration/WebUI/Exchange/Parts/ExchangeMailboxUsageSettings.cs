/*
 * Flags which mailbox-usage items are enabled: usage info, last logon, storage quotas and
 * deleted-items retention. Each flag is stored in the base container under its own string key. The
 * JSON constructor sets all four flags, while the parameterless one sets none and passes false to
 * the base. MergeWithCore OR-combines each flag with the matching flag of another instance, so
 * merging can only turn flags on.
 */
using System;
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Exchange.Parts
{
    public class ExchangeMailboxUsageSettings : ExchangePropertiesSettingsContainer
    {
        private const string usageInfoEnabledKey = "usageInfoEnabled";
        private const string lastLogonEnabledKey = "lastLogonEnabled";
        private const string storageQuotasEnabledKey = "storageQuotasEnabled";
        private const string deletedItemsRetentionEnabledKey = "deletedItemsRetentionEnabled";

        public ExchangeMailboxUsageSettings() : base(false)
        {
        }

        /// <summary>
        /// Newtonsoft.Json binds the parameters by name, so their alphabetical order need not match
        /// the property order. Any flag absent from the JSON arrives as false.
        /// </summary>
        [JsonConstructor]
        public ExchangeMailboxUsageSettings(
            bool deletedItemsRetentionEnabled,
            bool lastLogonEnabled,
            bool storageQuotasEnabled,
            bool usageInfoEnabled) : base(true)
        {
            DeletedItemsRetentionEnabled = deletedItemsRetentionEnabled;
            LastLogonEnabled = lastLogonEnabled;
            StorageQuotasEnabled = storageQuotasEnabled;
            UsageInfoEnabled = usageInfoEnabled;
        }

        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // The cast throws InvalidCastException for another container type. For example, if
            // this instance has only LastLogonEnabled and instance has only StorageQuotasEnabled,
            // both are true afterwards and the other two stay false.
            var i = (ExchangeMailboxUsageSettings)instance;
            DeletedItemsRetentionEnabled |= i.DeletedItemsRetentionEnabled;
            LastLogonEnabled |= i.LastLogonEnabled;
            StorageQuotasEnabled |= i.StorageQuotasEnabled;
            UsageInfoEnabled |= i.UsageInfoEnabled;
        }

        /// <summary>
        /// The setter is private, so only the constructor and the merge write this key.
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
