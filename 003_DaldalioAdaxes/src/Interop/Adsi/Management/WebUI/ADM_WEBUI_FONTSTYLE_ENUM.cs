using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_FONTSTYLE_ENUM
    {
        ADM_WEBUI_FONTSTYLE_REGULAR = 0,
        adm_wuiFontStyleRegular = 1,
        ADM_WEBUI_FONTSTYLE_BOLD = 2,
        ADM_WEBUI_FONTSTYLE_ITALIC = 3,
        ADM_WEBUI_FONTSTYLE_STRIKEOUT = 4,
        ADM_WEBUI_FONTSTYLE_UNDERLINE = 5,
    }
}
