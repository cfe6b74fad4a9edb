/*
 * Returns mailbox storage databases for a batch of recipients, which are given as path strings.
 */
using System.Web;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Adsi = Daldalio.Adaxes.Adsi;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public interface IAdmExchangeMailboxDatabaseQueriesWrapper
	{
		MailboxDatabase[] GetMailboxStorageDatabases(string[] recipientPaths);
	}
}
