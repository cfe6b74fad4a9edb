using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange Contact properties.
    /// </summary>
    [ComVisible(true)]
    [Guid("ECA20B92-FA3D-50AC-B81E-81D0F82D941A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeContactPropsContainer
    {
    }
}
