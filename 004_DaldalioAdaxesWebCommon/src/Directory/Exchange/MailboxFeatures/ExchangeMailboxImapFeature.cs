/*
 * Identifies the IMAP feature; all other members come from ExchangeMailboxProtocolFeature.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures
{
	using Interop.Adsi.Exchange;

	public class ExchangeMailboxImapFeature : ExchangeMailboxProtocolFeature
	{
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.MS_EXCH_IMAP; }
		}
	}
}
