/*
 * Supplies authentication handlers with authenticators drawn from the service's authentication
 * manager, fetching the manager afresh on every call rather than caching it. Subclasses choose
 * which authenticator to build by overriding the protected CreateAuthenticator, and declare
 * whether generic errors are shown. CreateExplicitCredAuthenticator builds a fresh authenticator
 * and narrows it to the explicit-credential kind. GetAuthenticator instead resolves one already
 * registered by id, so a flow registers an authenticator first and looks it up later.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.Logging;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Core.Resources;

namespace Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api
{
    public abstract class AuthRequestHandlerContext
    {
        private readonly IAdaxesService adaxesService;
        private readonly ILogger logger;

        public abstract bool ShowGenericError { get; }

        protected abstract IAuthenticator CreateAuthenticator(IAuthenticationManager authManager);

        protected AuthRequestHandlerContext(IAdaxesService adaxesService, ILogger logger)
        {
            this.adaxesService = adaxesService;
            this.logger = logger;
        }

        public ILogger Logger => this.logger;

        protected IAdaxesService AdaxesService => this.adaxesService;

        public IAuthenticationManager GetAuthenticationManager()
        {
            return this.AdaxesService.GetAuthenticationManager();
        }

        public IAuthenticator CreateAuthenticator()
        {
            IAuthenticationManager authManager = this.GetAuthenticationManager();
            return this.CreateAuthenticator(authManager);
        }

        public IExplicitCredAuthenticator CreateExplicitCredAuthenticator()
        {
            // Throws when the subclass builds an authenticator that does not take explicit
            // credentials, so this method never returns null.
            if (this.CreateAuthenticator() is not IExplicitCredAuthenticator authenticator)
            {
                throw new ActionNotAllowedException();
            }

            return authenticator;
        }

        public IExplicitCredAuthenticator GetAuthenticator(string id)
        {
            // A null lookup result passes the cast unchanged and is then reported to the caller as
            // an expired auth session.
            var authenticator = (IExplicitCredAuthenticator)this.GetAuthenticationManager().GetRegisteredAuthenticator(id);
            if (authenticator == null)
            {
                throw new ItemNotFoundException(Strings.ErrorAuthSessionExpired);
            }

            return authenticator;
        }

        public AuthenticatorRegistration RegisterAuthenticator(IAuthenticator authenticator)
        {
            ExceptionHelper.ThrowIfNull(authenticator, nameof(authenticator));
            return this.GetAuthenticationManager().RegisterAuthenticator(authenticator);
        }
    }
}
