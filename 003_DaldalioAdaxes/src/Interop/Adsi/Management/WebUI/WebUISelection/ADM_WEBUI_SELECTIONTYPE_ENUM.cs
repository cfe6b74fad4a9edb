using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    [ComVisible(true)]
    public enum ADM_WEBUI_SELECTIONTYPE_ENUM
    {
        ADM_WEBUI_SELECTIONTYPE_NONE = 0,
        adm_wuiSelectionNone = 1,
    }
}
