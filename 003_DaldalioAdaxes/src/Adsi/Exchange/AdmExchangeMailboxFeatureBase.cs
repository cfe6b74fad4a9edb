/*
 * Shared base for mailbox feature objects. Subclasses fix the feature type and whether it can be
 * enabled through the protected constructor, while CanBeModified and the Enabled state stay
 * writable afterwards.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Exchange;


namespace Daldalio.Adaxes.Adsi.Exchange {
  [Serializable]
  internal abstract class AdmExchangeMailboxFeatureBase : IAdmExchangeMailboxFeature {

    public bool CanBeEnabled {
      get {
        return canBeEnabled;
      }
    }

    public bool CanBeModified {
      get {
        return canBeModified;
      }
      set {
        canBeModified = value;
      }
    }
    
    public bool Enabled {
      get {
        return AdmExchangeParametersHelper.GetValue(enabled);
      }
      set {
        enabled = value;
      }
    }

    public ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM Type {
      get {
        return type;
      }
    }

    protected AdmExchangeMailboxFeatureBase (
          bool canBeEnabled, bool canBeModified, ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM type
        ) {
      this.canBeEnabled = canBeEnabled;
      this.canBeModified = canBeModified;
      this.type = type;
    }

    private bool canBeEnabled;
    private bool canBeModified;
    /// <summary>
    /// Null until Enabled is set, so reading Enabled before that throws a COM error instead of
    /// returning false.
    /// </summary>
    private bool? enabled;
    private ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM type;

  }

}
