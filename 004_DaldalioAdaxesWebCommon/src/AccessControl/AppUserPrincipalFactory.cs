/*
 * Adapts the base user principal factory to the active web interface configuration held in the
 * request state. Authentication is skipped when the base class says so or when no configuration is
 * active. The application name comes from the active configuration. An authenticated principal is
 * passed to the availability checker together with that configuration. Each override casts the
 * request state to AppHttpRequestState, so the state object must be of that type.
 */
using System;

using Microsoft.AspNetCore.Http;

using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Common.AccessControl
{
    public class AppUserPrincipalFactory : UserPrincipalFactory
    {
        /// <summary>
        /// Only EnsurePrincipalIsAllowed uses this checker; the constructor rejects null, so the
        /// call there needs no guard.
        /// </summary>
        private readonly IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker;


        public AppUserPrincipalFactory(ILogger logger,
                                             IDelayer delayer,
                                             ITimeZoneInfoProvider timeZoneProvider,
                                             IWebUIConfigurationAvailabilityChecker configurationAvailabilityChecker)
            : base(logger, delayer, timeZoneProvider)
        {
            if (configurationAvailabilityChecker == null)
                throw new ArgumentNullException(nameof(configurationAvailabilityChecker));

            this.configurationAvailabilityChecker = configurationAvailabilityChecker;
        }


        protected override bool ShouldAuthenticationBeSkipped(HttpRequest request, HttpRequestState state)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            if (state == null)
                throw new ArgumentNullException("state");

            if (base.ShouldAuthenticationBeSkipped(request, state))
                return true;

            // A request with no active configuration goes through without authentication, on top
            // of whatever the base class already skips.
            if (((AppHttpRequestState)state).ActiveConfiguration == null)
                return true;

            return false;
        }

        protected override string GetApplicationName(HttpRequestState state)
        {
            if (state == null)
                throw new ArgumentNullException(nameof(state));

            // Reads Name without a null check; ShouldAuthenticationBeSkipped treats a missing
            // configuration as a reason to skip authentication.
            return ((AppHttpRequestState)state).ActiveConfiguration.Name;
        }


        protected override void EnsurePrincipalIsAllowed(IUserPrincipal userPrincipal, HttpRequestState state)
        {
            if (userPrincipal == null)
                throw new ArgumentNullException(nameof(userPrincipal));

            if (state == null)
                throw new ArgumentNullException(nameof(state));

            // Returns nothing, so a principal that is not allowed can be rejected only by an
            // exception from the checker.
            configurationAvailabilityChecker.EnsureIsAvailableForUser(userPrincipal, ((AppHttpRequestState)state).ActiveConfiguration);
        }
    }
}
