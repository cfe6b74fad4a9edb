/*
 * Declares ticket invalidation: testing ticket information for invalidity, invalidating one ticket
 * by account SID and ID, or an account's SAML tickets for one provider.
 */
namespace Daldalio.Adaxes.AccessControl.Auth
{
    interface IAuthenticationTicketInvalidationManager
    {
        bool IsTicketInvalid(AuthenticationTicketInfo ticketInfo);

        void InvalidateTicket(Adsi.Sid accountSid, string ticketId);

        void InvalidateSamlTickets(Adsi.Sid accountSid, string samlProviderEntityId);
    }
}
