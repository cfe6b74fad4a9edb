using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Options for showing the accept and reject sender lists.
    /// </summary>
    [ComVisible(true)]
    [Guid("C00CB0E5-23CE-5AD9-A9D3-8FA9B753EB9B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeMessageDeliveryRestrictionsSettings
    {
        bool AcceptMessagesFromEnabled { get; set; }

        bool RejectMessagesFromEnabled { get; set; }
    }
}
