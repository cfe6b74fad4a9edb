/*
 * One read-write flag for the calendar section, exposed as a dual COM interface to dispatch and
 * vtable callers.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    [ComVisible(true)]
    [Guid("72559715-7F85-58C4-96B8-E363394B63BF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeCalendarSettings
    {
        bool Enabled { get; set; }
    }
}
