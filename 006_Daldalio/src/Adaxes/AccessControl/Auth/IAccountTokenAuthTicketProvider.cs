/*
 * Declares a try-style lookup that reports whether a token string yields an authentication ticket.
 */
namespace Daldalio.Adaxes.AccessControl.Auth
{
    interface IAccountTokenAuthTicketProvider
    {
        bool TryGetFor(string token, out AuthenticationTicket result);
    }
}
