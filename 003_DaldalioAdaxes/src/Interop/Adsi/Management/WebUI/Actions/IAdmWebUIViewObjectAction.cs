/*
 * Declares the view object action: an object type string, a view customization, a flag for showing
 * the view in a wizard, and the target selection.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Web interface view object action.
    /// </summary>
    [ComVisible(true)]
    [Guid("6FA78FD3-62B3-555E-9878-73FDEEB88AA1")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIViewObjectAction : IAdmWebUIAction
    {
        string ObjectType { get; set; }

        IAdmWebUIViewCustomization ViewCustomization { get; }

        bool IsViewInWizard { get; set; }

        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
