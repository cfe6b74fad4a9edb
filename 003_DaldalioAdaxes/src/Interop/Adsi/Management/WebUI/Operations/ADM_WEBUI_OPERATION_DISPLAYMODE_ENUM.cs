using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_OPERATION_DISPLAYMODE_ENUM
    {
        ADM_WEBUI_OPERATION_DISPLAYMODE_NOME = 0,
        ADM_WEBUI_OPERATION_DISPLAYMODE_ELLIPSIS = 1,
        ADM_WEBUI_OPERATION_DISPLAYMODE_HIDE = 2,
        ADM_WEBUI_DISPLAYENABLED = 3,
        ADM_WEBUI_DISPLAYDISABLED = 4,
        ADM_WEBUI_OPERATION_DISPLAYMODE_CONTEXT = 5,
        ADM_WEBUI_OPERATION_DISPLAYMODE_VISIBLE_ALWAYS = 6,
        ADM_WEBUI_OPERATION_DISPLAYMODE_SHOW = 7,
        ADM_WEBUI_OPERATION_DISPLAYMODE_VISIBLE = 8,
        ADM_WEBUI_OPERATION_DISPLAYMODE_HIDDEN = 9,
        admWebUIOperationDisplayModeDefaultNotVisible = 10,
    }
}
