/*
 * Wraps one optional sharing-policy string for COM callers; reading SharingPolicy before it is
 * assigned, or after null is assigned, throws a COM error through AdmExchangeParametersHelper.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Exchange;


namespace Daldalio.Adaxes.Adsi.Exchange {

  [ComVisible(true)]
  [Guid("236C52C9-5887-445E-8B8A-3634EF6E7537")]
  [ProgId("Adaxes.AdmExchangeFederatedSharing")]
  [Serializable]
  public class AdmExchangeFederatedSharing : IAdmExchangeFederatedSharing {

    public string SharingPolicy {
      get {
        return AdmExchangeParametersHelper.GetValue(sharingPolicy);
      }
      set {
        sharingPolicy = value;
      }
    }

    private string sharingPolicy;
  
  }

}
