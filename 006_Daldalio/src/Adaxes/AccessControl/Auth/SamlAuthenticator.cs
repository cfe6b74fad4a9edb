/*
 * Handles SAML sign-in: it builds an HTTP-POST authentication request for the configured identity
 * provider, then checks the provider's signed response and turns its name ID into a directory
 * logon session kept in logonSession. Either SetSignInResponse or ApplyPrototypeTicketHolder must
 * set that session before AuthenticateCore runs, and CanAuthenticateCore reports whether one
 * exists. The ticket that is issued records the provider's entity ID and sign-in URL.
 * ApplyPrototypeTicketHolder later compares them to decide whether an existing ticket's session
 * can be reused. The request and response methods lock SyncRoot while they build or replace state.
 */
using System;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Management.WebInterface.SignIn;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.SignIn;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Saml;
using Daldalio.Saml.Configuration;
using Daldalio.Saml.Saml2P;
using Daldalio.Saml.Tokens;

namespace Daldalio.Adaxes.AccessControl.Auth
{
    internal class SamlAuthenticator : Authenticator, ISamlAuthenticator
    {
        public SamlAuthenticator(
            AuthConfigurationProvider configProvider,
            string clientHost,
            AppHostInfo appHost,
            IClientLogonService clientLogonService,
            IAuthenticationManagerInternal authManager)
            : base(configProvider, clientHost, appHost, clientLogonService, authManager)
        {
        }

        /// <summary>
        /// Returns the request XML together with the provider sign-in URL the caller posts it to.
        /// returnUrl becomes the assertion consumer URL and must parse as an absolute Uri, or the
        /// constructor throws.
        /// </summary>
        public SamlRequestInfo BuildSignInRequest(string returnUrl)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(returnUrl, nameof(returnUrl));

            lock (SyncRoot)
            {
                var settings = ConfigProvider.GetSignInSamlSettingsSafe();

                var request = new Saml2AuthenticationRequest
                {
                    AssertionConsumerServiceUrl = new Uri(returnUrl),
                    Binding = Saml2BindingType.HttpPost,
                };

                // Issuer is set only when a service-provider entity ID is configured, so an empty
                // EntityId yields a request with no issuer.
                if (!string.IsNullOrEmpty(settings.EntityId))
                {
                    request.Issuer = new EntityId(settings.EntityId);
                }

                return new SamlRequestInfo(request.ToXml(), settings.ProviderSignInUrl);
            }
        }

        public void SetSignInResponse(string samlResponse)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(samlResponse, nameof(samlResponse));

            lock (SyncRoot)
            {
                // Declared outside the try so the failure handler can report it. It stays null if
                // reading or validating the response fails before the name ID is extracted.
                string nameId = null;
                try
                {
                    var response = Saml2Response.Read(samlResponse);

                    var settings = ConfigProvider.GetSignInSamlSettingsSafe();

                    var spOptions = new ServiceProviderOptions();
                    if (!string.IsNullOrEmpty(settings.EntityId))
                    {
                        spOptions.EntityId = new EntityId(settings.EntityId);
                    }

                    // Unsolicited responses are accepted, so validation does not require a
                    // matching request issued earlier by this instance.
                    var idpOptions = new IdentityProviderOptions
                    {
                        SingleSignOnServiceUrl = new Uri(settings.ProviderSignInUrl),
                        AllowUnsolicitedAuthnResponse = true
                    };

                    // The configured certificate text is passed as UTF-8 bytes and is the only
                    // signing key added for this provider, so signature checks rely on it alone.
                    var certData = System.Text.Encoding.UTF8.GetBytes(settings.ProviderCertificate);
                    idpOptions.SigningKeys.AddConfiguredKey(
                        new X509RawDataKeyIdentifierClause(certData));

                    var samlOptions = new SamlOptions(spOptions, idpOptions);

                    // Any failure in validation or name-ID extraction becomes an
                    // InvalidSamlResponseException that keeps only the original message. The outer
                    // handler then catches it as well.
                    try
                    {
                        nameId = Saml2ResponseHelper.GetNameIdentifier(response, samlOptions);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidSamlResponseException(ex.Message);
                    }

                    // With ThrowIfNotFound, a name ID that matches no account throws instead of
                    // producing a session.
                    var logonSession = ClientLogonService.CreateFor(
                        ResolvedUsername.Resolve(nameId, new ResolveUsernameOptions
                        {
                            ThrowIfNotFound = true
                        }),
                        ADS_AUTHENTICATION_ENUM.ADS_SECURE_AUTHENTICATION);

                    // Assigned only after every step succeeds, so a rejected response leaves any
                    // earlier session in place.
                    this.logonSession = logonSession;
                }
                catch (Exception ex)
                {
                    // Every failure is recorded as a failed sign-in attempt with whatever name ID
                    // was known, then rethrown unchanged.
                    ProcessFailedSignInAttemptAction(ex, null, nameId);

                    throw;
                }
            }
        }

        protected override bool CanAuthenticateCore => logonSession != null;

        protected override AuthenticationTicket AuthenticateCore()
        {
            if (this.logonSession == null)
            {
                throw new InvalidOperationException(AccessControlStrings.ErrorNoSamlResponseVerified);
            }

            var settings = ConfigProvider.GetSignInSamlSettingsSafe();

            // The provider entity ID and sign-in URL stored here are what
            // ApplyPrototypeTicketHolder matches against later.
            return AuthenticateCore(
                this.logonSession,
                new SamlAuthTicketApplicationInfo(
                    ConfigProvider.ConfigurationName,
                    settings.ProviderEntityId,
                    settings.ProviderSignInUrl));
        }

        protected override void ApplyPrototypeTicketHolder(AuthenticationTicketInfo ticketInfo)
        {
            var settings = ConfigProvider.GetSignInSamlSettingsSafe();

            bool samlProviderMatches = false;

            foreach (var keyAppInfoPair in ticketInfo.Applications)
            {
                var appInfo = keyAppInfoPair.Value;

                if (appInfo.AuthType == AuthenticationType.Saml)
                {
                    // The cast relies on entries whose AuthType is Saml being
                    // SamlAuthTicketApplicationInfo instances.
                    var samlAppTicketInfo = (SamlAuthTicketApplicationInfo)appInfo;

                    if (StringComparer.Ordinal.Equals(
                            settings.ProviderEntityId,
                            samlAppTicketInfo.ProviderEntityId)
                        && StringComparer.OrdinalIgnoreCase.Equals(
                            settings.ProviderSignInUrl,
                            samlAppTicketInfo.ProviderSignInUrl))
                    {
                        samlProviderMatches = true;
                        break;
                    }
                }
            }

            if (samlProviderMatches)
            {
                this.logonSession = ticketInfo.LogonSession;
            }
        }

        protected override IPostAuthRedirectInfo GetPostAuthRedirectionInfoCore(
            WebInterfaceSelectionSettings configSettings,
            string[] configurations)
        {
            // The access token is null when no session has been established.
            return new PostAuthRedirectInfo(
                configSettings,
                configurations,
                this.logonSession?.GetAccessToken());
        }

        protected override IPostAuthRedirectInfo GetPostAuthRedirectionInfoCore(
            WebInterfaceSelectionSettings configSettings, AppHostInfo appHost)
        {
            return new PostAuthRedirectInfo(
                configSettings,
                appHost,
                this.logonSession?.GetAccessToken());
        }

        /// <summary>
        /// This flow checks no password, so there is no verification time to report.
        /// </summary>
        protected override DateTime? GetPasswordVerifiedAtUtc()
            => null;

        // The AD credentials of the user, which are verified by the SAML identity provider.
        private IClientLogonSession logonSession;
    }

    /// <summary>
    /// Records, inside a ticket, which SAML provider vouched for the session. The values are fixed
    /// at construction.
    /// </summary>
    internal class SamlAuthTicketApplicationInfo : AuthTicketApplicationInfo
    {
        public SamlAuthTicketApplicationInfo(string name, string providerEntityId, string providerSignInUrl)
            : base(name)
        {
            this.providerEntityId = providerEntityId;
            this.providerSignInUrl = providerSignInUrl;
        }

        public override AuthenticationType AuthType => AuthenticationType.Saml;

        public string ProviderEntityId => this.providerEntityId;

        public string ProviderSignInUrl => this.providerSignInUrl;

        private readonly string providerEntityId;
        private readonly string providerSignInUrl;
    }
}
