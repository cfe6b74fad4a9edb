using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    [ComVisible(true)]
    public enum ADM_WEBUI_TARGETGROUPSELECTION_ENUM
    {
        ADM_WEBUI_TARGETGROUPSELECTION_SPECIFIC = 0,
        ADM_WEBUITRG_BUILTIN_MANDATORY = 1,
        ADM_WEBUI_ACTIONTARGETGROUPSELECTION_NOTSET = 2,
        ADM_WEBUI_ACTIONTARGETGROUPSELECTION_SPECIFIEDGROUP = 3,
    }
}
