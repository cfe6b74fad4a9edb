/*
 * Extends the parameters container with storage limits for a mailbox: a switch to use the
 * database's quota defaults, three size quotas as IAdmByteQuantifiedSize, each with its own flag,
 * and deleted item retention settings.
 */
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [Guid("18DEC3E3-7C58-487A-BD96-50FCD5A8C669")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)] 
    public interface IAdmExchangeStorageQuotas
        : IAdmExchangeParametersContainer
    {
        bool UseDatabaseQuotaDefaults { get; set;}
        bool UseDatabaseQuotaDefaultsModificationEnabled { get; set; }
        IAdmByteQuantifiedSize IssueWarningQuota { get; set; }
        bool IssueWarningQuotaModificationEnabled { get; set;}
        IAdmByteQuantifiedSize ProhibitSendQuota { get; set;}
        bool ProhibitSendQuotaModificationEnabled { get; set;}
        IAdmByteQuantifiedSize ProhibitSendReceiveQuota { get; set;}
        bool ProhibitSendReceiveQuotaModificationEnabled { get; set;}
        bool UseDatabaseRetentionDefaults { get; set;}
        int RetainDeletedItemsFor { get; set;}
        bool RetainDeletedItemsForModificationEnabled { get; set;}
        /// <summary>
        /// Unlike the quotas, UseDatabaseRetentionDefaults and RetainDeletedItemsUntilBackup have
        /// no flag named after them; the only retention flags are
        /// RetainDeletedItemsForModificationEnabled and DeletedItemRetentionModificationEnabled.
        /// </summary>
        bool RetainDeletedItemsUntilBackup { get; set;}
        bool DeletedItemRetentionModificationEnabled { get; set;}
    }
}
