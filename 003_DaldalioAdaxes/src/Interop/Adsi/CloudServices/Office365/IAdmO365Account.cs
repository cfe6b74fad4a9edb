using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// A directory account that can be linked to a Microsoft 365 account of a registered tenant.
    /// </summary>
    [ComVisible(true)]
    [Guid("3B7F3F7F-470A-519E-A425-A4CAB3915ADB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Account
    {
        /// <summary>
        /// DN of the tenant the account is associated with.
        /// </summary>
        string AssociatedTenantDN { get; }

        IAdmO365AccountProperties GetOffice365Properties();

        void SetOffice365Properties(IAdmO365AccountProperties propertiesArg);

        /// <summary>
        /// Callers invoke it to find out whether the object supports this interface at all.
        /// </summary>
        void PingIAdmO365Account();
    }
}
