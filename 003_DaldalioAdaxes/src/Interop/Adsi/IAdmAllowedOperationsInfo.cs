/*
 * Declares a dual COM interface that reports which operations may be performed on an object:
 * delete, move, rename, create, modify, extended rights and restore.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("0B25DAB3-3504-45a3-A93F-E23E2D09B8ED")]
  [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
  public interface IAdmAllowedOperationsInfo
  {
    bool CanBeDeleted(bool deleteAsSubtree);
    bool CanBeMoved { get; }
    bool CanBeRenamed { get; }
    /// <summary>
    /// Each of these list-like properties comes back as a VARIANT because of the Struct marshaling,
    /// so COM clients see it untyped.
    /// </summary>
    object ObjectTypesAllowedToCreate { [return: MarshalAs(UnmanagedType.Struct)] get; }
    object PropertiesAllowedToModify { [return: MarshalAs(UnmanagedType.Struct)] get; }
    object GrantedExtendedRights { [return: MarshalAs(UnmanagedType.Struct)] get; }
    object ObjectTypesAllowedToRestore { [return: MarshalAs(UnmanagedType.Struct)] get; }
  }
}
