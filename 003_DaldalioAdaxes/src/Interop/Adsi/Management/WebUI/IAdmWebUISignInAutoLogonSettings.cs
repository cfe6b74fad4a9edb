using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Automatic logon configuration settings, container for two-factor authentication methods settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("AD25CEDC-1816-5F64-97BC-1B9D892C0817")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInAutoLogonSettings
    {
        bool Enabled { get; set; }
    }
}
