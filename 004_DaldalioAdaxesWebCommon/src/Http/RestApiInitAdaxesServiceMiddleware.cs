/*
 * Chooses which Adaxes service handles REST API requests, sharing one selected service across all
 * requests. The first request, or any retry, takes the next available service from the provider.
 * Later requests reuse that service unless more than five minutes have passed since the previous
 * request, and in that case the next available service is taken. The selected service and its
 * last-used time are shared state, guarded by a lock. A request is retried after a service becomes
 * unavailable only when it names no explicit service ID.
 */
using System;

using Microsoft.AspNetCore.Http;

using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebInterface;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Common.Http
{
    public class RestApiInitAdaxesServiceMiddleware : InitAdaxesServiceMiddlewareBase
    {
        private readonly ICurrentDateTime currentDateTime;

        private readonly object selectedServiceCacheSyncRoot = new object();
        private SelectedServiceCache selectedServiceCache;

        /// <summary>
        /// Measured from the previous request, not from when the service was selected, so steady
        /// traffic keeps the same service for as long as it lasts.
        /// </summary>
        private static readonly TimeSpan holdSameServiceInterval = TimeSpan.FromMinutes(5);


        public RestApiInitAdaxesServiceMiddleware(RequestDelegate next, ILogger logger,
                                                            IAdaxesServiceProvider adaxesServiceProvider,
                                                            ICurrentDateTime currentDateTime)
            : base(next, logger, adaxesServiceProvider)
        {
            this.currentDateTime = currentDateTime;
        }



        protected override IAdaxesService GetNextAvailableService(bool isForRetry)
        {
            DateTime now = currentDateTime.GetNow();

            lock (selectedServiceCacheSyncRoot)
            {
                if (isForRetry)
                {
                    // Clearing the cache on a retry forces a fresh pick from the provider below.
                    selectedServiceCache = null;
                }

                if (selectedServiceCache == null)
                {
                    // initialization
                    IAdaxesService service = AdaxesServiceProvider.GetNextAvailableService();
                    selectedServiceCache = new SelectedServiceCache(service, now);
                    return service;
                }

                // For example, with the last request at 10:00, a request at 10:04 reuses the
                // service and one at 10:06 gets a new one. In both cases the time becomes the new
                // reference point.
                TimeSpan serviceHoldInterval = now - selectedServiceCache.LastRequestedTime;
                if (serviceHoldInterval > holdSameServiceInterval)
                {
                    // lastRequestedTime is greater than holdSameServiceInterval, get new service
                    selectedServiceCache.Service = AdaxesServiceProvider.GetNextAvailableService();
                }

                selectedServiceCache.LastRequestedTime = now;
                return selectedServiceCache.Service;
            }
        }

        protected override bool ShouldRetryRequestWhenServiceUnavailable(Guid? explicitServiceId)
        {
            // Retry the request only when no explicit service id provided in request params
            return !explicitServiceId.HasValue;
        }


        private class SelectedServiceCache
        {
            public SelectedServiceCache(IAdaxesService service, DateTime lastRequestedTime)
            {
                Service = service;
                LastRequestedTime = lastRequestedTime;
            }

            public IAdaxesService Service { get; set; }
            public DateTime LastRequestedTime { get; set; }
        }
    }
}
