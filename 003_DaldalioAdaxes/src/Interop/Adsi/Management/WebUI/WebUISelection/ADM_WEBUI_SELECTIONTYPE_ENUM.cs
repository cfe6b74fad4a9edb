using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_SELECTIONTYPE_ENUM
    {
        ADM_WEBUI_SELECTIONTYPE_NONE = 0,
        adm_wuiSelectionNone = 1,
    }
}
