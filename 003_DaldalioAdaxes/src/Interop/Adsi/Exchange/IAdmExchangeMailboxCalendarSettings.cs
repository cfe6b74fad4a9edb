/*
 * Dual COM interface carrying a mailbox's calendar processing options: one processing mode enum
 * plus four independent boolean switches, each read and written separately.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [Guid("F61F14E9-380B-4D1D-B7F4-4B0221210109")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxCalendarSettings
    
    {
        bool AddNewRequestsTentatively { get; set; }


        ADM_EXCHANGE_AUTOMATECALENDARPROCESSINGTYPE_ENUM AutomateProcessing { get; set; }
                

        bool ProcessExternalMeetingMessages { get; set; }


        bool RemoveForwardedMeetingNotifications { get; set; }


        bool RemoveOldMeetingMessages { get; set; }


    }
}
