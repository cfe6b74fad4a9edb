namespace Daldalio.Adaxes.Web.Common.Http
{
    using System;
    using global::Microsoft.AspNetCore.Http;
    using Daldalio.Adaxes.Web.Core.Http;
    using Daldalio.Adaxes.Web.Core.Utils.Logging;

    /// <summary>
    /// The middleware that defines whether the request passed to the Web Interface service and forwards it properly.
    /// </summary>
    public class DefaultInitAdaxesServiceMiddleware : InitAdaxesServiceMiddlewareBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultInitAdaxesServiceMiddleware"/> class.
        /// </summary>
        /// <param name="next">The next.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="adaxesServiceProvider">The adaxes service provider.</param>
        public DefaultInitAdaxesServiceMiddleware(RequestDelegate next, ILogger logger, IAdaxesServiceProvider adaxesServiceProvider) 
            : base(next, logger, adaxesServiceProvider)
        {
        }

        /// <summary>
        /// Gets the adaxes service that should process the request in case if service id is not specified explicitly.
        /// </summary>
        /// <param name="isForRetry">If set to <c>true</c> - service should be obtained for retry in case if service id is not specified explicitly.</param>
        /// <returns>
        /// The adaxes service.
        /// </returns>
        protected override Daldalio.Adaxes.Web.Core.Common.IAdaxesService GetNextAvailableService(bool isForRetry)
        {
            // isForRetry is ignored here; initial selection and retry both take the provider's
            // next available service.
            return this.AdaxesServiceProvider.GetNextAvailableService();
        }

        /// <summary>
        /// Determines whether request should be retried in case if service is unavailable because of the 503 response status code.
        /// </summary>
        /// <param name="explicitServiceId">The explicit service id.</param>
        /// <returns>
        /// <c>true</c> - request should be retried; otherwise <c>false</c>.
        /// </returns>
        protected override bool ShouldRetryRequestWhenServiceUnavailable(Guid? explicitServiceId)
        {
            // Retry on a 503 only when the client named a service explicitly; a service the
            // provider chose itself is not retried.
            return explicitServiceId != null;
        }
    }
}
