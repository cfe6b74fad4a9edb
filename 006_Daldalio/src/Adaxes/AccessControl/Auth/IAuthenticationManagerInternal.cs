/*
 * Declares internal ticket handling: storing ticket information, looking it up by ticket ID or
 * token, and turning information into a ticket.
 */
namespace Daldalio.Adaxes.AccessControl.Auth
{
    interface IAuthenticationManagerInternal
    {
        void AddAuthTicket(AuthenticationTicketInfo ticketInfo);

        AuthenticationTicketInfo GetAuthTicketInfo(string ticketIdOrToken);

        AuthenticationTicket ToTicket(AuthenticationTicketInfo info);
    }
}
