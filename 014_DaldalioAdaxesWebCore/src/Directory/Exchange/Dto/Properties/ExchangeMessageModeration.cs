using System.Text.Json.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Models.Directory.DirectoryObjectReference;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    /// <summary>
    /// Stores information about message moderation.
    /// </summary>
    public class ExchangeMessageModeration
    {
        /// <summary>
        /// Indicates whether message moderation is enabled for this recipient.
        /// </summary>
        private bool moderationEnabled;

        /// <summary>
        /// Indicates whether the moderation enabled state can be modified.
        /// </summary>
        private bool moderationEnabledModificationEnabled;

        /// <summary>
        /// Array of field access recipients who do not require moderation when sending messages to this recipient.
        /// </summary>
        private DirectoryObjectReferenceDto[]? bypassModerationFrom;

        /// <summary>
        /// Indicates whether the BypassModerationFrom property can be modified.
        /// </summary>
        private bool bypassModerationFromModificationEnabled;

        /// <summary>
        /// Array of field access recipients that are designated as message moderators.
        /// </summary>
        private DirectoryObjectReferenceDto[]? moderatedBy;

        /// <summary>
        /// Indicates whether the ModeratedBy property can be modified.
        /// </summary>
        private bool moderatedByModificationEnabled;

        /// <summary>
        /// The notification type for message moderation.
        /// </summary>
        private ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM sendModerationNotificationType;

        /// <summary>
        /// Indicates whether the SendModerationNotificationType property can be modified.
        /// </summary>
        private bool sendModerationNotificationTypeModificationEnabled;

        /// <summary>
        /// Gets or sets a value indicating whether message moderation is enabled for this recipient.
        /// </summary>
        /// <remarks>
        /// <see cref="ModerationEnabledModificationEnabled"/> is set to <see langword="true" /> whenever the set accessor is used,
        /// even if the set value is the same as current value of the <see cref="ModerationEnabled"/> property.
        /// </remarks>
        public bool ModerationEnabled
        {
            // The flag fields start false, so a freshly constructed object reports nothing as
            // modifiable until a setter runs.
            get { return moderationEnabled; }
            set
            {
                // Setting the flag before the value means any assignment, even one with the same
                // value or from JSON deserialization, marks the property as modified; a property
                // never assigned keeps the flag false.
                this.moderationEnabledModificationEnabled = true;

                this.moderationEnabled = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="ModerationEnabled"/> can be modified.
        /// </summary>
        [JsonIgnore]
        public bool ModerationEnabledModificationEnabled => moderationEnabledModificationEnabled;

        /// <summary>
        /// Gets or sets an array of field access recipients who do not require moderation when sending messages to this recipient.
        /// </summary>
        /// <remarks>
        /// Setter of this property sets the <see cref="BypassModerationFromModificationEnabled"/> property to <see langword="true" />.
        /// </remarks>
        public DirectoryObjectReferenceDto[] BypassModerationFrom
        {
            // The getter can return null when nothing was assigned, although the property type is
            // not marked nullable.
            get { return bypassModerationFrom; }
            set
            {
                // Assigning null still sets the flag, so an explicit null is distinguished from a
                // property that was never assigned.
                this.bypassModerationFromModificationEnabled = true;

                this.bypassModerationFrom = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="BypassModerationFrom"/> can be modified.
        /// </summary>
        [JsonIgnore]
        public bool BypassModerationFromModificationEnabled => bypassModerationFromModificationEnabled;

        /// <summary>
        /// Gets or sets an array of field access recipients that are designated as message moderators.
        /// </summary>
        /// <remarks>
        /// Setter of this property sets the <see cref="ModeratedByModificationEnabled"/> property to <see langword="true" />.
        /// </remarks>
        public DirectoryObjectReferenceDto[]? ModeratedBy
        {
            get { return moderatedBy; }
            set
            {
                // As with the other setters, assigning null counts as a modification and raises
                // the flag.
                this.moderatedByModificationEnabled = true;

                this.moderatedBy = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="ModeratedBy"/> property can be modified.
        /// </summary>
        [JsonIgnore]
        public bool ModeratedByModificationEnabled => moderatedByModificationEnabled;

        /// <summary>
        /// Gets or sets the notification type for message moderation.
        /// </summary>
        /// <remarks>
        /// Setter of this property sets the <see cref="SendModerationNotificationTypeModificationEnabled"/> property to <see langword="true" />.
        /// </remarks>
        public ADM_EXCHANGE_SENDMODERATIONNOTIFICATIONTYPE_ENUM SendModerationNotificationType
        {
            get { return this.sendModerationNotificationType; }
            set
            {
                // The enum field defaults to its zero value when never set, so check the flag
                // rather than the value to know whether it was supplied.
                this.sendModerationNotificationTypeModificationEnabled = true;

                this.sendModerationNotificationType = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="SendModerationNotificationType"/> property can be modified.
        /// </summary>
        [JsonIgnore]
        public bool SendModerationNotificationTypeModificationEnabled =>
            sendModerationNotificationTypeModificationEnabled;
    }
}
