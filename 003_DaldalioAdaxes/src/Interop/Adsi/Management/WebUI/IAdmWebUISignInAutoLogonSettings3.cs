using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Automatic logon configuration settings, container for two-factor authentication methods settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("4BE9A79D-57DD-5378-9DBA-466A426B5F76")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInAutoLogonSettings3 : IAdmWebUISignInAutoLogonSettings2
    {
        IAdmWebUISignInTotpSettings TotpSettings { get; set; }

        void PingIAdmWebUISignInAutoLogonSettings3();
    }
}
