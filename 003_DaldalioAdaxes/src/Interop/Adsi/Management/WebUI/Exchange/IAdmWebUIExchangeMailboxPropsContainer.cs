using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Web interface settings container for Exchange Mailbox properties.
    /// </summary>
    [ComVisible(true)]
    [Guid("BD6AD1EE-E599-578E-9E5F-2E053D69DE71")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeMailboxPropsContainer
    {
    }
}
