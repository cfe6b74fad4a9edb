using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi
{
    /// <summary>
    /// Flags of the msExchRemoteRecipientType attribute of an on-premises object whose mailbox is in
    /// Exchange Online (the values are those Exchange documents for the attribute).
    /// </summary>
    [ComVisible(true)]
    [Flags]
    public enum ADM_REMOTERECIPIENTTYPE_ENUM
    {
        /// <summary>
        /// The mailbox is provisioned in Exchange Online (ProvisionMailbox).
        /// </summary>
        ADM_REMOTE_TYPE_MAILBOX = 0x1,
        /// <summary>
        /// The object stands on premises for a mailbox moved to Exchange Online (Migrated).
        /// </summary>
        ADM_REMOTE_TYPE_USERPROXY = 0x4,
        /// <summary>
        /// The cloud mailbox is unlinked from the object (DeprovisionMailbox).
        /// </summary>
        ADM_REMOTE_STATE_UNLINKED = 0x8
    }
}
