/*
 * Pairs an ADSI property operation with a mailbox permission, the unit passed to AddModification,
 * SetModifications and RemoveModification of IAdmExchangeMailboxRights.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [Guid("3636053F-B5FD-4FB1-8A0D-5F782B050B4C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxRightsModification
    {
        ADS_PROPERTY_OPERATION_ENUM Operation { get; set; }


        IAdmExchangeMailboxPermission Permission { get; set; }
    }
}
