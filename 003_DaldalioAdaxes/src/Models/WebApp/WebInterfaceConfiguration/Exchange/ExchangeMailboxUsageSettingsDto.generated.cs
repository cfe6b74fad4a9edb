/*
 * Holds four mailbox-usage flags stored through the base GetSettings/SetSettings under camel-case
 * keys. MergeWithCore ORs each flag from another instance of this type into this one, so the
 * merged object shows every usage detail either side enabled.
 */
using System;

namespace Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange
{
    public class ExchangeMailboxUsageSettingsDto : ExchangePropertiesSettingsContainer {
        public bool UsageInfoEnabled {
            get
            {
                return GetSettings("usageInfoEnabled");
            }
            set
            {
                SetSettings("usageInfoEnabled", value);
            }
        }
        public bool LastLogonEnabled {
            get
            {
                return GetSettings("lastLogonEnabled");
            }
            set
            {
                SetSettings("lastLogonEnabled", value);
            }
        }
        public bool StorageQuotasEnabled {
            get
            {
                return GetSettings("storageQuotasEnabled");
            }
            set
            {
                SetSettings("storageQuotasEnabled", value);
            }
        }
        public bool DeletedItemsRetentionEnabled {
            get
            {
                return GetSettings("deletedItemsRetentionEnabled");
            }
            set
            {
                SetSettings("deletedItemsRetentionEnabled", value);
            }
        }
        protected override void MergeWithCore(ExchangePropertiesSettingsContainer instance)
        {
            if (instance == null) {
                throw new ArgumentNullException("instance");
            }
            // Only another ExchangeMailboxUsageSettingsDto can be merged; other subtypes throw
            // InvalidCastException.
            ExchangeMailboxUsageSettingsDto dtoInstance = (ExchangeMailboxUsageSettingsDto)instance;
            // Example: deleted-items retention off here and on there becomes on, while last logon
            // on here and off there stays on.
            DeletedItemsRetentionEnabled |= dtoInstance.DeletedItemsRetentionEnabled;
            LastLogonEnabled |= dtoInstance.LastLogonEnabled;
            StorageQuotasEnabled |= dtoInstance.StorageQuotasEnabled;
            UsageInfoEnabled |= dtoInstance.UsageInfoEnabled;
        }
    }
}
