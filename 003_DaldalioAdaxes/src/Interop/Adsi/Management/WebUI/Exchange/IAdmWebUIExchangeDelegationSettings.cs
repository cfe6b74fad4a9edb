using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Settings of the mailbox delegation part of the Exchange property page.
    /// </summary>
    [ComVisible(true)]
    [Guid("37B4B43E-DB5A-5456-8C91-B4F7C1651883")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeDelegationSettings
    {
        bool SendAsEnabled { get; set; }

        bool SendOnBehalfOfEnabled { get; set; }

        bool FullAccessEnabled { get; set; }
    }
}
