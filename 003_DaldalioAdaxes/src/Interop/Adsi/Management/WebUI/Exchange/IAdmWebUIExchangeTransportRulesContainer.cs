using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange TransportRules. No caller uses a member of it yet; members are added with the code that first calls them.
    /// </summary>
    [ComVisible(true)]
    [Guid("4FD389B6-9150-5D15-BCE1-498B0D5D8AEF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeTransportRulesContainer
    {
    }
}
