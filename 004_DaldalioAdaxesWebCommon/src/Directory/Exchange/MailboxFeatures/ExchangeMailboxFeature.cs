/*
 * Base for mailbox feature models. Each subclass fixes FeatureType, and assigning Enabled also
 * records that it was assigned, in a flag kept out of JSON.
 */
namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures
{
	using Interop.Adsi.Exchange;
	using Newtonsoft.Json;

	public abstract class ExchangeMailboxFeature
	{
		private bool enabled;
		private bool enabledModificationEnabled;
		private string loadParametersErrorMessage;

		public abstract ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType { get; }

		public bool Enabled
		{
			get { return this.enabled; }
			set
			{
				this.enabled = value;
				this.enabledModificationEnabled = true;
			}
		}

		/// <summary>
		/// Only the Enabled setter turns this on, and nothing clears it.
		/// </summary>
		[JsonIgnore]
		public bool EnabledModificationEnabled
		{
			get { return this.enabledModificationEnabled; }
		}

		public string LoadParametersErrorMessage
		{
			get { return this.loadParametersErrorMessage; }
			set { this.loadParametersErrorMessage = value; }
		}
	}
}
