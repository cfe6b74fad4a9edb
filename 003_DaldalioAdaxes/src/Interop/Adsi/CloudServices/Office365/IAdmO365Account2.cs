using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Extends <see cref="IAdmO365Account"/> with the newer form of the properties and the check of service plans.
    /// </summary>
    [ComVisible(true)]
    [Guid("D1A74A25-7529-57BB-A68B-5829060466CB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Account2 : IAdmO365Account
    {
        IAdmO365AccountProperties GetOffice365Properties2();

        /// <summary>
        /// Checks the service plans to assign under the SKU; the display names of the services that
        /// cannot be assigned come back in warningArg.
        /// </summary>
        bool ValidateServices(string skuPartNumberArg, IAdmO365Service[] servicesArg, out string warningArg);

        void PingIAdmO365Account2();
    }
}
