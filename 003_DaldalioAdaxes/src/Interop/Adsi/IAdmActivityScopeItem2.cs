using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true)]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  public interface IAdmActivityScopeItem2 : IAdmActivityScopeItem
  {
    /// <summary>
    /// Replaces IsEffectiveFor: holderObjectTypeArg names the type of the object that holds the scope
    /// (a rule, a task, a role assignment...), since that decides how the scope applies.
    /// </summary>
    bool IsEffectiveForEx(Daldalio.Adaxes.Interop.Adsi.IAdmTop targetObjectArg, string holderObjectTypeArg);
    void PingIAdmActivityScopeItem2();
  }
}
