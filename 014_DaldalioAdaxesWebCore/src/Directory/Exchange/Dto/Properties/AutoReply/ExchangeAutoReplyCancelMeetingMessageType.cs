/*
 * Choice of internal, external or custom text for the auto-reply cancel-meeting message.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply
{
    public enum ExchangeAutoReplyCancelMeetingMessageType
    {
        Internal,
        External,
        Custom
    }
}
