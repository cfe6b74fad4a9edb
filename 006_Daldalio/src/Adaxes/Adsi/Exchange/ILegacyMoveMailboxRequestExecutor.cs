/*
 * Declares moving a mailbox owner's mailbox to a target database with a bad-item limit.
 */
using Daldalio.Adaxes.Adsi.Exchange.Configuration;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    internal interface ILegacyMoveMailboxRequestExecutor
    {
        void MoveMailbox(IAdmObject mailboxOwner, ExchangeMailboxDatabase targetDatabase, int badItemLimit);
    }
}
