/*
 * Presents a mailbox's quota and deleted-item retention settings as typed views over named entries
 * in the inherited Parameters collection. The constructor ties each entry to a directory
 * attribute. Public properties cast the entry to its parameter type and read or write Value, and
 * the ModificationEnabled properties switch each entry's flag. The internal properties reach the
 * nullable ValueInternal and the untyped DefaultValue of the same entries.
 * SynchronizeWithExchangeVersions checks the target Exchange versions and may cancel pending
 * retention-switch changes, reporting through its out flag.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    /// <summary>
    /// Holds the storage quotas and the deleted item retention of a mailbox as entries in the
    /// inherited Parameters collection. The two retention switches (database defaults, keep until
    /// backup) are written together to deletedItemFlags, so one modification flag covers both.
    /// </summary>
    [Serializable]
    internal class AdmExchangeStorageQuotas : AdmExchangeParametersContainer, IAdmExchangeStorageQuotas
    {
        #region Constants

        /// <summary>
        /// Keys into Parameters. Every accessor below casts the entry stored under its key, so each
        /// key must keep the parameter type it is given in the constructor, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private const string UseDatabaseQuotaDefaultsName = "UseDatabaseQuotaDefaults";
        private const string IssueWarningQuotaName = "IssueWarningQuota";
        private const string ProhibitSendQuotaName = "ProhibitSendQuota";
        private const string ProhibitSendReceiveQuotaName = "ProhibitSendReceiveQuota";
        private const string UseDatabaseRetentionDefaultsName = "UseDatabaseRetentionDefaults";
        private const string RetainDeletedItemsUntilBackupName = "RetainDeletedItemsUntilBackup";
        private const string RetainDeletedItemsForName = "RetainDeletedItemsFor";

        #endregion

        #region Constructor

        public AdmExchangeStorageQuotas()
        {
            // Each entry pairs a key with the attribute name handed to its parameter. The casts in
            // the accessors rely on the parameter types chosen here: Boolean for the switches,
            // ByteQuantifiedSize for the three quotas, Int for the retention period.
            Parameters.Add(UseDatabaseQuotaDefaultsName, new BooleanValueExchangeParameter("mDBUseDefaults"));
            Parameters.Add(IssueWarningQuotaName, new ByteQuantifiedSizeValueParameter("mDBStorageQuota"));
            Parameters.Add(ProhibitSendQuotaName, new ByteQuantifiedSizeValueParameter("mDBOverQuotaLimit"));
            Parameters.Add(ProhibitSendReceiveQuotaName, new ByteQuantifiedSizeValueParameter("mDBOverHardQuotaLimit"));
            Parameters.Add(UseDatabaseRetentionDefaultsName, new BooleanValueExchangeParameter("deletedItemFlags"));
            // This switch has its own key and its own Value even though its attribute name matches
            // the entry above.
            Parameters.Add(RetainDeletedItemsUntilBackupName, new BooleanValueExchangeParameter("deletedItemFlags"));
            Parameters.Add(RetainDeletedItemsForName, new IntValueExchangeParameter("garbageCollPeriod"));
        }

        #endregion

        #region IAdmExchangeStorageQuotas Members

        public bool UseDatabaseQuotaDefaults
        {
            // The setter only writes Value; this class does not touch the matching
            // ModificationEnabled flag here.
            get { return ((BooleanValueExchangeParameter)Parameters[UseDatabaseQuotaDefaultsName]).Value; }
            set { ((BooleanValueExchangeParameter)Parameters[UseDatabaseQuotaDefaultsName]).Value = value; }
        }

        public bool UseDatabaseQuotaDefaultsModificationEnabled
        {
            get { return Parameters[UseDatabaseQuotaDefaultsName].ModificationEnabled; }
            set { Parameters[UseDatabaseQuotaDefaultsName].ModificationEnabled = value; }
        }

        /// <summary>
        /// The public quota properties use the IAdmByteQuantifiedSize interface. The internal
        /// counterparts further down work with the concrete AdmByteQuantifiedSize through
        /// ValueInternal on the same entry.
        /// </summary>
        public IAdmByteQuantifiedSize IssueWarningQuota
        {
            get { return ((ByteQuantifiedSizeValueParameter)Parameters[IssueWarningQuotaName]).Value; }
            set { ((ByteQuantifiedSizeValueParameter)Parameters[IssueWarningQuotaName]).Value = value; }
        }

        public bool IssueWarningQuotaModificationEnabled
        {
            get { return Parameters[IssueWarningQuotaName].ModificationEnabled; }
            set { Parameters[IssueWarningQuotaName].ModificationEnabled = value; }
        }

        public IAdmByteQuantifiedSize ProhibitSendQuota
        {
            get { return ((ByteQuantifiedSizeValueParameter)Parameters[ProhibitSendQuotaName]).Value; }
            set { ((ByteQuantifiedSizeValueParameter)Parameters[ProhibitSendQuotaName]).Value = value; }
        }

        public bool ProhibitSendQuotaModificationEnabled
        {
            get { return Parameters[ProhibitSendQuotaName].ModificationEnabled; }
            set { Parameters[ProhibitSendQuotaName].ModificationEnabled = value; }
        }

        public IAdmByteQuantifiedSize ProhibitSendReceiveQuota
        {
            get { return ((ByteQuantifiedSizeValueParameter)Parameters[ProhibitSendReceiveQuotaName]).Value; }
            set { ((ByteQuantifiedSizeValueParameter)Parameters[ProhibitSendReceiveQuotaName]).Value = value; }
        }

        public bool ProhibitSendReceiveQuotaModificationEnabled
        {
            get { return Parameters[ProhibitSendReceiveQuotaName].ModificationEnabled; }
            set { Parameters[ProhibitSendReceiveQuotaName].ModificationEnabled = value; }
        }

        /// <summary>
        /// This switch and RetainDeletedItemsUntilBackup have no modification flag property of
        /// their own; DeletedItemRetentionModificationEnabled governs both.
        /// </summary>
        public bool UseDatabaseRetentionDefaults
        {
            get { return ((BooleanValueExchangeParameter)Parameters[UseDatabaseRetentionDefaultsName]).Value; }
            set { ((BooleanValueExchangeParameter)Parameters[UseDatabaseRetentionDefaultsName]).Value = value; }
        }

        /// <summary>
        /// The retention period has its own flag, separate from the two switches, so it can be
        /// changed without them.
        /// </summary>
        public int RetainDeletedItemsFor
        {
            get { return ((IntValueExchangeParameter)Parameters[RetainDeletedItemsForName]).Value; }
            set { ((IntValueExchangeParameter)Parameters[RetainDeletedItemsForName]).Value = value; }
        }

        public bool RetainDeletedItemsForModificationEnabled
        {
            get { return Parameters[RetainDeletedItemsForName].ModificationEnabled; }
            set { Parameters[RetainDeletedItemsForName].ModificationEnabled = value; }
        }

        public bool RetainDeletedItemsUntilBackup
        {
            get { return ((BooleanValueExchangeParameter)Parameters[RetainDeletedItemsUntilBackupName]).Value; }
            set { ((BooleanValueExchangeParameter)Parameters[RetainDeletedItemsUntilBackupName]).Value = value; }
        }

        public bool DeletedItemRetentionModificationEnabled
        {
            // The getter reads only the use-defaults entry's flag. The two flags agree only while
            // they are changed through this property.
            get { return Parameters[UseDatabaseRetentionDefaultsName].ModificationEnabled; }
            set
            {
                // Both flags are set to the same value, so the two switches are always marked for
                // change together through this property.
                Parameters[UseDatabaseRetentionDefaultsName].ModificationEnabled = value;
                Parameters[RetainDeletedItemsUntilBackupName].ModificationEnabled = value;
            }
        }

        #endregion

        #region Additional properties for internal usage

        /// <summary>
        /// The internal properties work on the same entries as the public ones, so a change made
        /// through either side shows on the other.
        /// </summary>
        internal AdmByteQuantifiedSize IssueWarningQuotaInternal
        {
            get { return ((ByteQuantifiedSizeValueParameter)Parameters[IssueWarningQuotaName]).ValueInternal; }
            set { ((ByteQuantifiedSizeValueParameter)Parameters[IssueWarningQuotaName]).ValueInternal = value; }
        }

        internal AdmByteQuantifiedSize ProhibitSendQuotaInternal
        {
            get { return ((ByteQuantifiedSizeValueParameter)Parameters[ProhibitSendQuotaName]).ValueInternal; }
            set { ((ByteQuantifiedSizeValueParameter)Parameters[ProhibitSendQuotaName]).ValueInternal = value; }
        }

        internal AdmByteQuantifiedSize ProhibitSendReceiveQuotaInternal
        {
            get { return ((ByteQuantifiedSizeValueParameter)Parameters[ProhibitSendReceiveQuotaName]).ValueInternal; }
            set { ((ByteQuantifiedSizeValueParameter)Parameters[ProhibitSendReceiveQuotaName]).ValueInternal = value; }
        }

        /// <summary>
        /// The nullable value tells "not set" apart from zero days.
        /// </summary>
        internal int? RetainDeletedItemsForInternal
        {
            get { return ((IntValueExchangeParameter)Parameters[RetainDeletedItemsForName]).ValueInternal; }
            set { ((IntValueExchangeParameter)Parameters[RetainDeletedItemsForName]).ValueInternal = value; }
        }

        /// <summary>
        /// The database's quotas, shown while the mailbox uses the database defaults.
        /// </summary>
        internal object IssueWarningQuotaDefaultValue
        {
            // DefaultValue is typed object and is passed through without conversion, so callers
            // must know what they stored and cast it back.
            get { return Parameters[IssueWarningQuotaName].DefaultValue; }
            set { Parameters[IssueWarningQuotaName].DefaultValue = value; }
        }

        internal object ProhibitSendQuotaDefaultValue
        {
            get { return Parameters[ProhibitSendQuotaName].DefaultValue; }
            set { Parameters[ProhibitSendQuotaName].DefaultValue = value; }
        }

        internal object ProhibitSendReceiveQuotaDefaultValue
        {
            get { return Parameters[ProhibitSendReceiveQuotaName].DefaultValue; }
            set { Parameters[ProhibitSendReceiveQuotaName].DefaultValue = value; }
        }

        internal object RetainDeletedItemsForDefaultValue
        {
            get { return Parameters[RetainDeletedItemsForName].DefaultValue; }
            set { Parameters[RetainDeletedItemsForName].DefaultValue = value; }
        }

        /// <summary>
        /// The database's deleted item retention, shown while the mailbox uses the database defaults.
        /// </summary>
        internal object DeletedItemRetentionDefaultValue
        {
            // The deleted item retention default is kept only on the use-defaults entry; this
            // class never reads or writes the until-backup entry's DefaultValue.
            get { return Parameters[UseDatabaseRetentionDefaultsName].DefaultValue; }
            set { Parameters[UseDatabaseRetentionDefaultsName].DefaultValue = value; }
        }

        /// <summary>
        /// The online service keeps no per-mailbox deleted item retention switches; a pending change
        /// of them is dropped when every target version is the online service, and the out flag tells so.
        /// </summary>
        internal void SynchronizeWithExchangeVersions(ADM_EXCHANGE_VERSION[] versionsArg,
            out bool unsupportedModificationsRemovedArg)
        {
            // Cleared first, so the out value is false on every path that leaves the settings as
            // they are.
            unsupportedModificationsRemovedArg = false;

            // Only acts when a change of the switches is pending. Quota entries and
            // RetainDeletedItemsFor are left alone whatever the versions.
            if (DeletedItemRetentionModificationEnabled
                && AdmExchangeMailParameters.ContainsVersionOnly(versionsArg, ADM_EXCHANGE_VERSION.ADM_EXCHANGE_ONLINE))
            {
                // Both switch entries are reset, matching the way their flags are set together,
                // and the out flag then reports the removal.
                Parameters[UseDatabaseRetentionDefaultsName].Reset();
                Parameters[RetainDeletedItemsUntilBackupName].Reset();
                unsupportedModificationsRemovedArg = true;
            }
        }

        #endregion
    }
}
