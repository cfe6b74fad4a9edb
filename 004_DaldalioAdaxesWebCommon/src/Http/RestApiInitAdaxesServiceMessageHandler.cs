/*
 * Selects which service handles REST API requests and keeps the same service for consecutive
 * requests instead of picking a new one each time. All requests through this handler instance
 * share the choice, and a lock guards it. The choice is replaced on a retry or when no request has
 * used it for more than five minutes. Retries after a service becomes unavailable happen only when
 * the caller did not name a specific service.
 */
using System;

using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Http;
using Daldalio.Adaxes.Web.Core.Utils;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.Utils.Logging;

namespace Daldalio.Adaxes.Web.Common.Http
{
    [ServiceRegistration]
    public class RestApiInitAdaxesServiceMessageHandler : InitAdaxesServiceMessageHandlerBase
    {
        /// <summary>
        /// The window is sliding because each request restarts it: calls at 0, 4 and 8 minutes keep
        /// one service, while a 6-minute gap picks a new one. A gap of exactly 5 minutes keeps the
        /// service because the comparison is strict.
        /// </summary>
        private static readonly TimeSpan holdSameServiceInterval = TimeSpan.FromMinutes(5);

        private readonly ICurrentDateTime currentDateTime;

        /// <summary>
        /// Null until the first request and after a retry; read and written only under
        /// selectedServiceCacheSyncRoot.
        /// </summary>
        private SelectedServiceCache selectedServiceCache;
        private readonly object selectedServiceCacheSyncRoot = new object();

        public RestApiInitAdaxesServiceMessageHandler(ILogger logger, IHttpRequestScopeServiceProvider<HttpRequestState> stateProvider, IAdaxesServiceProvider adaxesServiceProvider, IErrorResultCreator errorResultCreator, 
            ICurrentDateTime currentDateTime) : 
            base(logger, stateProvider, adaxesServiceProvider, errorResultCreator)
        {
            if (currentDateTime == null)
                throw new ArgumentNullException(nameof(currentDateTime));

            this.currentDateTime = currentDateTime;
        }

        protected override IAdaxesService GetNextAvailableService(bool isForRetry)
        {
            var now = this.currentDateTime.GetNow();

            lock (this.selectedServiceCacheSyncRoot)
            {
                // A retry discards the cached choice, so the next available service is fetched
                // instead of reusing the cached one.
                if (isForRetry)
                    this.selectedServiceCache = null;

                if (this.selectedServiceCache == null)
                {
                    var nextService = this.AdaxesServiceProvider.GetNextAvailableService();

                    this.selectedServiceCache = new SelectedServiceCache(nextService, now);

                    return nextService;
                }

                if (now.Subtract(this.selectedServiceCache.LastRequestedTime) > holdSameServiceInterval)
                {
                    this.selectedServiceCache.Service = this.AdaxesServiceProvider.GetNextAvailableService();
                }

                this.selectedServiceCache.LastRequestedTime = now;

                return this.selectedServiceCache.Service;
            }
        }

        protected override bool ShouldRetryRequestWhenServiceUnavailable(Guid? explicitServiceId)
        {
            return explicitServiceId == null;
        }

        private class SelectedServiceCache
        {
            private IAdaxesService service;
            private DateTime lastRequestedTime;

            public SelectedServiceCache(IAdaxesService service, DateTime lastRequestedTime)
            {
                this.service = service;
                this.lastRequestedTime = lastRequestedTime;
            }

            public IAdaxesService Service
            {
                get { return this.service; }
                set { this.service = value; }
            }

            public DateTime LastRequestedTime
            {
                get { return this.lastRequestedTime; }
                set { this.lastRequestedTime = value; }
            }
        }
    }
}
