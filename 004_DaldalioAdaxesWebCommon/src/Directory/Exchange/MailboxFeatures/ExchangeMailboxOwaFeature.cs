/*
 * Models the OWA mailbox feature with an optional policy. Assigning Policy, even to null, sets a
 * read-only flag that is kept out of JSON and records the assignment.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures
{
	using Interop.Adsi.Exchange;
	using Newtonsoft.Json;

	public class ExchangeMailboxOwaFeature : ExchangeMailboxFeature
	{
		private ExchangeConfigurationObjectIdentifier policy;
		private bool policyModificationEnabled;

		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.MS_EXCH_OWALOGON; }
		}

		public ExchangeConfigurationObjectIdentifier Policy
		{
			get { return this.policy; }
			set
			{
				this.policy = value;
				this.policyModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool PolicyModificationEnabled
		{
			get { return this.policyModificationEnabled; }
		}
	}
}
