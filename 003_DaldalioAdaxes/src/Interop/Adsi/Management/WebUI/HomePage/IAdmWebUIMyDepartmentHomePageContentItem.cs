using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    ///  Represents the 'My department' component on the home page.
    /// </summary>
    [ComVisible(true)]
    [Guid("14643464-6267-5607-ABBA-429CEAFA74B9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMyDepartmentHomePageContentItem : IAdmWebUIHomePageContentItem
    {
    }
}
