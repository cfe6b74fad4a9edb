using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// How the Unified Messaging PIN of a mailbox is reset.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeUMResetPinParams
    {
        /// <summary>
        /// The new PIN; not used when GeneratePinAutomatically is true.
        /// </summary>
        string Pin { get; set; }

        bool GeneratePinAutomatically { get; set; }

        /// <summary>
        /// Whether the user must change the PIN at the next logon.
        /// </summary>
        bool PinExpired { get; set; }
    }
}
