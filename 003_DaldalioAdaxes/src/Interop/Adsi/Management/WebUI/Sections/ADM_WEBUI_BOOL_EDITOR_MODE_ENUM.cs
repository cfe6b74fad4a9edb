using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    [ComVisible(true)]
    public enum ADM_WEBUI_BOOL_EDITOR_MODE_ENUM
    {
        ADM_WEBUI_BOOL_EDITOR_DROPDOWN = 0,
        ADM_WEBUI_BOOL_EDITOR_CHECKBOX = 1,
        ADM_WEBUI_BOOL_EDITOR_3STATE_CHECKBOX = 2,
    }
}
