using Newtonsoft.Json;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a container for the properties of the Exchange 'Owa' feature.
	/// </summary>
	public class ExchangeMailboxOwaFeature : ExchangeMailboxFeature
	{
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OWA; }
		}

		/// <summary>
		/// Here the flag has no public setter, so only assigning Policy can raise it.
		/// </summary>
		private bool policyModificationEnabled;

		private ExchangeConfigurationObjectIdentifier policy;

		/// <summary>
		/// Gets or sets feature policy.
		/// </summary>
		public ExchangeConfigurationObjectIdentifier Policy
		{
			get { return policy; }
			set
			{
				policy = value;
				policyModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool PolicyModificationEnabled
		{
			get { return policyModificationEnabled; }
		}
	}
}
