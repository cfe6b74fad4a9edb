using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represents credentials suitable for registration of Office 365 tenants in Adaxes using App ID and secret
    /// </summary>
    [ComVisible(true)]
    [Guid("699FDDE6-6EB0-5DC7-B305-625B33832D66")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365AppSecretTenantCredential
    {
        string AppId { get; set; }

        string TenantId { get; set; }

        string AppDisplayName { get; }

        void SetSecret(string valueArg);
    }
}
