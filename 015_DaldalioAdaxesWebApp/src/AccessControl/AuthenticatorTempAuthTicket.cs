/*
 * Temporary ticket for a successful external sign-in. It keeps the authenticator that accepted the
 * identity provider's response. When the ticket is redeemed, it signs in through the context's
 * AuthenticationUtils with the caller's signature key and prototype ticket id, and returns the
 * resulting AuthTicketInfo.
 */
using System;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.App.AccessControl
{
    public class AuthenticatorTempAuthTicket : TempAuthTicket
    {
        public AuthenticatorTempAuthTicket(IAuthenticator authenticator)
        {
            if (authenticator == null)
            {
                throw new ArgumentNullException(nameof(authenticator));
            }

            this.authenticator = authenticator;
        }

        public override AuthTicketInfo CreateAuthSession(TempAuthTicketContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            return context.AuthenticationUtils.SignIn(authenticator, context.SignatureKey, context.PrototypeTicketId);
        }

        private readonly IAuthenticator authenticator;
    }
}
