/*
 * Microsoft 365 domain states numbered implicitly from 0: Unverified, Verified, PendingDeletion.
 */
#nullable enable
namespace Daldalio.Adaxes.Adsi.Microsoft365;

public enum M365DomainStatus
{
    Unverified,
    Verified,
    PendingDeletion
}
