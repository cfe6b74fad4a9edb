/*
 * Declares the send SMS action: a default text, a flag that forces use of that text, and a target
 * object selection that has only a getter.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Web interface send SMS action.
    /// </summary>
    [ComVisible(true)]
    [Guid("E577F359-D216-554D-AE9D-F50EBBBF1008")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUISendSmsAction : IAdmWebUIAction
    {
        string DefaultSmsText { get; set; }

        bool ForceUseDefaultSmsText { get; set; }

        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
