using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// A home page action that adds the target object to a group.
    /// </summary>
    [ComVisible(true)]
    [Guid("F40927C3-0ED0-50BA-80E7-0450ABF9B985")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIAddGroupMemberAction : IAdmWebUIAction
    {
        IAdmWebUITargetGroupSelection TargetGroupSelection { get; }

        IAdmWebUITargetObjectSelection TargetObjectSelection { get; }
    }
}
