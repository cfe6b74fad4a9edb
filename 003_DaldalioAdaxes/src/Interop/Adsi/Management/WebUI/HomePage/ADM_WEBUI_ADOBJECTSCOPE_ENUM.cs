using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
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
