namespace Daldalio.Adaxes.Web.App.Directory.Operations
{
	using System.Threading.Tasks;

	using Web.Core.OperationExecution;
	using Web.Core.Directory.Exchange;

	/// <summary>
	/// Represents a directory operation: 'convert to shared mailbox'.
	/// </summary>
	public class ConvertToSharedMailboxOperation : IDirectoryOperation
	{
		private readonly IExchangeMailboxOps mailboxOps;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConvertToSharedMailboxOperation"/> class.
		/// </summary>
		public ConvertToSharedMailboxOperation(IExchangeMailboxOps mailboxOps)
		{
			// The mailbox operations object is stored without a null check, so a null value fails
			// only at execution.
			this.mailboxOps = mailboxOps;
		}

		/// <inheritdoc/>
		public Task<OperationResult> ExecuteAsync()
		{
			// The conversion task is returned without awaiting, so its failures surface to whoever
			// awaits the result.
			return this.mailboxOps.ConvertToSharedMailbox();
		}
	}
}
