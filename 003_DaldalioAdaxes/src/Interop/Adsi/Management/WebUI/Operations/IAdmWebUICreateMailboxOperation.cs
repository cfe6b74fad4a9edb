/*
 * Extends IAdmWebUIOperation2 with one read-write reference to Exchange mailbox creation settings
 * from the Exchange namespace. Assigning it swaps the whole settings object.
 */
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Web interface create mailbox operation.
    /// </summary>
    [ComVisible(true)]
    [Guid("CA9938D3-1235-51C7-A4A3-54F9A861717A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICreateMailboxOperation : IAdmWebUIOperation2
    {
        IAdmWebUICreateExchangeMailboxSettings CreateMailboxSettings { get; set; }
    }
}
