using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Mailbox storage quotas.
    /// </summary>
    public class ExchangeMailboxStorageQuotas
    {
        /// <summary>
        /// Use database quota defaults indicator.
        /// </summary>
        private bool useDatabaseQuotaDefaults;
        /// <summary>
        /// Use database quota defaults modification availability flag.
        /// </summary>
        private bool useDatabaseQuotaDefaultsModificationEnabled;

        /// <summary>
        /// Issue warning quota.
        /// </summary>
        private LargeInteger issueWarningQuota;
        /// <summary>
        /// Issue warning quota modification availability flag.
        /// </summary>
        private bool issueWarningQuotaModificationEnabled;

        /// <summary>
        /// Prohibit send quota.
        /// </summary>
        private LargeInteger prohibitSendQuota;
        /// <summary>
        /// Prohibit send quota modification availability flag.
        /// </summary>
        private bool prohibitSendQuotaModificationEnabled;

        /// <summary>
        /// Prohibit send and receive quota.
        /// </summary>
        private LargeInteger prohibitSendReceiveQuota;
        /// <summary>
        /// Prohibit send and receive quota modification availability flag.
        /// </summary>
        private bool prohibitSendReceiveQuotaModificationEnabled;

        /// <summary>
        /// Use database retention defaults indicator.
        /// </summary>
        private bool useDatabaseRetentionDefaults;
        /// <summary>
        /// Use database retention defaults modification availability flag.
        /// </summary>
        private bool useDatabaseRetentionDefaultsModificationEnabled;

        /// <summary>
        /// Retain deleted items for value.
        /// </summary>
        private int retainDeletedItemsFor;
        /// <summary>
        /// Retain deleted items for modification availability flag.
        /// </summary>
        private bool retainDeletedItemsForModificationEnabled;

        /// <summary>
        /// Retain deleted items until backup indicator.
        /// </summary>
        private bool retainDeletedItemsUntilBackup;
        /// <summary>
        /// Retain deleted items until backup modification availability flag.
        /// </summary>
        private bool deletedItemRetentionModificationEnabled;

        /// <summary>
        /// Gets or sets use database quota defaults value.
        /// </summary>
        /// <value>
        /// Use database quota defaults value.
        /// </value>
        public bool UseDatabaseQuotaDefaults
        {
            get
            {
                return this.useDatabaseQuotaDefaults;
            }

            set
            {
                // Setting the flag before storing the value or after it makes no difference in
                // this class.
                this.useDatabaseQuotaDefaultsModificationEnabled = true;
                this.useDatabaseQuotaDefaults = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether use database quota defaults value is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool UseDatabaseQuotaDefaultsModificationEnabled
        {
            get
            {
                return this.useDatabaseQuotaDefaultsModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets issue warning quota value.
        /// </summary>
        /// <value>
        /// Issue warning quota value.
        /// </value>
        public LargeInteger IssueWarningQuota
        {
            get
            {
                return this.issueWarningQuota;
            }

            set
            {
                // Each quota has its own flag; a quota is applied only if it was assigned,
                // whatever UseDatabaseQuotaDefaults holds.
                this.issueWarningQuotaModificationEnabled = true;
                this.issueWarningQuota = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether issue warning quota value is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool IssueWarningQuotaModificationEnabled
        {
            get
            {
                return this.issueWarningQuotaModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets prohibit send quota value.
        /// </summary>
        /// <value>
        /// Prohibit send quota value.
        /// </value>
        public LargeInteger ProhibitSendQuota
        {
            get
            {
                return this.prohibitSendQuota;
            }

            set
            {
                this.prohibitSendQuotaModificationEnabled = true;
                this.prohibitSendQuota = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether prohibit send quota value is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool ProhibitSendQuotaModificationEnabled
        {
            get
            {
                return this.prohibitSendQuotaModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets prohibit send and receive quota value.
        /// </summary>
        /// <value>
        /// Prohibit send and receive quota value.
        /// </value>
        public LargeInteger ProhibitSendReceiveQuota
        {
            get
            {
                return this.prohibitSendReceiveQuota;
            }

            set
            {
                this.prohibitSendReceiveQuotaModificationEnabled = true;
                this.prohibitSendReceiveQuota = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether prohibit send and receive quota value is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool ProhibitSendReceiveQuotaModificationEnabled
        {
            get
            {
                return this.prohibitSendReceiveQuotaModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets use database retention defaults value.
        /// </summary>
        /// <value>
        /// Use database retention defaults value.
        /// </value>
        public bool UseDatabaseRetentionDefaults
        {
            get
            {
                return this.useDatabaseRetentionDefaults;
            }

            set
            {
                // The order is reversed compared with the other setters, which has no effect.
                this.useDatabaseRetentionDefaults = value;
                this.useDatabaseRetentionDefaultsModificationEnabled = true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether use database retention defaults value is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool UseDatabaseRetentionDefaultsModificationEnabled
        {
            get
            {
                return this.useDatabaseRetentionDefaultsModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets retain deleted items for value.
        /// </summary>
        /// <value>
        /// Retain deleted items for value.
        /// </value>
        public int RetainDeletedItemsFor
        {
            get
            {
                return this.retainDeletedItemsFor;
            }

            set
            {
                // Any int is stored as given; there is no range check.
                this.retainDeletedItemsForModificationEnabled = true;
                this.retainDeletedItemsFor = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether retain deleted items for value is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool RetainDeletedItemsForModificationEnabled
        {
            get
            {
                return this.retainDeletedItemsForModificationEnabled;
            }
        }

        /// <summary>
        /// Gets or sets retain deleted items until backup indicator.
        /// </summary>
        /// <value>
        /// Retain deleted items until backup indicator.
        /// </value>
        public bool RetainDeletedItemsUntilBackup
        {
            get
            {
                return this.retainDeletedItemsUntilBackup;
            }

            set
            {
                // The flag for this property is named DeletedItemRetention, not after the
                // property.
                this.deletedItemRetentionModificationEnabled = true;
                this.retainDeletedItemsUntilBackup = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether retain deleted items until backup value is modified. Does not serialize.
        /// </summary>
        /// <value>
        /// <c>true</c> if modified; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool DeletedItemRetentionModificationEnabled
        {
            // This flag is set only by the RetainDeletedItemsUntilBackup setter.
            get
            {
                return this.deletedItemRetentionModificationEnabled;
            }
        }
    }
}
