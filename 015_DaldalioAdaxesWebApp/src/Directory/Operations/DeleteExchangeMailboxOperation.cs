/*
 * Removes the Exchange mailbox through the given mailbox operations; the result passes through
 * unchanged, and PrepareResultForClient does nothing.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public class DeleteExchangeMailboxOperation(IExchangeMailboxOps mailboxOps) : IDirectoryOperation
{
	public void PrepareResultForClient(OperationResult result)
	{
	}

	public Task<OperationResult> ExecuteAsync()
	{
		return mailboxOps.DeleteMailbox();
	}
}
