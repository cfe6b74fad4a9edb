using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Kind of content shown by the editor of a binary property.
    /// </summary>
    [ComVisible(true)]
    public enum ADM_WEBUI_BINARY_EDITOR_CONTENT_ENUM
    {
    }
}
