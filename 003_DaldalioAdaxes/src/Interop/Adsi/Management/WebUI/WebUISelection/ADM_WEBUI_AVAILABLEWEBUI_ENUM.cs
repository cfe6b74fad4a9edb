using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    /// <summary>
    /// Which Web interfaces the user may choose from at sign-in. No caller names a member yet; members are added with the code that first names them.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_AVAILABLEWEBUI_ENUM
    {
    }
}
