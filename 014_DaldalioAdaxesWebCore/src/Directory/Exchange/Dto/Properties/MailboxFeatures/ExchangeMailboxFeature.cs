using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a container for properties of Exchange mailbox features.
	/// </summary>
	public abstract class ExchangeMailboxFeature
	{
		/// <summary>
		/// Gets Exchange mailbox feature type.
		/// </summary>
		/// <value>
		/// An <see cref="ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM"/> value, specifying Exchange mailbox feature type.
		/// </value>
		public abstract ADM_EXCHANGE_MAILBOXFEATURETYPE_ENUM FeatureType
		{
			get;
		}

		/// <summary>
		/// Gets or sets value that indicates if feature enabled.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if feature enabled for mailbox and <see langword="false"/> if feature disabled for
		/// mailbox.
		/// </value>
		public bool Enabled
		{
			get { return enabled; }
			set
			{
				enabled = value;
				enabledModificationEnabled = true;
			}
		}

		/// <summary>
		/// Written only through the Enabled setter, so the value takes effect only after a caller
		/// assigns it. The default false of an untouched object is never treated as a request to
		/// disable.
		/// </summary>
		private bool enabled;

		/// <summary>
		/// Set to true by any assignment to Enabled, even one that repeats the current value.
		/// Nothing in this class resets it.
		/// </summary>
		private bool enabledModificationEnabled;

		/// <summary>
		/// Gets value that indicates if feature enabled modification property can be included.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if feature enabled modification property can be included; otherwise, <see langword="false"/>.
		/// </value>
		[JsonIgnore]
		public bool EnabledModificationEnabled
		{
			// Marked JsonIgnore so it is not serialized. On deserialization it turns true only
			// when the payload carries Enabled, because the serializer then calls the setter.
			get { return enabledModificationEnabled; }
		}

		/// <summary>
		/// Specifies the error message that was provided by Exchange server when loading Feature inner parameters.
		/// </summary>
		/// <value>
		/// A <see langword="string"/> value, specifying the Exchange server error message that occurred durind Feature
		/// inner parameters loading.
		/// </value>
		public string LoadParametersErrorMessage
		{
			get { return loadParametersErrorMessage; }
			set { loadParametersErrorMessage = value; }
		}

		/// <summary>
		/// Plain field with no change flag, so this value is only carried along and never applied.
		/// </summary>
		private string loadParametersErrorMessage;
	}
}
