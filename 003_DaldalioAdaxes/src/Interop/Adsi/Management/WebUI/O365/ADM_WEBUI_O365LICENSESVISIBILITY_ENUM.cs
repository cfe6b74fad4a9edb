using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.O365
{
    [ComVisible(true)]
    public enum ADM_WEBUI_O365LICENSESVISIBILITY_ENUM
    {
        ADM_WEBUI_O365LICENSESVISIBILITY_SPECIFIED = 0,
        ADM_WEBUI_O365LICENSESVISIBILITY_ALL = 1,
    }
}
