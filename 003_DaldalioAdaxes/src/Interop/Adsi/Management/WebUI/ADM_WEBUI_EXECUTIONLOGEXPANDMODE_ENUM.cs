using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ENUM
    {
        ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ERROR = 0,
        ADM_WEBUI_EXECUTIONLOG_EXPANDALWAYS = 1,
        ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ALWAYSEXPAND = 2,
        ADM_WEBUI_EXECUTIONLOGEXPANDMODE_NEVEREXPAND = 3,
        AdmWebUIAlwaysExpand = 4,
        AdmWebUIAlwaysCollapse = 5,
        ADM_WEBUI_EXECUTIONLOGEXPANDMODE_COLLAPSED = 6,
        ADM_WEBUI_EXECUTIONLOGEXPANDMODE_NONSUCCESS = 7,
        ADM_WEBUI_EXECUTIONLOGEXPANDMODE_ALWAYS = 8,
    }
}
