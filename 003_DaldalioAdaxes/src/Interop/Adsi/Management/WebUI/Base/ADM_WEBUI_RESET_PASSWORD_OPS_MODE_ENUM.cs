using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    [ComVisible(true)]
    public enum ADM_WEBUI_RESET_PASSWORD_OPS_MODE_ENUM
    {
        admResetPasswordOpsModeAuto = 0,
    }
}
