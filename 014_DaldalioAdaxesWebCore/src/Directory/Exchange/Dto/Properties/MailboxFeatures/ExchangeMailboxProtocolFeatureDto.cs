using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Stores Exchange Mailbox Protocol feature parameters.
    /// </summary>
    public class ExchangeMailboxProtocolFeatureDto : ExchangeMailboxFeatureDto
    {
        /// <summary>
        /// Gets or sets whether to use the user or domain's Internet message format settings.
        /// </summary>
        public bool? UseProtocolDefault { get; set; }

        /// <summary>
        /// Gets or sets the message retrieval format for POP3 or IMAP4.
        /// </summary>
        public ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM? MessagesRetrievalFormat { get; set; }
    }
}
