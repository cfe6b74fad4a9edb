using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    ///  Represents the 'My team' component on the home page.
    /// </summary>
    [ComVisible(true)]
    [Guid("BE6C4FDA-9644-5BC1-AEE7-AF64B2A94D3B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMyTeamHomePageContentItem : IAdmWebUIHomePageContentItem
    {
    }
}
