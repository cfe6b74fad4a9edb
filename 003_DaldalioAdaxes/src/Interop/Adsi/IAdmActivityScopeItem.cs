/*
 * Declares a dual COM interface for one scope item, combining the IAdmTop and IADs members with a
 * base object, an exclude flag, an inheritance mode and a base object type.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("88BE64A7-CCAB-4F5F-AA2D-C29DCAD55209")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  public interface IAdmActivityScopeItem : Daldalio.Adaxes.Interop.Adsi.IAdmTop, IADs
  {
    Daldalio.Adaxes.Interop.Adsi.IAdmTop BaseObject { get; set; }
    bool Exclude { get; set; }
    Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM Inheritance { get; set; }
    Daldalio.Adaxes.Interop.Adsi.ADM_SCOPEBASEOBJECTTYPE_ENUM Type { get; set; }
    /// <summary>
    /// Passing true to Obsolete makes any compiled call to this method a build error rather than a
    /// warning.
    /// </summary>
    [Obsolete("The IsEffectiveFor() method is obsolete. Use IAdmActivityScopeItem2::IsEffectiveForEx() instead.", true)]
    bool IsEffectiveFor(Daldalio.Adaxes.Interop.Adsi.IAdmTop targetObjectArg);
  }
}
