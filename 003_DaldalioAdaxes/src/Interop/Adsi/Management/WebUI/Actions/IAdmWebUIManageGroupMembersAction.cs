using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Actions
{
    /// <summary>
    /// Defines an original implementation of action which lets user to manage members of a group.
    /// </summary>
    [ComVisible(true)]
    [Guid("324BC69A-71A7-5286-A414-99795A09C1E7")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIManageGroupMembersAction : IAdmWebUIAction
    {
        IAdmWebUITargetGroupSelection TargetGroupSelection { get; }

        IAdmWebUIManageGroupMembersSettings ManageMembersSettings { get; set; }
    }
}
