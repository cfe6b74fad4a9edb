using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange MigrationBatches.
    /// </summary>
    [ComVisible(true)]
    [Guid("0B3C1E6A-294D-5BA8-A778-AAAEEBDB6C93")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeMigrationBatchesContainer
    {
    }
}
