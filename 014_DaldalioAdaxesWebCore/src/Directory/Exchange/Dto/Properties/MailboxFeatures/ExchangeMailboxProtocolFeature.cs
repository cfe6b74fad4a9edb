using Newtonsoft.Json;

using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
	/// <summary>
	/// Represents a base container for Exchange protocol-based mailbox features.
	/// </summary>
	public abstract class ExchangeMailboxProtocolFeature : ExchangeMailboxFeature
	{
		/// <summary>
		/// Each setting pairs a value with a flag raised by its setter. An unassigned setting,
		/// including the default false, is not applied.
		/// </summary>
		private bool useProtocolDefault;

		private bool useProtocolDefaultModificationEnabled;

		/// <summary>
		/// Gets or sets a value indicating whether to use the domain-level protocol settings (default settings) instead
		/// of per-mailbox protocol settings.
		/// </summary>
		/// <value>
		/// <see langword="true"/> to use the domain-level protocol settings; otherwise, <see langword="false"/> to
		/// used per-mailbox protocol settings.
		/// </value>
		public bool UseProtocolDefault
		{
			get { return useProtocolDefault; }
			set
			{
				useProtocolDefault = value;
				useProtocolDefaultModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool UseProtocolDefaultModificationEnabled
		{
			get { return useProtocolDefaultModificationEnabled; }
		}


		/// <summary>
		/// An unassigned format holds the enum member whose value is 0 but is not applied, because
		/// its flag stays false.
		/// </summary>
		private ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM messagesRetrievalMimeFormat;

		private bool messagesRetrievalMimeFormatModificationEnabled;

		/// <summary>
		/// Specifies the protocol's retrieval mechanism MIME format.
		/// </summary>
		/// <value>
		/// An <see cref="ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM"/> value, specifying the MIME message retrieval
		/// mechanism to use for retrieving MIME messages.
		/// </value>
		public ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM MessagesRetrievalMimeFormat
		{
			get { return messagesRetrievalMimeFormat; }
			set
			{
				messagesRetrievalMimeFormat = value;
				messagesRetrievalMimeFormatModificationEnabled = true;
			}
		}

		[JsonIgnore]
		public bool MessagesRetrievalMimeFormatModificationEnabled
		{
			get { return messagesRetrievalMimeFormatModificationEnabled; }
		}
	}
}
