using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  /// <summary>
  /// Adds a template of the group's DN (value references allowed) to the group membership action.
  /// </summary>
  [ComVisible(true), Guid("DD86EE66-5BD3-4FB1-9EA6-5F9CD781204C"), CLSCompliant(false), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmChangeGroupMembershipAction2 : IAdmChangeGroupMembershipAction
  {
    /// <summary>
    /// When set, it takes the place of Group.
    /// </summary>
    string GroupDnTemplate { get; set; }

    /// <summary>
    /// Pings this object to make sure the RPC proxy is connected
    /// </summary>
    /// <remarks>Not to use directly</remarks>
    void PingIAdmChangeGroupMembershipAction2();
  }
}
