using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a container for the properties of the Exchange 'MAPI' feature.
	/// </summary>
	public class ExchangeMailboxMapiFeature : ExchangeMailboxFeature
	{
		/// <summary>
		/// Adds no properties of its own, so only the base Enabled flag and the load error message
		/// apply to this feature.
		/// </summary>
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_MAPI; }
		}
	}
}
