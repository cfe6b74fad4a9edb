using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange OrganizationConfig.
    /// </summary>
    [ComVisible(true)]
    [Guid("095209B3-B707-51FA-A1D3-72D59BE08FB1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeOrganizationConfigContainer
    {
    }
}
