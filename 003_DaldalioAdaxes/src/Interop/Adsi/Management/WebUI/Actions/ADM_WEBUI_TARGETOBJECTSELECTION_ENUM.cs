using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    [ComVisible(true)]
    public enum ADM_WEBUI_TARGETOBJECTSELECTION_ENUM
    {
        ADM_WEBUI_ACTIONTARGETOBJECTSELECTION_NOTSET = 0,
        ADM_WEBUI_ACTIONTARGETOBJECTSELECTION_SELFSELECTED = 1,
        ADM_WEBUI_ACTIONTARGETOBJECTSELECTION_SPECIFIEDOBJECT = 2,
    }
}
