using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Dual COM interface that selects the mailbox storage database for a task action. The GUID and
    /// member order form the binary contract for scripts and COM clients, so members are only
    /// appended.
    /// </summary>
    [ComVisible(true)]
    [Guid("691FAE1B-F75D-4C0A-9062-C7FF3B6B60AA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxAction
        :   IAdmExchangeTaskAction
    {
        /// <summary>
        /// Gets or sets a value that indicates who selects the mailbox storage database to use.
        /// </summary>
        ADM_MAILBOXSTORAGESELECTIONTYPE_ENUM MailboxStorageSelectionType
        {
            get; set; 
        }
                

        /// <summary>
        /// Mailstore databases allowed for selection (used in Manually mode)
        /// </summary>
        object AllowedMailboxStorageDatabases 
        { 
            // Marshalled as a VARIANT so COM callers can pass any automation value, including an
            // array.
            [return: MarshalAs(UnmanagedType.Struct)]
            get; 
            [param: MarshalAs(UnmanagedType.Struct)]
            set; 
        }

        
        /// <summary>
        /// Context path for mailbox database (used in Context and Forest scenarios).
        /// </summary>        
        IADs MailboxStorageDatabase 
        { 
            get; set; 
        }
    }
}
