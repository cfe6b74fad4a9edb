/*
 * Declares the abstract ticket whose subclasses create an auth session, and the context passed to
 * that call. The context holds a signature key, a prototype ticket id and the authentication
 * utilities, all fixed at construction.
 */
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.AccessControl
{
    public abstract class TempAuthTicket
    {
        public abstract AuthTicketInfo CreateAuthSession(TempAuthTicketContext context);
    }

    [ServiceRegistration]
    public class TempAuthTicketContext
    {
        private readonly RsaPublicKey signatureKey;
        private readonly string prototypeTicketId;
        private readonly IAuthenticationUtils authenticationUtils;

        public TempAuthTicketContext(RsaPublicKey signatureKey, string prototypeTicketId, IAuthenticationUtils authenticationUtils)
        {
            // Only the utilities are checked, so the key and the prototype id can be null and are
            // passed through as given.
            if (authenticationUtils == null)
            {
                throw new System.ArgumentNullException(nameof(authenticationUtils));
            }
            this.signatureKey = signatureKey;
            this.prototypeTicketId = prototypeTicketId;
            this.authenticationUtils = authenticationUtils;
        }

        public RsaPublicKey SignatureKey { get { return signatureKey; } }

        public string PrototypeTicketId { get { return prototypeTicketId; } }

        public IAuthenticationUtils AuthenticationUtils { get { return authenticationUtils; } }
    }
}
