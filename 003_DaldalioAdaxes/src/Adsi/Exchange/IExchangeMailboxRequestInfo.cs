/*
 * Describes the state of an Exchange mailbox request as read-write properties: the source, a
 * timestamp for each phase, accumulated durations, transfer volume, progress, failure text, and
 * server and log details. It holds data only, with no methods, and every member has both a getter
 * and a setter.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    internal interface IExchangeMailboxRequestInfo
    {
        string                          SourceVersion                   {get; set;}
        string                          SourceDatabase                  {get; set;}
        string                          SourceServer                    {get; set;}
        int                             BadItemsEncountered             {get; set;}
        int                             LargeItemsEncountered           {get; set;}
        /// <summary>
        /// DateTime is a value type, so none of these five timestamps can be null; an
        /// implementation must hold some value even for a phase that has not happened.
        /// </summary>
        DateTime                        QueuedTimestamp                 {get; set;}
        DateTime                        StartTimestamp                  {get; set;}
        DateTime                        LastUpdateTimestamp             {get; set;}
        DateTime                        CompletionTimestamp             {get; set;}
        DateTime                        SuspendedTimestamp              {get; set;}
        /// <summary>
        /// The four Sec properties are plain int counts of seconds; 90 minutes is stored as 5400,
        /// and nothing here converts them to TimeSpan.
        /// </summary>
        int                             OverallDurationSec              {get; set;}
        int                             TotalSuspendedDurationSec       {get; set;}
        int                             TotalQueuedDurationSec          {get; set;}
        int                             TotalInProgressDurationSec      {get; set;}
        /// <summary>
        /// Byte amounts use IAdmByteQuantifiedSize rather than a number, while the item count below
        /// is an ADSI IADsLargeInteger, whose 64-bit value is split into HighPart and LowPart.
        /// </summary>
        IAdmByteQuantifiedSize          BytesTransferred                {get; set;}
        IAdmByteQuantifiedSize          BytesTransferredPerMinute       {get; set;}
        IADsLargeInteger                ItemsTransferred                {get; set;}
        int                             PercentComplete                 {get; set;}
        string                          FailureMessage                  {get; set;}
        string                          MRSServerName                   {get; set;}
        string                          DetailedLog                     {get; set;}
    }
}
