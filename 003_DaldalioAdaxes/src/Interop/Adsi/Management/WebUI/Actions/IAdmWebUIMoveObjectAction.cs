using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original action implementation which lets user to move a selected AD object into another AD container.
    /// </summary>
    [ComVisible(true)]
    [Guid("BC216FA8-BAC9-597F-93A7-1922F00415FB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIMoveObjectAction : IAdmWebUIAction
    {
        IAdmWebUITargetContainerSelection TargetContainerSelection { get; }

        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
