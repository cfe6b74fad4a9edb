/*
 * Chooses which registered Adaxes service a web request should use: the service on this computer
 * first, then services in the same site, then the rest, with services that fail the version check
 * last. A cache, built lazily from the service lookup, holds the ranked list, an id map, a
 * remembered nearest service and a round-robin index; callers take a snapshot through GetCache and
 * select from it. Each AdaxesServiceInfo keeps its last probe result, so stored failures are
 * reported without new calls. RunUpdateCache runs from the timer or after a failed selection, and
 * either reloads the list or reprobes failed services, dropping the remembered nearest service
 * when a better-ranked one comes back.
 */
namespace Daldalio.Adaxes.Web.Common
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Text;

    using Daldalio.Adaxes.Adsi;
    using Daldalio.Adaxes.Adsi.Exceptions;
    using Daldalio.Adaxes.Utils;
    using Daldalio.Adaxes.Web.Common.ApplicationSettings;
    using Daldalio.Adaxes.Web.Core.Common;
    using Daldalio.Adaxes.Web.Core.Utils;
    using Daldalio.Adaxes.Web.Core.Utils.DI;
    using Daldalio.Adaxes.Web.Core.Utils.Logging;
    using SelectNearestServiceException = Daldalio.Adaxes.Adsi.Exceptions.SelectNearestServiceException;

    /// <inheritdoc cref="IAdaxesServiceProvider"/>
    [ServiceRegistration(typeof(IAdaxesServiceProvider), ServiceRegistrationScope.PerLifetimeScope)]
    public sealed class AdaxesServiceProvider : IAdaxesServiceProvider
    {
        /// <summary>
        /// Interval handed to the timer factory together with RunUpdateCache.
        /// </summary>
        internal static readonly TimeSpan UpdateCacheInterval = TimeSpan.FromMinutes(2);

        /// <summary>
        /// How long a successful probe is trusted when the caller doesn't ignore the cache: a
        /// success 0.4 s old is reused, while one 1.5 s old triggers a new EnsureAvailable call.
        /// </summary>
        private static readonly TimeSpan availableCacheDuration = TimeSpan.FromSeconds(1);

        private readonly IAdaxesServiceLookup serviceLookup;
        private readonly ILogger logger;
        private readonly IAsyncJobRunner asyncJobRunner;
        private readonly AppSettings appSettings;
        /// <summary>
        /// Guards the cache reference and isCacheUpdating. GetCache also holds it across the first
        /// LoadCache, so concurrent first callers wait for a single load.
        /// </summary>
        private readonly object cacheSyncRoot = new object();

        /// <summary>
        /// Read once at construction. LoadCache ranks services against the host and site, and uses
        /// the domain only when no lookup domain is configured.
        /// </summary>
        private readonly string currentComputerHost;
        private readonly string currentComputerSite;
        private readonly string currentComputerDomain;

        /// <summary>
        /// Null until the first GetCache. EnsureCacheIsUpToDate replaces the reference as a whole,
        /// so a caller still holding an old snapshot keeps working on it.
        /// </summary>
        private AdaxesServiceProviderCache cache;
        /// <summary>
        /// Set while RunUpdateCache is working; a run that starts meanwhile and sees it set returns
        /// without doing anything.
        /// </summary>
        private bool isCacheUpdating;
        private readonly IDisposable updateCacheTimer;

        public AdaxesServiceProvider(IAdaxesServiceLookup serviceLookup,
                                     ILogger logger,
                                     IEnvironmentUtils environmentUtils,
                                     AppSettings appSettings,
                                     ITimerFactory timerFactory,
                                     IAsyncJobRunner asyncJobRunner)
        {
            this.serviceLookup = serviceLookup;
            this.logger = logger;
            this.appSettings = appSettings;
            this.asyncJobRunner = asyncJobRunner;
            this.currentComputerHost = environmentUtils.GetCurrentComputerHost();
            this.currentComputerSite = environmentUtils.GetCurrentComputerSite();
            this.currentComputerDomain = environmentUtils.GetCurrentComputerDomain();
            // Registers RunUpdateCache with the timer factory at UpdateCacheInterval; Dispose
            // releases the returned handle.
            this.updateCacheTimer = timerFactory.Create(this.RunUpdateCache, UpdateCacheInterval, false);
        }

        /// <inheritdoc cref="IAdaxesServiceProvider.GetNearestAvailableService(GetNearestServiceOptions)"/>
        public IAdaxesService GetNearestAvailableService(GetNearestServiceOptions options = GetNearestServiceOptions.None)
        {
            // The whole call works on one snapshot; if a refresh swaps the cache during the call,
            // the call still finishes on the old one.
            var currentCache = this.GetCache();
            AdaxesServiceInfo serviceInfo;
            try
            {
                // With IgnoreAvailableCache set, even a success probed under a second ago is
                // probed again before the remembered nearest service is reused. throwException is
                // always true here, so when no service is found the caller gets
                // SelectNearestServiceException rather than null.
                serviceInfo = currentCache.GetNearestAvailableService(
                    (options & GetNearestServiceOptions.IgnoreAvailableCache) != 0,
                    true);
            }
            catch (SelectNearestServiceException)
            {
                // A failed selection queues a background refresh, which may reload the list or
                // reprobe failed services; the same exception then goes to the caller.
                this.EnqueueCacheValidityCheck();

                throw;
            }

            return serviceInfo.GetService();
        }

        /// <inheritdoc cref="IAdaxesServiceProvider.GetNextAvailableService"/>
        public IAdaxesService GetNextAvailableService()
        {
            var currentCache = this.GetCache();
            AdaxesServiceInfo serviceInfo;
            try
            {
                // Unlike GetNearestAvailableService, this advances the round-robin position and
                // doesn't store the result as the nearest service.
                serviceInfo = currentCache.GetNextAvailableService(true);
            }
            catch (SelectNearestServiceException)
            {
                // this call will schedule cache update because all services might become available but there is no way to check availability
                this.EnqueueCacheValidityCheck();

                throw;
            }

            return serviceInfo.GetService();
        }

        /// <inheritdoc cref="IAdaxesServiceProvider.HasAvailableService"/>
        public Boolean HasAvailableService()
        {
            // Probes services in rank order, re-checking stored successes and answering stored
            // failures without a call. It stops at the first available service and returns false
            // for an empty list.
            return this.GetCache().HasAvailableService();
        }

        /// <inheritdoc cref="IAdaxesServiceProvider.GetService"/>
        public IAdaxesService GetService(Guid serviceId)
        {
            AdaxesServiceInfo serviceInfo;
            var currentCache = this.GetCache();
            // An unknown id, including one dropped by a later reload, gives null rather than an
            // exception.
            if (!currentCache.ServicesMap.TryGetValue(serviceId, out serviceInfo))
            {
                return null;
            }

            return serviceInfo.GetService();
        }

        /// <inheritdoc cref="IAdaxesServiceProvider.EnqueueCacheValidityCheck"/>
        public void EnqueueCacheValidityCheck()
        {
            this.asyncJobRunner.Run(this.RunUpdateCache);
        }

        /// <inheritdoc cref="IAdaxesServiceProvider.GetAllServices"/>
        public IList<IAdaxesService> GetAllServices()
        {
            var currentCache = this.GetCache();
            // Sized from the map, so services that share an id appear once. The order follows
            // dictionary enumeration, not the ranking.
            var allServices = new IAdaxesService[currentCache.ServicesMap.Count];
            var i = 0;
            foreach (var serviceAndInfo in currentCache.ServicesMap)
            {
                allServices[i] = serviceAndInfo.Value.GetService();
                i++;
            }
            return allServices;
        }

        /// <inheritdoc cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            // Only the timer is released; the cache and its services are left as they are.
            this.updateCacheTimer.Dispose();
        }

        /// <summary>
        /// Builds the cache on first use. LoadCache runs inside the lock, so concurrent first
        /// callers wait for one load; if it throws, cache stays null and the next call tries again.
        /// </summary>
        private AdaxesServiceProviderCache GetCache()
        {
            lock (this.cacheSyncRoot)
            {
                if (this.cache == null)
                {
                    this.cache = this.LoadCache();
                }

                return this.cache;
            }
        }

        /// <summary>
        /// Builds a fresh cache without touching the current one. Lower quality means preferred. A
        /// service that fails the version check gets 100, with that failure stored. Otherwise the
        /// first service whose DNS host name matches this computer, compared case-insensitively,
        /// gets 1; services in this computer's site get 2; the rest get 3. A second service on this
        /// host falls through to the site test.
        /// </summary>
        private AdaxesServiceProviderCache LoadCache()
        {
            string loadDomain;
            // A configured lookup domain overrides this computer's domain; null or empty means the
            // local domain is used.
            if (String.IsNullOrEmpty(this.appSettings.LookupServiceDomainName))
            {
                loadDomain = this.currentComputerDomain;
            }
            else
            {
                loadDomain = this.appSettings.LookupServiceDomainName;
            }
            AdaxesServiceInfo localService = null;
            var nearbyServices = new List<AdaxesServiceInfo>();
            var distantServices = new List<AdaxesServiceInfo>();
            var outdatedServices = new List<AdaxesServiceInfo>();

            var minRequiredServiceVersion = GetMinRequiredServiceVersion();

            var serviceInstanceList = this.GetRegisteredServices(loadDomain);
            foreach (var service in serviceInstanceList)
            {
                try
                {
                    service.EnsureVersion(minRequiredServiceVersion);
                }
                catch (ServiceUnavailableException e)
                {
                    // Kept in the list with the failure already stored. IsAvailable therefore
                    // reports them down without probing, and their reason takes part in the error
                    // message when selection fails.
                    outdatedServices.Add(new AdaxesServiceInfo(service, 100, e));
                    continue;
                }

                if (localService == null && StringComparer.OrdinalIgnoreCase.Equals(this.currentComputerHost, service.DnsHostName))
                {
                    localService = new AdaxesServiceInfo(service, 1);
                }
                else if (StringComparer.OrdinalIgnoreCase.Equals(this.currentComputerSite, service.SiteName))
                {
                    nearbyServices.Add(new AdaxesServiceInfo(service, 2));
                }
                else
                {
                    distantServices.Add(new AdaxesServiceInfo(service, 3));
                }
            }

            return new AdaxesServiceProviderCache(localService, nearbyServices, distantServices, outdatedServices);
        }

        private List<IAdaxesService> GetRegisteredServices(String domain)
        {
            // EnsureAllFromSameConfigurationSet is applied to the lookup result first. Services
            // whose Id is Guid.Empty are then skipped, so they never enter the cache or its id
            // map.
            var serviceCollection = this.serviceLookup.GetRegisteredServices(domain)
                .EnsureAllFromSameConfigurationSet();

            var result = new List<IAdaxesService>(serviceCollection.Count);
            foreach (var service in serviceCollection)
            {
                if (service.Id == Guid.Empty)
                {
                    continue;
                }
                result.Add(service);
            }

            return result;
        }

        private static Version GetMinRequiredServiceVersion()
        {
            var frontendVersion = Assembly.GetExecutingAssembly().GetName().Version;
            int minBackendMinorVersion = Math.Max(frontendVersion.Minor - 2, 0);
            var minVersion = new Version(frontendVersion.Major, minBackendMinorVersion, 0, 0);
            return minVersion;
        }

        /// <summary>
        /// Reloads the registration list and swaps it in when the set of ids changed. Returns true
        /// when nothing was loaded yet or nothing changed, and false after a swap, which makes
        /// RunUpdateCache stop there. The load runs outside the lock, so GetCache callers aren't
        /// blocked by the lookup.
        /// </summary>
        private Boolean EnsureCacheIsUpToDate()
        {
            AdaxesServiceProviderCache cachedCache;
            lock (this.cacheSyncRoot)
            {
                cachedCache = this.cache;
            }

            if (cachedCache == null)
            {
                return true;
            }

            var actualCache = this.LoadCache();
            if (!AreDifferent(cachedCache, actualCache))
            {
                return true;
            }

            lock (this.cacheSyncRoot)
            {
                this.cache = actualCache;
            }

            return false;
        }

        /// <summary>
        /// Compares only ids: the caches count as equal when the counts match and every id of x is
        /// in y. A service that changed site, host or version under the same id keeps its old rank
        /// until the id set changes.
        /// </summary>
        private static Boolean AreDifferent(AdaxesServiceProviderCache x, AdaxesServiceProviderCache y)
        {
            if (x.ServicesMap.Count != y.ServicesMap.Count)
            {
                return true;
            }

            foreach (var z in x.ServicesMap)
            {
                if (!y.ServicesMap.ContainsKey(z.Key))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Refresh pass: reload if the id set changed; otherwise reprobe services whose last result
        /// is a failure or a stale success, and tell the cache about any that came back. Any
        /// exception is logged under 10014 instead of reaching the timer or job runner.
        /// </summary>
        private void RunUpdateCache()
        {
            try
            {
                lock (this.cacheSyncRoot)
                {
                    // Another run holds the flag, so this one returns without work.
                    if (this.isCacheUpdating)
                    {
                        return;
                    }
                    this.isCacheUpdating = true;
                }

                // After a swap this run ends, and the new cache is reprobed on a later run.
                if (!this.EnsureCacheIsUpToDate())
                {
                    return;
                }

                AdaxesServiceProviderCache currentCache;
                lock (this.cacheSyncRoot)
                {
                    currentCache = this.cache;
                }

                // Nothing is loaded yet, so there is nothing to reprobe; the first GetCache will
                // load.
                if (currentCache == null)
                {
                    return;
                }

                var servicesToRecover = currentCache.GetServicesToRecover();
                if (servicesToRecover.Count > 0)
                {
                    // Get services that recovered in blocking mode
                    var recoveredServices = new List<AdaxesServiceInfo>(servicesToRecover.Count);
                    foreach (var service in servicesToRecover)
                    {
                        Exception availabilityException;
                        // CheckAvailability bypasses a stored failure unless that failure is a
                        // version mismatch, so services that failed earlier get a real retry here.
                        if (service.CheckAvailability(out availabilityException))
                        {
                            recoveredServices.Add(service);
                        }
                    }

                    if (recoveredServices.Count > 0)
                    {
                        // The cache acts on recoveries only: it drops its remembered nearest
                        // service if one of these ranks better.
                        currentCache.NotifyRecovered(recoveredServices);
                    }
                }
            }
            catch (Exception e)
            {
                this.logger.Error(10014, e);
            }
            finally
            {
                // Cleared on every exit from the try block, including the early returns and a
                // logged exception.
                lock (this.cacheSyncRoot)
                {
                    this.isCacheUpdating = false;
                }
            }
        }

        /// <summary>
        /// Selection state for one load: the ranked list with its round-robin index, an id map, and
        /// the remembered nearest service. Each reload builds a new instance, so the index and the
        /// nearest service start over.
        /// </summary>
        private sealed class AdaxesServiceProviderCache
        {
            /// <summary>
            /// Ordered as local, shuffled same-site, shuffled distant, then outdated; after
            /// construction it is only read.
            /// </summary>
            private readonly List<AdaxesServiceInfo> services;
            /// <summary>
            /// Next round-robin position. It is changed only while services is locked and wraps to
            /// 0 past the end.
            /// </summary>
            private Int32 servicesIndex;
            private readonly Dictionary<Guid, AdaxesServiceInfo> servicesMap;

            /// <summary>
            /// Last service handed out as nearest. It is reused while still available and cleared
            /// by NotifyRecovered.
            /// </summary>
            private AdaxesServiceInfo nearestService;
            private readonly object nearestServiceSyncRoot = new object();

            public AdaxesServiceProviderCache(AdaxesServiceInfo localService,
                                              List<AdaxesServiceInfo> nearbyServices,
                                              List<AdaxesServiceInfo> distantServices,
                                              List<AdaxesServiceInfo> legacyServices)
            {
                var totalServiceCount = (localService != null ? 1 : 0) + nearbyServices.Count + distantServices.Count + legacyServices.Count;
                this.services = new List<AdaxesServiceInfo>(totalServiceCount);
                this.servicesMap = new Dictionary<Guid, AdaxesServiceInfo>(totalServiceCount);

                if (localService != null)
                {
                    this.services.Add(localService);
                }
                // Seeded from the current millisecond, 0 to 999, so there are at most a thousand
                // seeds. The shuffles spread load across services of equal rank.
                var rnd = new Random(DateTime.Now.Millisecond);

                // randomize nearby services
                if (nearbyServices.Count > 1)
                {
                    RandomizeItems(nearbyServices, rnd);
                }

                foreach (var service in nearbyServices)
                {
                    this.services.Add(service);
                }

                // randomize distant services
                if (distantServices.Count > 1)
                {
                    RandomizeItems(distantServices, rnd);
                }

                foreach (var service in distantServices)
                {
                    this.services.Add(service);
                }

                // don't need to randomize legacy services
                // because they won't be used until all other services are unavailable
                foreach (var service in legacyServices)
                {
                    this.services.Add(service);
                }

                // For a repeated id the map keeps the first entry, which is the best-ranked one
                // given the list order.
                foreach (var service in this.services)
                {
                    this.AddServiceToMap(service);
                }
            }

            /// <summary>
            /// In-place Fisher–Yates shuffle: from the end, each i swaps with a random j in 0..i.
            /// With 3 items, i=2 picks j from 0..2 and i=1 picks j from 0..1; the last step, i=0,
            /// swaps an item with itself.
            /// </summary>
            private static void RandomizeItems<T>(List<T> items, Random rnd)
            {
                for (var i = items.Count - 1; i >= 0; i--)
                {
                    var j = rnd.Next(i + 1);
                    var temp = items[i];
                    items[i] = items[j];
                    items[j] = temp;
                }
            }

            private void AddServiceToMap(AdaxesServiceInfo serviceInfo)
            {
                if (this.servicesMap.ContainsKey(serviceInfo.ServiceId))
                {
                    return;
                }

                this.servicesMap.Add(serviceInfo.ServiceId, serviceInfo);
            }

            public Dictionary<Guid, AdaxesServiceInfo> ServicesMap => this.servicesMap;

            /// <summary>
            /// A remembered service is reused while IsAvailable confirms it; a success under a
            /// second old counts unless ignoreAvailableCache. Otherwise GetNextAvailableService
            /// picks one, and the result is remembered. That result is null only when nothing is
            /// available and throwException is false.
            /// </summary>
            public AdaxesServiceInfo GetNearestAvailableService(Boolean ignoreAvailableCache, Boolean throwException)
            {
                lock (this.nearestServiceSyncRoot)
                {
                    Exception availabilityException;
                    if (this.nearestService != null &&
                        this.nearestService.IsAvailable(ignoreAvailableCache, out availabilityException))
                    {
                        return this.nearestService;
                    }

                    this.nearestService = this.GetNextAvailableService(throwException);
                    return this.nearestService;
                }
            }

            /// <summary>
            /// Walks the list round-robin from servicesIndex for at most one full lap, returning
            /// the first service a fresh probe confirms. When the walk crosses into a worse rank,
            /// it first retries every service before that point, so a recovered better service wins
            /// again. With throwException, failures are collected per id to build the error after
            /// the lap.
            /// </summary>
            public AdaxesServiceInfo GetNextAvailableService(Boolean throwException)
            {
                Dictionary<Guid, Exception> unavailableServices = null;

                lock (this.services)
                {
                    for (var counter = 0; counter < this.services.Count; counter++)
                    {
                        var serviceInfo = this.services[this.servicesIndex];

                        // Example with [local(1), site A(2), site B(2), distant(3)] and index 1:
                        // local and site A differ in quality, so local is tried first. If local is
                        // up, index stays 1 and the next call tries local again.
                        if (this.servicesIndex != 0 && this.services[this.servicesIndex - 1].Quality != serviceInfo.Quality)
                        {
                            // ignoring cache here can lead to un-ending spamming of failed availability calls
                            // in case newly added service is down
                            for (var i = 0; i < this.servicesIndex; i++)
                            {
                                Exception ignored;
                                if (this.services[i].IsAvailable(true, out ignored))
                                {
                                    this.servicesIndex = i + 1;
                                    return this.services[i];
                                }
                            }
                        }

                        // Advanced before probing, so the next call starts after this candidate
                        // even when it is returned.
                        this.servicesIndex++;
                        if (this.servicesIndex >= this.services.Count)
                        {
                            this.servicesIndex = 0;
                        }

                        Exception availabilityException;
                        if (serviceInfo.IsAvailable(true, out availabilityException))
                        {
                            return serviceInfo;
                        }

                        // Without throwException failures aren't collected, and the loop moves on
                        // to the next service.
                        if (! throwException || availabilityException == null)
                        {
                            continue;
                        }

                        if (unavailableServices == null)
                        {
                            unavailableServices = new Dictionary<Guid, Exception>(this.services.Count);
                        }

                        // Only the first failure per id is kept.
                        if (!unavailableServices.ContainsKey(serviceInfo.ServiceId))
                        {
                            unavailableServices.Add(serviceInfo.ServiceId, availabilityException);
                        }
                    } // for (var counter = 0; counter < this.services.Count; counter++)
                } // lock (this.services)

                if (!throwException)
                {
                    return null;
                }

                // No recorded failures, for instance with an empty service list, gives an
                // exception with no message details.
                if (unavailableServices == null)
                {
                    throw new SelectNearestServiceException();
                }

                /* Count various unavailable service states */
                var allServicesCompatibleButUnavailable = true;
                var allServicesVersionIncompatible = true;
                var allServicesUnavailableForSameReason = true;
                String reason = null;

                for (var counter = 0; counter < this.services.Count; counter++)
                {
                    var serviceInfo = this.services[counter];
                    Exception unavailableReason;
                    if (!unavailableServices.TryGetValue(serviceInfo.ServiceId, out unavailableReason))
                        continue;

                    if (allServicesCompatibleButUnavailable)
                    {
                        var unavailableException = unavailableReason as ServiceUnavailableException;
                        if (unavailableException == null || unavailableException.IsVersionIncompatibleException)
                            allServicesCompatibleButUnavailable = false;
                    }

                    if (allServicesVersionIncompatible)
                    {
                        var unavailableException = unavailableReason as ServiceUnavailableException;
                        if (unavailableException == null || !unavailableException.IsVersionIncompatibleException)
                            allServicesVersionIncompatible = false;
                    }

                    if (allServicesUnavailableForSameReason)
                    {
                        if (reason == null)
                        {
                            reason = unavailableReason.Message;
                            // The first failure sets the reference message and skips the
                            // early-exit check.
                            continue;
                        }

                        if (reason != unavailableReason.Message)
                        {
                            allServicesUnavailableForSameReason = false;
                            reason = null;
                        }
                    }

                    if (!allServicesCompatibleButUnavailable && !allServicesUnavailableForSameReason)
                        break;
                }

                // When every failure was an ordinary, version-compatible outage, a plain exception
                // is thrown, the same as when nothing was recorded.
                if (allServicesCompatibleButUnavailable)
                {
                    throw new SelectNearestServiceException();
                }

                // A single shared reason is reported as the message, and is marked as a version
                // incompatibility only when all failures were version mismatches.
                if (!String.IsNullOrEmpty(reason))
                {
                    String messageText = reason;
                    var failureReasonCategory = allServicesVersionIncompatible ? SelectServiceFailureReason.VersionIncompatible : (SelectServiceFailureReason?)null;
                    throw new SelectNearestServiceException(messageText, null, failureReasonCategory);
                }

                /* No specific reasons. Set detailed message with available information */
                var builder = new StringBuilder();
                // The messages differ, so the text gets one line per failed service in rank order:
                // the host name in brackets, two spaces, then the message. It is passed as the
                // second argument, with the first left null.
                foreach (var serviceInfo in this.services)
                {
                    Exception serviceUnavailableReason;
                    if (!unavailableServices.TryGetValue(serviceInfo.ServiceId, out serviceUnavailableReason))
                        continue;

                    if (builder.Length > 0)
                    {
                        builder.AppendLine();
                    }

                    builder.AppendFormat(System.Globalization.CultureInfo.CurrentCulture, "[{0}]  {1}", serviceInfo.ServiceDnsHostName, serviceUnavailableReason.Message);
                }

                String messages = builder.ToString();
                var failureReason = allServicesVersionIncompatible ? SelectServiceFailureReason.VersionIncompatible : (SelectServiceFailureReason?)null;
                throw new SelectNearestServiceException(null, messages, failureReason);
            } // public AdaxesServiceInfo GetNextAvailableService(Boolean throwException)

            /// <summary>
            /// Unlike GetNextAvailableService, this doesn't lock services or move servicesIndex;
            /// results are stored only through each service's IsAvailable.
            /// </summary>
            public Boolean HasAvailableService()
            {
                for (var counter = 0; counter < this.services.Count; counter++)
                {
                    Exception availabilityException;
                    if (services[counter].IsAvailable(ignoreAvailableCache: true, exception: out availabilityException))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Lower quality is better. If any recovered service ranks strictly above the
            /// remembered nearest one, the remembered one is dropped and the next
            /// GetNearestAvailableService selects again. With nothing remembered, selection already
            /// starts fresh, so nothing is done.
            /// </summary>
            public void NotifyRecovered(List<AdaxesServiceInfo> recoveredServices)
            {
                lock (this.nearestServiceSyncRoot)
                {
                    if (this.nearestService == null)
                    {
                        return;
                    }

                    foreach (var service in recoveredServices)
                    {
                        if (service.Quality >= this.nearestService.Quality)
                        {
                            continue;
                        }

                        this.nearestService = null;
                        break;
                    }
                }
            }

            /// <returns>Services to check availability to recover.</returns>
            public List<AdaxesServiceInfo> GetServicesToRecover()
            {
                // Walks the list in rank order and stops at the first service never probed, so
                // only the leading run of checked services counts. A service is returned when
                // IsAvailable without ignoring the cache says no: either a stored failure, or a
                // success over a second old that fails a new probe.
                var result = new List<AdaxesServiceInfo>(this.services.Count);

                foreach (var service in this.services)
                {
                    if (!service.HasAvailabilityBeenChecked())
                        break;

                    Exception availabilityException;
                    if (service.IsAvailable(false, out availabilityException))
                    {
                        continue;
                    }

                    result.Add(service);
                }

                return result;
            }
        }

        /// <summary>
        /// Pairs a service with its rank and its last probe result. The same instance sits in the
        /// cache list and the map, and it locks on itself around that result.
        /// </summary>
        private sealed class AdaxesServiceInfo
        {
            private readonly IAdaxesService adaxesService;
            /// <summary>
            /// 1 for this host, 2 for the same site, 3 for other sites, 100 for a failed version
            /// check; lower is preferred.
            /// </summary>
            private readonly Byte quality;
            private AvailabilityResult? lastAvailabilityResult;

            public AdaxesServiceInfo(IAdaxesService adaxesService, Byte quality)
            {
                this.adaxesService = adaxesService;
                this.quality = quality;
            }

            /// <summary>
            /// Used for version-check failures. The failure is stored as if probed, so
            /// HasAvailabilityBeenChecked is true from the start.
            /// </summary>
            public AdaxesServiceInfo(IAdaxesService adaxesService, Byte quality, ServiceUnavailableException availabilityException)
            {
                this.adaxesService = adaxesService;
                this.quality = quality;
                this.lastAvailabilityResult = AvailabilityResult.CreateFailure(availabilityException);
            }

            public Byte Quality => this.quality;

            public Guid ServiceId => this.adaxesService.Id;

            public string ServiceDnsHostName => this.adaxesService.DnsHostName;

            public IAdaxesService GetService()
            {
                return this.adaxesService;
            }

            /// <summary>
            /// A stored failure is returned at once whatever ignoreAvailableCache says; only
            /// CheckAvailability replaces it. A success under a second old is reused unless
            /// ignoreAvailableCache; anything else, including a service never checked, gets a new
            /// probe.
            /// </summary>
            public Boolean IsAvailable(Boolean ignoreAvailableCache, out Exception exception)
            {
                lock (this)
                {
                    if (this.lastAvailabilityResult != null)
                    {
                        var lastResult = this.lastAvailabilityResult.Value;
                        if (lastResult.Exception != null)
                        {
                            exception = this.lastAvailabilityResult.Value.Exception;
                            return false;
                        }

                        if (!ignoreAvailableCache)
                        {
                            if (DateTime.Now.Subtract(lastResult.CheckTime) < availableCacheDuration)
                            {
                                exception = null;
                                return true;
                            }
                        }
                    }
                }

                // The lock is released before probing, so a slow EnsureAvailable doesn't block
                // other readers of this service.
                return this.CheckAvailability(out exception);
            }

            /// <summary>
            /// Probes with EnsureAvailable and stores the outcome with the current time. A stored
            /// version-incompatible failure returns false without a call, so such a service stays
            /// down until a reload.
            /// </summary>
            public Boolean CheckAvailability(out Exception exception)
            {
                lock (this)
                {
                    var unavailableException = this.lastAvailabilityResult?.Exception as ServiceUnavailableException;
                    if (unavailableException != null && unavailableException.IsVersionIncompatibleException)
                    {
                        exception = unavailableException;
                        return false;
                    }
                }

                // Both catch branches store the exception, so any exception type counts as
                // unavailable.
                exception = null;
                try
                {
                    this.adaxesService.EnsureAvailable();
                }
                catch (ServiceUnavailableException e)
                {
                    exception = e;
                }
                catch (Exception e)
                {
                    exception = e;
                }

                // Concurrent probes can overlap; whichever finishes last sets the stored result.
                lock (this)
                {
                    if (exception == null)
                    {
                        this.lastAvailabilityResult = AvailabilityResult.CreateSuccess();
                    }
                    else
                    {
                        this.lastAvailabilityResult = AvailabilityResult.CreateFailure(exception);
                    }
                }

                return exception == null;
            }

            public Boolean HasAvailabilityBeenChecked()
            {
                lock (this)
                {
                    return this.lastAvailabilityResult != null;
                }
            }
        }

        /// <summary>
        /// Outcome of one probe. A null Exception means success; CheckTime is local DateTime.Now
        /// and sets the one-second reuse window.
        /// </summary>
        private readonly struct AvailabilityResult
        {
            public Exception Exception { get; }

            public DateTime CheckTime { get; }

            private AvailabilityResult(Exception exception, DateTime checkTime)
            {
                this.Exception = exception;
                this.CheckTime = checkTime;
            }

            public static AvailabilityResult CreateSuccess()
            {
                return new AvailabilityResult(null, DateTime.Now);
            }

            public static AvailabilityResult CreateFailure(Exception exception)
            {
                return new AvailabilityResult(exception, DateTime.Now);
            }
        }
    } // public sealed class AdaxesServiceProvider : IAdaxesServiceProvider
} // namespace Daldalio.Adaxes.Web.Common
