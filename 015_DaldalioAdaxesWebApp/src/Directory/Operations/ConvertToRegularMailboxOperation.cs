namespace Daldalio.Adaxes.Web.App.Directory.Operations
{
	using System.Threading.Tasks;

	using Exchange = Web.Core.Directory.Exchange;
	using Web.Core.OperationExecution;

	/// <summary>
	/// Represents a directory operation: 'convert to regular mailbox'.
	/// </summary>
	public class ConvertToRegularMailboxOperation : IDirectoryOperation
	{
		private readonly Exchange.IExchangeMailboxOps mailboxOps;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConvertToRegularMailboxOperation"/> class.
		/// </summary>
		public ConvertToRegularMailboxOperation(Exchange.IExchangeMailboxOps mailboxOps)
		{
			// The mailbox operations object is stored without a null check, so a null value fails
			// only when the operation runs.
			this.mailboxOps = mailboxOps;
		}

		/// <inheritdoc/>
		public Task<OperationResult> ExecuteAsync()
		{
			// No work happens at construction; the conversion starts only when ExecuteAsync is
			// called, and its task is returned directly.
			return this.mailboxOps.ConvertToRegularMailbox();
		}
	}
}
