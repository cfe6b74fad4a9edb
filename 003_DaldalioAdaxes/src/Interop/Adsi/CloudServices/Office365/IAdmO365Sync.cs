using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Synchronization of the Microsoft 365 data of a tenant.
    /// </summary>
    [ComVisible(true)]
    [Guid("7A65594A-7A4D-5FED-B6B0-1EBD6FE88CD8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmO365Sync
    {
    }
}
