/*
 * Declares a COM-visible enum naming ten kinds of Exchange configuration object references,
 * numbered 0 through 9, and a dual COM interface with a fixed GUID exposing a linked mailbox
 * reference and the trusted domains of that link. Both are COM-visible, so the numeric values and
 * the GUID are part of the contract seen by script and native callers.
 */
using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    [ComVisible(true)]
    public enum ExchangeConfigurationObjectReferenceType
    {
        ManagedFolderMailboxPolicy  = 0,
        OwaMailboxPolicy            = 1,
        SharingPolicy               = 2,
        ExpansionServer             = 3,
        ActiveSyncMailboxPolicy     = 4,
        UMMailboxPolicy             = 5,
        RoleAssignmentPolicy        = 6,
        AddressBookPolicy           = 7,
        RetentionPolicy             = 8,
        MailboxDatabase             = 9,
    }

    [Guid( "CDFD7C3F-504D-4FDB-8E26-34917FF8B024" )]
    [ComVisible( true )]
    [InterfaceType( ComInterfaceType.InterfaceIsDual )]
    public interface IAdmExchangeLinkedMailboxInfo
    {
        IAdmObjectReference LinkedMailbox
        {
            get;
        }

        string[]    LinkedMailboxTrustedDomains
        {
            get;
        }
    }
}
