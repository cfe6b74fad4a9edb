/*
 * Base for authenticators on the legacy path, where subclasses decide whether they can
 * authenticate and produce the ticket. They reach the service, the auth operations, the active
 * configuration, resources and ticket storage through protected accessors. The constructor rejects
 * null for all six arguments and builds the auth operations by applying the factory to the
 * service. Two optional inputs can be set after construction: a signature public key, and a
 * prototype ticket holder looked up in ticket storage by id. Helpers derive the ticket lifetime
 * from configuration and wrap an AuthenticationTicket in a holder that uses that lifetime.
 */
using System.Security.Cryptography;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Extensions;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl.AuthLegacy;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Localization;
using System;

namespace Daldalio.Adaxes.Web.Common.AccessControl.AuthLegacy
{
    public abstract class WebUIAuthenticatorLegacy : IAuthenticator
    {
        /// <summary>
        /// Null until SetSignaturePublicKey is called; subclasses read it through
        /// SignatureParameters.
        /// </summary>
        private RSAParameters? signatureParameters;

        private IAdaxesService adaxesService;
        private ILegacyServiceAuthOps authOps;
        private WebUIConfigurationSnapshot activeConfiguration;
        private IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker;
        private IResourceProvider resourceProvider;
        private IAuthTicketLegacyStorage authTicketLegacyStorage;
        /// <summary>
        /// Null until SetPrototypeTicketId finds a stored holder for the given id.
        /// </summary>
        private AuthTicketLegacyHolder prototypeTicketHolder;

        public abstract bool CanAuthenticate { get; }

        public abstract AuthenticationTicket Authenticate();

        protected WebUIAuthenticatorLegacy(IAdaxesService adaxesService,
            WebUIConfigurationSnapshot activeConfiguration, Func<IAdaxesService, ILegacyServiceAuthOps> authOpsFactory,
            IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker,
            IResourceProvider resourceProvider, IAuthTicketLegacyStorage authTicketLegacyStorage)
        {
            if (adaxesService == null)
                throw new ArgumentNullException("adaxesService");

            if (activeConfiguration == null)
                throw new ArgumentNullException("activeConfiguration");

            if (authOpsFactory == null)
                throw new ArgumentNullException("authOpsFactory");

            if (configurationAvailabilityChecker == null)
                throw new ArgumentNullException("configurationAvailabilityChecker");

            if (resourceProvider == null)
                throw new ArgumentNullException("resourceProvider");

            if (authTicketLegacyStorage == null)
                throw new ArgumentNullException("authTicketLegacyStorage");

            this.adaxesService = adaxesService;
            this.activeConfiguration = activeConfiguration;
            // The factory runs once here, so the auth operations stay bound to this service for
            // the authenticator's whole life.
            this.authOps = authOpsFactory(adaxesService);
            this.configurationAvailabilityChecker = configurationAvailabilityChecker;
            this.resourceProvider = resourceProvider;
            this.authTicketLegacyStorage = authTicketLegacyStorage;
        }

        public void SetSignaturePublicKey(RSAParameters value)
        {
            signatureParameters = value;
        }

        public void SetPrototypeTicketId(string ticketId)
        {
            // Null or empty ids are rejected before the storage is consulted.
            ExceptionHelper.ThrowIfNullOrEmpty(ticketId, "ticketId");

            AuthTicketLegacyHolder holder;
            // An id the storage does not hold throws InvalidAuthenticationTokenException and
            // leaves any earlier prototype in place, since the assignment below is never reached.
            if (!authTicketLegacyStorage.TryGetValue(ticketId, out holder))
                throw new InvalidAuthenticationTokenException();

            prototypeTicketHolder = holder;
        }

        public WebUIConfigurationSnapshot ActiveConfiguration
        {
            get
            {
                return activeConfiguration;
            }
        }

        protected IAdaxesService AdaxesService
        {
            get
            {
                return adaxesService;
            }
        }

        protected ILegacyServiceAuthOps AuthOps
        {
            get
            {
                return authOps;
            }
        }

        protected IResourceProvider ResourceProvider
        {
            get
            {
                return resourceProvider;
            }
        }

        protected IAuthTicketLegacyStorage AuthTicketLegacyStorage
        {
            get
            {
                return authTicketLegacyStorage;
            }
        }

        protected RSAParameters? SignatureParameters
        {
            get
            {
                return signatureParameters;
            }
        }

        protected IWebUIConfigurationAvailabilityChecker ConfigurationAvailabilityChecker
        {
            get
            {
                return configurationAvailabilityChecker;
            }
        }

        protected AuthTicketLegacyHolder PrototypeTicketHolder
        {
            get
            {
                return prototypeTicketHolder;
            }
        }

        protected TimeSpan GetAuthTicketLifeTime()
        {
            // The configured value is read as minutes with a floor of one, e.g. 0 or -5 gives 1
            // minute and 30 gives 30 minutes.
            return TimeSpan.FromMinutes(
                Math.Max(1, ActiveConfiguration.AdvancedParameters.AuthTicketLifeTime));
        }

        protected AuthTicketLegacyHolder CreateAuthTicketLegacyHolder(AuthenticationTicket authTicket)
        {
            if (authTicket == null)
                throw new ArgumentNullException("authTicket");

            // The holder takes the configured lifetime rather than the ticket's expiry, so its
            // expiry restarts from now. The ticket's id, user, session, applications and key carry
            // over.
            return new AuthTicketLegacyHolder(authTicket.Id, GetAuthTicketLifeTime(),
                authTicket.UserInfo, authTicket.LogonSession, authTicket.Applications, authTicket.SignaturePublicKey);
        }
    }
}
