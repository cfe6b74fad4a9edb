/*
 * Carries what a temporary ticket needs to become a session: the client's RSA public signature
 * key, a prototype ticket id and the AuthenticationUtils used to sign in.
 */
using System;
using Daldalio.Adaxes.Web.Common.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl;

namespace Daldalio.Adaxes.Web.App.AccessControl
{
    public class TempAuthTicketContext
    {
        public TempAuthTicketContext(RsaPublicKey signatureKey, string prototypeTicketId,
            IAuthenticationUtils authenticationUtils)
        {
            // Only authenticationUtils is required. The signature key and prototype ticket id are
            // stored as given, null included, and reach SignIn unchanged.
            if (authenticationUtils == null)
            {
                throw new ArgumentNullException(nameof(authenticationUtils));
            }

            this.signatureKey = signatureKey;
            this.prototypeTicketId = prototypeTicketId;
            this.authenticationUtils = authenticationUtils;
        }

        public RsaPublicKey SignatureKey => this.signatureKey;

        public string PrototypeTicketId => this.prototypeTicketId;

        public IAuthenticationUtils AuthenticationUtils => this.authenticationUtils;

        private readonly RsaPublicKey signatureKey;
        private readonly string prototypeTicketId;
        private readonly IAuthenticationUtils authenticationUtils;
    }
}
