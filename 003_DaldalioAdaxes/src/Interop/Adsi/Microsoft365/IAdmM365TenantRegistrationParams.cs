using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Microsoft365
{
    /// <summary>
    /// What registering a Microsoft 365 tenant needs: the credential and the national cloud.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmM365TenantRegistrationParams
    {
        IAdmM365TenantCredential Credential { get; set; }

        ADM_M365NATIONALCLOUD_ENUM NationalCloud { get; set; }
    }
}
