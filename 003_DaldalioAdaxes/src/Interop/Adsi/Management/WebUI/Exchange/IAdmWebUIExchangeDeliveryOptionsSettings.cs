using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Delivery-option switches; both default to false when their attribute is missing from the stored XML.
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
