/*
 * Adds four read-only parts to the Exchange property page settings. A caller holding only the base
 * interface reaches the first eleven parts and has to query for this interface to get the other
 * four.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange
{
    /// <summary>
    /// Extends <see cref="IAdmWebUIExchangePropertiesSettings"/> with the members, booking and calendar permission parts.
    /// </summary>
    [ComVisible(true)]
    [Guid("4CEE202E-96C8-5026-AFAF-DE4DF9AE0CCF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmWebUIExchangePropertiesSettings2 : IAdmWebUIExchangePropertiesSettings
    {
        /// <summary>
        /// These four slots follow the eleven inherited ones in the interface layout.
        /// </summary>
        IAdmWebUIExchangeMembersSettings Members { get; }

        IAdmWebUIExchangeBookingDelegatesSettings BookingDelegates { get; }

        IAdmWebUIExchangeBookingPoliciesSettings BookingPolicies { get; }

        IAdmWebUIExchangeCalendarPermissionsSettings CalendarPermissions { get; }
    }
}
