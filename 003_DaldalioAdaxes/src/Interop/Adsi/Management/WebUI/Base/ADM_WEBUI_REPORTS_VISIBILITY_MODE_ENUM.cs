using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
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
