using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Settings of the delivery options part of the Exchange property page.
    /// </summary>
    [ComVisible(true)]
    [Guid("2070ED8A-63D9-57DA-B5AE-CA5ACAD7DDF9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeDeliveryOptionsSettings
    {
        bool ForwardingAddressEnabled { get; set; }

        bool RecipientsLimitsEnabled { get; set; }
    }
}
