using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange TransportRules.
    /// </summary>
    [ComVisible(true)]
    [Guid("4FD389B6-9150-5D15-BCE1-498B0D5D8AEF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeTransportRulesContainer
    {
    }
}
