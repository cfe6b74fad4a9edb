/*
 * Holds mailbox quota and deleted-item retention settings, each paired with a flag that turns true
 * the first time its setter runs. A flag is set even when the new value equals the old one or is
 * null. No member clears a flag. System.Text.Json calls setters only for properties present in the
 * payload, so after deserialization the flags show which fields a request actually supplied. The
 * flag properties have no setter and are marked JsonIgnore, so they never appear in serialized
 * output.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public class ExchangeMailboxStorageQuotas
    {
        private bool useDatabaseQuotaDefaults;
        private bool useDatabaseQuotaDefaultsModificationEnabled;

        private long? issueWarningQuota;
        private bool issueWarningQuotaModificationEnabled;

        private long? prohibitSendQuota;
        private bool prohibitSendQuotaModificationEnabled;

        private long? prohibitSendReceiveQuota;
        private bool prohibitSendReceiveQuotaModificationEnabled;

        private bool useDatabaseRetentionDefaults;
        private bool useDatabaseRetentionDefaultsModificationEnabled;

        private int retainDeletedItemsFor;
        private bool retainDeletedItemsForModificationEnabled;

        private bool retainDeletedItemsUntilBackup;
        /// <summary>
        /// This flag belongs to RetainDeletedItemsUntilBackup, although its name does not follow
        /// the pattern used by the other flags.
        /// </summary>
        private bool deletedItemRetentionModificationEnabled;

        public bool UseDatabaseQuotaDefaults
        {
            get { return useDatabaseQuotaDefaults; }
            set
            {
                useDatabaseQuotaDefaultsModificationEnabled = true;
                useDatabaseQuotaDefaults = value;
            }
        }
        [JsonIgnore]
        public bool UseDatabaseQuotaDefaultsModificationEnabled => useDatabaseQuotaDefaultsModificationEnabled;

        /// <summary>
        /// Assigning null still raises the flag, so a null the client sends explicitly can be told
        /// apart from an omitted field.
        /// </summary>
        public long? IssueWarningQuota
        {
            get { return issueWarningQuota; }
            set
            {
                issueWarningQuotaModificationEnabled = true;
                issueWarningQuota = value;
            }
        }
        [JsonIgnore]
        public bool IssueWarningQuotaModificationEnabled => issueWarningQuotaModificationEnabled;



        public long? ProhibitSendQuota
        {
            get { return prohibitSendQuota; }
            set
            {
                prohibitSendQuotaModificationEnabled = true;
                prohibitSendQuota = value;
            }
        }
        [JsonIgnore]
        public bool ProhibitSendQuotaModificationEnabled => prohibitSendQuotaModificationEnabled;

        public long? ProhibitSendReceiveQuota
        {
            get { return prohibitSendReceiveQuota; }
            set
            {
                prohibitSendReceiveQuotaModificationEnabled = true;
                prohibitSendReceiveQuota = value;
            }
        }
        [JsonIgnore]
        public bool ProhibitSendReceiveQuotaModificationEnabled => prohibitSendReceiveQuotaModificationEnabled;



        public bool UseDatabaseRetentionDefaults
        {
            get { return useDatabaseRetentionDefaults; }
            set
            {
                // This setter stores the value before raising the flag, the reverse of the others.
                // Nothing runs between the two assignments, so the order has no effect.
                useDatabaseRetentionDefaults = value;
                useDatabaseRetentionDefaultsModificationEnabled = true;
            }
        }
        [JsonIgnore]
        public bool UseDatabaseRetentionDefaultsModificationEnabled => useDatabaseRetentionDefaultsModificationEnabled;



        public int RetainDeletedItemsFor
        {
            get { return retainDeletedItemsFor; }
            set
            {
                retainDeletedItemsForModificationEnabled = true;
                retainDeletedItemsFor = value;
            }
        }
        [JsonIgnore]
        public bool RetainDeletedItemsForModificationEnabled => retainDeletedItemsForModificationEnabled;



        public bool RetainDeletedItemsUntilBackup
        {
            get { return retainDeletedItemsUntilBackup; }
            set
            {
                // RetainDeletedItemsUntilBackup raises only
                // deletedItemRetentionModificationEnabled, which its getter exposes as
                // DeletedItemRetentionModificationEnabled.
                deletedItemRetentionModificationEnabled = true;
                retainDeletedItemsUntilBackup = value;
            }
        }
        [JsonIgnore]
        public bool DeletedItemRetentionModificationEnabled => deletedItemRetentionModificationEnabled;
    }
}
