/*
 * Wraps Exchange attribute removal as an operation: the constructor passes the recipient
 * operations object to the base class, and ExecuteAsync hands the work to RecipientOps.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory.Exchange;

namespace Daldalio.Adaxes.Web.App.Directory.Operations
{
    public class RemoveExchangeAttributesOperation : ExchangeRecipientOperation
    {
        public RemoveExchangeAttributesOperation(IExchangeRecipientOps recipientOps)
            : base(recipientOps)
        {
        }

        public override Task<OperationResult> ExecuteAsync()
        {
            // Returns the task without awaiting it, so the caller receives its result or failure
            // unchanged.
            return RecipientOps.RemoveExchangeAttributesAsync();
        }
    }
}
