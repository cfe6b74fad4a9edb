/*
 * Exchange recipient kinds reported by the REST API: none, mail-enabled, mailbox-enabled or
 * unknown.
 */
namespace Daldalio.Adaxes.Web.App.Directory.Exchange.Dto;

public enum ExchangeRecipientTypeRestApi
{
    None,
    MailEnabled,
    MailboxEnabled,
    Unknown 
}
