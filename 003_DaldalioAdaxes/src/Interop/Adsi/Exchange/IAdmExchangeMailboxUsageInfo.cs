using System;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Interop.Adsi.Cache;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Read-only usage snapshot. Nothing here can be set through this interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("E0D92F05-864D-4FA9-9801-BE4FA6A3D077")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxUsageInfo
    {
        DateTime LastLogonDate { get; }
        

        /// <summary>
        /// Name of the user that logged on to the mailbox at the time specified by the LastLogonDate property.
        /// </summary>
        [Obsolete("The property is not supported.")]
        string LastLogonUserName { get; }


        /// <summary>
        /// Mailbox size in bytes.
        /// </summary>
        IAdmByteQuantifiedSize Size { get; }
        

        /// <summary>
        /// Number of items in the mailbox, separate from the byte Size.
        /// </summary>
        int TotalItemCount { get; }


        /// <summary>
        /// Maximum size to warn the user about a nearly full mailbox.
        /// </summary>
        IAdmByteQuantifiedSize IssueWarningQuota { get; }
        

        /// <summary>
        /// Maximum size to prevent the user from sending mail until the mailbox is below the size limit.
        /// </summary>
        IAdmByteQuantifiedSize ProhibitSendQuota { get; }
        

        /// <summary>
        /// Maximum size to prevent the user from sending and receiving mail.
        /// </summary>
        IAdmByteQuantifiedSize ProhibitSendReceiveQuota { get; }
    }
}
