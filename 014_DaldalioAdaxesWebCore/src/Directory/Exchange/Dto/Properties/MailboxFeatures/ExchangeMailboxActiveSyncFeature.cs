using Newtonsoft.Json;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents properties of the Exchange 'ActiveSync' feature.
	/// </summary>
	public class ExchangeMailboxActiveSyncFeature : ExchangeMailboxFeature
	{
		/// <summary>
		/// Each subclass returns one fixed enum member. The caller uses it to tell which feature
		/// the object describes, so two classes must never return the same value.
		/// </summary>
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_ACTIVESYNC; }
		}


		private ExchangeConfigurationObjectIdentifier policy;

		/// <summary>
		/// Gets or sets feature policy.
		/// </summary>
		/// <value>
		/// An <see cref="ExchangeConfigurationObjectIdentifier"/> value, specifying Exchange mailbox feature policy.
		/// </value>
		public ExchangeConfigurationObjectIdentifier Policy
		{
			get { return policy; }
			set
			{
				policy = value;
				// Any assignment marks the policy for applying, including null. Null then requests
				// a change to no policy rather than leaving the policy as it is.
				policyModificationEnabled = true;
			}
		}

		private bool policyModificationEnabled;

		[JsonIgnore]
		public bool PolicyModificationEnabled
		{
			get { return policyModificationEnabled; }
			set { policyModificationEnabled = value; }
		}

		/// <summary>
		/// Has no change flag, so null and an empty array both mean that no device changes are
		/// requested.
		/// </summary>
		private ExchangeMobileDeviceParameters[] mobileDevices;

		/// <summary>
		/// Gets or sets mobile devices parameters associated with the feature.
		/// </summary>
		/// <value>
		/// <see cref="ExchangeMobileDeviceParameters"/> array that represent changes to be applied for mobile devices.
		/// </value>
		public ExchangeMobileDeviceParameters[] MobileDevices
		{
			get { return mobileDevices; }
			set { mobileDevices = value; }
		}
	}
}
