/*
 * Converts a mailbox to a requested type by passing the stored type to the supplied mailbox
 * operations. It holds no directory object of its own and checks no arguments.
 */
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.Directory.Exchange;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.App.Directory.Operations
{
	public class ConvertMailboxOperation :
		IDirectoryOperation
	{
		private readonly ConvertMailboxType convertTo;
		private readonly IExchangeMailboxOps mailboxOps;

		public ConvertMailboxOperation(ConvertMailboxType convertTo, IExchangeMailboxOps mailboxOps)
		{
			this.convertTo = convertTo;
			this.mailboxOps = mailboxOps;
		}

		public Task<OperationResult> ExecuteAsync()
		{
			return mailboxOps.ConvertMailbox(convertTo);
		}
	}
}
