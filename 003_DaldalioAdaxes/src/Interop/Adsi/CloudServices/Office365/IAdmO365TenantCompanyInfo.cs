using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Company information of a registered Microsoft 365 tenant. No caller uses a member of it yet; members are added with the code that first calls them.
    /// </summary>
    [ComVisible(true)]
    [Guid("B1444645-BFE5-56AC-9158-783389B773BB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365TenantCompanyInfo
    {
    }
}
