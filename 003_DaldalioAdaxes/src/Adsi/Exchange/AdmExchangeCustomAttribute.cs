/*
 * Immutable pair of an attribute number and its string value, set once in the constructor and
 * exposed read-only; the constructor itself checks neither argument.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Exchange;


namespace Daldalio.Adaxes.Adsi.Exchange {
  [Serializable]
  internal class AdmExchangeCustomAttribute : IAdmExchangeCustomAttribute {

    public AdmExchangeCustomAttribute (int numberArg, string valueArg) {
      this.number = numberArg;
      this.attributeValue = valueArg;
    }

    public int Number {
      get {
        return number;
      }
    }

    public string Value{
      get {
        return attributeValue;
      }
    }
 
    private int number;
    private string attributeValue;

  }

}
