/*
 * Declares the unlock account action, which exposes only a read-only target object selection.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    [ComVisible(true)]
    [Guid("32616376-4F33-55E6-B49B-F0002D50E906")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIUnlockAccountAction : IAdmWebUIAction
    {
        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
