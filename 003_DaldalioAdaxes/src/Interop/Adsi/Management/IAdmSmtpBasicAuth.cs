using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// Sign-in with a user name and password; both are excluded from XML serialization and travel only through the security-sensitive data methods.
    /// </summary>
    [ComVisible(true)]
    [Guid("FB2ADACC-6034-572D-B0DC-553E3D2822CB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSmtpBasicAuth
    {
        string Password { get; set; }

        string UserName { get; set; }
    }
}
