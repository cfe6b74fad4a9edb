/*
 * Keeps a list of proxy addresses that is unique by address text. Both Add overloads end in the
 * interface-based Add, which drops duplicates and rewrites existing entries through ClearPrimary
 * before appending a new primary one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Exchange;


namespace Daldalio.Adaxes.Adsi.Exchange {
  [Serializable]
  internal class AdmExchangeProxyAddressCollection : IAdmExchangeProxyAddressCollection {

    public int Count {
      get{
        return proxyAddresses.Count;
      }
    }

    /// <summary>
    /// Builds a fresh array on every read, so changing the returned array does not change the
    /// collection.
    /// </summary>
    public string[] ProxyAddresses {
      get {
        var addresses = new List<string>();
        foreach (var item in proxyAddresses)
        {
          addresses.Add(item.ProxyAddress);
        }
        return addresses.ToArray();
      }
    }

    public void Add (string prefixArg, string addressArg, bool isPrimaryArg) {
      if (prefixArg == null) {
        throw new ArgumentNullException("prefixArg");
      }
      if (addressArg == null) {
        throw new ArgumentNullException("addressArg");
      }
      var newItem = new AdmExchangeProxyAddress(prefixArg, addressArg, isPrimaryArg);
      Add(newItem);
    }

    public void Add (IAdmExchangeProxyAddress proxyAddress) {
      // Duplicates are matched by Address alone, and the existing entry wins, so re-adding an
      // address with IsPrimary set leaves the collection unchanged.
      if (Contains(proxyAddress)) {
        return;
      }
      
      if (proxyAddress.IsPrimary) {
        // Runs before the append so that the new entry is not rewritten along with the existing
        // ones.
        ClearPrimary();
      }
      proxyAddresses.Add(proxyAddress);
    }

    public void Clear () {
      proxyAddresses.Clear();
    }

    public IAdmExchangeProxyAddress GetItem (int indexArg) {
      return proxyAddresses[indexArg];
    }

    public IEnumerator GetEnumerator () {
      return proxyAddresses.GetEnumerator();
    }

    private bool Contains (IAdmExchangeProxyAddress item) {
      foreach (var proxyAddress in proxyAddresses) {
        // The match is case-insensitive under the current culture and ignores the prefix, so the
        // same address under two prefixes counts as a duplicate.
        if (StringComparer.CurrentCultureIgnoreCase.Equals(item.Address, proxyAddress.Address)) {
          return true;
        }
      }
      return false;
    }

    private void ClearPrimary () {
      var newList = new List<IAdmExchangeProxyAddress>();
      foreach (var item in proxyAddresses) {
        newList.Add(((AdmExchangeProxyAddress) item).ToSecondary());
      }
      // Replaces the whole list rather than editing it in place; each entry is swapped for the
      // result of its ToSecondary call.
      proxyAddresses = newList;
    }

    private IList<IAdmExchangeProxyAddress> proxyAddresses = new List<IAdmExchangeProxyAddress>();

  }

}
