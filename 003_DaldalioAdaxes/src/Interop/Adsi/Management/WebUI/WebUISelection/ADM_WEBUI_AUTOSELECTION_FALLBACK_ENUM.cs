using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    /// <summary>
    /// What happens when no automatic selection rule matches.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_AUTOSELECTION_FALLBACK_ENUM
    {
    }
}
