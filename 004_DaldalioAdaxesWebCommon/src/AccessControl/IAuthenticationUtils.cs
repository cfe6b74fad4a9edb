using System.Net;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.AccessControl.Controllers;
using Daldalio.Adaxes.AccessControl.Auth;
using RsaPublicKey = Daldalio.Adaxes.Web.Core.AccessControl.RsaPublicKey;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
  using System.Net.Http;
  using Core;

  /// <summary>
  /// Ticket-based sign-in, renewal and sign-out.
  /// </summary>
  public interface IAuthenticationUtils
  {
    /// <summary>
    /// Signs user in the application.
    /// </summary>
    /// <param name="signatureKey">RSA Public key for verifying requests.</param>
    /// <param name="prototypeTicketId">Specifies prototype ticket Id for ticket copying.</param>
    /// <returns>ID of the authentication ticket.</returns>
    AuthTicketInfo SignIn(IAuthenticator authenticator, RsaPublicKey signatureKey, string prototypeTicketId);
    /// <summary>
    /// Verifies provided credential for the specified user.
    /// </summary>
    /// <param name="authenticationParameters">The authentication parameters.</param>
    /// <returns>Network credential</returns>
    Task<NetworkCredential> VerifyCredentialAsync(AuthenticationParameters authenticationParameters);

    /// <summary>
    /// Signs user out the application.
    /// </summary>
    void SignOut(string ticketId);
    /// <summary>
    /// Renew the authentication ticket sliding expiration interval.
    /// </summary>
    AuthenticationTicket Renew(string ticketId);

    /// <summary>
    /// Checks if authentication ticket is allowed to sign in.
    /// </summary>
    /// <param name="authTicket">Authentication ticket that is going to sign in.</param>
    void EnsureAuthTicketIsAllowedToSignIn(AuthenticationTicket authTicket);
  }
}
