namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Represents email.
    /// </summary>
    public class MailMessage
    {
        /// <summary>
        /// Gets or sets email address of message recipient.
        /// </summary>
        public string To { get; set; }
        /// <summary>
        /// Optional (uses From from setting if is not specified) for message sender.
        /// </summary>
        public string From { get; set; }
        /// <summary>
        /// Gets or sets message subject.
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// Gets or sets message body.
        /// </summary>
        public string TextBody { get; set; }
        /// <summary>
        /// Gets or sets message HTML body.
        /// </summary>
        public string HtmlBody { get; set; }
        /// <summary>
        /// Gets or sets multiple recipient designation.
        /// </summary>
        public string Cc { get; set; }
        /// <summary>
        /// Gets or sets multiple hidden recipient designation.
        /// </summary>
        public string Bcc { get; set; }
        /// <summary>
        /// Gets or sets linked attachments.
        /// </summary>
        public MailLinkedResource[] LinkedResources { get; set; }
        /// <summary>
        /// Gets or sets message attachments.
        /// </summary>
        public MailAttachment[] Attachments { get; set; }

        /// <summary>
        /// To, Cc and Bcc may each hold several addresses separated by commas. To must be set,
        /// while the other members may be null or empty. Linked resources are used only when
        /// HtmlBody is set.
        /// </summary>
        public MailMessage()
        {
        }
    }
}
