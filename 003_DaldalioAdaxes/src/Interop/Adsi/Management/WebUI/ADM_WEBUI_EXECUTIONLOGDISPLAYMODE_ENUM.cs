using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    [ComVisible(true)]
    public enum ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM
    {
        ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_RECENT = 0,
        ADM_WEBUI_EXECUTIONLOG_SHOWNEVER = 1,
        ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_SINGLEROW = 2,
        ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_DISABLED = 3,
    }
}
