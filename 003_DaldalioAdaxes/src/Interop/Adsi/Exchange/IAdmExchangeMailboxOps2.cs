using System;
using System.Runtime.InteropServices;


namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Operations with mailbox.
    /// </summary>
    [ComVisible(true)]
    [Guid("7A2BBF98-FEF7-4282-8286-9589EF8F23F0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxOps2 : 
        IAdmExchangeMailboxOps
    {
        /// <summary>
        /// Type of mailbox.
        /// </summary>
        ADM_EXCHANGE_MAILBOXTYPE_ENUM MailboxType { get; }


        /// <summary>
        /// Converts shared mailbox to regular mailbox.
        /// </summary>
        /// <remarks>
        /// The Active Directory account assocaited with the mailbox is enabled and either it's password is set to no expire 
        /// or it's password expiration date is set to 30 days from the current date.
        /// </remarks>
        void ConvertToRegularMailbox();


        /// <summary>
        /// Converts regular mailbox to shared mailbox.
        /// </summary>
        /// <remarks>
        /// The Active Directory account associated with the mailbox is disabled and it's password expiration date is set to never expire, if it is not already set to expire.
        /// </remarks>
        void ConvertToSharedMailbox();

        
        /// <summary>
        /// Creates a new linked mailbox add saves it to the database.
        /// </summary>
        /// <param name="mailboxDomainArg"></param>
        /// <param name="userLogonNameArg"></param>
        /// <param name="nameArg">Name (CN) in the new Mailbox DN.</param>
        /// <param name="organizationalUnitArg">Organizational unit in the new Mailbox DN.</param>
        /// <param name="aliasArg">New Mailbox alias.</param>
        /// <param name="storageDatabasePathArg">Mailbox storage database path.</param>
        /// <param name="addressBookPolicyArg">New mailbox address book policy.</param>
        /// <param name="needBuildUniqueNamesArg">Whether servise needs to check unique names constraint and generate new
        /// names if there is such an object in the domain. <b>True</b> to build unique names, <b>false</b> otherwise.</param>
        void CreateLinkedMailbox(
                    string mailboxDomainArg,
                    string userLogonNameArg,
                    string nameArg,
                    IAdmObjectReference organizationalUnitArg,
                    string aliasArg,
                    IADs  storageDatabasePathArg,
                    IAdmObjectReference addressBookPolicyArg,
                    bool needBuildUniqueNamesArg);


        /// <summary>
        /// Takes no arguments and returns nothing. Scripts can call it to confirm that this
        /// interface version is available on the object.
        /// </summary>
        void PingIAdmExchangeMailboxOps2();
    }
}
