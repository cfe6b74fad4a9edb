/*
 * Drives a mailbox's move request through its life: create it with target databases and item
 * limits, read its state (with a report if asked), then cancel or delete it. No method takes a
 * request id.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Moves a mailbox to other mailbox databases through a move request.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmMoveExchangeMailboxOps
    {
        /// <summary>
        /// The primary and archive mailboxes each get their own target database path; the two
        /// limits cap how many bad and large items the move tolerates.
        /// </summary>
        void CreateMoveMailboxRequest(string primaryMailboxTargetDatabasePathArg, string archiveMailboxTargetDatabasePathArg, int badItemLimitArg, int largeItemLimitArg);

        IAdmMoveExchangeMailboxRequestInfo GetMoveMailboxRequestInfo(bool includeReportArg);

        void CancelMoveMailboxRequest();

        void DeleteMoveMailboxRequest();

        void PingIAdmMoveExchangeMailboxOps();
    }
}
