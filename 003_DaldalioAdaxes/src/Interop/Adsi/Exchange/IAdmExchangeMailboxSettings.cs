/*
 * COM dual interface grouping four settings sections, each itself a COM interface, so callers can
 * read or replace archive quotas, federated sharing, records management and storage quotas
 * independently.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange {

  [ComVisible(true)]
  [Guid("7360BF85-7972-4B4D-BA89-9E0C8D1CE68D")]
  [InterfaceType (ComInterfaceType.InterfaceIsDual)]
  public interface IAdmExchangeMailboxSettings {

    IAdmExchangeArchiveQuotas ArchiveQuotas {
      get;
      set;
    }

    IAdmExchangeFederatedSharing FederatedSharing {
      get;
      set;
    }

    IAdmExchangeMessagingRecordsManagement MessagingRecordsManagement {
      get;
      set;
    }

    IAdmExchangeStorageQuotas StorageQuotas {
      get;
      set;
    }

  }

}
