using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to disable account which is the current target in the action context.
    /// </summary>
    [ComVisible(true)]
    [Guid("A193474F-64A2-58BD-B034-0339B553FABB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIDisableAccountAction : IAdmWebUIAction
    {
        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
