using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    [ComVisible(true)]
    public enum ADM_WEBUI_REPORTS_VISIBILITY_MODE_ENUM
    {
        ADM_WEBUIRVM_ALLOW_ALL = 0,
        ADM_WEBUIRVM_ALLOW_SOME = 1,
        ADM_WEBUI_REPORTS_VISIBILITY_NORMAL = 2,
        ADM_WEBUI_REPORTS_VISIBILITY_MODE_VISIBLE_FOR_READ = 3,
        modeShowAll = 4,
        modeShowSpecific = 5,
    }
}
