namespace Daldalio.Adaxes.Models.ServiceConfiguration.ApprovalRequests
{
    /// <summary>
    /// A notification settings for a given mail notification type
    /// </summary>
    public class ApprovalSettingsNotificationDto
    {
        /// <summary>
        /// Mail notification type.
        /// </summary>
        public ApprovalSettingsNotificationType Type { get; set; }

        /// <summary>
        /// Flag indicating whether the out-of-box mail notification will be sent
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Subject format for outgoing message
        /// </summary>
        public string? Subject { get; set; }

        /// <summary>
        /// HTML source of message header of outgoing mail
        /// </summary>
        public string? Header { get; set; }

        /// <summary>
        /// HTML source of message footer of outgoing mail
        /// </summary>
        public string? Footer { get; set; }

        /// <summary>
        /// Indicates whether Approve/Reject URLs must be embedded in message footer, if available
        /// </summary>
        public bool? EmbedApprovalLinks { get; set; }
    }
}
