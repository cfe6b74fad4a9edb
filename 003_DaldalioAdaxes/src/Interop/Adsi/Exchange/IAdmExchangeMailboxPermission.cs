/*
 * Describes one trustee's mailbox rights as allowed and denied enum values; callers set the
 * explicit rights, while the inherited ones can only be read.
 */
using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [Guid("A3A55726-4882-484D-B3F4-881DA1B74FEC")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxPermission
    {
        ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM AllowedRights { get; set; }


        /// <summary>
        /// Get-only: inherited rights are reported here, not assigned.
        /// </summary>
        ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM InheritedAllowedRights { get; }


        ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM DeniedRights { get; set; }


        ADM_EXCHANGE_MAILBOX_RIGHTS_ENUM InheritedDeniedRights { get; }


        IAdmObjectReference Trustee { get; set; }


    }
}
