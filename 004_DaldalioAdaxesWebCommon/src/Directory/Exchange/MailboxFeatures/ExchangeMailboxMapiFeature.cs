/*
 * Identifies the MAPI feature; only FeatureType differs from the base class.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures
{
	using Interop.Adsi.Exchange;

	public class ExchangeMailboxMapiFeature : ExchangeMailboxFeature
	{
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.MS_EXCH_MAPI; }
		}
	}
}
