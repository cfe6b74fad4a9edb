/*
 * COM dual interface for an enumerable proxy address collection; callers add entries as prefix,
 * address and primary flag, and read them back by index.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange {

  [ComVisible(true)]
  [Guid("FFA8BCCB-D527-402A-95BD-046CEAAAB4F1")]
  [InterfaceType (ComInterfaceType.InterfaceIsDual)]
  public interface IAdmExchangeProxyAddressCollection : IEnumerable {

    int Count{
      get;
    }

    void Add (string prefix, string address, bool primary);
    void Clear ();
    IAdmExchangeProxyAddress GetItem (int indexArg);
  
  }

}
