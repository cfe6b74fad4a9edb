using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange RemoteMailbox properties.
    /// </summary>
    [ComVisible(true)]
    [Guid("CFB4D974-BE20-5D44-B069-59AC7C44F396")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeRemoteMailboxPropsContainer
    {
    }
}
