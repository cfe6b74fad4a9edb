using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    /// <summary>
    /// Represents credentials suitable for registration of Microsoft 365 tenants using App ID and secret
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmM365AppSecretTenantCredential : IAdmM365TenantCredential
    {
        string AppId { get; set; }

        string TenantId { get; set; }

        string AppDisplayName { get; }

        void SetSecret(string valueArg);
    }
}
