using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    ///  Represents the Managed domains component on the home page.
    /// </summary>
    [ComVisible(true)]
    [Guid("FD0CE18D-161C-5C04-9805-D46C8A50BE95")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIManagedDomainsHomePageContentItem : IAdmWebUIHomePageContentItem
    {
    }
}
