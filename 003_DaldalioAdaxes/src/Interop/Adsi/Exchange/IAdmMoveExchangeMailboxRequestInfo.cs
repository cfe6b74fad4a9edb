/*
 * Exposes one mailbox move request as a read-only COM object. It reports whether the request can
 * be cancelled or deleted, its status, and the source and target version, database and server for
 * both the mailbox and the archive. It also carries item counts, timestamps, durations, sizes,
 * progress, and failure and log text. Every member is a getter, so the interface only reports
 * state and offers no way to change the request.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// The Guid fixes the interface ID that COM clients bind to. The dual type also lays out a
    /// vtable in declaration order, so inserting or reordering members here shifts the slots that
    /// early-bound callers rely on.
    /// </summary>
    [Guid("C3A1A8FD-C609-475E-A121-41B4C2E24A1B")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmMoveExchangeMailboxRequestInfo
    {
        bool CanBeCancelled { get; }
        bool CanBeDeleted { get; }

        ADM_MOVEMAILBOXREQUESTSTATUS_ENUM Status { get; }

        string SourceVersion { get; }
        string SourceDatabase { get; }
        string SourceServer { get; }
        string TargetVersion { get; }
        string TargetDatabase { get; }
        string TargetServer { get; }
        string SourceArchiveVersion { get; }
        string SourceArchiveDatabase { get; }
        string SourceArchiveServer { get; }
        string TargetArchiveVersion { get; }
        string TargetArchiveDatabase { get; }
        string TargetArchiveServer { get; }
        string RemoteHostName { get; }

        int BadItemsEncountered { get; }
        int LargeItemsEncountered { get; }

        /// <summary>
        /// System.DateTime members cross COM as OLE Automation DATE values.
        /// </summary>
        System.DateTime QueuedTimestamp { get; }
        System.DateTime StartTimestamp { get; }
        System.DateTime LastUpdateTimestamp { get; }
        System.DateTime CompletionTimestamp { get; }
        System.DateTime SuspendedTimestamp { get; }

        /// <summary>
        /// These durations come back as plain 32-bit ints. The sizes and item counts below use size
        /// and large-integer interfaces instead.
        /// </summary>
        int OverallDurationSec { get; }
        int TotalSuspendedDurationSec { get; }
        int TotalQueuedDurationSec { get; }
        int TotalInProgressDurationSec { get; }

        IAdmByteQuantifiedSize TotalMailboxSize { get; }
        Daldalio.Adaxes.Interop.Adsi.DataTypes.IADsLargeInteger TotalMailboxItemCount { get; }

        IAdmByteQuantifiedSize TotalArchiveSize { get; }
        Daldalio.Adaxes.Interop.Adsi.DataTypes.IADsLargeInteger TotalArchiveItemCount { get; }

        IAdmByteQuantifiedSize BytesTransferred { get; }
        IAdmByteQuantifiedSize BytesTransferredPerMinute { get; }

        Daldalio.Adaxes.Interop.Adsi.DataTypes.IADsLargeInteger ItemsTransferred { get; }

        int PercentComplete { get; }

        string FailureMessage { get; }

        string MRSServerName { get; }

        string SuspendComment { get; }

        string DetailedLog { get; }
    }
}
