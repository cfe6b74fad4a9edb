using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a container for the properties of the Exchange 'Pop3' feature.
	/// </summary>
	public class ExchangeMailboxPop3Feature : ExchangeMailboxProtocolFeature
	{
		/// <summary>
		/// Adds only its enum member. All protocol settings come from
		/// ExchangeMailboxProtocolFeature.
		/// </summary>
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_POP3; }
		}
	}
}
