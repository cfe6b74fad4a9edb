using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Browsing
{
    /// <summary>
    /// Contains settings for the Browsing view quick select filter item.
    /// </summary>
    [ComVisible(true)]
    [Guid("11BEAB43-1655-5D8B-9804-25B7F7B1E202")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIQuickSelectFilterItem
    {
        ADM_WEBUI_QUICKSELECTFILTERITEM_ENUM ItemId { get; set; }

        bool Enabled { get; set; }

        int Priority { get; set; }

        bool InMore { get; set; }
    }
}
