/*
 * COM dual interface exposing a read-only pair of attribute number and string value; callers
 * cannot change either one after creation.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange {

  [ComVisible(true)]
  [Guid("365ADD27-C518-44FD-88E3-6986250B92D0")]
  [InterfaceType (ComInterfaceType.InterfaceIsDual)]
  public interface IAdmExchangeCustomAttribute {

    int Number {
      get;
    }

    string Value {
      get;
    }

  }

}
