/*
 * Extends the set-properties action with home directory settings: path, drive, the access granted
 * to the user, whether parent permissions are inherited, and whether the user becomes owner.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("A3F75DA4-CF6B-4b29-B89D-CD2A90CA853A"), CLSCompliant(false), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmCreateHomeDirectoryAction : IAdmSetPropertiesAction, IAdmAction
  {
    string HomeDirectory { get; set; }

    string HomeDrive { get; set; }

    ADM_USERACCESSPERMISSION_ENUM UserAccessPermissions { get; set; }

    bool InheritParentPermissions { get; set; }

    bool SetUserAsOwner { get; set; }
  }
}
