/*
 * Adapts an Exchange move-mailbox request to IDirectoryOperation. ExecuteAsync forwards the target
 * primary and archive databases and the bad- and large-item limits; PrepareResultForClient leaves
 * the result unchanged.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class CreateMoveMailboxRequestOperation(IExchangeMailboxOps mailboxOps,
	ExchangeCreateMoveMailboxRequestParameters parameters) : IDirectoryOperation
{
	public void PrepareResultForClient(OperationResult result)
	{
	}

	public Task<OperationResult> ExecuteAsync()
	{
		return mailboxOps.CreateMoveMailboxRequest(parameters.PrimaryDB, parameters.ArchiveDB, parameters.BadItemLimit,
			parameters.LargeItemLimit);
	}
}
