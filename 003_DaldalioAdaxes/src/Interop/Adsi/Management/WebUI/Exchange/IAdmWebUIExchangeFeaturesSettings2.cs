using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Settings for which mailbox features and client access options the portal shows.
    /// </summary>
    [ComVisible(true)]
    [Guid("6F5ED517-B825-528F-8156-8451B6CCB8D6")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeFeaturesSettings2 : IAdmWebUIExchangeFeaturesSettings
    {
    }
}
