using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management
{
    /// <summary>
    /// SMTP authentication with a user name and password.
    /// </summary>
    [ComVisible(true)]
    [Guid("FB2ADACC-6034-572D-B0DC-553E3D2822CB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmSmtpBasicAuth : IAdmSmtpAuth
    {
        string Password { get; set; }

        string UserName { get; set; }
    }
}
