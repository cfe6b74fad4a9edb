using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
    /// <summary>
    /// Adds mailbox-only operations to the common recipient operations.
    /// </summary>
    public interface IExchangeMailboxOps : IExchangeRecipientOps
    {
        /// <summary>
        /// Creates mailbox in the existing on the server or specified mailbox storage database.
        /// </summary>
        /// <param name="alias">Alias to set.</param>
        /// <param name="storage">Storage database.</param>
        /// <returns>Operation result.</returns>
        Task<OperationResult> CreateMailbox(string alias, MailboxDatabase storage);

        /// <summary>
        /// Deletes mailbox.
        /// </summary>
        /// <returns>Operation result.</returns>
        Task<OperationResult> DeleteMailbox();

        /// <summary>
        /// Starts a move request. The result covers the request, while the move itself continues
        /// afterwards.
        /// </summary>
        Task<OperationResult> CreateMoveMailboxRequest(ExchangeCreateMoveMailboxRequestParameters parameters);

        /// <summary>
        /// The two conversions switch a mailbox between the shared type and the regular type.
        /// </summary>
        Task<OperationResult> ConvertToSharedMailbox();

        Task<OperationResult> ConvertToRegularMailbox();
    }
}
