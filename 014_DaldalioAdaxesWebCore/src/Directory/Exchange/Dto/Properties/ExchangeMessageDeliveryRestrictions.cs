/*
 * Holds delivery restriction settings for a mail-enabled object: accept-only-from and reject-from
 * sender lists, the sender authentication requirement, and the AcceptFrom and RejectFrom value
 * objects. The first three pair each value with a flag that its setter raises, so only assigned
 * settings count as modified. AcceptFrom and RejectFrom carry no such flag.
 */
using Newtonsoft.Json;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties {
	/// <summary>
	/// Represents message delivery restrictions settings of Exchange 2007/2010/2013 mail-enabled object. 
	/// </summary>
	public class ExchangeMessageDeliveryRestrictions {
		private DirectoryObjectReference[] acceptMessagesOnlyFrom;
		private bool acceptMessagesOnlyFromModificationEnabled = false;
		private DirectoryObjectReference[] rejectMessagesFrom;
		private bool rejectMessagesFromModificationEnabled = false;
		private bool requireSenderAuthentication = false;
		private bool requireSenderAuthenticationModificationEnabled = false;

		public DirectoryObjectReference[] AcceptMessagesOnlyFrom {
			get { return acceptMessagesOnlyFrom; }
			// Assigning null still raises the flag, so a null list that was set is distinguishable
			// from one never touched.
			set { 
				this.acceptMessagesOnlyFromModificationEnabled = true;
				acceptMessagesOnlyFrom = value; 
			}
		}

		/// <summary>
		/// The flag is excluded from JSON, so after deserialization it is true only when the
		/// payload contained AcceptMessagesOnlyFrom, since Newtonsoft.Json calls setters only for
		/// the properties it finds.
		/// </summary>
		[JsonIgnore]
		public bool AcceptMessagesOnlyFromModificationEnabled {
			get { return acceptMessagesOnlyFromModificationEnabled; }
		}

		public DirectoryObjectReference[] RejectMessagesFrom {
			get { return rejectMessagesFrom; }
			set { 
				this.rejectMessagesFromModificationEnabled = true;
				rejectMessagesFrom = value; 
			}
		}

		[JsonIgnore]
		public bool RejectMessagesFromModificationEnabled {
			get { return rejectMessagesFromModificationEnabled; }
		}

		public bool RequireSenderAuthentication {
			get { return requireSenderAuthentication; }
			set { 
				this.requireSenderAuthenticationModificationEnabled = true;
				requireSenderAuthentication = value;
			}
		}

		[JsonIgnore]
		public bool RequireSenderAuthenticationModificationEnabled {
			get { return requireSenderAuthenticationModificationEnabled; }
		}

		/// <summary>
		/// Whose messages are accepted; null leaves it unchanged when written back.
		/// </summary>
		public ExchangeAcceptFromValueDto AcceptFrom { get; set; }

		/// <summary>
		/// Whose messages are rejected; null leaves it unchanged when written back.
		/// </summary>
		public ExchangeDirectoryObjectsValueDto RejectFrom { get; set; }
	}
}
