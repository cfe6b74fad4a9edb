using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_FONTDISTORTIONLEVEL_ENUM
    {
        ADM_WEBUI_FONTDISTORTIONLEVEL_NONE = 0,
        ADM_WEBUI_FONTDISTORTIONLEVEL_LOW = 1,
        adm_wuiFontDistortionMinimum = 2,
        ADM_WEBUI_FONTDISTORTION_NONE = 3,
        ADM_WEBUI_FONTDISTORTION_HIGH = 4,
        ADM_WEBUI_FONTDISTORTION_LOW = 5,
        ADM_WEBUI_FONTDISTORTION_MEDIUM = 6,
    }
}
