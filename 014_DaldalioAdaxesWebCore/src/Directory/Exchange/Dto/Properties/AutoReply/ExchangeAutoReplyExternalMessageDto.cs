using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply
{
    /// <summary>
    /// Automatic reply sent outside the organization and the senders who get it.
    /// </summary>
    public class ExchangeAutoReplyExternalMessageDto
    {
        public ADM_EXCHANGE_EXTERNALAUDIENCETYPE_ENUM Audience { get; set; }

        public string Message { get; set; }
    }
}
