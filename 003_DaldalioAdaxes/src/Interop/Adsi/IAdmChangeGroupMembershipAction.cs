/*
 * Extends IAdmAction with the group to act on and an action type; CLSCompliant(false) marks the
 * interface as outside the CLS.
 */
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("9CBD2C30-81B5-4928-AD0E-CC094D9A94DF"), CLSCompliant(false), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmChangeGroupMembershipAction : IAdmAction
  {
    IADsGroup Group { get; set; }

    ADM_CHANGEGROUPMEMBERSHIPACTION_ENUM ActionType { get; set; }
  }
}
