/*
 * Holds moderation settings for a mail-enabled object as four value-and-flag pairs: moderation on
 * or off, senders that bypass moderation, moderators, and the notification type. Each setter
 * records that its value was assigned, and a read-only flag exposes this, so a consumer can write
 * back only the settings a caller touched. The flags are left out of JSON, so after
 * deserialization a flag is true exactly when its property appeared in the payload.
 */
using Newtonsoft.Json;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Common.Directory.Exchange {
	/// <summary>
	/// Represents message moderation settings of Exchange 2007/2010/2013 mail-enabled object. 
	/// </summary>
	public class ExchangeMessageModeration {
		/// <summary>
		/// Each field is paired with a flag that starts false and is raised only by the matching
		/// setter.
		/// </summary>
		private bool moderationEnabled;
		private bool moderationEnabledModificationEnabled = false;
		private DirectoryObjectReference[] bypassModerationFrom;
		private bool bypassModerationFromModificationEnabled = false;
		private DirectoryObjectReference[] moderatedBy;
		private bool moderatedByModificationEnabled = false;
		private ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM sendModerationNotificationType;
		private bool sendModerationNotificationTypeModificationEnabled = false;

		public bool ModerationEnabled {
			get { return moderationEnabled; }
			// Assigning any value, including false, null or the current value, marks the setting
			// as modified, and nothing in this class lowers the flag again.
			set { 
				this.moderationEnabledModificationEnabled = true;
				this.moderationEnabled = value; 
			}
		}

		[JsonIgnore]
		public bool ModerationEnabledModificationEnabled {
			get { return moderationEnabledModificationEnabled; }
		}

		public DirectoryObjectReference[] BypassModerationFrom {
			get { return bypassModerationFrom; }
			set { 
				this.bypassModerationFromModificationEnabled = true;
				this.bypassModerationFrom = value; 
			}
		}

		[JsonIgnore]
		public bool BypassModerationFromModificationEnabled {
			get { return bypassModerationFromModificationEnabled; }
		}

		public DirectoryObjectReference[] ModeratedBy {
			get { return moderatedBy; }
			set { 
				this.moderatedByModificationEnabled = true;
				this.moderatedBy = value; 
			}
		}

		[JsonIgnore]
		public bool ModeratedByModificationEnabled {
			get { return moderatedByModificationEnabled; }
		}

		public ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM SendModerationNotificationType {
			get { return sendModerationNotificationType; }
			set {
				this.sendModerationNotificationTypeModificationEnabled = true;
				this.sendModerationNotificationType = value; 
			}
		}

		[JsonIgnore]
		public bool SendModerationNotificationTypeModificationEnabled {
			get { return sendModerationNotificationTypeModificationEnabled; }
		}
	}
}
