using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.HomePage
{
    /// <summary>
    ///  Represents an individual active directory item on the home page.
    /// </summary>
    [ComVisible(true)]
    [Guid("FD62FC42-D776-5122-AD73-9C758AC14B42")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIActiveDirectoryObjectItem
    {
        IAdmObjectReference ObjectReference { get; set; }

        ADM_WEBUI_ADOBJECTSCOPE_ENUM Scope { get; set; }

        int PageSize { get; set; }

        string ObjectReferenceSerialized { get; set; }
    }
}
