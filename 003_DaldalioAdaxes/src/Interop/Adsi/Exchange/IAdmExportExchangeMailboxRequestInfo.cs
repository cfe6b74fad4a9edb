/*
 * Reports the state of one mailbox export request through read-only properties: status, whether it
 * can be cancelled or deleted, its source, counts of bad and large items, timestamps and durations
 * in seconds for each phase, transfer volume and progress, failure text and a detailed log.
 */
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Management;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [Guid("995F5BA3-8BB9-42BB-A2B3-EC49C19C5F1F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExportExchangeMailboxRequestInfo
    {
        /// <summary>
        /// These two flags go with CancelMailboxExportRequest and DeleteMailboxExportRequest,
        /// letting a caller check before calling either one.
        /// </summary>
        bool CanBeCancelled { get; }
        bool CanBeDeleted { get; }
        ADM_EXPORTMAILBOXSTATUS_ENUM Status { get; }
        string SourceVersion { get; }
        string SourceDatabase { get; }
        string SourceServer { get; }
        int BadItemsEncountered { get; }
        int LargeItemsEncountered { get; }
        DateTime QueuedTimestamp { get; }
        DateTime StartTimestamp { get; }
        DateTime LastUpdateTimestamp { get; }
        DateTime CompletionTimestamp { get; }
        DateTime SuspendedTimestamp { get; }
        int OverallDurationSec { get; }
        int TotalSuspendedDurationSec { get; }
        int TotalQueuedDurationSec { get; }
        int TotalInProgressDurationSec { get; }
        IAdmByteQuantifiedSize BytesTransferred { get; }
        IAdmByteQuantifiedSize BytesTransferredPerMinute { get; }
        /// <summary>
        /// Uses the ADSI large integer type, which holds a 64-bit value as high and low 32-bit
        /// parts, while the byte amounts above use IAdmByteQuantifiedSize.
        /// </summary>
        IADsLargeInteger ItemsTransferred { get; }
        int PercentComplete { get; }
        string FailureMessage { get; }
        string MRSServerName { get; }
        string DetailedLog { get; }
    }
}
