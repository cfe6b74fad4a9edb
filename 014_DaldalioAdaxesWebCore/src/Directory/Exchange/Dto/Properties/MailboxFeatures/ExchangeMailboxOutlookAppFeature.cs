/*
 * Holds the Outlook app mailbox feature: it reports a fixed feature type, a policy whose setter
 * also raises a modification flag, and mobile device parameters. The flag is left out of JSON, so
 * it starts false after deserialization unless Policy is assigned.
 */
using Newtonsoft.Json;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a container for the properties of the Exchange 'Outlook app' feature.
	/// </summary>
	public class ExchangeMailboxOutlookAppFeature : ExchangeMailboxFeature
	{
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.ADM_EXCHANGE_MAILBOXFEATURETYPE_OUTLOOKAPP; }
		}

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
				// Any assignment raises the flag, even null or an unchanged value; only
				// PolicyModificationEnabled's own setter lowers it.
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

		private ExchangeMobileDeviceParameters[] mobileDevices;

		public ExchangeMobileDeviceParameters[] MobileDevices
		{
			get { return mobileDevices; }
			set { mobileDevices = value; }
		}
	}
}
