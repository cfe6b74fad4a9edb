using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365
{
    /// <summary>
    /// Settings of one service plan within a Microsoft 365 SKU.
    /// </summary>
    [ComVisible(true)]
    [Guid("BAC96237-3282-5D82-BFA7-CAA4D90A79BC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIO365ServiceSettings
    {
        string ServiceName { get; set; }

        bool DefaultState { get; set; }

        bool Visible { get; set; }
    }
}
