/*
 * Identifies a tenant credential by kind only. CredentialType is read-only, and its named values
 * are APPSECRET (0) and USERNAMEPWD (1).
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Microsoft 365 tenant credential.
    /// </summary>
    [ComVisible(true)]
    [Guid("8B95D3E0-4976-5FD9-8143-CF6A1A1C476B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365TenantCredential
    {
        ADM_O365TENANT_CREDTYPE_ENUM CredentialType { get; }
    }
}
