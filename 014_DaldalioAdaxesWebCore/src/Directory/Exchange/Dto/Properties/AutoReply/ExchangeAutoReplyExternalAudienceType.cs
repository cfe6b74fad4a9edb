/*
 * Which external senders get auto-replies: none, only known ones, or all.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.AutoReply
{
    public enum ExchangeAutoReplyExternalAudienceType
    {
        None,
        Known,
        All,
    }
}
