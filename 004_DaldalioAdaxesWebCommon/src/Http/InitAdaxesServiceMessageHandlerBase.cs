/*
 * Binds each HTTP request to one service before it reaches the controllers. The service id comes
 * from the Adm-Service request header when present, and otherwise from a subclass-chosen next
 * available service. The choice is stored in the per-request state that downstream code reads.
 * After dispatch, a 503 can trigger one retry on another service when the subclass policy allows
 * it and the current service fails its availability check. The id of the service finally used is
 * echoed back in the same header.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Routing;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Common.Http
{
    /// <summary>
    /// Provides a base functionality of the initialization of the <see cref="IAdaxesService"/>
    /// for a particular HTTP request.
    /// </summary>
    public abstract class InitAdaxesServiceMessageHandlerBase : DelegatingHandler
    {
        /// <summary>
        /// Header name used both to read the client's requested service id and to return the id
        /// actually used.
        /// </summary>
        private const string ServiceIdHeader = "Adm-Service";

        private readonly ILogger logger;
        /// <summary>
        /// Supplies the per-request state object whose AdaxesService property carries the chosen
        /// service to later handlers.
        /// </summary>
        private readonly IHttpRequestScopeServiceProvider<HttpRequestState> stateProvider;
        private readonly IAdaxesServiceProvider adaxesServiceProvider;
        private readonly IErrorResultCreator errorResultCreator;

        #region Constructors

        /// <summary>
        /// Rejects a null dependency at construction, so none of the four fields is ever null when
        /// SendAsync runs.
        /// </summary>
        protected InitAdaxesServiceMessageHandlerBase(
            ILogger logger,
            IHttpRequestScopeServiceProvider<HttpRequestState> stateProvider,
            IAdaxesServiceProvider adaxesServiceProvider,
            IErrorResultCreator errorResultCreator)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");
            if (stateProvider == null)
                throw new ArgumentNullException("stateProvider");
            if (adaxesServiceProvider == null)
                throw new ArgumentNullException("adaxesServiceProvider");
            if (errorResultCreator == null)
                throw new ArgumentNullException("errorResultCreator");

            this.logger = logger;
            this.stateProvider = stateProvider;
            this.adaxesServiceProvider = adaxesServiceProvider;
            this.errorResultCreator = errorResultCreator;
        }
        #endregion

        #region DelegatingHandler implementation

        /// <summary>
        /// Receives an HTTP request, checks whether a particular <see cref="IAdaxesService"/> instance is specified
        /// in HTTP request headers, and it is not then initializes a new instance and sends the request
        /// to the inner handler, which is normally a <see cref="System.Web.Http.HttpControllerDispatcher" />
        /// instance for resource processing.
        /// </summary>
        /// <param name="request">The request message object.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>
        /// A <see cref="Task`1" /> that returns an <see cref="System.Net.Http.HttpResponseMessage" />.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">
        /// request is null.
        /// </exception>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request == null)
                throw new ArgumentNullException("request");

            var state = this.stateProvider.GetService(request);
            var explicitServiceId = GetServiceId(request);

            // A service id found in the header is looked up directly. If the lookup yields null,
            // the request falls through to the next-available selection below.
            if (explicitServiceId != null)
                state.AdaxesService = this.adaxesServiceProvider.GetService(explicitServiceId.Value);

            // Runs when no header was sent, the header was malformed, or the explicit lookup
            // returned nothing.
            if (state.AdaxesService == null)
            {
                try
                {
                    state.AdaxesService = GetNextAvailableService(isForRetry: false);
                }
                catch (Exception ex)
                {
                    // A failure to obtain any service becomes an error response here, and the
                    // inner handler is never called.
                    return this.errorResultCreator.CreateErrorFor(ex, request);
                }
            }

            this.logger.Trace("Service '{0}' will be used to process the request.", state.AdaxesService.DnsHostName);

            // Captured before the first dispatch so the retry can be dispatched with the same
            // route data as the first attempt.
            var routeData = request.GetRouteData();
            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);

            // At most one retry is made. It needs all three conditions: a 503 status, subclass
            // consent (the default handler consents only for an explicit id), and an
            // EnsureAvailable failure on the current service. A 503 from a service that still
            // passes the check is returned as is.
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable
                && ShouldRetryRequestWhenServiceUnavailable(explicitServiceId)
                && IsCurrentServiceUnavailable(state.AdaxesService))
            {
                try
                {
                    state.AdaxesService = GetNextAvailableService(isForRetry: true);
                }
                catch (Exception ex)
                {
                    return this.errorResultCreator.CreateErrorFor(ex, request);
                }

                // Restores the route data captured before the first dispatch.
                request.SetRouteData(routeData);

                // Both the underlying request input stream and the content stream are rewound to
                // position 0. The first dispatch may already have consumed the body, and the retry
                // must be able to read it again.
                HttpRequestMessageExtender.GetHttpContext(request).Request.InputStream.Seek(0, SeekOrigin.Begin);

                Stream inputStream = await request.Content.ReadAsStreamAsync();
                inputStream.Seek(0, SeekOrigin.Begin);

                response = await base.SendAsync(request, cancellationToken);
            }

            // Format "D" writes the GUID as 32 hex digits in hyphen-separated groups. On a retry,
            // the id is that of the replacement service, not the one the client asked for.
            response.Headers.Add(
                ServiceIdHeader,
                state.AdaxesService.Id.ToString("D", CultureInfo.InvariantCulture));

            return response;
        }
        #endregion

        #region Protected members

        /// <summary>
        /// Lets subclasses reach the provider to implement their own selection policy.
        /// </summary>
        protected IAdaxesServiceProvider AdaxesServiceProvider
        {
            get { return adaxesServiceProvider; }
        }

        /// <summary>
        /// Called with false for the initial pick and true for the retry pick. Any exception it
        /// throws is turned into an error response by SendAsync.
        /// </summary>
        protected abstract IAdaxesService GetNextAvailableService(bool isForRetry);

        /// <summary>
        /// Receives the parsed header id, or null when the header was absent, empty or not a GUID.
        /// </summary>
        protected abstract bool ShouldRetryRequestWhenServiceUnavailable(Nullable<Guid> explicitServiceId);
        #endregion

        #region Private methods

        /// <summary>
        /// Treats any exception from EnsureAvailable as meaning unavailable. A normal return means
        /// available.
        /// </summary>
        private static bool IsCurrentServiceUnavailable(IAdaxesService service)
        {
            try
            {
                service.EnsureAvailable();
            }
            catch (Exception)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Recupera el guid del servicio indicado por la solicitud. Devuelve null si el guid no es válido.
        /// </summary>
        private Nullable<Guid> GetServiceId(HttpRequestMessage request)
        {
            System.Collections.Generic.IEnumerable<string> headerValues;
            if (!request.Headers.TryGetValues(ServiceIdHeader, out headerValues))
            {
                return null;
            }

            // Only the first value of the header is considered, and an empty first value counts as
            // no header.
            string serviceIdString = headerValues.FirstOrDefault();
            if (string.IsNullOrEmpty(serviceIdString))
            {
                return null;
            }

            try
            {
                return new Guid(serviceIdString);
            }
            catch (Exception ex)
            {
                // A malformed value such as "abc" is logged at trace level and treated as absent,
                // so a fresh service is chosen and no 503 retry is allowed.
                logger.Trace("Invalid HTTP header '{0}' is specified. {1}",
                    ServiceIdHeader, ex.Message);
            }

            return null;
        }
        #endregion
    }
}
