using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// A Unified Messaging (EUM) proxy address: an extension in a dial plan.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeUMProxyAddress : IAdmExchangeProxyAddress
    {
        /// <summary>
        /// The extension number.
        /// </summary>
        string Extension { get; set; }

        /// <summary>
        /// The phone context of the dial plan the extension belongs to.
        /// </summary>
        string PhoneContext { get; set; }

        string DialPlanName { get; }
    }
}
