/*
 * Exposes an Exchange server as a directory object, through IAdmTop and IADs, with its name,
 * directory server, Exchange version, storage groups and mailbox and public databases returned as
 * IAdmObjects, and a built display name.
 */
using Daldalio.Adaxes.Interop.Adsi.Management;
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    [ComVisible(true)]
    [Guid("657A2CE0-6DC7-48DF-83C3-4CF5A736DA9A")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeServer
        : IAdmTop, IADs
    {
        string ServerName { get; }
        string DirectoryServer { get;}
        IAdmVersion GetExchangeVersion();
        IAdmObjects GetStorageGroups();
        IAdmObjects GetMailboxStorageDatabases();
        IAdmObjects GetPublicStorageDatabases();
        string BuildFullDisplayName();
    }
}
