/*
 * Unified messaging lockout state; Unknown is 0, so an unset value reads as unknown.
 */
namespace Daldalio.Adaxes.Web.Core.Directory.Exchange.Dto.Properties.MailboxFeatures
{
    public enum ExchangeUmLockoutStatus
    {
        Unknown = 0,
        NotLockedOut = 1,
        LockedOut = 2,
    }
}
