/*
 * Auth ticket operations: sign in from an authenticator, a signature key and a prototype ticket
 * ID; sign out or renew by ticket ID; and a void check run on a ticket before sign-in.
 */
using Daldalio.Adaxes.AccessControl.Auth;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
	public interface IAuthenticationUtils
	{
		AuthTicketInfo SignIn(IAuthenticator authenticator, RsaPublicKey signatureKey, string prototypeTicketId);
		void SignOut(string ticketId);
		AuthenticationTicket Renew(string ticketId);
		void EnsureAuthTicketIsAllowedToSignIn(AuthenticationTicket authTicket);
	}
}
