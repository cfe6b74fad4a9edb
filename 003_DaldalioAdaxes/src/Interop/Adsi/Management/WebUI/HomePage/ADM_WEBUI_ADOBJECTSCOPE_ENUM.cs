using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    [ComVisible(true)]
    public enum ADM_WEBUI_ADOBJECTSCOPE_ENUM
    {
        ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNIT = 0,
        ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNITRECURSIVE = 1,
        ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNITSONLY = 2,
        ADM_WEBUI_ADOBJECTSCOPE_BUSINESSUNITSRECURSIVE = 3,
        ADM_WEBUI_ADOBJECTSCOPE_BASE = 4,
    }
}
