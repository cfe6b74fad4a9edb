using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// The page layout for a directory object view.
    /// </summary>
    [ComVisible(true)]
    [Guid("C364580B-BE2B-5DE6-B4BF-031BA5DCE7FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryObjectView
    {
        bool NavigationLinksEnabled { get; set; }

        IAdmWebUIDirectoryObjectViewSectionCollection Sections { get; }
    }
}
