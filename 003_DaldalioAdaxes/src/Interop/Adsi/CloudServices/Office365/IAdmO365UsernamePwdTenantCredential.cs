using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Represents credentials suitable for registration of Office 365 tenants in Adaxes using an account's username and password
    /// </summary>
    [ComVisible(true)]
    [Guid("3D488AF2-7E01-5586-B4C9-00E4F08DAF3A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365UsernamePwdTenantCredential
    {
        string Username { get; set; }

        void SetPassword(string valueArg);
    }
}
