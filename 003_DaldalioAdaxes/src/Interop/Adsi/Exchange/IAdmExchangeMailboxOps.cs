using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// Creates, deletes and moves the Exchange mailbox of a user.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeMailboxOps : IAdmExchangeMailOps
    {
        void CreateMailbox(string aliasArg, string storageDatabasePathArg);

        void DeleteMailbox();

        void MoveMailbox(string targetStorageDatabasePathArg);
    }
}
