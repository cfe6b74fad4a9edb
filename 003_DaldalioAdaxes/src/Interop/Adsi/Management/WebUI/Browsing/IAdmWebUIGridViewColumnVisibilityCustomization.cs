using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing
{
    /// <summary>
    /// Customization to set default visibility for a column per grid view.
    /// </summary>
    [ComVisible(true)]
    [Guid("2F0B3864-4312-52F8-BCD3-A49E5E7EDD3B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIGridViewColumnVisibilityCustomization
    {
        ADM_WEBUI_GRIDVIEWCOMPONENT_ENUM GridViewComponent { get; set; }

        int Priority { get; set; }
    }
}
