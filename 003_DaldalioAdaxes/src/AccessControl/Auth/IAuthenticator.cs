/*
 * Sets the shared authenticator contract: a flag telling whether authentication can proceed, a
 * call that yields the ticket, and setters for a signature public key and a prototype ticket id.
 */
using Daldalio.Adaxes.Directory;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    public interface IAuthenticator
    {
        #region IAuthenticator Members

        bool CanAuthenticate { get; }

        AuthenticationTicket Authenticate();

        void SetSignaturePublicKey(byte[] value);

        void SetPrototypeTicketId(string ticketId);

        #endregion IAuthenticator Members
    }
}
