using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange  properties.
    /// </summary>
    [ComVisible(true)]
    [Guid("C595571F-D73E-5F98-AC1C-0FDD398DA2BF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeContainerPropsContainer
    {
    }
}
