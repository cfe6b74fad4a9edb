using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    /// An item of the home page content; ContentType tells which derived interface it implements.
    /// </summary>
    [ComVisible(true)]
    [Guid("F130C61C-3A4E-5598-B8B7-553EEAC284E5")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIHomePageContentItem
    {
        ADM_WEBUI_HOMEPAGECONTENTTYPE_ENUM ContentType { get; }

        string Id { get; }

        bool Enabled { get; set; }

        string Title { get; set; }
    }
}
