using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// The largest messages an Exchange recipient may receive and send.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMessageSizeRestrictions
    {
        IAdmByteQuantifiedSize MaxReceiveSize { get; set; }

        bool MaxReceiveSizeModificationEnabled { get; set; }

        IAdmByteQuantifiedSize MaxSendSize { get; set; }

        bool MaxSendSizeModificationEnabled { get; set; }
    }
}
