using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange ArbitrationMailboxes.
    /// </summary>
    [ComVisible(true)]
    [Guid("AFA9DEFD-5A9D-53A2-87E3-6C911A684406")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeArbitrationMailboxesContainer
    {
    }
}
