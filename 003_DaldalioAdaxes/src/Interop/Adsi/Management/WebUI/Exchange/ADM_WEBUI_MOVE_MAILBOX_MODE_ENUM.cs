using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    [ComVisible(true)]
    public enum ADM_WEBUI_MOVE_MAILBOX_MODE_ENUM
    {
        ADM_WEBUI_MOVE_MAILBOX_MODE_ARCHIVE_ONLY = 0,
        ADM_WEBUI_MOVE_MAILBOX_MODE_PRIMARY_ONLY = 1,
        ADM_WEBUI_MOVE_MAILBOX_MODE_PRIMARY_AND_ARCHIVE = 2,
    }
}
