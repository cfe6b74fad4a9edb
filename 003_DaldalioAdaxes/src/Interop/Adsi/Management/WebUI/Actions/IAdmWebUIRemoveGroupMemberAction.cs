using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to remove the specified group member from the target group.
    /// </summary>
    [ComVisible(true)]
    [Guid("78CD96E0-A325-594F-B195-E831C30009FC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIRemoveGroupMemberAction : IAdmWebUIAction
    {
        IAdmWebUITargetGroupSelection TargetGroupSelection { get; }

        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
