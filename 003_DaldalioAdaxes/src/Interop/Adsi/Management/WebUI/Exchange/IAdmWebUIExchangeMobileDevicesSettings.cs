using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Controls which mobile device actions (allow, block, wipe, delete) the portal offers.
    /// </summary>
    [ComVisible(true)]
    [Guid("7461D054-3270-5B1C-8184-1DC1DB9C18BB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeMobileDevicesSettings
    {
        bool AllowOperationEnabled { get; set; }

        bool BlockOperationEnabled { get; set; }

        bool WipeOperationEnabled { get; set; }

        bool DeleteOperationEnabled { get; set; }
    }
}
