/*
 * Implements the legacy web UI authentication manager. It builds an authenticator that matches the
 * configured auto-logon type and keeps registered authenticators and issued tickets in two
 * separate injected stores. It also forwards SAML sign-out to the service's legacy SAML provider.
 * Authenticators are built from configuration and registered under an id that the authenticator
 * store returns, then fetched or removed by that id. Tickets are read, renewed or removed by
 * ticket id in the ticket store. Configuration is read on every CreateAuthenticator call, so each
 * authenticator reflects the snapshot current when it was built.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.AuthLegacy
{
    using Daldalio.Adaxes.AccessControl.Auth;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Web.Core.AccessControl.AuthLegacy;
    using Daldalio.Adaxes.Web.Core.Common;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Provider;
    using Daldalio.Adaxes.Web.Core.Utils.DI;
    using Daldalio.Adaxes.Utils;
    using System;
    using Daldalio.Adaxes.Web.Common.Configuration.Provider;

    [ServiceRegistration]
    public class WebUIAuthenticationManagerLegacy : IAuthenticationManager, ISamlAuthenticationManager
    {
        private IAdaxesService adaxesService;
        private IAuthenticatorLegacyStorage authenticatorLegacyStorage;
        private IAuthTicketLegacyStorage authTicketLegacyStorage;
        private IWebUIConfigurationProvider configurationProvider;

        /// <summary>
        /// Built once in the constructor from the injected factory and the service; within this
        /// class it is used only to reach the legacy SAML provider during sign-out.
        /// </summary>
        private ILegacyServiceAuthOps authOps;
        /// <summary>
        /// Each factory takes the service and a configuration snapshot; CreateAuthenticator picks
        /// one of the three by auto-logon type.
        /// </summary>
        private Func<IAdaxesService, WebUIConfigurationSnapshot, IExplicitCredAuthenticator> explicitCredAuthenticatorLegacyFactory;
        private Func<IAdaxesService, WebUIConfigurationSnapshot, ISamlAuthenticator> samlAuthenticatorLegacyFactory;
        private Func<IAdaxesService, WebUIConfigurationSnapshot, IWindowsAuthenticator> windowsAuthenticatorLegacyFactory;

        public WebUIAuthenticationManagerLegacy(
                IAdaxesService adaxesService, 
                IAuthenticatorLegacyStorage authenticatorLegacyStorage,
                IAuthTicketLegacyStorage authTicketLegacyStorage,
                IWebUIConfigurationProvider configurationProvider,
                Func<IAdaxesService, ILegacyServiceAuthOps> authOpsFactory,
                Func<IAdaxesService, WebUIConfigurationSnapshot, IExplicitCredAuthenticator> explicitCredAuthenticatorLegacyFactory,
                Func<IAdaxesService, WebUIConfigurationSnapshot, ISamlAuthenticator> samlAuthenticatorLegacyFactory,
                Func<IAdaxesService, WebUIConfigurationSnapshot, IWindowsAuthenticator> windowsAuthenticatorLegacyFactory
            )
        {
            ExceptionHelper.ThrowIfNull(adaxesService, "adaxesService");
            ExceptionHelper.ThrowIfNull(authenticatorLegacyStorage, "authenticatorLegacyStorage");
            ExceptionHelper.ThrowIfNull(authTicketLegacyStorage, "authTicketLegacyStorage");
            ExceptionHelper.ThrowIfNull(configurationProvider, "configurationProvider");
            ExceptionHelper.ThrowIfNull(authOpsFactory, "authOpsFactory");
            ExceptionHelper.ThrowIfNull(explicitCredAuthenticatorLegacyFactory, "explicitCredAuthenticatorLegacyFactory");

            this.adaxesService = adaxesService;
            this.authenticatorLegacyStorage = authenticatorLegacyStorage;
            this.configurationProvider = configurationProvider;

            this.authOps = authOpsFactory(adaxesService);
            this.explicitCredAuthenticatorLegacyFactory = explicitCredAuthenticatorLegacyFactory;
            this.authTicketLegacyStorage = authTicketLegacyStorage;
            this.samlAuthenticatorLegacyFactory = samlAuthenticatorLegacyFactory;
            this.windowsAuthenticatorLegacyFactory = windowsAuthenticatorLegacyFactory;
        }

        public IAuthenticator CreateAuthenticator(CreateAuthenticatorParams createParams)
        {
            ExceptionHelper.ThrowIfNull(createParams, "createParams");
            // The snapshot is fetched per call for the given application name, so the new
            // authenticator gets the configuration as it is at creation.
            WebUIConfigurationSnapshot conf = this.configurationProvider.GetConfiguration(createParams.ApplicationName, false);
            // Each supported auto-logon type maps to exactly one factory; any other value throws
            // ServiceNotSupportFeatureException.
            switch (conf.SignInAutoLogonSettings.LogonType)
            {
                case Interop.Adsi.Management.WebUI.ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_EXPLICITCRED:
                    return this.explicitCredAuthenticatorLegacyFactory(this.adaxesService, conf);
                case Interop.Adsi.Management.WebUI.ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_WINDOWS:
                    return this.windowsAuthenticatorLegacyFactory(this.adaxesService, conf);
                case Interop.Adsi.Management.WebUI.ADM_WEBUI_AUTOLOGONTYPE_ENUM.ADM_WEBUI_AUTOLOGONTYPE_SAML2:
                    return this.samlAuthenticatorLegacyFactory(this.adaxesService, conf);
                default:
                    throw new ServiceNotSupportFeatureException();
            }
        }

        public AuthenticatorRegistration RegisterAuthenticator(IAuthenticator authenticator)
        {
            ExceptionHelper.ThrowIfNull(authenticator, "authenticator");
            // The cast requires an explicit-credential authenticator or a subclass, such as the
            // Windows authenticator; any other authenticator type throws InvalidCastException
            // here.
            var auth = (WebUIExplicitCredAuthenticatorLegacy)authenticator;

            // The configured session lifetime in minutes is clamped to at least 1: a setting of 0
            // or -5 gives 1 minute, while 20 gives 20 minutes.
            int rawMinutes = auth.ActiveConfiguration.AdvancedParameters.SignInSessionLifeTime,
                minMinutes = 1;
            TimeSpan timeout = TimeSpan.FromMinutes(rawMinutes < minMinutes ? minMinutes : rawMinutes);
            // The expiry reported to the caller uses the same timeout that is passed to the store.
            DateTime expires = DateTime.UtcNow.Add(timeout);
            // The registration id is whatever key the store's Add returns.
            return new AuthenticatorRegistration(this.authenticatorLegacyStorage.Add(auth, timeout), expires);
        }

        public IAuthenticator GetRegisteredAuthenticator(string id)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
            WebUIAuthenticatorLegacy authenticatorLegacy;
            // An id not found in the store yields null rather than an exception.
            if (!this.authenticatorLegacyStorage.TryGetValue(id, out authenticatorLegacy))
            {
                return null;
            }

            return authenticatorLegacy;
        }

        public void UnregisterAuthenticator(string id)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(id, "id");
            // The store's bool result is ignored, so removing an unknown id passes silently.
            this.authenticatorLegacyStorage.Remove(id);
        }

        public AuthenticationTicket GetAuthTicket(string ticketId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(ticketId, "ticketId");
            AuthTicketLegacyHolder ticketHolder;
            // Unlike RenewAuthTicket, a missing ticket returns null here.
            if (!this.authTicketLegacyStorage.TryGetValue(ticketId, out ticketHolder))
            {
                return null;
            }

            return ticketHolder.Item;
        }

        public AuthenticationTicket RenewAuthTicket(string ticketId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(ticketId, "ticketId");
            AuthTicketLegacyHolder ticketHolder;
            // A missing ticket is treated as an invalid token, so renewal can never recreate a
            // ticket.
            if (!this.authTicketLegacyStorage.TryGetValue(ticketId, out ticketHolder))
            {
                throw new InvalidAuthenticationTokenException();
            }

            // Renewal goes through the store by id; the ticket returned is the item that was read
            // before this call.
            this.authTicketLegacyStorage.RenewTicket(ticketId);

            return ticketHolder.Item;
        }

        public void RemoveAuthTicket(string ticketId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(ticketId, "ticketId");
            // As with authenticators, the store's bool result is ignored, so an unknown ticket id
            // is not reported.
            this.authTicketLegacyStorage.Remove(ticketId);
        }

        public SamlResponseInfo ProcessSignOutRequest(SignOutSamlRequestInfo requestInfo)
        {
            if (requestInfo == null)
            {
                throw new ArgumentNullException("requestInfo");
            }

            // The legacy SAML provider is fetched on each sign-out and handles the raw request for
            // the named configuration; its response and destination URL are passed back unchanged.
            ISamlAuthenticationProvider samlAuthProvider = this.authOps.GetLegacySamlAuthenticationProvider();
            AdmSamlLogoutRequestInfo samlRequest = new AdmSamlLogoutRequestInfo(requestInfo.SamlRequest, requestInfo.ConfigurationName);
            AdmSamlLogoutResponseInfo samlResponse = samlAuthProvider.LogoutUser(samlRequest);

            return new SamlResponseInfo(samlResponse.SamlResponse, samlResponse.DestinationUrl);
        }
    }
}
