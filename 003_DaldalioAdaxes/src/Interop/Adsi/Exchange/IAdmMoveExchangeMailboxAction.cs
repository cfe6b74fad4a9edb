/*
 * Describes an action that moves a mailbox: a mode, separate target databases for the primary and
 * archive mailboxes, and limits on bad and large items.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [Guid("B9309837-1125-46F4-9EC3-C58E64479826")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmMoveExchangeMailboxAction
        : IAdmAction
    {
        ADM_MOVEMAILBOXACTION_MODE_ENUM Mode { get; set; }
        IAdmExchangeStorageDatabase PrimaryMailboxTargetDatabase { get; set; }
        IAdmExchangeStorageDatabase ArchiveMailboxTargetDatabase { get; set; }
        int BadItemLimit { get; set; }
        int LargeItemLimit { get; set;}
    }
}
