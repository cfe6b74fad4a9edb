using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Adds the calendar permissions of the mailbox (Exchange 2010 or later).
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxParameters2 : 
        IAdmExchangeMailboxParameters
    {
        /// <summary>
        /// Calendar permissions of the mailbox.
        /// </summary>
        IAdmExchangeCalendarPermissionModificationCollection CalendarPermissions { get; set; }


        /// <summary>
        /// Whether modification to <see cref="CalendarPermissions"/> property is enabled.
        /// </summary>
        bool CalendarPermissionsModificationEnabled { get; set; }
    }
}
