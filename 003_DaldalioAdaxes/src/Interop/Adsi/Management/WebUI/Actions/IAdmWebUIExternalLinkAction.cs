using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to open a document by the URL specified in the appropriate element.
    /// </summary>
    [ComVisible(true)]
    [Guid("706B5B72-B62C-5716-BCF2-F1A65A2414FD")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExternalLinkAction : IAdmWebUIAction
    {
        bool OpenInNew { get; set; }

        string LinkUrl { get; set; }
    }
}
