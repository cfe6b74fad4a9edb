/*
 * Declares the dual COM interface for the Web interface move mailbox operation. It adds only the
 * move settings to IAdmWebUIOperation2.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface move mailbox operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("9F1C98F6-A606-5D5A-BC81-E9DC65BB5E3B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMoveMailboxOperation : IAdmWebUIOperation2
    {
        /// <summary>
        /// IAdmWebUIExchangeTasksOperation exposes the same settings type through its own
        /// MoveMailboxSettings.
        /// </summary>
        IAdmWebUIMoveExchangeMailboxSettings MoveMailboxSettings { get; set; }
    }
}
