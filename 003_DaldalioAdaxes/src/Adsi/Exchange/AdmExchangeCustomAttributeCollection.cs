/*
 * Keeps an ordered list of numbered custom attributes behind a COM-facing collection interface.
 * Add validates the number and wraps it with its value, while GetItem and the enumerator read the
 * same list in insertion order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Daldalio.Adaxes.Adsi.Resources;
using Daldalio.Adaxes.Interop.Adsi.Exchange;


namespace Daldalio.Adaxes.Adsi.Exchange {
  [Serializable]
  internal class AdmExchangeCustomAttributeCollection : IAdmExchangeCustomAttributeCollection {

    public int Count {
      get {
        return customAttributes.Count;
      }
    }
    
    public void Add (int numberArg, string valueArg) {
      // Only numbers 1 to 15 inclusive are accepted, so 0 or 16 throws. A repeated number or a
      // null value is not rejected.
      if (numberArg < 1 || numberArg > 15) {
        throw new ArgumentException (ExchangeStrings.InvalidCustomAttributeNumber);
      }
      
      IAdmExchangeCustomAttribute customAttribute = new AdmExchangeCustomAttribute(numberArg, valueArg);
      customAttributes.Add(customAttribute);
    }

    public void Clear() {
      customAttributes.Clear();
    }

    public IAdmExchangeCustomAttribute GetItem (int indexArg) {
      return customAttributes[indexArg];
    }

    public IEnumerator GetEnumerator() {
      return customAttributes.GetEnumerator();
    }

    private IList<IAdmExchangeCustomAttribute> customAttributes = new List<IAdmExchangeCustomAttribute> ();

  }

}
