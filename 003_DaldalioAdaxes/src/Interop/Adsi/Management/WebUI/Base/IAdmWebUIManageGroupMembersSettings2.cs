using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Contains settings for the "Manage members" action in the Web Portal UI.
    /// </summary>
    [ComVisible(true)]
    [Guid("8206E4D9-81DC-575C-9DE3-656F81144046")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIManageGroupMembersSettings2 : IAdmWebUIManageGroupMembersSettings
    {
        IAdmWebUIColumnSettingsCustomization ColumnsCustomization { get; set; }
    }
}
