using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Represents the configured settings for MS Exchange 2000/2003 mail format.
    /// </summary>
#pragma warning disable 618
    public class ExchangeMailboxProtocolFeatureLegacyParameters
    {
        private string defaultCharacterSet;
        /// <summary>
        /// Defaults to the enum's zero value when never assigned.
        /// </summary>
        private ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM messageEncoding;
        private bool useRichTextFormat;

        /// <summary>
        /// Gets or sets the default character set used to send messages over the Internet.
        /// </summary>
        public string DefaultCharacterSet
        {
            get { return defaultCharacterSet; }
            set { defaultCharacterSet = value; }
        }

        /// <summary>
        /// Gets or sets the encoding scheme for message attachments that use uuencode to be delivered over the Internet.
        /// </summary>
        public ADM_EXCHANGE_MESSAGESENCODINGTYPE_ENUM MessageEncoding
        {
            get { return messageEncoding; }
            set { messageEncoding = value; }
        }

        /// <summary>
        /// Gets or sets whether to use the RTF in MAPI to translate messages to the appropriate MIME-based and uuencode-based representations.
        /// </summary>
        public bool UseRichTextFormat
        {
            get { return useRichTextFormat; }
            set { useRichTextFormat = value; }
        }
    }
#pragma warning restore 618
}
