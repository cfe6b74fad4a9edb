using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Parameters of retention hold action
    /// </summary>
    [ComVisible(true),
    Guid("2444963D-1F01-4890-90B9-B469D7BD69F2"),
    InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeEnableRetentionHoldParams
    {
        /// <summary>
        /// Exchange retention hold start date.
        /// </summary>
        object StartDate
        { get; set; }

        /// <summary>
        /// Exchange retention hold end date.
        /// </summary>
        object EndDate
        { get; set; }
    }
}
