/*
 * Extends IAdmAction with the list of properties to read, passed in and out of COM as a VARIANT.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("FE42B022-04BB-47d4-BF17-E73BAD6C9B76"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmGetPropertiesAction : IAdmAction
  {
    object RequestedProperties { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set; }
  }
}
