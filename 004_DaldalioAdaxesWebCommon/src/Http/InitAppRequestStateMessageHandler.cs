namespace Daldalio.Adaxes.Web.Common.Http
{
    using System;
    using System.Threading.Tasks;
    using System.Net.Http;
    using System.Threading;
    using Daldalio.Adaxes.Web.Core.Http;
    using Daldalio.Adaxes.Web.Core.Utils;
    using Daldalio.Adaxes.Web.Core.Utils.DI;
    using Daldalio.Adaxes.Web.Core.AccessControl;
    using Daldalio.Adaxes.Web.Common.Configuration;
    using Daldalio.Adaxes.Web.Common.AccessControl;

	/// <summary>
	/// Implements <see cref="DelegatingHandler" /> to initialize 
	/// needed service state at the beginning of request processing pipeline.
    /// This handler should be added to the handlers collection 
    /// <see cref="HttpConfiguration.MessageHandlers"/> after all exception handlers 
    /// but immediately before the controller dispatcher 
    /// <see cref="HttpControllerDispatcher" />.
    /// </summary>
    [ServiceRegistration]
    public class InitAppRequestStateMessageHandler : InitRequestStateMessageHandler
    {
        #region Fields
        /// <summary>
        /// Current active configuration provider.
        /// </summary>
        private IActiveConfigurationProvider activeConfigurationProvider;

        /// <summary>
        /// Adaxes service provider.
        /// </summary>
        private IAdaxesServiceProvider adaxesServiceProvider;
        #endregion

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="InitAppRequestStateMessageHandler" /> class.
        /// </summary>
        /// <param name="logger">Logger.</param>
        /// <param name="stateProvider">Request state provider.</param>
        /// <param name="adaxesServiceProvider">Adaxes service provider.</param>
        /// <param name="webServerVersion">Web server version.</param>
        /// <param name="activeConfigurationProvider">Active configuration provider.</param>
        /// <param name="userPrincipalFactory">User principal factory.</param>
        public InitAppRequestStateMessageHandler(ILogger logger, IHttpRequestScopeServiceProvider<HttpRequestState> stateProvider, IAdaxesServiceProvider adaxesServiceProvider, IWebServerVersion webServerVersion, IActiveConfigurationProvider activeConfigurationProvider, IUserPrincipalFactory userPrincipalFactory)
            : base(logger, stateProvider, webServerVersion, userPrincipalFactory)
        {
            // Both dependencies are used on every request, so a missing one fails at construction
            // instead of during request handling.
            if (activeConfigurationProvider == null)
            {
                throw new ArgumentNullException("activeConfigurationProvider");
            }

            if (adaxesServiceProvider == null)
            {
                throw new ArgumentNullException("adaxesServiceProvider");
            }             

            this.activeConfigurationProvider = activeConfigurationProvider;
            this.adaxesServiceProvider = adaxesServiceProvider;
        }
        #endregion

        #region Overrides		

        /// <summary>
        /// Prepares services contained in the current application state to process the specified request.
        /// </summary>
        /// <param name="request">Current HTTP request.</param>
        /// <param name="state">Current request state.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="request"/> or <paramref name="state"/> is null (Nothing in Visual Basic).</exception>
        protected override async Task PreProcessAsync(HttpRequestMessage request, HttpRequestState state, CancellationToken cancellationToken)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            // Base initialization runs first, so the rest of the pipeline sees the base state
            // before the active configuration is attached.
            await base.PreProcessAsync(request, state, cancellationToken);

            // The cast assumes the state provider creates an AppHttpRequestState for this
            // application; any other HttpRequestState subtype makes it throw InvalidCastException.
            var requestState = (AppHttpRequestState)state;
            InitActiveConfiguration(request, requestState);
        }

        /// <summary>
        /// Initializes current Adaxes service.
        /// </summary>
        /// <param name="state">Current request state.</param>
        /// <param name="serviceIdOrName">Service identifier or name.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="state"/> is null (Nothing in Visual Basic).</exception>
        protected override void InitAdaxesService(HttpRequestState state, string serviceIdOrName)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            // A value that is not a GUID, such as a service name, is not resolved here; it is
            // logged at trace level and treated as if no service were named.
            Guid? serviceId = null;
            if (!string.IsNullOrEmpty(serviceIdOrName))
            {
                try
                {
                    serviceId = new Guid(serviceIdOrName);
                }
                catch (Exception e)
                {
                    // A malformed header must not fail the request, so the parse error is only
                    // traced and selection falls through to the nearest service.
                    Logger.Trace("Invalid HTTP header '{0}' is specified. {1}", "Adm-Service", e.Message);
                }
            }

            // Empty or null input leaves serviceId null, so only the nearest-service lookup below
            // runs.
            if (serviceId != null)
            {
                state.AdaxesService = adaxesServiceProvider.GetService(serviceId.Value);
            }

            // This also covers a well-formed identifier that GetService does not resolve, so a
            // stale or unknown service ID still ends with the nearest available service.
            if (state.AdaxesService == null)
            {
                state.AdaxesService = adaxesServiceProvider.GetNearestService();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Tries to get current active configuration.
        /// </summary>
        /// <param name="request">Current HTTP request.</param>
        /// <param name="requestState">Current application request state.</param>
        private void InitActiveConfiguration(HttpRequestMessage request, AppHttpRequestState requestState)
        {
            requestState.ActiveConfiguration = this.activeConfigurationProvider.GetActiveConfiguration(request);
            // When no active configuration is found, SigningVerificationEnabled keeps whatever
            // value it already had in the state; it is set only from a loaded configuration.
            if (requestState.ActiveConfiguration != null)
            {
                // Request-signing checks for this request follow the active configuration's
                // advanced parameters.
                requestState.SigningVerificationEnabled = requestState.ActiveConfiguration.AdvancedParameters.RequestSigningEnabled;
            }
        }
        #endregion
    }
}
