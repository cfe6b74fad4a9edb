using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents an automation object that contains Exchange parameters of the EnableLitigationHold action.
    /// </summary>
    [ComVisible(true),
    Guid("74EC1DB1-C955-4D8D-82B5-E1DE370D582D"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeEnableLitigationHoldParams
    {
        /// <summary>
        /// Mailbox LitigationHoldComment value
        /// </summary>
        string Comment
        { get; set; }

        /// <summary>
        /// Mailbox LitigationHoldUrl value
        /// </summary>
        string Url
        { get; set; }
    }
}
