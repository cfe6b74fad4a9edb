/*
 * Three read-write flags for the booking delegates controls, declared as a dual COM interface for
 * dispatch and vtable callers.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    [ComVisible(true)]
    [Guid("0AAFA2D9-5B13-57BD-8276-EFE3FF8F0E9F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeBookingDelegatesSettings
    {
        bool DelegatesEnabled { get; set; }

        bool BookingRequestsEnabled { get; set; }

        bool OutOfPolicyRequestsEnabled { get; set; }
    }
}
