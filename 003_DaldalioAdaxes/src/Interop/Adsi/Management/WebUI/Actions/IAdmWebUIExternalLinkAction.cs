using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// A home page action that opens the URL it holds.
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
