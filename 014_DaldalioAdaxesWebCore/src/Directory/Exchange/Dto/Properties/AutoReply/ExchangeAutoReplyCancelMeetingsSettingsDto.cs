using Daldalio.Adaxes.Interop.Adsi.Exchange;

namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply
{
    /// <summary>
    /// Cancels or declines meetings in the scheduled period, with the message sent to organizers.
    /// </summary>
    public class ExchangeAutoReplyCancelMeetingsSettingsDto
    {
        public bool Enabled { get; set; }

        public ADM_EXCHANGE_CANCELMEETINGMESSAGETYPE_ENUM MessageType { get; set; }

        public string Message { get; set; }
    }
}
