using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    /// <summary>
    /// Parameters of a mail protocol feature (MAPI, POP3, IMAP).
    /// </summary>
    public class ExchangeMailboxFeatureProtocolParamsDto : ExchangeMailboxFeatureParamsDto
    {
        public bool UseDefaults { get; set; }

        public ADM_EXCHANGE_MIMEMESSAGESRETRIEVALTYPE_ENUM Format { get; set; }
    }
}
