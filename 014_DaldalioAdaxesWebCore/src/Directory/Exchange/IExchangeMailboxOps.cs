/*
 * Mailbox-level Exchange operations layered on the recipient operations: create, delete, move and
 * convert a mailbox, each returning an asynchronous operation result.
 */
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;

using System.Threading.Tasks;


namespace Daldalio.Adaxes.Web.Core.Directory.Exchange
{
    public interface IExchangeMailboxOps : IExchangeRecipientOps
    {
        Task<OperationResult> CreateMailbox(string alias, DirectoryObjectKey storage);
        Task<OperationResult> DeleteMailbox();
        /// <summary>
        /// The primary and archive target databases are separate directory keys, sent with both
        /// item limits in one request.
        /// </summary>
        Task<OperationResult> CreateMoveMailboxRequest(DirectoryObjectKey primaryDB, DirectoryObjectKey archiveDB, int badItemLimit, int largeItemLimit);

        Task<OperationResult> ConvertMailbox(ConvertMailboxType mailboxType);
    }
}
