/*
 * Outcome of reading Exchange properties: success, or the mailbox is not ready.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties
{
    public enum GetExchangePropertiesStatus
    {
        Ok,
        MailboxNotReady,
    }
}
