/*
 * Mutable settings for a mailbox move: target primary and archive database keys, plus bad-item and
 * large-item limits.
 */
using Daldalio.Adaxes.Models;

namespace Daldalio.Adaxes.Web.App.Directory.Controllers.Exchange
{
	public class ExchangeCreateMoveMailboxRequestParameters
	{
		public DirectoryObjectKey PrimaryDB { get; set; }
		public DirectoryObjectKey ArchiveDB { get; set; }
		public int BadItemLimit { get; set; }
		public int LargeItemLimit { get; set; }
	}
}
