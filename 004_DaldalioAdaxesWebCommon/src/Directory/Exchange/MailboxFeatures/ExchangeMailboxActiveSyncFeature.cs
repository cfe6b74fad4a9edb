/*
 * Carries ActiveSync mailbox feature settings: an optional policy and an array of mobile device
 * parameters.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures
{
	using Interop.Adsi.Exchange;
	using Newtonsoft.Json;
	using Daldalio.Adaxes.Web.Common.Utils;

	public class ExchangeMailboxActiveSyncFeature : ExchangeMailboxFeature
	{
		private ExchangeConfigurationObjectIdentifier policy;
		private bool policyModificationEnabled;
		private ExchangeMobileDeviceParameters[] mobileDevices;

		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.MS_EXCH_ACTIVE_SYNC; }
		}

		public ExchangeConfigurationObjectIdentifier Policy
		{
			get { return this.policy; }
			set
			{
				// Assigning Policy, even to null, sets PolicyModificationEnabled, so a policy that
				// was never assigned can be told apart from one cleared on purpose.
				this.policy = value;
				this.policyModificationEnabled = true;
			}
		}

		public ExchangeMobileDeviceParameters[] MobileDevices
		{
			get { return this.mobileDevices; }
			set { this.mobileDevices = value; }
		}

		/// <summary>
		/// Excluded from JSON. Unlike the OWA feature's flag, this one can also be set or reset
		/// directly.
		/// </summary>
		[JsonIgnore]
		public bool PolicyModificationEnabled
		{
			get { return this.policyModificationEnabled; }
			set { this.policyModificationEnabled = value; }
		}
	}
}
