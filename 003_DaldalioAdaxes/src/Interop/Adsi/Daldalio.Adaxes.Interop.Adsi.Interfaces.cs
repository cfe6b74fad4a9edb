/*
 * Declares the managed views of two ADSI dual COM interfaces, so directory objects can be reached
 * through both vtable and IDispatch calls. IADs reads and writes one object's attributes through
 * its property cache: GetInfo loads the cache, Get and Put read and change cached values, and
 * SetInfo writes the changes back to the directory. IADsContainer enumerates, creates, deletes,
 * copies and moves an object's children.
 */
using Daldalio.Adaxes.Interop.Adsi.Cache;
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
#region Native interfaces

[ComImport, Guid("FD8256D0-FD15-11CE-ABC4-02608C9E7553"),
 InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IADs
{
  string Name
  {
    get;
  }
  string Class
  {
    get;
  }
  string GUID
  {
    get;
  }
  string ADsPath
  {
    get;
  }
  string Parent
  {
    get;
  }
  string Schema
  {
    get;
  }
  void GetInfo();
  /// <summary>
  /// Put and PutEx only change the local cache, so their edits are lost unless SetInfo runs
  /// afterwards.
  /// </summary>
  void SetInfo();
  /// <summary>
  /// UnmanagedType.Struct marshals this object as a VARIANT, which lets a single return type carry
  /// values of different types.
  /// </summary>
  [return: MarshalAs(UnmanagedType.Struct)]
  Object Get([In] string nameArg);
  void Put([In] string nameArg, [In,
            MarshalAs(UnmanagedType.Struct)] Object propertyArg);
  [return: MarshalAs(UnmanagedType.Struct)]
  Object GetEx([In] string nameArg);
  void PutEx([In] ADS_PROPERTY_OPERATION_ENUM controlCodeArg, [In] string nameArg,
             [In, MarshalAs(UnmanagedType.Struct)] Object propertyArg);
  void GetInfoEx([In, MarshalAs(UnmanagedType.Struct)] Object propsArg, [In] int reservedArg);
}

[ComImport, Guid("001677D0-FD16-11CE-ABC4-02608C9E7553"),
 InterfaceType(ComInterfaceType.InterfaceIsDual)]
public interface IADsContainer : IEnumerable
{
  [DispId(2)]
  int Count
  {
    [return: MarshalAs(UnmanagedType.U4)]
    get;
  }

  /// <summary>
  /// DispId -4 is the standard enumerator id, and the new declaration routes foreach to the
  /// container's COM enumerator.
  /// </summary>
  [DispId(-4)]
  new IEnumerator GetEnumerator();

  [DispId(3)]
  Object Filter
  {
    [return: MarshalAs(UnmanagedType.Struct)]
    get;
    [param: MarshalAs(UnmanagedType.Struct)]
    set;
  }

  [DispId(4)]
  Object Hints
  {
    [return: MarshalAs(UnmanagedType.Struct)]
    get;
    [param: MarshalAs(UnmanagedType.Struct)]
    set;
  }

  [DispId(5)]
  [return: MarshalAs(UnmanagedType.IDispatch)]
  Object GetObject([In] string className, [In] string relativeName);

  [DispId(6)]
  [return: MarshalAs(UnmanagedType.IDispatch)]
  Object Create([In] string className, [In] string relativeName);

  [DispId(7)]
  void Delete([In] string className, [In] string relativeName);

  [DispId(8)]
  [return: MarshalAs(UnmanagedType.IDispatch)]
  Object CopyHere([In] string sourcePath, [In] string newName);

  [DispId(9)]
  [return: MarshalAs(UnmanagedType.IDispatch)]
  Object MoveHere([In] string sourceName, [In] string newName);
}

#endregion
}
