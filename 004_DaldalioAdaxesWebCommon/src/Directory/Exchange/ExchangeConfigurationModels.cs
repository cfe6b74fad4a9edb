/*
 * Defines two Exchange configuration enums. Both are numbered implicitly from 0, so reordering
 * their members changes the numeric values behind them.
 */
using System;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Web.Common.Core.ListView;
using Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Passed as identifierType to IAdsiConvert.ToExchangeConfigurationObjectIdentifier. DN is 0,
    /// Guid is 1 and Name is 2.
    /// </summary>
    public enum ExchangeConfigurationObjectIdentifierType
    {
        DN,
        Guid,
        Name
    }

    /// <summary>
    /// Taken by IAdsiConvert.GetExchangeConfigurationObjectName. Values run from
    /// ManagedFolderMailboxPolicy (0) to MailboxDatabase (11).
    /// </summary>
    public enum ExchangeConfigurationObjectType
    {
        ManagedFolderMailboxPolicy,
        OwaMailboxPolicy,
        SharingPolicy,
        ExpansionServer,
        UMDialPlan,
        ActiveSyncMailboxPolicy,
        MobileDeviceMailboxPolicy,
        UMMailboxPolicy,
        RoleAssignmentPolicy,
        AddressBookPolicy,
        RetentionPolicy,
        MailboxDatabase
    }
}
