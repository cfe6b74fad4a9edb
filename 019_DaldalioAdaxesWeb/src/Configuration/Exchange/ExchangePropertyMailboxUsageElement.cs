/*
 * Holds four independent boolean switches for mailbox usage data: usage info, last logon, storage
 * quotas and deleted-items retention. Each switch defaults to true, so an element written with no
 * attributes turns all of them on and only an explicit false turns one off.
 */
using System.Configuration;

namespace Daldalio.Adaxes.Web.Configuration.Exchange
{
    public class ExchangePropertyMailboxUsageElement : ConfigurationElement
    {
        [ConfigurationProperty("usageInfoEnabled", DefaultValue = true)]
        public bool UsageInfoEnabled
        {
            get
            {
                // The cast to bool holds because the attribute's DefaultValue is a bool, so an
                // absent attribute yields true rather than null.
                return (bool)this["usageInfoEnabled"];
            }
            set
            {
                this["usageInfoEnabled"] = value;
            }
        }

        [ConfigurationProperty("lastLogonEnabled", DefaultValue = true)]
        public bool LastLogonEnabled
        {
            get
            {
                return (bool)this["lastLogonEnabled"];
            }
            set
            {
                this["lastLogonEnabled"] = value;
            }
        }

        [ConfigurationProperty("storageQuotasEnabled", DefaultValue = true)]
        public bool StorageQuotasEnabled
        {
            get
            {
                return (bool)this["storageQuotasEnabled"];
            }
            set
            {
                this["storageQuotasEnabled"] = value;
            }
        }

        [ConfigurationProperty("deletedItemsRetentionEnabled", DefaultValue = true)]
        public bool DeletedItemsRetentionEnabled
        {
            get
            {
                return (bool)this["deletedItemsRetentionEnabled"];
            }
            set
            {
                this["deletedItemsRetentionEnabled"] = value;
            }
        }
    }
}
