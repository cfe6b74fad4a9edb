using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange TransportRule.
    /// </summary>
    [ComVisible(true)]
    [Guid("11D2048E-07D2-54A5-8672-938D688F67E3")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeTransportRuleContainer
    {
    }
}
