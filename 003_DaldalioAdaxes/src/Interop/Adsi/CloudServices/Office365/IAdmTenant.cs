using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// A registered cloud tenant.
    /// </summary>
    [ComVisible(true)]
    [Guid("FE352658-94E1-5AA4-A80A-2678F482DC0F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmTenant
    {
    }
}
