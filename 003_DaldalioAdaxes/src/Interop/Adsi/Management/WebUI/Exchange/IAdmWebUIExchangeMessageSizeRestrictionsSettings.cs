using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Options for showing the send and receive message size limits.
    /// </summary>
    [ComVisible(true)]
    [Guid("8399AEDF-C0A6-5C03-A589-EEAF4D0D57B3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeMessageSizeRestrictionsSettings
    {
        bool MaxReceivingMessageSizeEnabled { get; set; }

        bool MaxSendingMessageSizeEnabled { get; set; }
    }
}
