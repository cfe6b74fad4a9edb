using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    /// <summary>
    /// How the target Web interface is selected automatically at sign-in. No caller names a member yet; members are added with the code that first names them.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_AUTOSELECTIONTYPE_ENUM
    {
    }
}
