using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Nothing in the code fixes the numbers, so the members are numbered from 0 in the order the
    /// callers first name them. Parts that spell a choice differently each keep their own member.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM
    {
        ADM_WEBUI_MOVE_MAILBOX_MODE_ARCHIVE_ONLY = 0,
        ADM_WEBUI_MOVE_MAILBOX_MODE_PRIMARY_ONLY = 1,
        ADM_WEBUI_MOVE_MAILBOX_MODE_PRIMARY_AND_ARCHIVE = 2,
    }
}
