using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Contains settings for the "Manage members" action in the Web Portal UI.
    /// </summary>
    [ComVisible(true)]
    [Guid("C436A6BF-F66B-5AD8-87DB-2A56C3753C9F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIManageGroupMembersSettings
    {
        bool IsAddMemberEnabled { get; set; }

        bool AddMemberAutoStartSearchEnabled { get; set; }

        bool IsRemoveMemberEnabled { get; set; }

        IAdmWebUIDisplayCheckboxOptions IndirectMembershipOptions { get; set; }

        IAdmWebUIMembersFilterSettings FilterSettings { get; set; }
    }
}
