/*
 * COM dual interface adding two IMAP-specific boolean switches on top of the protocol-feature and
 * general mailbox-feature interfaces it inherits.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange {

  [ComVisible(true)]
  [Guid("4D1B23ED-4D73-4816-A014-A3852992C4EA")]
  [InterfaceType (ComInterfaceType.InterfaceIsDual)]
  public interface IAdmExchangeMailboxImapFeature : IAdmExchangeMailboxProtocolFeature , IAdmExchangeMailboxFeature {

    bool EnableFastMessageRetrieval {
      get;
      set;
    }

    bool IncludePublicFoldersOnFolderListRequest {
      get;
      set;
    }

  }

}
