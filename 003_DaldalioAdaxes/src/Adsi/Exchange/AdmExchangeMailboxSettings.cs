/*
 * Groups four optional sections of mailbox settings: archive quotas, federated sharing, records
 * management and storage quotas. Each getter passes its field to the object overload of
 * AdmExchangeParametersHelper.GetValue and casts the result back. A section that was never set
 * throws a COM error, and a section that was set is returned as the same reference that was
 * stored.
 */
using System;

using Daldalio.Adaxes.Interop.Adsi.Exchange;


namespace Daldalio.Adaxes.Adsi.Exchange {
  [Serializable]
  internal class AdmExchangeMailboxSettings : IAdmExchangeMailboxSettings {

    public IAdmExchangeArchiveQuotas ArchiveQuotas {
      get {
        // The cast cannot fail, because GetValue(object) returns its non-null argument unchanged.
        return (IAdmExchangeArchiveQuotas) AdmExchangeParametersHelper.GetValue (archiveQuotas);
      }
      set {
        archiveQuotas = value;
      }
    }

    public IAdmExchangeFederatedSharing FederatedSharing {
      get {
        return (IAdmExchangeFederatedSharing)AdmExchangeParametersHelper.GetValue (federatedSharing);
      }
      set {
        federatedSharing = value;
      }
    }

    public IAdmExchangeMessagingRecordsManagement MessagingRecordsManagement {
      get {
        return (IAdmExchangeMessagingRecordsManagement)AdmExchangeParametersHelper.GetValue (messagingRecordsManagement);
      }
      set {
        messagingRecordsManagement = value;
      }
    }

    public IAdmExchangeStorageQuotas StorageQuotas {
      get {
        return (IAdmExchangeStorageQuotas) AdmExchangeParametersHelper.GetValue (storageQuotas);
      }
      set {
        storageQuotas = value;
      }
    }

    private IAdmExchangeArchiveQuotas archiveQuotas;
    private IAdmExchangeFederatedSharing federatedSharing;
    private IAdmExchangeMessagingRecordsManagement messagingRecordsManagement;
    private IAdmExchangeStorageQuotas storageQuotas;

  }

}
