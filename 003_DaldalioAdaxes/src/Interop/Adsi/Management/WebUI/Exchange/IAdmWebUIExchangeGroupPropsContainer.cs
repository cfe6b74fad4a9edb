using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange Group properties.
    /// </summary>
    [ComVisible(true)]
    [Guid("D8AEDE9C-5FD3-5BA1-B09F-9939F810DBCB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeGroupPropsContainer
    {
    }
}
