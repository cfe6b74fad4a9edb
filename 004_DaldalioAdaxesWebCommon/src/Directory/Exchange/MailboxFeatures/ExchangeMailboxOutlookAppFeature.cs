using System.Collections.Generic;
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures {
	/// <summary>
	/// Represents <c>Outlook App</c> features of the user's Exchange 2010/2013 mailbox. The Outlook App feature is for
	/// managing mobile devices.
	/// </summary>
	public class ExchangeMailboxOutlookAppFeature : ExchangeMailboxFeature {
		public override ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType {
			get { return ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM.exFeatureActiveSync; }
		}

		#region Parameters
		/// <summary>
		/// Same change-tracking pattern as the other features.
		/// </summary>
		private ExchangeConfigurationObjectIdentifier policy;
		private bool policyModificationEnabled;
		
		/// <summary>
		/// <para>Sets/gets mobile device mailbox policy (ActiveSync mailbox policy).</para>
		/// <para>Requires Exchange Server 2010.</para>
		/// </summary>
		public ExchangeConfigurationObjectIdentifier Policy {
			get { return policy; }
			set { 
				this.policy = value; 
				this.policyModificationEnabled = true; 
			}
		}

		[JsonIgnore]
		/// <summary>
		/// Gets or sets value indicating whether the setting corresponding to <see cref="Policy"/> has been modified.
		/// If set to <c>false</c>, <see cref="Policy"/> setting will not be saved.
		/// Initially is set to <c>false</c>.
		/// </summary>
		public bool PolicyModificationEnabled {
			get { return policyModificationEnabled;}
			set { this.policyModificationEnabled = value; }
		}
		#endregion

		/// <summary>
		/// List of mobile devices settings.
		/// </summary>
		private ExchangeMobileDeviceParameters[] mobileDevices;
		
		/// <summary>
		/// Gets/sets mobile devices settings.
		/// </summary>
		public ExchangeMobileDeviceParameters[] MobileDevices {
			get { return mobileDevices; }
			set { this.mobileDevices = value; }
		}
	}
}
