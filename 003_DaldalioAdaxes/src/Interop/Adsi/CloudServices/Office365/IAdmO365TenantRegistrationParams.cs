using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represents a collection of parameters which are used for registration of Adaxes Office 365 tenants
    /// </summary>
    [ComVisible(true)]
    [Guid("1AF711B7-2BCA-5BBC-A2CB-BBCACEC56A00")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365TenantRegistrationParams
    {
        IAdmO365TenantCredential Credential { get; set; }

        ADM_O365NATIONALCLOUD_ENUM NationalCloud { get; set; }
    }
}
