/*
 * Authenticates a web UI user through SAML on the legacy service in two steps. BuildSignInRequest
 * produces the SAML request and destination URL for the active configuration. SetSignInResponse
 * has the service's SAML provider verify the returned response and keeps the resulting logon
 * session. Authenticate then requires that session, resolves the user from it and issues a ticket,
 * which it adds to the ticket store with the computed lifetime.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.AuthLegacy
{
    using Daldalio.Adaxes.AccessControl.Auth;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Web.Core.AccessControl.AuthLegacy;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
    using Daldalio.Adaxes.Web.Core.Common;
    using Daldalio.Adaxes.Web.Core.Localization;
    using Daldalio.Adaxes.Web.Common.Resources;
    using System;


    public class WebUISamlAuthenticatorLegacy : WebUIAuthenticatorLegacy, ISamlAuthenticator
    {
        /// <summary>
        /// Null until SetSignInResponse succeeds; it gates both CanAuthenticate and Authenticate.
        /// </summary>
        private IAdmLogonSession admLogonSession;

        public WebUISamlAuthenticatorLegacy(IAdaxesService adaxesService, WebUIConfigurationSnapshot activeConfiguration, Func<IAdaxesService, ILegacyServiceAuthOps> authOpsFactory, IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker, IResourceProvider resourceProvider, IAuthTicketLegacyStorage authTicketLegacyStorage)
            : base(adaxesService, activeConfiguration, authOpsFactory, configurationAvailabilityChecker, resourceProvider, authTicketLegacyStorage)
        {
        }

        public SamlRequestInfo BuildSignInRequest(string returnUrl)
        {
            ISamlAuthenticationProvider samlAuthProvider = this.GetSamlAuthProvider();
            AdmSamlRequestInfo admSamlRequestInfo = samlAuthProvider.BuildSamlRequest(returnUrl, this.ActiveConfiguration.Name);

            return new SamlRequestInfo(admSamlRequestInfo.SamlRequest, admSamlRequestInfo.DestinationUrl);
        }

        public void SetSignInResponse(string samlResponse)
        {
            ISamlAuthenticationProvider samlAuthProvider = this.GetSamlAuthProvider();
            AdmSamlResponseInfo response = new AdmSamlResponseInfo(samlResponse, this.ActiveConfiguration.Name);
            // If verification throws, the assignment below is skipped and any earlier session
            // stays in place.
            AdmSamlAuthenticationInfo authenticationInfo = samlAuthProvider.AuthenticateUser(response);

            this.admLogonSession = authenticationInfo.AdmLogonSession;
        }

        public override bool CanAuthenticate
        {
            get { return this.admLogonSession != null; }
        }

        public override AuthenticationTicket Authenticate()
        {
            // Calling Authenticate before a response has been verified fails with
            // InvalidOperationException.
            if (this.admLogonSession == null)
            {
                throw new InvalidOperationException(Strings.ErrorNoSamlResponseVerified);
            }

            var resolvedUser = this.AuthOps.ResolveUsername(this.admLogonSession);

            TimeSpan lifeTime = this.GetAuthTicketLifeTime();
            // The generated key serves as both the first and second ticket arguments and as the
            // store key, and the active configuration name is the only application.
            string ticketId = this.AuthTicketLegacyStorage.GenerateKey();
            AuthenticationTicket ticket = new AuthenticationTicket(ticketId, ticketId, DateTime.UtcNow.Add(lifeTime), resolvedUser, this.admLogonSession, new string[] { this.ActiveConfiguration.Name }, this.SignatureParameters);
            AuthTicketLegacyHolder holder = this.CreateAuthTicketLegacyHolder(ticket);
            // The store receives the same lifetime that set the ticket's expiry.
            this.AuthTicketLegacyStorage.AddTicket(holder, lifeTime);

            return ticket;
        }

        private ISamlAuthenticationProvider GetSamlAuthProvider()
        {
            return this.AuthOps.GetLegacySamlAuthenticationProvider();
        }
    }
}
