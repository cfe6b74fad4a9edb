using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// An Exchange storage group (older Exchange versions), with lookups for its databases.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeStorageGroup
        : IAdmTop, IADs
    {
        string GroupName { get; }
        IAdmObjects GetMailboxStorageDatabases();
        IAdmObjects GetPublicStorageDatabases();
    }
}
