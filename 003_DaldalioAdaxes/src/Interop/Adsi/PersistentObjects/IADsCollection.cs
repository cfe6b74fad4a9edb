/*
 * Imports the ADSI IADsCollection COM interface with its fixed GUID and dispatch IDs.
 * GetEnumerator uses DISPID -4, the standard new-enum ID, and items are passed and returned as
 * VARIANTs keyed by name.
 */
using System;
using System.Runtime;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using System.Collections;

namespace Daldalio.Adaxes.Interop.Adsi.PersistentObjects
{
  [ComImport,
  Guid("72B945E0-253B-11CF-A988-00AA006BC149"),
  InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IADsCollection : System.Collections.IEnumerable
  {
    [DispId(-4)]
    new IEnumerator GetEnumerator();
    [DispId(4)]
    void Add([In] string itemName, [In, MarshalAs(UnmanagedType.Struct)] object itemToAdd);
    [DispId(5)]
    void Remove([In] string itemToBeRemoved);
    [DispId(6)]
    [return: MarshalAs(UnmanagedType.Struct)]
    object GetObject(
      [In]string itemName
      );
  }
}
