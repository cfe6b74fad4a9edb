/*
 * Maps domain names to display names, with one cached provider per service instance id held in a
 * static dictionary. GetDomainDisplayName finds or creates the provider, lets it refresh its
 * cache, and then looks the name up case-insensitively. On a miss or any failure it falls back to
 * the input name. A refresh is throttled by an interval (2 seconds for a local context, 15
 * otherwise) and rebuilds the map only when the managed domains' last known USN has changed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Configuration
{
    /// <summary>
    /// Provides domain display names for domain names.
    /// </summary>
    public class DomainDisplayNameProvider
    {
        private const int CacheCheckIntervalInSecondsForLocalContext = 2;

        private const int CacheCheckIntervalInSecondsForNonLocalContext = 15;

        private static readonly object staticSyncRoot = new object();

        /// <summary>
        /// Copy-on-write: a published dictionary is replaced, never modified, so readers can use it
        /// without the lock. It is null before first use and after ResetCache.
        /// </summary>
        private static Dictionary<Guid, DomainDisplayNameProvider> providers;

        /// <summary>
        /// Null until the first refresh. It is swapped whole, so a reader outside the lock sees
        /// either the old map or the new one.
        /// </summary>
        private Dictionary<string, string> displayNames;

        private readonly object syncRoot = new object();

        private IAdmManagedDomainsOps managedDomainsOps;

        private TimeSpan checkCacheInterval;

        /// <summary>
        /// Holds a file time in a long so that Interlocked can read and write it atomically; 0
        /// means no check has happened yet.
        /// </summary>
        private long lastCheckCacheTimestamp;

        private long lastKnownUsnChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="DomainDisplayNameProvider"/> class.
        /// </summary>
        /// <param name="ops">The profile operations.</param>
        /// <param name="checkCacheInterval">The interval to check if the cache is stale.</param>
        private DomainDisplayNameProvider(IAdmManagedDomainsOps ops, TimeSpan checkCacheInterval)
        {
            managedDomainsOps = ops ?? throw new ArgumentNullException("ops");
            this.checkCacheInterval = checkCacheInterval;
        }

        /// <summary>
        /// Date and time of the lastest cache check for stale data.
        /// </summary>
        private DateTime LastCheckTime
        {
            get
            {
                var ticks = Interlocked.Read(ref lastCheckCacheTimestamp);
                // Zero maps to DateTime.MinValue, so the first CheckCacheCore call always finds
                // the interval elapsed and loads the names.
                return ticks == 0 ? DateTime.MinValue : DateTime.FromFileTime(ticks);
            }
            set
            {
                var ticks = value.ToFileTime();
                Interlocked.Exchange(ref lastCheckCacheTimestamp, ticks);
            }
        }

        /// <summary>
        /// Gets the display name for the specified domain.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="domainName">Name of the domain.</param>
        /// <returns></returns>
        public static string GetDomainDisplayName(IAdmServiceContext context, string domainName)
        {
            // A null context or an empty name is returned unchanged, without any lookup.
            if (context == null)
            {
                return domainName;
            }

            if (String.IsNullOrEmpty(domainName))
            {
                return domainName;
            }

            try
            {
                var provider = GetProvider(context);
                provider.CheckCache(context);
                return provider.displayNames.TryGetValue(domainName, out var displayName)
                    ? displayName
                    : domainName;
            }
            catch (Exception)
            {
                // Any exception, including a second failure raised from CheckCache, degrades to
                // the raw domain name instead of propagating.
                return domainName;
            }
        }

        /// <summary>
        /// Resets the cache for every <see cref="IAdmManagedDomainsOps"/> object.
        /// </summary>
        public static void ResetCache()
        {
            // Providers already in use keep their own references; the next lookup for each
            // instance id creates a fresh provider.
            lock (staticSyncRoot)
            {
                providers = null;
            }
        }

        private void CheckCache(IAdmServiceContext context)
        {
            try
            {
                CheckCacheCore();
            }
            catch (Exception)
            {
                // On failure, it takes a new ops object from the context and recomputes the
                // interval, then retries once. If the retry throws too, the exception reaches the
                // caller.
                lock (syncRoot)
                {
                    // Probably, the connection to the config was lost.
                    // Let's recreate the object and restore the connection.
                    managedDomainsOps =
                        (IAdmManagedDomainsOps)context.GetServiceObject(ADM_SERVICEOBJECTID_ENUM
                            .ADM_SERVICEOBJECTID_MANAGEDDOMAINSOPS);

                    checkCacheInterval = GetCheckCacheInterval(context);

                    CheckCacheCore();
                }
            }
        }

        private void CheckCacheCore()
        {
            var now = DateTime.Now;

            // Fast path without the lock. For example, with a 15 s interval, a last check at
            // 10:00:00 and now at 10:00:05, 10:00:15 > now, so it returns.
            if (LastCheckTime.Add(checkCacheInterval) > now)
            {
                return;
            }

            lock (syncRoot)
            {
                // Checks again inside the lock, because another thread may have refreshed while
                // this one waited.
                if (LastCheckTime.Add(checkCacheInterval) < now)
                {
                    var usnChanged = managedDomainsOps.GetLastKnownUsnChanged();
                    // The null test forces the first load even if the USN equals the initial 0;
                    // otherwise the map is rebuilt only when the USN moved.
                    if (lastKnownUsnChanged != usnChanged || displayNames == null)
                    {
                        // The new map is filled completely before it is published, so concurrent
                        // readers never see a partial dictionary.
                        var newDisplayNames =
                            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        GetDomainDisplayNames(newDisplayNames);
                        displayNames = newDisplayNames;
                        lastKnownUsnChanged = usnChanged;
                    }

                    // The check time advances even when nothing was reloaded, so the next USN
                    // query waits a full interval. If loading throws, neither the time nor the map
                    // changes.
                    LastCheckTime = now;
                }
            }
        }

        private static DomainDisplayNameProvider GetProvider(IAdmServiceContext context)
        {
            // If provider != null, then we're done. Return it.
            if (providers != null && providers.TryGetValue(context.InstanceId, out var provider))
            {
                return provider;
            }

            // Otherwise, we'll have to create a provider for this context.
            lock (staticSyncRoot)
            {
                // Maybe, provider was created for the context while we were waiting inside the lock. 
                if (providers != null && providers.TryGetValue(context.InstanceId, out var provider2))
                {
                    return provider2;
                }

                var newProvider = new DomainDisplayNameProvider(
                    (IAdmManagedDomainsOps)context.GetServiceObject(
                        ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MANAGEDDOMAINSOPS),
                    GetCheckCacheInterval(context));

                // Builds a copy with the new entry added; the double-check above ensures the key
                // is not already present.
                var newProviders = providers == null
                    ? new Dictionary<Guid, DomainDisplayNameProvider> { { context.InstanceId, newProvider } }
                    : new Dictionary<Guid, DomainDisplayNameProvider>(providers) { { context.InstanceId, newProvider } };

                providers = newProviders;

                return newProvider;
            }
        }

        private void GetDomainDisplayNames(IDictionary<string, string> result)
        {
            var domainDisplayNames = managedDomainsOps.GetDomainDisplayNames();

            foreach (var entry in domainDisplayNames)
            {
                // A value that is not a string is stored as null.
                result[entry.Key] = entry.Value as string;
            }
        }

        private static TimeSpan GetCheckCacheInterval(IAdmServiceContext context)
        {
            return context.LocalServiceContext
                ? TimeSpan.FromSeconds(CacheCheckIntervalInSecondsForLocalContext)
                : TimeSpan.FromSeconds(CacheCheckIntervalInSecondsForNonLocalContext);
        }
    }
}
