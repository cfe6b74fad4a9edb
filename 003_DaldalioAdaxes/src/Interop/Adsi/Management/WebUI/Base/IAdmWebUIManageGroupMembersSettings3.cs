using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base
{
    /// <summary>
    /// Contains settings for the "Manage members" action in the Web Portal UI.
    /// </summary>
    [ComVisible(true)]
    [Guid("A7F84094-CFC7-5306-859A-C0E7D17B70F4")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIManageGroupMembersSettings3 : IAdmWebUIManageGroupMembersSettings2
    {
        IAdmWebUIRuleBasedMembershipSettings RuleBasedMembershipSettings { get; set; }
    }
}
