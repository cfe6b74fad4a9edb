/*
 * One read-write flag for the calendar permissions section, exposed as a dual COM interface.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    [ComVisible(true)]
    [Guid("7C1C15C3-CC90-54D3-ACA8-EDEEED3B2702")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangeCalendarPermissionsSettings
    {
        bool Enabled { get; set; }
    }
}
