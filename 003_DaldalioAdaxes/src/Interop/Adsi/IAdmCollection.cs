/*
 * Declares a dual COM collection of IAdmTop items that is enumerable from managed code, supports
 * add, remove, clear and index lookup, and can create new items, optionally of a given object
 * class.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("03E0E82D-8EE0-4de1-9A44-1C2894DC4565")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  public interface IAdmCollection : IEnumerable
  {
    int Count { get; }
    void Add([In] IAdmTop obj);
    void Clear();
    void ClearCache();
    IAdmTop Create();
    IAdmTop CreateEx([In] string objectClassArg);
    IAdmTop GetObject([In] int index);
    void Remove([In] IAdmTop obj);
    void UpdateItems([In, MarshalAs(UnmanagedType.Struct)] object itemsToUpdate);
  }
}
