/*
 * Caches which user and computer accounts are unmanaged, through one lazily created shared
 * instance. Each CacheData snapshot loads the unmanaged SIDs from holder objects in the
 * configuration set when it is built, adds matching Azure AD accounts, and resolves GUIDs from
 * those SIDs only on the first GUID-based lookup. A reload builds a whole new snapshot and swaps
 * the reference atomically, so readers see either the old set or the new one, never a partial one.
 * Reloads come from the timer when the changes tracker reports changes, from a managed domain
 * becoming operating, or from explicit ReloadCache calls, and each one raises CacheUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.SystemLog;

using static Daldalio.Adaxes.Logger;
using static Daldalio.Adaxes.Utils.CollectionExtensions;

namespace Daldalio.Adaxes.Management
{
    /// <summary>
    /// Provides caching operations with unmanaged user/computer accounts.
    /// </summary>
    internal sealed class UnmanagedAccountsCache : IDisposable
    {
        #region Constants and Fields

        /// <summary>
        /// Specifies the interval in milliseconds between cache updates.
        /// </summary>
        internal const int RefreshCachePeriod = 600000;

        /// <summary>
        /// Guards creation of the shared instance so that concurrent first callers build only one
        /// cache.
        /// </summary>
        private static readonly object instanceSyncRoot = new object();
        private static UnmanagedAccountsCache instance;

        /// <summary>
        /// Replaced as a whole by ReloadCache and never changed in place, so lookups read it
        /// without taking a lock.
        /// </summary>
        private CacheData cacheData;
        /// <summary>
        /// Set to null by Dispose, which the timer callback checks to stop doing work after
        /// shutdown.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Watches the configuration set settings path so that timed reloads can be skipped when
        /// nothing there has changed.
        /// </summary>
        private readonly DirectoryChangesTracker changesTracker;

        #endregion


        #region Constructors and Destructor

        private UnmanagedAccountsCache()
        {
            changesTracker = new DirectoryChangesTracker(AdmConfigurationSetSettings.ConfigurationSetSettingsPath, false);

            // The first snapshot is built synchronously, so the first access to Instance runs the
            // directory searches on the caller's thread.
            cacheData = new CacheData();
            // Due time and period are both RefreshCachePeriod, so the first timed check happens
            // after 10 minutes rather than at once.
            timer = new Timer(ReloadCacheTimerCallback, null, RefreshCachePeriod, RefreshCachePeriod);

            // A domain that becomes operating can change both the Azure AD SIDs and the resolved
            // GUIDs, because both loads skip domains that are not operating.
            ManagedDomainServices.StatusChanged += ManagedDomainServices_StatusChanged;
            // On shutdown the timer is disposed so that no further timed reloads start.
            Initializer.ServiceShuttingDown += Initializer_ServiceShuttingDown;
        }

        /// <summary>
        /// Releases the resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static UnmanagedAccountsCache Instance
        {
            // Double-checked locking: the unlocked test avoids the lock once the instance exists,
            // and the second test inside the lock stops a thread that waited from building a
            // second cache.
            get
            {
                if (instance == null)
                {
                    lock (instanceSyncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new UnmanagedAccountsCache();
                        }
                    }
                }

                return instance;
            }
        }

        #endregion


        #region Events

        /// <summary>
        /// Occurs when the cache is updated.
        /// </summary>
        public event EventHandler CacheUpdated;

        #endregion


        #region Public Methods

        /// <summary>
        /// Checks if the account is unmanaged.
        /// </summary>
        /// <param name="accountSid">The account SID.</param>
        /// <returns><c>true</c> if the account is unmanaged; otherwise <c>false</c>.</returns>
        public bool IsAccountUnmanaged(Adsi.Sid accountSid)
        {
            // Reads whichever snapshot is current at the moment of the call.
            return cacheData.IsAccountUnmanaged(accountSid);
        }

        /// <summary>
        /// Checks if the account is unmanaged.
        /// </summary>
        /// <param name="accountGuid">The account GUID.</param>
        /// <returns><c>true</c> if the account is unmanaged; otherwise <c>false</c>.</returns>
        public bool IsAccountUnmanaged(byte[] accountGuid)
        {
            return cacheData.IsAccountUnmanaged(accountGuid);
        }

        /// <summary>
        /// Checks if the account is unmanaged.
        /// </summary>
        /// <param name="searchResult">An <see cref="AdmSearchResult"/> object, representing the account.</param>
        /// <returns><c>true</c> if the account is unmanaged; otherwise <c>false</c>.</returns>
        public bool IsAccountUnmanaged(AdmSearchResult searchResult)
        {
            // The SID is preferred over the GUID because SID lookups use the eagerly loaded set
            // and need no extra searches; a result with neither property counts as managed.
            if (searchResult.Properties.Contains("objectSid"))
            {
                var accountSid = new Adsi.Sid((byte[])searchResult.Properties["objectSid"].Value, 0);
                return IsAccountUnmanaged(accountSid);
            }

            if (searchResult.Properties.Contains("objectGuid"))
            {
                var accountGuid = (byte[])searchResult.Properties["objectGuid"].Value;
                return IsAccountUnmanaged(accountGuid);
            }

            return false;
        }

        /// <summary>
        /// Checks if the account is unmanaged.
        /// </summary>
        /// <param name="obj">An <see cref="IAdmObject" /> object, representing the account.</param>
        /// <returns><c>true</c> if the account is unmanaged; otherwise <c>false</c>.</returns>
        public bool IsAccountUnmanaged(IAdmObject obj)
        {
            // Goes through the GUID path, so the first call on a snapshot triggers the lazy GUID
            // load across all operating domains.
            return IsAccountUnmanaged(obj.ObjectInfo.ObjectGuid.ToByteArray());
        }

        /// <summary>
        /// Determines whether the cache is empty.
        /// </summary>
        /// <returns><c>true</c> if the cache is empty; otherwise <c>false</c>.</returns>
        public bool IsEmpty()
        {
            // Emptiness is judged only by the SID set, because the GUID set is derived from it and
            // is empty whenever it is.
            return cacheData.IsEmpty();
        }

        /// <summary>
        /// Reloads the cache.
        /// </summary>
        public void ReloadCache()
        {
            // The new snapshot is fully built on the calling thread before the swap, so lookups
            // keep using the old data while the searches run.
            changesTracker.Reload();
            var newCacheData = new CacheData();
            // The atomic exchange publishes the new snapshot to other threads; the old one is
            // dropped.
            _ = Interlocked.Exchange(ref cacheData, newCacheData);
            // Raised on the thread that triggered the reload, which may be the timer thread or the
            // thread that raised the domain status event.
            OnCacheUpdated(EventArgs.Empty);
        }

        #endregion


        #region Internal Methods

        internal void ChangeRefreshPeriod(TimeSpan newPeriod)
        {
            // Sets both the due time and the period, so the next check happens one full new period
            // from now.
            timer.Change(newPeriod, newPeriod);
        }

        #endregion


        #region Private Methods

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Nulling the field lets a callback that is already queued return early instead of
                // reloading.
                timer.Dispose();
                timer = null;
            }
        }

        private void ReloadCacheTimerCallback(object state)
        {
            if (timer == null)
            {
                return;
            }

            try
            {
                // Timed reloads are skipped while the tracked configuration is unchanged, so an
                // idle system does not repeat the searches every period.
                if (changesTracker.IsUpToDate)
                {
                    return;
                }

                changesTracker.Reload();
                ReloadCache();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed so the timer keeps running; an exception raised
                // before the swap leaves the previous snapshot in place.
                Log(LogMessagesService.ErrorRefreshUnmanagedAccountCache, new LogMessageOptions()
                {
                    Exception = ex
                });
            }
        }

        private void ManagedDomainServices_StatusChanged(object sender, ManagedDomainStatusEventArgs e)
        {
            // Only a change to an operating status reloads, since a domain going offline simply
            // drops out of later searches.
            if (e.NewStatus.IsOperating)
            {
                ReloadCache();
            }
        }

        private void Initializer_ServiceShuttingDown(object sender, EventArgs e)
        {
            Dispose();
        }

        private void OnCacheUpdated(EventArgs args)
        {
            // Copying the delegate first stops a handler that unsubscribes between the null check
            // and the call from causing a null reference.
            EventHandler handler = CacheUpdated;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        #endregion


        #region Nested Types

        /// <summary>
        /// One snapshot of unmanaged accounts: the SID set is fixed at construction and the GUID
        /// set is filled at most once, on demand.
        /// </summary>
        private class CacheData
        {
            private readonly HashSet<Adsi.Sid> accountSids;
            /// <summary>
            /// Not readonly because it is assigned lazily by EnsureAccountGuidsLoaded; it stays
            /// null until the first GUID lookup.
            /// </summary>
            private HashSet<byte[]> accountGuids;
            private readonly object accountGuidsSyncRoot = new object();

            public CacheData()
            {
                // Blocks on directory searches; if they fail, the snapshot holds whatever SIDs
                // were read before the failure.
                accountSids = LoadUnmanagedAccountSids();
            }

            public bool IsEmpty()
            {
                return accountSids.Count == 0;
            }

            public bool IsAccountUnmanaged(Adsi.Sid accountSid)
            {
                return accountSids.Contains(accountSid);
            }

            public bool IsAccountUnmanaged(byte[] accountGuid)
            {
                EnsureAccountGuidsLoaded();
                // The set uses ByteArrayComparer.Default, so a lookup with a fresh byte array can
                // match a stored one without being the same instance.
                return accountGuids.Contains(accountGuid);
            }

            /// <summary>
            /// Searches one level under the configuration set settings for holder objects and
            /// collects every value of their SID attribute; the HashSet drops SIDs listed in more
            /// than one holder.
            /// </summary>
            private static HashSet<Adsi.Sid> LoadUnmanagedAccountSids()
            {
                var result = new HashSet<Adsi.Sid>();

                try
                {
                    var searchResults = DirectorySearcherBuilder
                        .Default(AdmConfigurationSetSettings.ConfigurationSetSettingsPath)
                        .Scope(Daldalio.Adaxes.Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
                        .DoNotCacheResults()
                        .AddPropertiesToLoad("adm-UnmanagedAccountsSid")
                        .Criteria(new Criteria().AddType("adm-UnmanagedAccountsHolder"))
                        .Build();

                    foreach (var searchResult in searchResults)
                    {
                        if (searchResult.Properties.Contains("adm-UnmanagedAccountsSid"))
                        {
                            foreach (var sidHash in searchResult.Properties["adm-UnmanagedAccountsSid"].Values)
                            {
                                var sid = new Adsi.Sid((byte[])sidHash, 0);
                                _ = result.Add(sid);
                            }
                        }
                    }

                    // Azure AD lookups run only when there are on-premises SIDs to match against.
                    if (result.Count != 0)
                    {
                        AddAzureADSyncedAccountSids(result);
                    }
                }
                catch (Exception ex)
                {
                    Log(LogMessagesService.ErrorFetchUnmanagedUserAccounts, new LogMessageOptions()
                    {
                        Exception = ex
                    });
                }

                return result;
            }

            /// <summary>
            /// Finds Azure AD users whose onPremisesSecurityIdentifier equals a cached SID and adds
            /// their own objectSid, so synced cloud accounts also count as unmanaged.
            /// </summary>
            private static void AddAzureADSyncedAccountSids(HashSet<Adsi.Sid> sids)
            {
                var azureADDomains = ManagedDomainServices
                    .GetManagedDomains(DirectoryType.AzureAD)
                    .Filter(domain => domain.Status.IsOperating)
                    .ToArray();

                // With no operating Azure AD domain there is nothing to search, and the SID set
                // stays as loaded.
                if (azureADDomains.Length == 0)
                {
                    return;
                }

                // Matches are gathered in a separate list and merged after the loop, because
                // adding to sids while enumerating it would throw InvalidOperationException.
                var result = new List<Adsi.Sid>();
                // SIDs are sent in pages of at most 1000 per search; for example, 2500 SIDs give
                // pages of 1000, 1000 and 500, the last one handled after the loop.
                var currentPage = new List<Adsi.Sid>(Math.Min(1000, sids.Count));

                foreach (var sid in sids)
                {
                    currentPage.Add(sid);
                    if (currentPage.Count == 1000)
                    {
                        AddAzureADSyncedAccountSidsPage(currentPage, azureADDomains, result);
                        currentPage.Clear();
                    }
                }
                if (currentPage.Count != 0)
                {
                    AddAzureADSyncedAccountSidsPage(currentPage, azureADDomains, result);
                }

                sids.UnionWith(result);
            }

            private static void AddAzureADSyncedAccountSidsPage(List<Adsi.Sid> page, IList<ManagedDomain> azureADDomains, List<Adsi.Sid> container)
            {
                // One criteria object per page, matching any SID in the page against user objects,
                // is reused for every Azure AD domain.
                var criteria = Criteria.Create(
                    "onPremisesSecurityIdentifier",
                    page,
                    "user");

                foreach (var domain in azureADDomains)
                {
                    var searchResults = DirectorySearcherBuilder.Default(domain)
                        .Criteria(criteria)
                        .PropertiesToLoad("objectSid")
                        .DoNotCacheResults()
                        .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible((AzureADManagedDomain)domain))
                        .Build();

                    foreach (var searchResult in searchResults)
                    {
                        // Results without a readable objectSid are skipped rather than added as
                        // null.
                        var sid = searchResult.GetSidValue("objectSid");
                        if (sid == null)
                        {
                            continue;
                        }

                        container.Add(sid);
                    }
                }
            }

            /// <summary>
            /// Double-checked lazy load; the memory barrier makes sure the set is fully built
            /// before other threads, which read the field without the lock, can see the reference.
            /// </summary>
            private void EnsureAccountGuidsLoaded()
            {
                if (accountGuids is null)
                {
                    lock (accountGuidsSyncRoot)
                    {
                        if (accountGuids is null)
                        {
                            var temp = LoadUnmanagedAccountGuids();
                            Thread.MemoryBarrier();
                            accountGuids = temp;
                        }
                    }
                }
            }

            /// <summary>
            /// Resolves the cached SIDs to object GUIDs by searching every operating managed
            /// domain, using the same 1000-SID paging as the Azure AD lookup.
            /// </summary>
            private HashSet<byte[]> LoadUnmanagedAccountGuids()
            {
                var result = new HashSet<byte[]>(ByteArrayComparer.Default);
                if (accountSids.Count == 0)
                {
                    return result;
                }

                var managedDomains = ManagedDomainServices.AllManagedDomains
                    .Filter(domain => domain.Status.IsOperating)
                    .ToArray();

                if (managedDomains.Length == 0)
                {
                    return result;
                }

                var page = new List<Adsi.Sid>(Math.Min(1000, accountSids.Count));
                foreach (var sid in accountSids)
                {
                    page.Add(sid);
                    if (page.Count == 1000)
                    {
                        LoadUnmanagedAccountGuidsPage(page, managedDomains, result);
                        page.Clear();
                    }
                }
                if (page.Count != 0)
                {
                    LoadUnmanagedAccountGuidsPage(page, managedDomains, result);
                }

                return result;
            }

            /// <summary>
            /// Searches each domain for objects of any type whose objectSid is in the page and adds
            /// their objectGuid values to the shared container.
            /// </summary>
            private static void LoadUnmanagedAccountGuidsPage(List<Adsi.Sid> page, ManagedDomain[] managedDomains, HashSet<byte[]> container)
            {
                int accountsFound = 0;
                var criteria = Criteria.Create(
                    "objectSid",
                    page,
                    "*");

                foreach (var domain in managedDomains)
                {
                    var builder = DirectorySearcherBuilder.Default(domain)
                        .DoNotCacheResults()
                        .AddPropertiesToLoad("objectGuid")
                        .Criteria(criteria);

                    // Azure AD domains need a search result source that exposes synced objects;
                    // other domains use the default source.
                    if (domain is AzureADManagedDomain azureADDomain)
                    {
                        builder.SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(azureADDomain));
                    }

                    var searchResults = builder.Build();

                    foreach (var searchResult in searchResults)
                    {
                        if (searchResult.Properties.Contains("objectGuid"))
                        {
                            var guid = (byte[])searchResult.Properties["objectGuid"].Value;
                            _ = container.Add(guid);
                        }
                    }

                    if (accountsFound == page.Count)
                    {
                        break;
                    }
                }
            }
        }

        #endregion
    }
}
