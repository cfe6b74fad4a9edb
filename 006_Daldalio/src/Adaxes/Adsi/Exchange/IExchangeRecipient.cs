/*
 * Declares the Exchange side of a recipient: its online recipient ID, recipient info fetched with
 * option flags, a cache refresh, mailbox and archive databases, the organization for a location,
 * linked-mailbox search and message sending.
 */
using Daldalio.Adaxes.Adsi.Exchange.Configuration;
using Daldalio.Adaxes.Adsi.Search;

namespace Daldalio.Adaxes.Adsi.Exchange
{
    internal interface IExchangeRecipient
	{
		string GetExchangeOnlineRecipientId();
		ExchangeRecipientInfo GetRecipientInfo(GetExchangeRecipientInfoOptions options);
		void UpdateRecipientInfoCache();
		ExchangeMailboxDatabase GetMailboxDatabase();
		ExchangeMailboxDatabase GetArchiveMailboxDatabase();
		ExchangeOrganization GetOrganization(ExchangeLocation location);
		AdmSearchResult FindLinkedMailbox(string[] propertiesToLoad);
		void SendMessage(ExchangeRecipientMessage message);
	}
}
