/*
 * Describes an Exchange mailbox database by its name, the server that owns it and a count of its
 * mailboxes, on top of the common IAdmTop object members.
 */
using System;
using System.Runtime.InteropServices;

namespace Daldalio.Adaxes.Interop.Adsi.Exchange
{
    /// <summary>
    /// An Exchange mailbox database.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAdmExchangeStorageDatabase : IAdmTop
    {
        string DatabaseName { get; }

        IAdmExchangeServer GetOwningExchangeServer();

        int CalcNumberOfMailboxes();
    }
}
