using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange.MailboxFeatures
{
	/// <summary>
	/// Represents <c>Outlook</c>, <c>ActiveSync</c>, <c>POP</c> or <c>IMAP</c> protocol
	/// features of the Exchange 2007/2010/2013 mailbox.
	/// </summary>
	public abstract class ExchangeMailboxProtocolFeature : ExchangeMailboxFeature {

		#region Parameters
		/// <summary>
		/// Flags start false and only the setters turn them on, so a freshly created or
		/// deserialized instance saves only properties present in the input.
		/// </summary>
		private bool useProtocolDefault;
		private bool useProtocolDefaultModificationEnabled;

		/// <summary>
		/// <para>Indicates whether to use protocol default format for the messages retrieval. Applied when fetching or saving mailbox.</para>
		/// <para>Corresponds to <c>MessagesRetrievalMimeFormat</c> property of <c>MSExchFeatureProtocolExtension</c> class in ADSI interfaces. </para>
		/// <para>When set <c>true</c>, mailbox will use the protocol's default setting: <c>ExchangeDefault (7)</c> for POP,
		/// <c>UseMessageFormatAndCompatibility (6)</c> for IMAP. Similar to <c>Default</c> value option of PowerShell command
		/// <c>Set-CASMailbox</c>.</para>
		/// <para>Requires Exchange Server 2010 SP1 or Exchange Server 2013</para>
		/// </summary>
		public bool UseProtocolDefault {
			get { return useProtocolDefault; }
			// Setting UseProtocolDefault does not change MessagesRetrievalMimeFormat or its flag;
			// both can be marked together, and the stored format is left as it was.
			set { 
				this.useProtocolDefault = value;
				this.useProtocolDefaultModificationEnabled = true;
			}
		}

		[JsonIgnore]
		/// <summary>
		/// Gets or sets value indicating whether the setting corresponding to <see cref="UseProtocolDefault"/> has been modified.
		/// If set to <c>false</c>, <see cref="UseProtocolDefault"/> setting will not be saved.
		/// Initially is set to <c>false</c>.
		/// </summary>
		public bool UseProtocolDefaultModificationEnabled {
			get { return useProtocolDefaultModificationEnabled; }
		}

		private ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM messagesRetrievalMimeFormat;
		private bool messagesRetrievalMimeFormatModificationEnabled;

		/// <summary>
		/// <para>Gets/Sets downloaded messages format. Applied if <see cref="UseProtocolDefault"/> is <c>false</c>.
		/// Defines whether messages delivered to the mailbox are sent as multipart MIME with a mixture of formats or
		/// as clear-text or Rich Text Format messages.
		/// </para>
		/// <para>
		/// Has no meaning when protocol is <c>Outlook</c> because in this case messages are always downloaded in <c>TNEF (MIME-compatibility)</c>
		/// format.
		/// </para>
		/// </summary>
		public ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM MessagesRetrievalMimeFormat {
			get { return messagesRetrievalMimeFormat; }
			// The format is stored and marked regardless of UseProtocolDefault; this class does
			// not enforce that it applies only when that is false.
			set { 
				this.messagesRetrievalMimeFormat = value;
				this.messagesRetrievalMimeFormatModificationEnabled = true;
			}
		}

		[JsonIgnore]
		/// <summary>
		/// Gets or sets value indicating whether the setting corresponding to <see cref="MessagesRetrievalMimeFormat"/> has been modified.
		/// If set to <c>false</c>, <see cref="MessagesRetrievalMimeFormat"/> setting will not be saved.
		/// Initially is set to <c>false</c>.
		/// </summary>
		public bool MessagesRetrievalMimeFormatModificationEnabled {
			get { return messagesRetrievalMimeFormatModificationEnabled; }
		}

		#endregion
	}

	/// <summary>
	/// Parameters allowing to customize in Exchange 2013 format of the messages sent to user when accessed through ActiveSync, POP or IMAP protocols.
	/// This parameters describe legacy behavior and are applied only if <see cref="ExchangeMailboxProtocolFeature.UseProtocolDefault"/> is <c>false</c> and
	/// <see cref="ExchangeMailboxProtocolFeature.MessagesRetrievalMimeFormat"/> is set to 
	/// <c><see cref="ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM.MimeCustomized">Custom messages format (5)</see></c>.
	/// </summary>
	public class ExchangeMailboxProtocolFeatureLegacyParameters {
		private string defaultCharacterSet;

		/// <summary>
		/// <para>Gets/sets default character set.</para>
		/// <para>Enhanced message encoding support in Microsoft Exchange Server 2000 allows to specify <i>default character set</i>
		/// that will be enforced on receipt of a message that contains Unicode characters but is not explicitly tagged with an
		/// encoding type. Sometimes this behavior allows to avoid incorrect message encoding that may occur due to
		/// local vagaries of particular messaging clients. When messages contain valid encoding, this setting has no effect.</para> 
		/// </summary>
		public string DefaultCharacterSet {
			get { return defaultCharacterSet; }
			set { defaultCharacterSet = value; }
		}
		
		private ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM messageEncoding;

		/// <summary>
		/// <para>Gets/sets message text encoding.</para>
		/// <para>Defines the message encoding that, for this mailbox, will override the message encoding of the client. </para>
		/// </summary>
		public ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM MessageEncoding {
			get { return messageEncoding; }
			set { messageEncoding = value; }
		}
		
		private bool useRichTextFormat;

		/// <summary>
		/// <para>Gets/set whether to download messages into Rich Text Format.</para>
		/// <para>This setting has no effect on the user's ability to create rich-text messages. When <c>true</c>, this setting
		/// forces to download messages in Rich Text Format. When it is <c>false</c>, this setting allows the protocol
		/// to determine the Message Transfer Agent (Mail Transfer Agent) format for downloaded messages.</para>
		/// </summary>
		public bool UseRichTextFormat {
			get { return useRichTextFormat; }
			set { useRichTextFormat = value; }
		}
	}
}
