using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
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
