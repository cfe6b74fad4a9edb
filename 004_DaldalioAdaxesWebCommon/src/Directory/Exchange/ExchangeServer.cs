/*
 * Snapshot of one Exchange server: the constructor copies the wrapper's ADS path and reads its
 * mailbox databases once. Later changes on the server are not reflected, and any failure while
 * reading databases surfaces from the constructor.
 */
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange
{
	public class ExchangeServer
	{
		private string adsPath;
		private ReadOnlyCollection<MailboxDatabase> mailboxStorageDatabases;

		public ExchangeServer(IAdmExchangeServerWrapper exchangeServerWrapper)
		{
			if (exchangeServerWrapper == null)
			{
				throw new System.ArgumentNullException("exchangeServerWrapper");
			}

			mailboxStorageDatabases = exchangeServerWrapper.GetMailboxStorageDatabases();
			adsPath = exchangeServerWrapper.AdsPath;
		}		

		public ReadOnlyCollection<MailboxDatabase> MailboxStorageDatabases
		{
			get
			{
				return mailboxStorageDatabases;
			}
		}

		public string AdsPath
		{
			get
			{
				return adsPath;
			}
		}
	}
}
