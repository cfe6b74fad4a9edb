namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Defines the format in which ActiveSync clients download messages.
    /// </summary>
    public enum ExchangeMessagesRetrievalType
    {
        /// <summary>
        /// Specifies that ActiveSync clients download messages in plain text format.
        /// </summary>
        Text,
        /// <summary>
        /// Specifies that ActiveSync clients download messages in HTML text format.
        /// </summary>
        Html,
        /// <summary>
        /// Specifies that ActiveSync clients download messages in HTML text format, including an alternate plain text body for each message.
        /// </summary>
        HtmlAndAltText,
        /// <summary>
        /// Specifies that ActiveSync clients download all messages in text/enriched format. 
        /// </summary>
        EnrichedText,
        /// <summary>
        /// Specifies that all ActiveSync clients download messages in text/enriched text format, including an alternate plain text body for each message.
        /// </summary>
        EnrichedTextAndAltText,
        /// <summary>
        /// Specifies that all ActiveSync clients download messages in the best possible format, including an alternate plain text body for each message.
        /// </summary>
        BestBodyFormat,
        /// <summary>
        /// Specifies that all ActiveSync clients download messages in winmail.dat TNEF format.
        /// </summary>
        Tnef
    }
}
