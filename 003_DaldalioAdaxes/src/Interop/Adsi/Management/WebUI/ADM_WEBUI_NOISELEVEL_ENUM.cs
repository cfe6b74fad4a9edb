using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    [ComVisible(true)]
    public enum ADM_WEBUI_NOISELEVEL_ENUM
    {
        ADM_WEBUI_NOISELEVEL_NONE = 0,
        adm_wuiNoiseMinimum = 1,
        ADM_WEBUI_NOISELEVEL_HIGH = 2,
        ADM_WEBUI_NOISELEVEL_LOW = 3,
        ADM_WEBUI_NOISELEVEL_MEDIUM = 4,
    }
}
