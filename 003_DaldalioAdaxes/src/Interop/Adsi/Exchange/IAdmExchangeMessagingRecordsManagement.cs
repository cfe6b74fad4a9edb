/*
 * COM dual interface for the retention-hold switch, its start and end dates, and the managed
 * folder mailbox policy name, all readable and writable.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange {

  [ComVisible(true)]
  [Guid("0837A764-F8AF-43F0-B44F-13EB904F267D")]
  [InterfaceType (ComInterfaceType.InterfaceIsDual)]
  public interface IAdmExchangeMessagingRecordsManagement {

    DateTime EndDateForRetentionHold {get; set;}

    string ManagedFolderMailboxPolicy {get; set;}

    bool RetentionHoldEnabled {get; set;}

    DateTime StartDateForRetentionHold {get; set;}

  }

}
