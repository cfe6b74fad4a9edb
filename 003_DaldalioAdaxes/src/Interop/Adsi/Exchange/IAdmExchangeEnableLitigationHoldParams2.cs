using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Represents an automation object that contains Exchange parameters of the EnableLitigationHold action.
    /// </summary>
    [ComVisible(true),
    Guid("A030B031-AB2C-4952-BAF8-97E83C8034B7"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeEnableLitigationHoldParams2 : IAdmExchangeEnableLitigationHoldParams
    {
        /// <summary>
        /// Mailbox LitigationHoldDuration value (in days)
        /// </summary>
        int DurationDays
        { get; set; }
    }
}
