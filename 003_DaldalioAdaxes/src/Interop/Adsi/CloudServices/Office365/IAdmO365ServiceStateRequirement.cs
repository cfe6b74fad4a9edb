using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// A requirement on the state of a Microsoft 365 service plan, used by business rule conditions.
    /// </summary>
    [ComVisible(true)]
    [Guid("0295B28F-A488-5C64-B8B2-263E29E86171")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365ServiceStateRequirement
    {
    }
}
