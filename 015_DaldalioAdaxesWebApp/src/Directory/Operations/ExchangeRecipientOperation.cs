/*
 * Base for Exchange recipient operations that need only an IExchangeRecipientOps. The constructor
 * rejects null, subclasses reach it through RecipientOps and implement ExecuteAsync, and
 * PrepareResultForClient leaves results unchanged.
 */
using System;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations;

public abstract class ExchangeRecipientOperation : IDirectoryOperation
{
	public void PrepareResultForClient(OperationResult result)
	{
	}

	private readonly IExchangeRecipientOps recipientOps;

	protected ExchangeRecipientOperation(IExchangeRecipientOps recipientOps)
	{
		if (recipientOps == null)
		{
			throw new ArgumentNullException(nameof(recipientOps));
		}

		this.recipientOps = recipientOps;
	}

	protected IExchangeRecipientOps RecipientOps
	{
		get { return recipientOps; }
	}

	public abstract Task<OperationResult> ExecuteAsync();
}
