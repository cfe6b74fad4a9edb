/*
 * Holds two optional archive quota numbers for COM callers. Each getter reads through
 * AdmExchangeParametersHelper, so reading a quota that was never assigned throws a COM error
 * instead of returning zero.
 */
using System;
using System.Runtime.InteropServices;

using Daldalio.Adaxes.Interop.Adsi.Exchange;


namespace Daldalio.Adaxes.Adsi.Exchange {

  [ComVisible(true)]
  [Guid("34662E52-D18C-4E08-891E-963A6BD4035E")]
  [ProgId("Adaxes.AdmExchangeArchiveQuotas")]
  [Serializable]
  public class AdmExchangeArchiveQuotas : IAdmExchangeArchiveQuotas {

    public int ArchiveWarningQuota {
      get {
        return AdmExchangeParametersHelper.GetValue(archiveWarningQuota);
      }
      set {
        archiveWarningQuota = value;
      }
    }

    public int ArchiveQuota {
      get {
        return AdmExchangeParametersHelper.GetValue(archiveQuota);
      }
      set {
        archiveQuota = value;
      }
    }

    /// <summary>
    /// Null means the quota has not been assigned yet.
    /// </summary>
    private int? archiveWarningQuota;
    private int? archiveQuota;

  }

}
