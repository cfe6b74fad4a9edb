/*
 * One read-write flag for the booking policies section, exposed as a dual COM interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    [ComVisible(true)]
    [Guid("60BED68B-C737-541E-AFC2-D56B4B0FA925")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeBookingPoliciesSettings
    {
        bool Enabled { get; set; }
    }
}
