using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    /// <summary>
    /// Which Web interfaces the user may choose from at sign-in.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_AVAILABLEWEBUI_ENUM
    {
    }
}
