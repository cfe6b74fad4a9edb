using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_BOOL_EDITOR_MODE_ENUM
    {
        ADM_WEBUI_BOOL_EDITOR_DROPDOWN = 0,
        ADM_WEBUI_BOOL_EDITOR_CHECKBOX = 1,
        ADM_WEBUI_BOOL_EDITOR_3STATE_CHECKBOX = 2,
    }
}
