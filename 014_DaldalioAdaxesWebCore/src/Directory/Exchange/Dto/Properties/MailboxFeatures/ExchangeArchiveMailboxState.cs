/*
 * Archive mailbox state with explicit values 0 to 4, from no archive to on-premises.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    public enum ExchangeArchiveMailboxState
    {
        None = 0,
        Local = 1,
        HostedProvisioned = 2,
        HostedPending = 3,
        OnPremise = 4,
    }
}
