using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    /// <summary>
    /// Represents credentials suitable for registration of Microsoft 365 tenants using an account's username and password
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmM365UsernamePwdTenantCredential : IAdmM365TenantCredential
    {
        string Username { get; set; }

        void SetPassword(string valueArg);
    }
}
