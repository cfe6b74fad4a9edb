using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_RECIPEINT_TYPES_ENUM
    {
        ADM_WEBUI_MAILENABLEDCONTACT = 0,
        ADM_WEBUI_MAILENABLEDGROUP = 1,
        ADM_WEBUI_MAILENABLEDUSER = 2,
        ADM_WEBUI_MAILENABLEDUSERANDCONTACT = 3,
        ADM_WEBUI_MAILBOXENABLEDUSER = 4,
        ADM_WEBUI_RECIPEINT_TYPE_USER = 5,
    }
}
