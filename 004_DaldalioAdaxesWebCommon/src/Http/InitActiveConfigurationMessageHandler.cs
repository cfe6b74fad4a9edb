/*
 * Web API message handler that looks up the active configuration for each request before it
 * reaches the rest of the pipeline. It stores that configuration in the per-request state along
 * with the request-signing flag. If the lookup throws, the request is answered directly with an
 * error response from IErrorResultCreator and the inner handler is not called; otherwise the
 * request is forwarded unchanged.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Configuration;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Common.Http
{
    [ServiceRegistration]
    public class InitActiveConfigurationMessageHandler : DelegatingHandler
    {
        private readonly IHttpRequestScopeServiceProvider<HttpRequestState> stateProvider;
        private readonly IActiveConfigurationProvider activeConfigurationProvider;
        private readonly IErrorResultCreator errorResultCreator;
        private readonly ILogger logger;

        public InitActiveConfigurationMessageHandler(
            IHttpRequestScopeServiceProvider<HttpRequestState> stateProvider,
            IActiveConfigurationProvider activeConfigurationProvider,
            IErrorResultCreator errorResultCreator,
            ILogger logger)
        {
            ExceptionHelper.ThrowIfNull(stateProvider, nameof(stateProvider));
            ExceptionHelper.ThrowIfNull(activeConfigurationProvider, nameof(activeConfigurationProvider));
            ExceptionHelper.ThrowIfNull(errorResultCreator, nameof(errorResultCreator));
            ExceptionHelper.ThrowIfNull(logger, nameof(logger));

            this.activeConfigurationProvider = activeConfigurationProvider;
            this.stateProvider = stateProvider;
            this.errorResultCreator = errorResultCreator;
            this.logger = logger;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // The state is cast to AppHttpRequestState before the try block, so an exception here
            // propagates instead of becoming an error response.
            var requestState = (AppHttpRequestState)this.stateProvider.GetService(request);

            try
            {
                this.InitActiveConfiguration(request, requestState);
            }
            catch (Exception e)
            {
                // Wrapping the error response in a completed task keeps the method asynchronous
                // while skipping base.SendAsync.
                return Task.FromResult(this.errorResultCreator.CreateErrorFor(e, request));
            }

            return base.SendAsync(request, cancellationToken);
        }

        private void InitActiveConfiguration(HttpRequestMessage request, AppHttpRequestState requestState)
        {
            // A null result is stored as is; the trace then logs <NULL>, and later readers of
            // ActiveConfiguration must handle its absence.
            requestState.ActiveConfiguration = this.activeConfigurationProvider.GetActiveConfiguration(request);

            this.logger.Trace("Configuration: {0}", requestState.ActiveConfiguration?.Name ?? "<NULL>");

            // With no configuration, SigningVerificationEnabled keeps whatever value the request
            // state already had.
            if (requestState.ActiveConfiguration != null)
            {
                // disable signing verification, if signing is disabled in configuration
                requestState.SigningVerificationEnabled = requestState.ActiveConfiguration.AdvancedParameters.RequestSigningEnabled;
            }
        }
    }
}
