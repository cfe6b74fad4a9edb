using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// One trustee's access to a mailbox calendar.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeCalendarPermission
    {
        IAdmObjectReference Trustee { get; set; }

        ADM_EXCHANGE_CALENDAR_RIGHT_ENUM AccessRight { get; set; }
    }
}
