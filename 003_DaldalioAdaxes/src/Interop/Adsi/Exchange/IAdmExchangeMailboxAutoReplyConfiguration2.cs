/*
 * Extends the auto-reply interface with meeting-related settings, as a separate dual interface
 * with its own GUID, so the base contract stays unchanged for callers that use only it.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [Guid("076C506C-62AC-4E1C-A000-9FC67EB6013D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxAutoReplyConfiguration2: 
        IAdmExchangeMailboxAutoReplyConfiguration
    {
        bool AutoDeclineNewRequests { get; set; }


        bool CancelMeetings { get; set; }


        ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM CancelMeetingMessageType { get; set; }


        string CancelMeetingMessage { get; set; }


        bool BlockCalendar { get; set; }


        string BlockCalendarEventTitle { get; set; }
    }
}
