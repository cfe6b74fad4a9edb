/*
 * Supplies the default service-selection policy for the base per-request handler. Whenever a
 * request has no usable explicit service, the provider's next available service is used. A retry
 * after a 503 response is allowed only when the client named a service in the request header.
 */
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Common.Http
{
    /// <summary>
    /// Provides a default implementation of the initialization of the <see cref="IAdaxesService"/>
    /// for a particular HTTP request.
    /// </summary>
    [ServiceRegistration]
    public class DefaultInitAdaxesServiceMessageHandler : InitAdaxesServiceMessageHandlerBase
    {
        public DefaultInitAdaxesServiceMessageHandler(
            ILogger logger,
            IHttpRequestScopeServiceProvider<HttpRequestState> stateProvider,
            IAdaxesServiceProvider adaxesServiceProvider,
            IErrorResultCreator errorResultCreator)
            : base(logger, stateProvider, adaxesServiceProvider, errorResultCreator)
        {
        }

        /// <summary>
        /// Asks the provider for its next available service whether this is the first pick or a
        /// retry, because the isForRetry flag is not used here.
        /// </summary>
        protected override IAdaxesService GetNextAvailableService(bool isForRetry)
        {
            return AdaxesServiceProvider.GetNextAvailableService();
        }

        /// <summary>
        /// Returns true only when a valid service GUID arrived in the request header. A request
        /// with no header, or with a malformed one, gets no second attempt after a 503.
        /// </summary>
        protected override bool ShouldRetryRequestWhenServiceUnavailable(System.Nullable<System.Guid> explicitServiceId)
        {
            return explicitServiceId.HasValue;
        }
    }
}
