using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Contains settings for a custom message in the web portal UI.
    /// </summary>
    [ComVisible(true)]
    [Guid("06C71555-2B7C-55DA-9185-41F075BBDC41")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUICustomMessage
    {
        bool Enabled { get; set; }

        string Text { get; set; }
    }
}
