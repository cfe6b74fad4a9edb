using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_O365LICENSESVISIBILITY_ENUM
    {
        ADM_WEBUI_O365LICENSESVISIBILITY_SPECIFIED = 0,
        ADM_WEBUI_O365LICENSESVISIBILITY_ALL = 1,
    }
}
