using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    /// <summary>
    /// How the target Web interface is selected automatically at sign-in.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_AUTOSELECTIONTYPE_ENUM
    {
    }
}
