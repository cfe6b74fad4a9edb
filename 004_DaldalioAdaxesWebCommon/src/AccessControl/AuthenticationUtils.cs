/*
 * Signs users in and out and renews their authentication tickets for the current HTTP request
 * state. SignIn drives the authenticator and checks the resulting ticket against the active web
 * interface configuration through the availability checker. It then computes an expiry from the
 * configuration's ticket lifetime. SignOut and Renew first fetch the ticket from the Adaxes
 * service and compare its user SID with the SID of the request's principal, and only then remove
 * or renew it. A missing principal, an unknown ticket and a ticket owned by someone else all end
 * in not-found errors.
 */
using System;

using Microsoft.AspNetCore.Http;

using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Management.WebUI;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Common.Errors;
using Daldalio.Adaxes.Web.Common.Resources;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    /// <summary>
    /// Represents an implementation of <see cref="IAuthenticationUtils"/> interface.
    /// </summary>
    public class AuthenticationUtils : IAuthenticationUtils
    {
        /// <summary>
        /// Per-request state that supplies the active configuration, the current principal and the
        /// Adaxes service used for every ticket operation.
        /// </summary>
        private readonly AppHttpRequestState requestState;
        private readonly IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker;

        /// <summary>
        /// Creates a new instance of the <see cref="AuthenticationUtils"/> class.
        /// </summary>
        /// <param name="requestState">An instance of <see cref="AppHttpRequestState"/> class.</param>
        /// <param name="configurationAvailabilityChecker">
        /// An instance of the <see cref="IWebUIConfigurationAvailabilityChecker"/> interface.
        /// </param>
        public AuthenticationUtils(AppHttpRequestState requestState, IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker)
        {
            ExceptionHelper.ThrowIfNull(requestState, nameof(requestState));
            ExceptionHelper.ThrowIfNull(configurationAvailabilityChecker, nameof(configurationAvailabilityChecker));

            this.requestState = requestState;
            this.configurationAvailabilityChecker = configurationAvailabilityChecker;
        }

        /// <summary>
        /// Authenticates and returns ticket information whose expiry comes from the active
        /// configuration's ticket lifetime, or the default one when none is active.
        /// </summary>
        public AuthTicketInfo SignIn(IAuthenticator authenticator, RsaPublicKey signatureKey, string prototypeTicketId)
        {
            if (authenticator == null)
                throw new ArgumentNullException(nameof(authenticator));

            if (signatureKey != null)
                authenticator.SetSignaturePublicKey(signatureKey.ToByteArray());

            if (prototypeTicketId != null)
            {
                // Any failure to set the prototype ticket ID is swallowed, so sign-in goes on as
                // if no prototype ID had been given.
                try
                {
                    authenticator.SetPrototypeTicketId(prototypeTicketId);
                }
                catch (Exception)
                {
                }
            }

            AuthenticationTicket authTicket = authenticator.Authenticate();
            // This runs after Authenticate because it needs the ticket's user info and logon
            // session. If the checker rejects the user, its exception propagates and no ticket
            // info is returned.
            EnsureAuthTicketIsAllowedToSignIn(authTicket);
            TimeSpan sessionLifeTime = GetLogonSessionLifeTime();
            // The expiry is counted in UTC from now. For example, a 30-minute lifetime at 10:00
            // UTC gives 10:30 UTC.
            DateTime expires = DateTime.UtcNow.Add(sessionLifeTime);
            return new AuthTicketInfo(authTicket.Id, authTicket.Token, new Sid(authTicket.UserInfo.Sid), expires, authTicket.Applications);
        }

        public void SignOut(string ticketId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(ticketId, nameof(ticketId));

            // The ownership check runs before removal, so only tickets that belong to the current
            // principal can be removed.
            EnsureTokenOfAuthUser(ticketId);

            // Remove auth ticket with specified ID.
            requestState.AdaxesService.GetAuthenticationManager().RemoveAuthTicket(ticketId);
        }

        public AuthenticationTicket Renew(string ticketId)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(ticketId, nameof(ticketId));

            // The same ownership check guards renewal, so a principal can extend only its own
            // tickets.
            EnsureTokenOfAuthUser(ticketId);

            // Update life time and return
            return requestState.AdaxesService.GetAuthenticationManager().RenewAuthTicket(ticketId);
        }

        public void EnsureAuthTicketIsAllowedToSignIn(AuthenticationTicket authTicket)
        {
            if (authTicket == null)
                throw new ArgumentNullException(nameof(authTicket));

            WebInterfaceConfigurationBase config = requestState.ActiveConfiguration;
            // With no active configuration there is nothing to check against, so every
            // authenticated ticket is allowed.
            if (config == null)
                return;

            var userAccountInfo = AuthenticatedUserAccountInfo.Create(authTicket.UserInfo, authTicket.LogonSession.Username);

            // The checker takes a principal, so a temporary one is built from the ticket's user
            // info, logon session and ID, and it is used only for this check.
            var tempUserPrincipal = new UserPrincipal(new System.Security.Principal.GenericIdentity(userAccountInfo.Username), userAccountInfo,
                authTicket.LogonSession, authTicket.Id, null);
            configurationAvailabilityChecker.EnsureIsAvailableForUser(tempUserPrincipal, config);
        }

        private TimeSpan GetLogonSessionLifeTime()
        {
            // AuthTicketLifeTime is in minutes; with no active configuration the default applies.
            WebInterfaceConfigurationBase config = requestState.ActiveConfiguration;
            // For example, an AuthTicketLifeTime of 60 gives a one-hour session.
            return TimeSpan.FromMinutes(config != null ? config.AdvancedParameters.AuthTicketLifeTime : WebUIConfigurationConstants.AdvParamNameAuthTicketLifeTimeDefaultValue);
        }

        private void EnsureTokenOfAuthUser(string ticketId)
        {
            // A request without a principal or account info gets the same NotFound error as an
            // owner mismatch. The comparison below uses object.Equals, so a null principal SID
            // counts as unequal and also throws.
            if (requestState.Principal == null || requestState.Principal.AccountInfo == null)
                throw new WebApiException(Strings.ErrorInvalidSecurityToken, System.Net.HttpStatusCode.NotFound);

            // Retrieve user SID from the ticket
            var ticketUserSid = new Sid(GetAuthTicket(ticketId).UserInfo.Sid);
            // Get SID of the current user
            var userSid = requestState.Principal.AccountInfo.ObjectSid;
            // If ticket's user doesn't equal current user sid, throw an exception
            if (!object.Equals(ticketUserSid, userSid))
                throw new WebApiException(Strings.ErrorInvalidSecurityToken, System.Net.HttpStatusCode.NotFound);
        }

        private AuthenticationTicket GetAuthTicket(string ticketId)
        {
            IAuthenticationManager authenticationManager = requestState.AdaxesService.GetAuthenticationManager();
            AuthenticationTicket ticket;
            // An InvalidAuthenticationTokenException and a null result are handled alike: both end
            // in one ItemNotFoundException.
            try
            {
                ticket = authenticationManager.GetAuthTicket(ticketId);
            }
            catch (InvalidAuthenticationTokenException)
            {
                ticket = null;
            }
            if (ticket == null)
                throw new ItemNotFoundException(Strings.ErrorInvalidSecurityToken);

            return ticket;
        }
    }
}
