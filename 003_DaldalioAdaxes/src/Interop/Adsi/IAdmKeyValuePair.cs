/*
 * Declares a dual COM interface holding one string key and an untyped value.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
  [ComVisible(true), Guid("CFCFBCEE-BEF0-465D-B2DB-8E7DA6B215B4"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IAdmKeyValuePair
  {
    string Key { get; set; }

    object Value { get; set; }
  }
}
