/*
 * Mail-disables a recipient through the base class's RecipientOps; the result of MailDisableAsync
 * is returned unchanged.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class MailDisableOperation : ExchangeRecipientOperation
{
	public MailDisableOperation(IExchangeRecipientOps recipientOps) : base(recipientOps)
	{
	}

	public override Task<OperationResult> ExecuteAsync()
	{
		return RecipientOps.MailDisableAsync();
	}
}
