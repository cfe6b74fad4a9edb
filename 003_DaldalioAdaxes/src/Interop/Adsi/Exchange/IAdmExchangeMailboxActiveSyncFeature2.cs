using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Adds the mobile devices of the mailbox, fetched on first use.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxActiveSyncFeature2 : 
        IAdmExchangeMailboxActiveSyncFeature
    {
        /// <summary>
        /// The mobile devices partnered with the mailbox.
        /// </summary>
        IAdmExchangeMobileDeviceCollection MobileDevices { get; }
    }
}
