using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_USERPSSPROMPTFREQUENCY_ENUM
    {
        ADM_WEBUI_USERPSSPROMPTFREQUENCY_UNTILINTERACTION = 0,
        ADM_WEBUI_USERPASSWORDCHANGEPROMPTFREQUENCY_EVERYSIGNIN = 1,
        ADM_WEBUI_USERPSSPROMPTFREQUENCY_ALWAYS = 2,
        ADM_WEBUI_USERPSSPROMPTFREQUENCY_REGULARLY = 3,
        ADM_WEBUI_PSSPROMPT_EVERYTIME = 4,
        ADM_WEBUI_PSSPROMPT_ONCEADAY = 5,
    }
}
