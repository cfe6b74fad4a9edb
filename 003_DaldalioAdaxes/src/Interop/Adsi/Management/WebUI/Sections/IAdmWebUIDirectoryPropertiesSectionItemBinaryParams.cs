using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections
{
    /// <summary>
    /// Parameters of a section item that edits a binary property.
    /// </summary>
    [ComVisible(true)]
    [Guid("97BB469F-182A-590A-A785-8113645A14B4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDirectoryPropertiesSectionItemBinaryParams
    {
        ADM_WEBUI_BINARY_EDITOR_CONTENT_ENUM ContentType { get; set; }
    }
}
