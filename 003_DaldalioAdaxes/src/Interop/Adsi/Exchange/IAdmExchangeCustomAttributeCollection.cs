/*
 * COM dual interface for an enumerable collection of custom attributes that callers fill by number
 * and value, clear, count and read by index.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange {

  [ComVisible(true)]
  [Guid("6ABE4036-8181-4D7D-9538-A13434F91BA3")]
  [InterfaceType (ComInterfaceType.InterfaceIsDual)]
  public interface IAdmExchangeCustomAttributeCollection : IEnumerable {

    int Count {
      get;
    }
    
    void Add (int numberArg, string valueArg);
    void Clear ();
    IAdmExchangeCustomAttribute GetItem (int indexArg);
  
  }

}
