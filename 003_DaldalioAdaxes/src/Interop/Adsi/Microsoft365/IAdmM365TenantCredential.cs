using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    /// <summary>
    /// The credential a Microsoft 365 tenant is accessed with.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmM365TenantCredential
    {
        ADM_M365TENANT_CREDTYPE_ENUM CredentialType { get; }
    }
}
