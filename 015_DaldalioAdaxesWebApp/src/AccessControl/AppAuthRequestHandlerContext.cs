/*
 * Supplies the application-specific parts of authentication request handling: whether failed
 * logins show a generic error, and how an authenticator is obtained from the Adaxes service. Both
 * read the active web interface configuration from the per-request state. Before asking for an
 * authenticator, it refuses logins outright when user access is limited to an empty list. It then
 * sends the configuration name, the client host and this server's computer account identity,
 * retrying without that identity if the service call fails with a remote invocation error.
 */
using System;
using Daldalio.Adaxes.AccessControl.Auth;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.App.Resources;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AccessControl.Auth.Api;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.App.AccessControl
{
    /// <summary>
    /// Implementation of the authentication request handler context for the application.
    /// </summary>
    [ServiceRegistration(typeof(AuthRequestHandlerContext))]
    public class AppAuthRequestHandlerContext : AuthRequestHandlerContext
    {
        #region Fields
        /// <summary>
        /// Per-request state that gives the active configuration and the client host.
        /// </summary>
        private readonly AppHttpRequestState requestState;
        /// <summary>
        /// Supplies this web server's computer account, which is sent with the authenticator
        /// request.
        /// </summary>
        private readonly IComputerAccountProvider computerAccountProvider;

        #endregion //Fields


        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AppAuthRequestHandlerContext"/> class.
        /// </summary>
        /// <param name="adaxesService">Adaxes service.</param>
        /// <param name="logger">Logger.</param>
        /// <param name="requestState">HTTP request state.</param>
        /// <param name="computerAccountProvider">Computer account provider.</param>
        public AppAuthRequestHandlerContext(IAdaxesService adaxesService, ILogger logger,
            AppHttpRequestState requestState, IComputerAccountProvider computerAccountProvider)
            : base(adaxesService, logger)
        {
            this.requestState = requestState;
            this.computerAccountProvider = computerAccountProvider;
        }
        #endregion //Constructors


        #region Base Overrides
        /// <inheritdoc />
        public override bool ShowGenericError
        {
            get
            {
                // Brute-force protection settings may be absent, and that case means no generic
                // error.
                var protection = this.requestState.ActiveConfiguration?.BruteForceProtection;
                if (protection == null)
                {
                    return false;
                }
                // The message flag is nullable, so only an explicit true counts, and only while
                // protection is enabled.
                return protection.Enabled && (protection.ShowGenericErrorMessageEnabled == true);
            }
        }

        /// <inheritdoc />
        protected override IAuthenticator CreateAuthenticator(IAuthenticationManager authManager)
        {
            var currentConfig = this.requestState.ActiveConfiguration as WebInterfaceConfiguration;
            if (currentConfig != null)
            {
                AccessControlSettingsDto accessControl = currentConfig.AccessControlForUsers;
                // An allow-specific list that is null or empty admits no user, so the login is
                // refused here before the service is contacted.
                if (accessControl.Type == AccessControlType.AllowSpecific
                    && accessControl.AllowedSpecificItems.IsNullOrEmpty())
                {
                    throw new UnauthorizedAccessException(Strings.LoginIsNotAllowed);
                }
            }

            // The DNS host name, SID and groups of this computer are packed into AppHostInfo on
            // the request.
            ComputerAccountInfo hostComputerInfo = this.computerAccountProvider.GetCurrentComputerAccount();
            var createParams = new CreateAuthenticatorParams(this.requestState.ActiveConfiguration.Name,
                this.requestState.UserHost.ToString())
            {
                AppHost = new AppHostInfo(hostComputerInfo.DnsHostName, hostComputerInfo.ObjectSid, hostComputerInfo.GetGroups())
            };
            // Only a RemoteInvocationException triggers the retry below; any other exception from
            // the first call propagates.
            try
            {
                return authManager.CreateAuthenticator(createParams);
            }
            catch (RemoteInvocationException)
            {
                // Fallback attempt to obtain authenticator in some legacy Adaxes versions which not support secure authentication
            }

            // Remove app host info for enabling to log in against older Adaxes instances
            createParams.AppHost = null;
            // The retry is not guarded, so any failure here reaches the caller.
            return authManager.CreateAuthenticator(createParams);
        }
        #endregion //Base Overrides
    }
}
