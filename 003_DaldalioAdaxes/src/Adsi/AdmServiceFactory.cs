/*
 * Finds service instances for callers from a credential plus a target server, a service host name
 * or a domain. Two lookup strategies share one static domain-to-services cache. One pins its
 * result to a named service host; the other picks the best service for a target server's domain or
 * backend and caches it per target server. Services are found by searching the directory for
 * service connection points that carry a fixed keyword. Server names resolve through a shared
 * identifier cache, which drops entries when a server reports unavailable or down. One-shot timers
 * refresh or re-check cached entries and drop the ones that fail.
 */
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Adsi
{
    internal static class AdmServiceFactory
    {
        /// <summary>
        /// Every connection point search in this class filters on this single keyword, both the
        /// domain-wide search and the search under this computer's object.
        /// </summary>
        private const string ServiceConnectionPointKeyword = "1.3.6.1.4.1.15741.2.3.1";
        /// <summary>
        /// Bit tested against the caller's authOptions mask. When it is set, a lookup by a local
        /// computer account fails with the anonymous-specific message instead of the local-system
        /// one.
        /// </summary>
        private const int AuthAnonymousFlag = 16;
        /// <summary>
        /// Serializes every read and write of configurationSetId, both through the public property
        /// and through SetConfigurationSetIdInternal.
        /// </summary>
        private static readonly object configurationSetIdSyncRoot = new object();
        /// <summary>
        /// Shared by all strategies and caches, with case-insensitive keys. It maps a server or
        /// domain name to an identifier whose port was already selected, so port selection runs
        /// once per name. Callers remove a name when a request reports server unavailable or down,
        /// so the next resolve selects a port again.
        /// </summary>
        private static readonly DirectoryIdentifierCache resolvedIdentifierCache = new DirectoryIdentifierCache();
        /// <summary>
        /// Null means the id was never set, and EvaluateServiceConfigurationSetId then returns
        /// Guid.Empty without any discovery. A stored Guid.Empty instead makes it discover the id
        /// from the local machine and record it.
        /// </summary>
        private static Guid? configurationSetId;
        /// <summary>
        /// This computer's DNS names, sorted with the ordinal case-insensitive comparer because
        /// BinarySearch below needs that order. The array is built lazily and published once.
        /// </summary>
        private static string[] currentComputerDnsNames;
        /// <summary>
        /// Raised only by the public setter, after a value is stored. Each DomainServicesCache
        /// subscribes and clears its entries.
        /// </summary>
        private static event EventHandler ChangeConfigurationSetId;
        /// <summary>
        /// The getter throws InvalidOperationException while nothing has been stored.
        /// EvaluateServiceConfigurationSetId relies on that exception to detect the unset state.
        /// </summary>
        public static Guid ConfigurationSetId
        {
            get
            {
                lock (configurationSetIdSyncRoot)
                {
                    if (!configurationSetId.HasValue)
                        throw new InvalidOperationException();

                    return configurationSetId.Value;
                }
            }
            set
            {
                lock (configurationSetIdSyncRoot)
                {
                    // The public setter accepts a value only once. A second assignment throws,
                    // even with the same Guid.
                    if (configurationSetId.HasValue)
                        throw new InvalidOperationException(Resources.Strings.ErrorDefaultConfigurationSetCannotBeChanged);

                    configurationSetId = value;
                }
                // Raised after the lock is released, so subscribers such as DomainServicesCache
                // take their own locks without configurationSetIdSyncRoot held.
                OnChangeConfigurationSetId(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each call builds a new strategy object. Its caches are static, so a service found for a
        /// host is reused by later calls with the same host, whatever credential they pass.
        /// </summary>
        public static IAdaxesService GetService(string serviceHost, string targetServer,
            System.Net.NetworkCredential credential, int authOptions)
        {
            var strategy = new ServiceHostAwareStrategy(credential, authOptions, serviceHost);
            return strategy.FindService(targetServer);
        }

        /// <summary>
        /// A null or empty targetServer falls back to the credential's domain, or else this
        /// computer's domain, inside the strategy.
        /// </summary>
        public static IAdaxesService GetService(string targetServer,
            System.Net.NetworkCredential credential, int authOptions)
        {
            var strategy = new ConfigurationSetBasedStrategy(credential, authOptions);
            return strategy.FindService(targetServer);
        }

        /// <summary>
        /// Returns the whole service collection that manages the domain, rather than one selected
        /// service. The credential is validated before the lookup.
        /// </summary>
        public static AdmServices GetServicesManageDomain(string domainName,
            System.Net.NetworkCredential credential, int authOptions)
        {
            var strategy = new ConfigurationSetBasedStrategy(credential, authOptions);
            return strategy.FindServicesManageDomain(domainName);
        }

        /// <summary>
        /// Tries sources in order and returns the first that works. First comes the stored id
        /// (unset gives Guid.Empty; non-empty is returned). Next is a service on this computer,
        /// then a connection point under this computer's object. Last is any listed service whose
        /// host name is one of this computer's DNS names. The two local sources record their id; a
        /// matched service's id is returned without being stored.
        /// </summary>
        private static Guid EvaluateServiceConfigurationSetId(ICollection<IAdaxesService> services,
            System.Net.NetworkCredential credential)
        {
            Guid result;
            try
            {
                result = ConfigurationSetId;
            }
            catch (InvalidOperationException)
            {
                // Unset means no configuration set is fixed, so Guid.Empty goes back to
                // AdmServices without any local probing.
                return Guid.Empty;
            }
            if (!result.Equals(Guid.Empty))
                return result;

            string currentComputerName = AdaxesEnvironment.CurrentComputerDnsFullyQualifiedName;
            try
            {
                // Tries a service running on this computer by its fully qualified name. A COM
                // failure here just moves on to the connection point search.
                IAdaxesService localService = AdmService.CreateInstanceFromHostname(currentComputerName);
                result = localService.ConfigurationSetGuid;
                SetConfigurationSetIdInternal(result);
                return result;
            }
            catch (System.Runtime.InteropServices.COMException) { }

            string computerDomain = null;
            try
            {
                // Null asks for the local computer's domain. The result is kept outside the using
                // block so the catch below can evict it from the identifier cache.
                computerDomain = Interop.SafeNativeMethods.GetComputerDomainName(null);
                using (var manager = new ServiceLocation.ServiceConnectionPointManager(ResolveAndAddToCache(computerDomain),
                    credential, System.DirectoryServices.Protocols.LocatorFlags.None))
                {
                    // The search is scoped to this computer's own distinguished name, so only
                    // points registered beneath it match. The first match supplies the id.
                    string computerDn = Interop.SafeNativeMethods.GetComputerName(Interop.ExtendedNameFormat.FullyQualifiedDN);
                    string[] keywords = new[] { ServiceConnectionPointKeyword };
                    IList<ServiceLocation.ServiceConnectionPoint> points = manager.Find(computerDn, keywords);
                    if (points.Count > 0)
                    {
                        IAdaxesService scpService = new AdmService(points[0]);
                        result = scpService.ConfigurationSetGuid;
                        SetConfigurationSetIdInternal(result);
                        return result;
                    }
                }
            }
            catch (System.Runtime.InteropServices.ExternalException) { }
            catch (ServiceLocation.ServiceConnectionPointException ex)
            {
                // Only directory errors that map to server unavailable or down evict the cached
                // identifier. Any other connection point failure simply falls through to DNS
                // matching.
                var directoryException = ex.InnerException as System.DirectoryServices.Protocols.DirectoryException;
                if (directoryException != null && IsServerUnavailable(directoryException))
                    resolvedIdentifierCache.Remove(computerDomain);
            }

            // Read once into a local, so the rest of the method works on one array even if another
            // thread publishes concurrently.
            string[] dnsNames = currentComputerDnsNames;
            if (dnsNames == null)
            {
                // Failures of Dns.GetHostEntry are not caught here and propagate to whoever is
                // fetching services.
                System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(currentComputerName);
                // Aliases plus the canonical host name, e.g. two aliases give an array of three
                // names.
                List<string> names = new List<string>(hostEntry.Aliases.Length + 1);
                names.AddRange(hostEntry.Aliases);
                names.Add(hostEntry.HostName);
                dnsNames = names.ToArray();
                Array.Sort(dnsNames, StringComparer.OrdinalIgnoreCase);
                // Publishes only if nothing is there yet. A thread that loses the race keeps using
                // its own array, built from the same lookup.
                System.Threading.Interlocked.CompareExchange(ref currentComputerDnsNames, dnsNames, null);
            }

            // The first service in collection order whose DNS host name is one of this computer's
            // names decides the result.
            foreach (IAdaxesService service in services)
            {
                if (Array.BinarySearch(dnsNames, service.DnsHostName, StringComparer.OrdinalIgnoreCase) >= 0)
                    return service.ConfigurationSetGuid;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Stores the value under the lock; it skips the write only when the stored id is non-empty
        /// and equal. Unlike the public setter it accepts repeated values and raises no change
        /// event, so caches keep their entries.
        /// </summary>
        private static void SetConfigurationSetIdInternal(Guid value)
        {
            lock (configurationSetIdSyncRoot)
            {
                if (configurationSetId.HasValue && !configurationSetId.Value.Equals(Guid.Empty) &&
                    configurationSetId.Value.Equals(value))
                {
                    return;
                }
                configurationSetId = value;
            }
        }

        /// <summary>
        /// Queries the domain name first and returns the result if it holds any service. Otherwise
        /// it retries the same name with port 3268 appended. Exceptions from the first query
        /// propagate. A connection point failure on the retry returns the empty first result.
        /// </summary>
        private static AdmServices FetchServices(string domainName, System.Net.NetworkCredential credential)
        {
            AdmServices services = FetchServices(domainName, domainName, credential);
            if (services.Count > 0)
                return services;

            try
            {
                return FetchServices(domainName, domainName + ":3268", credential);
            }
            catch (ServiceLocation.ServiceConnectionPointException)
            {
                return services;
            }
        }

        /// <summary>
        /// Finds every connection point carrying the keyword through the given server and builds
        /// one service per distinct DNS host name. It then attaches the configuration set id worked
        /// out for that set of services.
        /// </summary>
        private static AdmServices FetchServices(string domainName, string server, System.Net.NetworkCredential credential)
        {
            IList<ServiceLocation.ServiceConnectionPoint> points = null;
            // Resolved before the try, so failures in name resolution or port selection are not
            // handled by the eviction logic below.
            Directory.ServerInfo.NtdsDirectoryIdentifier identifier = ResolveAndAddToCache(server);
            try
            {
                using (var manager = new ServiceLocation.ServiceConnectionPointManager(identifier, credential,
                    System.DirectoryServices.Protocols.LocatorFlags.None))
                {
                    string[] keywords = new[] { ServiceConnectionPointKeyword };
                    points = manager.Find(keywords);
                }
            }
            catch (ServiceLocation.ServiceConnectionPointException ex)
            {
                var directoryException = ex.InnerException as System.DirectoryServices.Protocols.DirectoryException;
                if (directoryException != null && IsServerUnavailable(directoryException))
                    resolvedIdentifierCache.Remove(server);
                // Rethrown unchanged after any eviction, so callers such as the refresh timer or
                // GetServicesManageDomainImpl can choose their fallback.
                throw;
            }

            var servicesByHost = new Dictionary<string, IAdaxesService>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < points.Count; i++)
            {
                try
                {
                    IAdaxesService service = new AdmService(points[i]);
                    // The first point seen for a host wins. The dictionary ignores case, so two
                    // points whose host names differ only in case give one entry.
                    if (!servicesByHost.ContainsKey(service.DnsHostName))
                        servicesByHost.Add(service.DnsHostName, service);
                }
                catch (ArgumentException ex)
                {
                    // A point that fails to turn into a service is logged and skipped, so one bad
                    // registration does not abort the whole fetch.
                    Logger.Log(99, new Adaxes.Utils.SystemLog.LogMessageOptions { Exception = ex }, sender: null);
                }
            }

            // Evaluated over the deduplicated services, so the DNS-name match in
            // EvaluateServiceConfigurationSetId sees each host once.
            Guid configurationSetGuid = EvaluateServiceConfigurationSetId(servicesByHost.Values, credential);
            return new AdmServices(servicesByHost.Values, domainName, configurationSetGuid);
        }

        private static void OnChangeConfigurationSetId(EventArgs args)
        {
            // Copied to a local so a handler removed between the null check and the call cannot
            // cause a null invocation.
            EventHandler handler = ChangeConfigurationSetId;
            if (handler != null)
                handler(typeof(AdmServiceFactory), args);
        }

        /// <summary>
        /// Returns the cached identifier for the name when present. Otherwise it runs port
        /// selection on a fresh identifier and stores the result. Two threads missing at once may
        /// both select; Add then keeps the later value only if it differs.
        /// </summary>
        private static Directory.ServerInfo.NtdsDirectoryIdentifier ResolveAndAddToCache(string serverName)
        {
            var identifier = new Directory.ServerInfo.NtdsDirectoryIdentifier(serverName);
            Directory.ServerInfo.NtdsDirectoryIdentifier resolved = resolvedIdentifierCache.Get(serverName);
            if (resolved != null)
                return resolved;

            resolved = Adaxes.Utils.DirectoryIdentifierPortSelector.SelectPort(identifier);
            resolvedIdentifierCache.Add(serverName, resolved);
            return resolved;
        }

        /// <summary>
        /// Turns the directory error into a COM exception through the builder and reuses the
        /// HRESULT check of the other overload.
        /// </summary>
        private static bool IsServerUnavailable(System.DirectoryServices.Protocols.DirectoryException directoryException)
        {
            return IsServerUnavailable(
                new DirectoryErrorExceptionBuilder(directoryException, "server").CreateException());
        }

        /// <summary>
        /// True for exactly two Win32 codes converted to HRESULTs, server unavailable and server
        /// down. Only these trigger evictions from the identifier cache.
        /// </summary>
        private static bool IsServerUnavailable(System.Runtime.InteropServices.COMException comException)
        {
            return comException.ErrorCode == Interop.ComHresult.FromWin32(Interop.Win32ErrorCode.ServerUnavailable) ||
                comException.ErrorCode == Interop.ComHresult.FromWin32(Interop.Win32ErrorCode.ServerDown);
        }

        /// <summary>
        /// Pairs a chosen service with the domain whose service list it came from. The refresh
        /// timer can then reselect from that domain's cached services without querying the domain
        /// again.
        /// </summary>
        private sealed class BestServiceCacheItem
        {
            private readonly IAdaxesService service;
            private readonly string targetDomain;
            public BestServiceCacheItem(IAdaxesService service, string targetDomain)
            {
                this.service = service;
                this.targetDomain = targetDomain;
            }
            public IAdaxesService Service { get { return this.service; } }
            public string TargetDomain { get { return this.targetDomain; } }
        }
        /// <summary>
        /// Maps a target server (case-insensitive) to the service last chosen for it. Every minute
        /// the timer reselects each entry from the domain cache and removes entries that can no
        /// longer be resolved.
        /// </summary>
        private sealed class BestServiceCache : IDisposable
        {
            private Dictionary<string, BestServiceCacheItem> items;
            private System.Timers.Timer timer;
            /// <summary>
            /// The timer is one-shot and rearmed in the handler's finally block, so refreshes never
            /// overlap even when one runs longer than the interval.
            /// </summary>
            private const double timerInterval = 60000; //1 min
            private DomainServicesCache domain2ServicesCache;
            private bool disposed;

            public BestServiceCache(DomainServicesCache domain2ServicesCache)
            {
                this.domain2ServicesCache = domain2ServicesCache;
                this.items = new Dictionary<string, BestServiceCacheItem>(StringComparer.OrdinalIgnoreCase);
                this.timer = new System.Timers.Timer(timerInterval);
                this.timer.Elapsed += BestServiceCacheTimer_Elapsed;
                this.timer.AutoReset = false;
                this.timer.Enabled = true;
            }

            public void Dispose() { this.Dispose(true); }

            /// <summary>
            /// Returns null for an unknown target server, which callers treat as a cache miss. Both
            /// accessors throw once the cache is disposed.
            /// </summary>
            public BestServiceCacheItem this[string targetServer]
            {
                get
                {
                    Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(this.disposed, typeof(BestServiceCache));
                    lock (this.items)
                    {
                        if (this.items.TryGetValue(targetServer, out BestServiceCacheItem found))
                            return found;
                        return null;
                    }
                }
                set
                {
                    Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(this.disposed, typeof(BestServiceCache));
                    lock (this.items)
                    {
                        this.items[targetServer] = value;
                    }
                }
            }

            /// <summary>
            /// Releases the timer and drops references only on explicit disposal. The disposed flag
            /// is set either way, so later indexer calls throw.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (!this.disposed)
                {
                    if (disposing)
                    {
                        this.timer.Dispose();
                        this.timer = null;
                        this.items = null;
                        this.domain2ServicesCache = null;
                    }
                    this.disposed = true;
                }
            }

            /// <summary>
            /// Takes a snapshot under the lock and does the directory queries outside it, so
            /// lookups are not blocked during network calls. Only keys present in the snapshot are
            /// written back. Entries added during the refresh survive untouched.
            /// </summary>
            private void BestServiceCacheTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                try
                {
                    Dictionary<string, BestServiceCacheItem> itemsCopy;
                    lock (this.items)
                    {
                        itemsCopy = new Dictionary<string, BestServiceCacheItem>(this.items, StringComparer.OrdinalIgnoreCase);
                    }

                    Dictionary<string, BestServiceCacheItem> refreshedItemsCopy =
                        new Dictionary<string, BestServiceCacheItem>(itemsCopy.Count, StringComparer.OrdinalIgnoreCase);
                    foreach (var item in itemsCopy)
                    {
                        // When the domain is no longer in the domain cache, for example after it
                        // was cleared on a configuration set change, the best-service entry is
                        // dropped too.
                        DomainServicesCacheItem cachedItem = this.domain2ServicesCache[item.Value.TargetDomain];
                        if (cachedItem == null)
                        {
                            refreshedItemsCopy[item.Key] = null;
                            continue;
                        }
                        try
                        {
                            var rootDseInfo = new Ldap.NtdsBasicInfo(ResolveAndAddToCache(item.Key));
                            IAdaxesService service;
                            // An Active Directory target can use any service of its domain. Any
                            // other target needs a service whose backend matches the server name
                            // reported by RootDSE.
                            if (rootDseInfo.IsActiveDirectory)
                                service = cachedItem.Services.SelectService();
                            else
                                service = cachedItem.Services.SelectServiceByBackend(rootDseInfo.ServerName);
                            refreshedItemsCopy[item.Key] = new BestServiceCacheItem(service, item.Value.TargetDomain);
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                            refreshedItemsCopy[item.Key] = null;
                            // A COM failure drops both the entry and its resolved identifier, so
                            // the next lookup resolves the server and selects a port again.
                            resolvedIdentifierCache.Remove(item.Key);
                        }
                    }

                    lock (this.items)
                    {
                        foreach (var refreshedItemsPair in refreshedItemsCopy)
                        {
                            // Null marks removal. Non-null replaces the entry with the reselected
                            // service.
                            if (refreshedItemsPair.Value == null)
                                this.items.Remove(refreshedItemsPair.Key);
                            else
                                this.items[refreshedItemsPair.Key] = refreshedItemsPair.Value;
                        }
                    }
                }
                finally
                {
                    // Rearmed even when the refresh throws, so periodic refresh continues.
                    this.timer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Keeps the credential that populated the entry, so the refresh timer re-fetches services
        /// with that same credential.
        /// </summary>
        private sealed class DomainServicesCacheItem
        {
            private readonly AdmServices services;
            private readonly System.Net.NetworkCredential credential;
            public DomainServicesCacheItem(AdmServices services, System.Net.NetworkCredential credential)
            {
                this.services = services;
                this.credential = credential;
            }
            public AdmServices Services { get { return this.services; } }
            public System.Net.NetworkCredential Credential { get { return this.credential; } }
        }
        /// <summary>
        /// Maps every directory id that a domain's RootDSE reports to that domain's services, so
        /// the same entry is found under each name. The timer re-fetches all entries every two
        /// minutes, and a configuration set change clears them all.
        /// </summary>
        private sealed class DomainServicesCache : IDisposable
        {
            private Dictionary<string, DomainServicesCacheItem> items;
            private System.Timers.Timer timer;
            private const double timerInterval = 120000; //2 mins
            private bool disposed;
            public DomainServicesCache()
            {
                this.items = new Dictionary<string, DomainServicesCacheItem>(StringComparer.OrdinalIgnoreCase);
                this.timer = new System.Timers.Timer(timerInterval);
                this.timer.Elapsed += DomainServicesCacheTimer_Elapsed;
                this.timer.AutoReset = false;
                this.timer.Enabled = true;
                // Subscribes to the static event so that storing a configuration set id through
                // the public setter empties this cache.
                ChangeConfigurationSetId += this.AdmServiceFactory_ChangeConfigurationSetId;
            }

            public void Dispose() { this.Dispose(true); }

            public DomainServicesCacheItem this[string domainName]
            {
                get
                {
                    Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(this.disposed, typeof(DomainServicesCache));
                    lock (this.items)
                    {
                        if (this.items.TryGetValue(domainName, out DomainServicesCacheItem found))
                            return found;
                        return null;
                    }
                }
                // Resolves the domain and reads its RootDSE before taking the lock. The value is
                // stored under each returned directory id; the passed name itself is not added
                // separately. A COM failure leaves the cache unchanged and is rethrown.
                set
                {
                    Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(this.disposed, typeof(DomainServicesCache));
                    Ldap.NtdsBasicInfo rootDseInfo;
                    try
                    {
                        rootDseInfo = new Ldap.NtdsBasicInfo(ResolveAndAddToCache(domainName));
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        if (IsServerUnavailable(ex))
                            resolvedIdentifierCache.Remove(domainName);

                        throw;
                    }

                    ICollection<string> serverNames = rootDseInfo.GetDirectoryIds();

                    lock (this.items)
                    {
                        foreach (string serverName in serverNames)
                        {
                            this.items[serverName] = value;
                        }
                    }
                }
            }

            /// <summary>
            /// Searches a snapshot of every cached domain, in dictionary order, for one whose
            /// services can select the given host. A domain that throws DirectoryComException is
            /// skipped; null means no cached domain had the host.
            /// </summary>
            public IAdaxesService GetService(string serviceHost)
            {
                Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(this.disposed, typeof(DomainServicesCache));
                IDictionary<string, DomainServicesCacheItem> itemsCopy;
                lock (this.items)
                {
                    itemsCopy = new Dictionary<string, DomainServicesCacheItem>(this.items);
                }
                foreach (var item in itemsCopy.Values)
                {
                    try
                    {
                        return item.Services.SelectService(serviceHost);
                    }
                    catch (Exceptions.DirectoryComException) { }
                }
                return null;
            }

            /// <summary>
            /// Removes only this key. Other directory ids that point to the same item stay cached
            /// until the next refresh or clear.
            /// </summary>
            public void RemoveDomainItem(string domainName)
            {
                Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(this.disposed, typeof(DomainServicesCache));
                lock (this.items)
                {
                    this.items.Remove(domainName);
                }
            }

            private void Dispose(bool disposing)
            {
                if (!this.disposed)
                {
                    if (disposing)
                    {
                        this.timer.Dispose();
                        this.timer = null;
                        this.items = null;
                    }
                    this.disposed = true;
                }
            }

            /// <summary>
            /// Re-fetches each key's services with its stored credential and re-reads its directory
            /// ids. The refreshed item is written under every id, so keys that share a domain
            /// overwrite one another with equal data. A key whose fetch fails with a connection
            /// point error is removed.
            /// </summary>
            private void DomainServicesCacheTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs args)
            {
                try
                {
                    Dictionary<string, DomainServicesCacheItem> itemsCopy;
                    lock (this.items)
                    {
                        itemsCopy = new Dictionary<string, DomainServicesCacheItem>(this.items, StringComparer.OrdinalIgnoreCase);
                    }
                    Dictionary<string, DomainServicesCacheItem> refreshedItemsCopy =
                        new Dictionary<string, DomainServicesCacheItem>(itemsCopy.Count, StringComparer.OrdinalIgnoreCase);
                    foreach (var item in itemsCopy)
                    {
                        AdmServices refreshedServices;
                        try
                        {
                            // Only connection point failures count as "domain gone". Other
                            // exceptions leave the handler, and the finally block still rearms the
                            // timer.
                            refreshedServices = FetchServices(item.Key, item.Value.Credential);
                        }
                        catch (ServiceLocation.ServiceConnectionPointException)
                        {
                            refreshedServices = null;
                        }

                        ICollection<string> serverNames = null;
                        try
                        {
                            var rootDseInfo = new Ldap.NtdsBasicInfo(ResolveAndAddToCache(item.Key));
                            serverNames = rootDseInfo.GetDirectoryIds();
                        }
                        catch (System.Runtime.InteropServices.COMException ex)
                        {
                            // When RootDSE cannot be read, only the original key is updated or
                            // removed. Its other directory ids keep their old values.
                            serverNames = new[] { item.Key };
                            if (IsServerUnavailable(ex))
                                resolvedIdentifierCache.Remove(item.Key);
                        }

                        // Null causes removal in the merge below, so a domain that no longer
                        // returns services disappears from the cache.
                        DomainServicesCacheItem cachedItem = refreshedServices == null ? null :
                            new DomainServicesCacheItem(refreshedServices, item.Value.Credential);
                        foreach (string serverName in serverNames)
                        {
                            refreshedItemsCopy[serverName] = cachedItem;
                        }
                    }
                    lock (this.items)
                    {
                        foreach (var refreshedItemsPair in refreshedItemsCopy)
                        {
                            if (refreshedItemsPair.Value == null)
                                this.items.Remove(refreshedItemsPair.Key);
                            else
                                this.items[refreshedItemsPair.Key] = refreshedItemsPair.Value;
                        }
                    }
                }
                finally
                {
                    this.timer.Enabled = true;
                }
            }

            /// <summary>
            /// Clears everything, so later lookups fetch services again under the new configuration
            /// set id.
            /// </summary>
            private void AdmServiceFactory_ChangeConfigurationSetId(object sender, EventArgs e)
            {
                lock (this.items)
                {
                    this.items.Clear();
                }
            }
        }
        /// <summary>
        /// Maps a service host name to the service found for it. Each minute every cached service
        /// is probed with EnsureAvailable, and the ones that fail with a COM error are removed.
        /// </summary>
        private sealed class Host2ServiceCache : IDisposable
        {
            private Dictionary<string, IAdaxesService> services;
            private System.Timers.Timer timer;
            private const double timerInterval = 60000; //1 min
            private bool disposed;
            public Host2ServiceCache()
            {
                this.services = new Dictionary<string, IAdaxesService>(StringComparer.OrdinalIgnoreCase);
                this.timer = new System.Timers.Timer(timerInterval);
                this.timer.Elapsed += Timer_Elapsed;
                this.timer.AutoReset = false;
                this.timer.Enabled = true;
            }

            public void Dispose() { this.Dispose(true); }

            public IAdaxesService this[string hostName]
            {
                get
                {
                    Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(this.disposed, typeof(Host2ServiceCache));
                    lock (this.services)
                    {
                        if (this.services.TryGetValue(hostName, out IAdaxesService found))
                            return found;
                        return null;
                    }
                }
                set
                {
                    Adaxes.Utils.ExceptionHelper.ThrowIfObjectDisposed(this.disposed, typeof(Host2ServiceCache));
                    lock (this.services)
                    {
                        this.services[hostName] = value;
                    }
                }
            }

            private void Dispose(bool disposing)
            {
                if (!this.disposed)
                {
                    if (disposing)
                    {
                        this.timer.Dispose();
                        this.timer = null;
                        this.services = null;
                    }
                    this.disposed = true;
                }
            }

            private void Timer_Elapsed(object source, EventArgs args)
            {
                try
                {
                    Dictionary<string, IAdaxesService> itemsCopy;
                    lock (this.services)
                    {
                        itemsCopy = new Dictionary<string, IAdaxesService>(this.services, StringComparer.OrdinalIgnoreCase);
                    }
                    // Failures are collected first and removed in one locked pass, so the lock is
                    // not held during the availability probes.
                    List<string> hostIdsToRemove = new List<string>();
                    foreach (var item in itemsCopy)
                    {
                        try
                        {
                            item.Value.EnsureAvailable();
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                            hostIdsToRemove.Add(item.Key);
                        }
                    }
                    if (hostIdsToRemove.Count > 0)
                    {
                        lock (this.services)
                        {
                            foreach (string hostId in hostIdsToRemove)
                            {
                                this.services.Remove(hostId);
                            }
                        }
                    }
                }
                finally
                {
                    this.timer.Enabled = true;
                }
            }
        }
        /// <summary>
        /// Identifiers never expire. A name leaves this cache only when a caller removes it after
        /// an unavailable or down error.
        /// </summary>
        private sealed class DirectoryIdentifierCache
        {
            private readonly Dictionary<string, Directory.ServerInfo.NtdsDirectoryIdentifier> items;
            public DirectoryIdentifierCache()
            {
                this.items = new Dictionary<string, Directory.ServerInfo.NtdsDirectoryIdentifier>(StringComparer.OrdinalIgnoreCase);
            }

            public Directory.ServerInfo.NtdsDirectoryIdentifier Get(string serverName)
            {
                lock (this.items)
                {
                    if (!this.items.TryGetValue(serverName, out Directory.ServerInfo.NtdsDirectoryIdentifier found))
                        return null;

                    return found;
                }
            }

            /// <summary>
            /// Replaces an existing entry only when the new identifier is not equal to it, so an
            /// equal identifier leaves the stored instance in place.
            /// </summary>
            public void Add(string serverName, Directory.ServerInfo.NtdsDirectoryIdentifier identifier)
            {
                lock (this.items)
                {
                    if (this.items.TryGetValue(serverName, out Directory.ServerInfo.NtdsDirectoryIdentifier found))
                    {
                        if (!found.Equals(identifier))
                            this.items[serverName] = identifier;
                    }
                    else
                    {
                        this.items.Add(serverName, identifier);
                    }
                }
            }

            public void Remove(string serverName)
            {
                lock (this.items)
                {
                    this.items.Remove(serverName);
                }
            }
        }

        /// <summary>
        /// Base for both lookup strategies. It holds the caller's credential, the parsed user name
        /// and the anonymous flag. All strategies share one static domain cache, so domains fetched
        /// by one are reused by the other.
        /// </summary>
        private abstract class FindServiceStrategy
        {
            private static readonly DomainServicesCache domain2ServicesCache = new DomainServicesCache();
            private readonly System.Net.NetworkCredential credential;
            private readonly Daldalio.Adaxes.Utils.UsernameInfo usernameInfo;
            private readonly bool bindAsAnonymous;
            protected FindServiceStrategy(System.Net.NetworkCredential credential, int authOptions)
            {
                this.credential = credential;
                this.usernameInfo = new Daldalio.Adaxes.Utils.UsernameInfo(Daldalio.Adaxes.Utils.NetworkCredentialHelper.ExtractUserName(credential));
                // Bitwise test of the flag within authOptions. Other bits are ignored.
                this.bindAsAnonymous = (authOptions & AuthAnonymousFlag) != 0;
            }
            protected System.Net.NetworkCredential Credential { get { return this.credential; } }
            protected Daldalio.Adaxes.Utils.UsernameInfo UsernameInfo { get { return this.usernameInfo; } }
            /// <summary>
            /// The domain part of the credential's user name when present, else this computer's
            /// domain.
            /// </summary>
            protected string DefaultDomain
            {
                get
                {
                    if (this.UsernameInfo.DomainName != null)
                        return this.UsernameInfo.DomainName;

                    return Interop.SafeNativeMethods.GetComputerDomainName(null);
                }
            }
            protected static DomainServicesCache Domain2ServicesCache { get { return AdmServiceFactory.FindServiceStrategy.domain2ServicesCache; } }
            public abstract IAdaxesService FindService(string targetServer);

            /// <summary>
            /// Validates the credential against the domain taken from it. If extracting the domain
            /// itself throws, domainOrServer stays null and nothing is evicted before the rethrow.
            /// </summary>
            protected void EnsureCredentialValid()
            {
                string domainOrServer = null;
                try
                {
                    domainOrServer = Adaxes.Utils.NetworkCredentialHelper.ExtractDomain(this.Credential);
                    Adaxes.Utils.NetworkCredentialHelper.EnsureCredentialValid(ResolveAndAddToCache(domainOrServer), this.Credential);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    if (IsServerUnavailable(ex) && !string.IsNullOrEmpty(domainOrServer))
                        resolvedIdentifierCache.Remove(domainOrServer);
                    throw;
                }
            }

            /// <summary>
            /// A cache hit is returned before the local-account check, so a local computer account
            /// can still use services cached by earlier lookups. On a miss that account gets a
            /// login-failure error. Any other account fetches and caches the domain's services.
            /// </summary>
            protected AdmServices GetServicesRegisteredInDomain(string domainName)
            {
                DomainServicesCacheItem cachedItem = Domain2ServicesCache[domainName];
                if (cachedItem != null)
                    return cachedItem.Services;

                if (this.UsernameInfo.IsLocalComputerAccount)
                {
                    if (this.bindAsAnonymous)
                        throw new Exceptions.DirectoryComException(Resources.AdsiStrings.ErrorObtainInfoServicesAnonymous, Interop.ComHresult.FromWin32(Interop.Win32ErrorCode.LoginFailure));
                    else
                        throw new Exceptions.DirectoryComException(Resources.AdsiStrings.ErrorLocalSystemUsersAuth, Interop.ComHresult.FromWin32(Interop.Win32ErrorCode.LoginFailure));
                }

                AdmServices services = FetchServices(domainName, this.Credential);
                // The indexer setter stores the item under the domain's directory ids, so later
                // reads by another id of the same domain also hit.
                Domain2ServicesCache[domainName] = new DomainServicesCacheItem(services, this.Credential);
                return services;
            }
        }

        /// <summary>
        /// Finds the service running on a specific host and remembers it per host in a cache that
        /// checks availability each minute.
        /// </summary>
        private sealed class ServiceHostAwareStrategy : FindServiceStrategy
        {
            private static readonly Host2ServiceCache serviceHost2ServiceCache = new Host2ServiceCache();
            private readonly string serviceHost;
            public ServiceHostAwareStrategy(System.Net.NetworkCredential credentials, int authOptions, string serviceHost)
                : base(credentials, authOptions)
            {
                this.serviceHost = serviceHost;
            }

            /// <summary>
            /// On a cache hit targetServer is ignored, and the credential is not validated again.
            /// Only a fresh lookup validates and stores its result.
            /// </summary>
            public override IAdaxesService FindService(string targetServer)
            {
                IAdaxesService service = serviceHost2ServiceCache[this.serviceHost];
                if (service != null)
                    return service;

                service = this.FindServiceImpl(targetServer);
                serviceHost2ServiceCache[this.serviceHost] = service;

                return service;
            }

            /// <summary>
            /// Search order: the host's own domain, then any cached domain, then the target
            /// server's Active Directory domain, then the user's domain. If all fail, the most
            /// specific error is thrown.
            /// </summary>
            private IAdaxesService FindServiceImpl(string targetServer)
            {
                this.EnsureCredentialValid();

                string domainName = null;
                string serviceHostDomainNotFoundMessage = null;
                try
                {
                    try
                    {
                        // A COM failure leaves domainName null, which skips the host-domain step
                        // and the error that names it.
                        domainName = Interop.SafeNativeMethods.GetComputerDomainName(this.serviceHost);
                    }
                    catch (System.Runtime.InteropServices.COMException) { }

                    if (domainName != null)
                    {
                        IAdaxesService serviceHostFound = this.FindServiceInDomain(domainName);
                        if (serviceHostFound != null)
                            return serviceHostFound;
                        else
                            serviceHostDomainNotFoundMessage = Adaxes.Utils.ExceptionHelper.FormatMessage(Resources.ServiceLocationStrings.HostDoesNotHaveServicesTemplate, this.serviceHost);
                    }
                }
                catch (ServiceLocation.ServiceConnectionPointException) { }

                //look up an existing one, even if from another domain.
                IAdaxesService serviceSameAsHostFound = Domain2ServicesCache.GetService(this.serviceHost);
                // Checks domains cached by any earlier lookup, including lookups made by the other
                // strategy.
                if (serviceSameAsHostFound != null)
                    return serviceSameAsHostFound;

                if (!string.IsNullOrEmpty(targetServer))
                {
                    Ldap.NtdsBasicInfo rootDseInfo;
                    try
                    {
                        rootDseInfo = new Ldap.NtdsBasicInfo(ResolveAndAddToCache(targetServer));
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        // Resolution errors for the target server are rethrown, after evicting the
                        // name when the server is unavailable or down.
                        if (IsServerUnavailable(ex))
                            resolvedIdentifierCache.Remove(targetServer);
                        throw;
                    }

                    // A target that is not Active Directory gives no domain to search, so this
                    // step is skipped.
                    if (rootDseInfo.IsActiveDirectory)
                    {
                        try
                        {
                            IAdaxesService serviceTargetFound = this.FindServiceInDomain(rootDseInfo.DomainName);
                            if (serviceTargetFound != null)
                                return serviceTargetFound;
                        }
                        catch (ServiceLocation.ServiceConnectionPointException) { }
                    }
                }

                try
                {
                    // Local computer accounts are skipped because GetServicesRegisteredInDomain
                    // refuses them on a cache miss.
                    if (!this.UsernameInfo.IsLocalComputerAccount && this.UsernameInfo.DomainName != null)
                    {
                        IAdaxesService serviceUsernameDomainFound = this.FindServiceInDomain(this.UsernameInfo.DomainName);
                        if (serviceUsernameDomainFound != null)
                            return serviceUsernameDomainFound;
                    }
                    // A host-domain message takes precedence; otherwise, when the host's domain
                    // was known, the error names the user and that domain.
                    if (serviceHostDomainNotFoundMessage != null)
                        throw new Exceptions.DirectoryComException(serviceHostDomainNotFoundMessage, Interop.ComHresult.FromWin32(Interop.Win32ErrorCode.ServerUnavailable));
                    if (domainName != null)
                        throw new Exceptions.DirectoryComException(Adaxes.Utils.ExceptionHelper.FormatMessage(Resources.ServiceLocationStrings.ErrorUserCanSearchServiceTemplate,
                        Adaxes.Utils.NetworkCredentialHelper.ExtractUserName(this.Credential), domainName), Interop.ComHresult.FromWin32(Interop.Win32ErrorCode.ServerUnavailable));
                }
                catch (ServiceLocation.ServiceConnectionPointException) { }

                // Reached only when no earlier step returned or threw one of the more specific
                // errors.
                throw new Exceptions.DirectoryComException(Resources.ServiceLocationStrings.ErrorObtainServiceInfo, Interop.ComHresult.FromWin32(Interop.Win32ErrorCode.ServerUnavailable));
            }

            /// <summary>
            /// Connection point errors from fetching the domain's services propagate to the
            /// caller's catch blocks. A COM error from selecting the host returns null so the
            /// search moves on.
            /// </summary>
            private IAdaxesService FindServiceInDomain(string domainName)
            {
                AdmServices domainServices = this.GetServicesRegisteredInDomain(domainName);
                try
                {
                    return domainServices.SelectService(this.serviceHost);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Picks a service for a target server: any service of its domain for an Active Directory
        /// target, or one matched by backend name otherwise. Results are cached per target server.
        /// </summary>
        private sealed class ConfigurationSetBasedStrategy : FindServiceStrategy
        {
            /// <summary>
            /// Built from the base class's shared domain cache so the timer can reselect from the
            /// same entries that lookups fill.
            /// </summary>
            private static readonly BestServiceCache bestServiceCache = new BestServiceCache(FindServiceStrategy.Domain2ServicesCache);
            private static BestServiceCache BestServiceCache { get { return ConfigurationSetBasedStrategy.bestServiceCache; } }

            public ConfigurationSetBasedStrategy(System.Net.NetworkCredential credentials, int authOptions)
                : base(credentials, authOptions) { }

            /// <summary>
            /// A cache hit returns without validating the credential, so the service chosen for a
            /// target is shared by every caller that names it.
            /// </summary>
            public override IAdaxesService FindService(string targetServer)
            {
                if (string.IsNullOrEmpty(targetServer))
                    targetServer = this.DefaultDomain;

                BestServiceCacheItem result = ConfigurationSetBasedStrategy.BestServiceCache[targetServer];
                if (result != null)
                    return result.Service;

                // The credential is validated only on a cache miss, before any directory query for
                // the target.
                this.EnsureCredentialValid();

                IAdaxesService service;
                Ldap.NtdsBasicInfo rootDseInfo;
                try
                {
                    rootDseInfo = new Ldap.NtdsBasicInfo(ResolveAndAddToCache(targetServer));
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    if (IsServerUnavailable(ex))
                        resolvedIdentifierCache.Remove(targetServer);
                    throw;
                }
                string targetDomain;
                try
                {
                    if (rootDseInfo.IsActiveDirectory)
                    {
                        targetDomain = rootDseInfo.DomainName;
                        // May fall back to the computer's or the user's domain when the target
                        // domain itself has no connection points.
                        AdmServices domainServices = this.GetServicesManageDomainImpl(targetDomain);
                        try
                        {
                            service = domainServices.SelectService();
                        }
                        catch (Exceptions.InvalidDomainException)
                        {
                            FindServiceStrategy.Domain2ServicesCache.RemoveDomainItem(targetDomain);
                            domainServices = this.GetServicesManageDomainImpl(targetDomain);
                            service = domainServices.SelectService();
                        }
                    }
                    else
                    {
                        // The backend server is matched against the services registered in the
                        // default domain. If that fails with a COM error, the lookup retries once
                        // in this computer's domain, unless the two are the same.
                        targetDomain = this.DefaultDomain;
                        try
                        {
                            service = this.GetServicesRegisteredInDomain(targetDomain).SelectServiceByBackend(rootDseInfo.ServerName);
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                            string computerDomain = Interop.SafeNativeMethods.GetComputerDomainName(null);
                            // Same domain means the retry would repeat the failed query, so the
                            // original error is rethrown.
                            if (StringComparer.OrdinalIgnoreCase.Equals(targetDomain, computerDomain))
                                throw;

                            targetDomain = computerDomain;
                            service = this.GetServicesRegisteredInDomain(targetDomain).SelectServiceByBackend(rootDseInfo.ServerName);
                        }
                    }
                }
                catch (ServiceLocation.ServiceConnectionPointException ex)
                {
                    // Connection point errors are rethrown as DirectoryComException, keeping the
                    // message and the inner exception.
                    throw new Exceptions.DirectoryComException(ex.Message, ex.InnerException);
                }

                // Stored with the domain it was selected from, so the timer can reselect from that
                // domain's cached services.
                ConfigurationSetBasedStrategy.BestServiceCache[targetServer] = new BestServiceCacheItem(service, targetDomain);
                return service;
            }

            /// <summary>
            /// Validates the credential, then returns the services that manage the domain.
            /// Connection point errors are wrapped the same way as in FindService.
            /// </summary>
            public AdmServices FindServicesManageDomain(string domainName)
            {
                this.EnsureCredentialValid();

                try
                {
                    return this.GetServicesManageDomainImpl(domainName);
                }
                catch (ServiceLocation.ServiceConnectionPointException ex)
                {
                    throw new Exceptions.DirectoryComException(ex.Message, ex.InnerException);
                }
            }

            /// <summary>
            /// Tries the domain's own services first. On a connection point failure it uses the
            /// services registered in this computer's domain, filtered to the requested domain.
            /// When that also fails, it uses the user's domain, filtered the same way.
            /// </summary>
            private AdmServices GetServicesManageDomainImpl(string domainName)
            {
                if (string.IsNullOrEmpty(domainName))
                    domainName = this.DefaultDomain;

                AdmServices result;

                try
                {
                    result = this.GetServicesRegisteredInDomain(domainName);
                }
                catch (ServiceLocation.ServiceConnectionPointException)
                {
                    string computerDomain = Interop.SafeNativeMethods.GetComputerDomainName(null);
                    try
                    {
                        // GetForDomain narrows the computer domain's services to those for the
                        // requested domain, e.g. a child domain with no connection points of its
                        // own.
                        result = this.GetServicesRegisteredInDomain(computerDomain).GetForDomain(domainName);
                    }
                    catch (Exception)
                    {
                        // With no user domain, or one equal to the computer's domain, there is
                        // nothing new to try, so the original failure is rethrown.
                        if (this.UsernameInfo.DomainName == null ||
                            StringComparer.OrdinalIgnoreCase.Equals(this.UsernameInfo.DomainName, computerDomain))
                        {
                            throw;
                        }

                        result = this.GetServicesRegisteredInDomain(this.UsernameInfo.DomainName).GetForDomain(domainName);
                    }
                }

                return result;
            }
        }
    }
}
