/*
 * Declares the dual COM interface at the top of the sign-in Web interface selection settings. It
 * holds a selection type plus read-only manual and automatic selection objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection
{
    /// <summary>
    /// Web interface sign-in target web UI selection settings.
    /// </summary>
    [ComVisible(true)]
    [Guid("A86F965D-B957-510E-8FC4-102E1A660445")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISignInTargetWebUISelectionSettings
    {
        ADM_WEBUI_SELECTIONTYPE_ENUM SelectionType { get; set; }

        /// <summary>
        /// Read-only, like AutoSelection, so callers edit the returned object in place rather than
        /// assigning a new one.
        /// </summary>
        IAdmWebUISignInTargetWebUIManualSelection ManualSelection { get; }

        IAdmWebUISignInTargetWebUIAutoSelection AutoSelection { get; }
    }
}
