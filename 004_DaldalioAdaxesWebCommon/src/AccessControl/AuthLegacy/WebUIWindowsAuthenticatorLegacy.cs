/*
 * Extends the explicit-credential authenticator with Windows sign-in: when no credentials were
 * verified, it authenticates with a null network credential instead of explicit ones. Authenticate
 * first reuses an existing prototype ticket and adds the active configuration to it. Otherwise it
 * falls back to the explicit-credential flow when credentials were verified. If neither applies,
 * it builds and stores a new ticket itself.
 */
namespace Daldalio.Adaxes.Web.Common.AccessControl.AuthLegacy
{
    using Daldalio.Adaxes.AccessControl.Auth;
    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Search;
    using Daldalio.Adaxes.Adsi.Utils;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Core.AccessControl.AuthLegacy;
    using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
    using Daldalio.Adaxes.Web.Core.Common;
    using Daldalio.Adaxes.Web.Core.Localization;
    using Daldalio.Adaxes.Web.Common.Resources;
    using System;
    using System.Net;

    public class WebUIWindowsAuthenticatorLegacy : WebUIExplicitCredAuthenticatorLegacy, IWindowsAuthenticator
    {
        public WebUIWindowsAuthenticatorLegacy(IAdaxesService adaxesService, WebUIConfigurationSnapshot activeConfiguration, Func<IAdaxesService, ILegacyServiceAuthOps> authOpsFactory, IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker, IResourceProvider resourceProvider, IAuthTicketLegacyStorage authTicketLegacyStorage, IDirectoryObjectProvider objectProvider)
            : base(adaxesService, activeConfiguration, authOpsFactory, configurationAvailabilityChecker, resourceProvider, authTicketLegacyStorage, objectProvider)
        {
        }

        public override bool CanAuthenticate
        {
            get
            {
                // With verified credentials the base rule decides; without them this reports true,
                // because Authenticate then proceeds with a null credential.
                if (this.HasVerifiedCredentials)
                {
                    return base.CanAuthenticate;
                }
                else
                {
                    return true; 
                }
            }
        }

        public override AuthenticationTicket Authenticate()
        {
            // A prototype ticket is reused with this configuration added to its applications; no
            // new key or store entry is created.
            if (this.PrototypeTicketHolder != null)
            {
                this.PrototypeTicketHolder.AddApplication(this.ActiveConfiguration.Name);
                return this.PrototypeTicketHolder.Item;
            }

            if (this.HasVerifiedCredentials)
            {
                return base.Authenticate();
            }
            else
            {
                // A null NetworkCredential is passed to both user resolution and logon session
                // creation.
                var resolvedUser = this.AuthOps.ResolveUsername((NetworkCredential)null);

                IAdmLogonSession logonSession = this.AuthOps.CreateLogonSession((NetworkCredential)null);

                TimeSpan lifeTime = this.GetAuthTicketLifeTime();
                // Ticket construction matches the SAML authenticator: the generated key is used
                // for both first arguments and as the store key, and the store receives the same
                // lifetime.
                string ticketId = this.AuthTicketLegacyStorage.GenerateKey();
                AuthenticationTicket ticket = new AuthenticationTicket(ticketId, ticketId, DateTime.UtcNow.Add(lifeTime), resolvedUser, logonSession, new string[] { this.ActiveConfiguration.Name }, this.SignatureParameters);
                AuthTicketLegacyHolder holder = this.CreateAuthTicketLegacyHolder(ticket);
                this.AuthTicketLegacyStorage.AddTicket(holder, lifeTime);

                return ticket;
            }
        }
    }
}
