using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_ENUM
    {
        ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_RECENT = 0,
        ADM_WEBUI_EXECUTIONLOG_SHOWNEVER = 1,
        ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_SINGLEROW = 2,
        ADM_WEBUI_EXECUTIONLOGDISPLAYMODE_DISABLED = 3,
    }
}
