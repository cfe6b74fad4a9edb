/*
 * Declares a check that yields a nullable revoke reason for the given ticket information.
 */
namespace Daldalio.Adaxes.AccessControl.Auth
{
    interface IAuthTicketRevocationChecker
    {
        AuthTicketRevokeReason? GetTicketRevokeReason(AuthenticationTicketInfo ticketInfo);
    }
}
