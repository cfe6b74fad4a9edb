/*
 * Four independent boolean switches that a COM client sets to choose which mailbox usage, last
 * logon, quota and retention details appear; the interface holds no logic of its own.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Options for the mailbox usage and quota information shown.
    /// </summary>
    [ComVisible(true)]
    [Guid("24FF7F58-8B4E-57F3-9E9A-8E3391EE2E9F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeMailboxUsageSettings
    {
        bool UsageInfoEnabled { get; set; }

        bool LastLogonEnabled { get; set; }

        bool StorageQuotasEnabled { get; set; }

        bool DeletedItemsRetentionEnabled { get; set; }
    }
}
