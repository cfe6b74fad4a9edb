using System;
using System.Net;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Daldalio.Adaxes.Web.Common.AccessControl.Controllers;
using Daldalio.Adaxes.Web.Common.Utils.Http;
using Daldalio.Saml.Web;

namespace Daldalio.Adaxes.Web.App.AccessControl
{
    /// <summary>
    /// Represents temporary authentication ticket which includes user credential as parameter.
    /// </summary>
    public class ExplicitCredentialTempAuthTicket : TempAuthTicket
    {
        /// <summary>
        /// The credential is held until the ticket is redeemed; each call to CreateAuthSession
        /// signs in with the same credential.
        /// </summary>
        private NetworkCredential credential;

        /// <summary>
        /// Creates <see cref="ExplicitCredentialTempAuthTicket"/> instance with credentials.
        /// </summary>
        /// <param name="credential">User credential</param>
        public ExplicitCredentialTempAuthTicket(NetworkCredential credential)
        {
            // Checked at construction so that redeeming the ticket cannot fail for want of a
            // credential.
            if (credential == null)
            {
                throw new ArgumentNullException("credential");
            }

            this.credential = credential;
        }

        /// <summary>
        /// Signs in with the user credential.
        /// </summary>
        /// <param name="context">The context with the environment.</param>
        /// <returns>The result of the operation.</returns>
        public override Task<AuthOperationResult> CreateAuthSession(TempAuthTicketContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // The context's signature key is passed along with the credential, so the same ticket
            // can yield sessions signed differently under different contexts.
            return context.AuthenticationUtils.SignInAsync(credential, context.SignatureKey);
        }
    }
}
