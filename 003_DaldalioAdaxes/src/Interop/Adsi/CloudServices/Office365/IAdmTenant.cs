using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// A registered cloud tenant. No caller uses a member of it yet; members are added with the code that first calls them.
    /// </summary>
    [ComVisible(true)]
    [Guid("FE352658-94E1-5AA4-A80A-2678F482DC0F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmTenant
    {
    }
}
