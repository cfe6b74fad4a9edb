using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_TARGETGROUPSELECTION_ENUM
    {
        ADM_WEBUI_TARGETGROUPSELECTION_SPECIFIC = 0,
        ADM_WEBUITRG_BUILTIN_MANDATORY = 1,
        ADM_WEBUI_ACTIONTARGETGROUPSELECTION_NOTSET = 2,
        ADM_WEBUI_ACTIONTARGETGROUPSELECTION_SPECIFIEDGROUP = 3,
    }
}
