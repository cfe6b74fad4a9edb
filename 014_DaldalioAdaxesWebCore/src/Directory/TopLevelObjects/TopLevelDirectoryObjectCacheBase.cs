/*
 * Caches a list of top-level directory objects per key from GetKey, storing only each object's
 * GUID, domain name and custom display name, and rebuilds live objects on read. Create returns an
 * empty entry carrying expire tokens chosen from the dependency flags. The caller fills it with
 * SetObjects and passes it to Set, which reduces the objects to CachedObject records and writes
 * them to the store. Get checks every stored token against current state and removes the item if
 * any token has expired or any object fails to resolve. Otherwise it refreshes the item's idle
 * time and returns a new entry.
 */
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Models;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AccessControl;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Utils;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;

/// <summary>
/// Base impl of top-level dir obj cache
/// </summary>
public abstract class TopLevelDirectoryObjectCacheBase : ITopLevelDirectoryObjectCache
{
    /// <summary>
    /// The store is registered as a single instance, so items are kept apart only by the key that
    /// each subclass returns from GetKey.
    /// </summary>
    private readonly ITopLevelDirectoryObjectCacheStore store;
    private readonly IDirectoryObjectProvider objectProvider;
    private readonly IManagedDomainsUtils managedDomains;
    private readonly IAuthenticatedUserInfoProvider authUserProvider;
    private readonly IAdaxesConfigurationQueries configurationQueries;

    #region Nested types

    /// <summary>
    /// Kept as the store item's Data; Get casts Data back to this type, so items under this key
    /// must be written by Set.
    /// </summary>
    private class StoreItemData
    {
        /// <summary>
        /// This is the same list instance held by the CacheEntry passed to Set, so the token
        /// baselines stay those captured in Create.
        /// </summary>
        public IList<CacheExpireToken> ExpireTokens { get; }
        public List<CachedObject> Objects { get; } = new List<CachedObject>();

        public StoreItemData(IList<CacheExpireToken> expireTokens)
        {
            ExpireTokens = expireTokens;
        }
    }

    /// <summary>
    /// Domain holds the domain name extracted from the object's DN in Set; when it is null or
    /// empty, Get skips the domain shortcut and looks the object up by GUID only.
    /// </summary>
    protected readonly struct CachedObject
    {
        public Guid ObjectGuid { get; }
        public string Domain { get; }
        public string CustomDisplayName { get; }

        public CachedObject(Guid objectGuid, string domain, string customDisplayName)
        {
            this.ObjectGuid = objectGuid;
            this.Domain = domain;
            this.CustomDisplayName = customDisplayName;
        }
    }

    /// <summary>
    /// Single-use holder: Create returns it without objects, and SetObjects may then be called
    /// exactly once.
    /// </summary>
    protected class CacheEntry : ITopLevelDirectoryObjectCacheEntry
    {
        private List<TopLevelDirectoryObject> cachedObjects;
        private readonly IList<CacheExpireToken> expireTokens;

        public CacheEntry(IList<CacheExpireToken> expireTokens)
        {
            this.expireTokens = expireTokens;
        }

        public void SetObjects(IList<TopLevelDirectoryObject> objects)
        {
            ExceptionHelper.ThrowIfNull(objects, nameof(objects));

            // A second call throws, so an entry's object list cannot be replaced once set.
            if (cachedObjects != null)
            {
                throw new InvalidOperationException();
            }

            // Copies the input, so later changes to the caller's list do not reach the entry.
            cachedObjects = new List<TopLevelDirectoryObject>(objects);
        }

        public IList<TopLevelDirectoryObject> GetObjects(IList<string> allowedDomains)
        {
            // Null means no filtering, and the internal list itself is returned rather than a
            // copy.
            if (allowedDomains == null)
            {
                return cachedObjects;
            }
            else
            {
                // Each object's domain is extracted from its DN and matched case-insensitively; an
                // empty allowed list yields an empty result.
                HashSet<string> allowedDomainsSet = new HashSet<string>(allowedDomains, StringComparer.OrdinalIgnoreCase);
                List<TopLevelDirectoryObject> allowedCachedObjs = new List<TopLevelDirectoryObject>(cachedObjects.Count);
                foreach (var cachedObj in cachedObjects)
                {
                    string objDomain = Transform.ExtractDomainNameFromDN(new DN(cachedObj.Object.GetObjectDN()));
                    if (allowedDomainsSet.Contains(objDomain))
                    {
                        allowedCachedObjs.Add(cachedObj);
                    }
                }
                return allowedCachedObjs;
            }
        }

        public List<TopLevelDirectoryObject> CachedObjects => cachedObjects;
        public IList<CacheExpireToken> ExpireTokens => expireTokens;
    }

    /// <summary>
    /// Each token captures some state when it is created, and IsExpired compares that baseline with
    /// the current state of the cache passed in.
    /// </summary>
    protected abstract class CacheExpireToken
    {
        protected CacheExpireToken()
        {
        }
        public abstract bool IsExpired(TopLevelDirectoryObjectCacheBase cache);
    }

    private class ManagedDomainsExpireToken : CacheExpireToken
    {
        private readonly int managedDomainsHash;

        public ManagedDomainsExpireToken(IManagedDomainsUtils managedDomains)
        {
            this.managedDomainsHash = CalculateManagedDomainsHash(managedDomains);
        }

        public override bool IsExpired(TopLevelDirectoryObjectCacheBase cache)
        {
            int newHash = CalculateManagedDomainsHash(cache.managedDomains);
            return !(this.managedDomainsHash == newHash);
        }

        /// <summary>
        /// Names are hashed case-insensitively, so a change in letter case alone keeps the same
        /// hash. HashCode.Combine depends on order, so the same domains enumerated in a different
        /// order also expire the entry. No domains gives 0.
        /// </summary>
        private static int CalculateManagedDomainsHash(IManagedDomainsUtils managedDomains)
        {
            int hash = 0;
            foreach (var domainInfo in managedDomains.GetDomains(Daldalio.Adaxes.Directory.DirectoryTypes.OnPremise, true))
            {
                hash = HashCode.Combine(hash, StringComparer.OrdinalIgnoreCase.GetHashCode(domainInfo.Name));
            }
            return hash;
        }
    }

    private class AuthUserPropsExpireToken : CacheExpireToken
    {
        /// <summary>
        /// Captured at creation; any later change to the authenticated user's USN expires the
        /// entry.
        /// </summary>
        private readonly long usn;

        public AuthUserPropsExpireToken(TopLevelDirectoryObjectCacheBase cache)
        {
            this.usn = GetAuthUserUsn(cache.authUserProvider);
        }

        public override bool IsExpired(TopLevelDirectoryObjectCacheBase cache)
        {
            long newUsn = GetAuthUserUsn(cache.authUserProvider);
            return !(this.usn == newUsn);
        }

        private long GetAuthUserUsn(IAuthenticatedUserInfoProvider authUserProvider)
        {
            try
            {
                return authUserProvider.GetAuthUser().GetUsnNumber();
            }
            catch (UnauthorizedAccessException)
            {
                return 0;
            }
        }
    }

    private class SecurityRolesExpireToken : CacheExpireToken
    {
        /// <summary>
        /// Stays null when no tracker existed at creation; that null is then passed to IsUpToDate
        /// at check time.
        /// </summary>
        private readonly object cacheSnapshot;

        public SecurityRolesExpireToken(TopLevelDirectoryObjectCacheBase cache)
        {
            var securityRolesTracker = cache.configurationQueries.GetSecurityRolesChangesTracker();
            if (securityRolesTracker != null)
            {
                // Only the result's NewStateSnapshot is kept, as the baseline for later IsUpToDate
                // calls.
                var securityRolesIsUpToDateResult = securityRolesTracker.IsUpToDate(null);
                this.cacheSnapshot = securityRolesIsUpToDateResult.NewStateSnapshot;
            }
        }

        public override bool IsExpired(TopLevelDirectoryObjectCacheBase cache)
        {
            var securityRolesTracker = cache.configurationQueries.GetSecurityRolesChangesTracker();
            // Without a tracker this token never expires the entry.
            if (securityRolesTracker == null)
            {
                return false;
            }
            var securityRolesIsUpToDateResult = securityRolesTracker.IsUpToDate(this.cacheSnapshot);
            return !securityRolesIsUpToDateResult.IsUpToDate;
        }
    }

    #endregion

    /// <summary>
    /// Gets cache key
    /// </summary>
    protected abstract string GetKey();

    /// <summary>
    /// Initializes a new instance of the <see cref="TopLevelDirectoryObjectCacheBase"/> class.
    /// </summary>
    protected TopLevelDirectoryObjectCacheBase(ITopLevelDirectoryObjectCacheStore store, IDirectoryObjectProvider objectProvider, IManagedDomainsUtils managedDomains,
        IAuthenticatedUserInfoProvider authUserProvider, IAdaxesConfigurationQueries configurationQueries)
    {
        this.store = store;
        this.objectProvider = objectProvider;
        this.managedDomains = managedDomains;
        this.authUserProvider = authUserProvider;
        this.configurationQueries = configurationQueries;
    }

    /// <summary>
    /// Gets cache entry, containing objects and expire conditions; or returns null
    /// </summary>
    public ITopLevelDirectoryObjectCacheEntry Get()
    {
        string key = GetKey();
        var storeItem = store.Get(key);
        if (storeItem == null)
        {
            return null;
        }

        StoreItemData storeData = (StoreItemData)storeItem.Data;
        // One expired token is enough to remove the whole item; the caller gets null and must
        // rebuild the entry through Create and Set.
        foreach (var expireToken in storeData.ExpireTokens)
        {
            if (expireToken.IsExpired(this))
            {
                store.Remove(storeItem);
                return null;
            }
        }

        var objs = new List<TopLevelDirectoryObject>(storeData.Objects.Count);
        foreach (var cachedObj in storeData.Objects)
        {
            try
            {
                //special handling of domains for optimized domain object provider
                if (!string.IsNullOrEmpty(cachedObj.Domain))
                {
                    ManagedDomainInfo domain = this.managedDomains.GetDomain(cachedObj.Domain);
                    if (domain != null && domain.Guid.Equals(cachedObj.ObjectGuid))
                    {
                        // The directory object is fetched through the domain's default naming
                        // context only when Object is first read, so listing domains costs no
                        // lookup.
                        var domainObj = new TopLevelDirectoryObjectDomain(domain, new Lazy<IDirectoryObject>(() =>
                        {
                            var dnKey = new DNDirectoryObjectKey(domain.DefaultNamingContext);
                            return this.objectProvider.GetObjectFast(dnKey);
                        })) { CustomDisplayName = cachedObj.CustomDisplayName };

                        objs.Add(domainObj);
                        continue;
                    }
                }

                // Reached for non-domain objects, and for domains that are no longer managed or
                // whose GUID differs. The cached domain name is passed along with the GUID.
                GuidDirectoryObjectKey guidKey = new GuidDirectoryObjectKey(cachedObj.ObjectGuid);
                IDirectoryObject obj = this.objectProvider.GetObject(guidKey, cachedObj.Domain);

                TopLevelDirectoryObjectGeneral topLevelObj = new TopLevelDirectoryObjectGeneral(obj) { CustomDisplayName = cachedObj.CustomDisplayName };
                objs.Add(topLevelObj);
            }
            catch (Exception)
            {
                store.Remove(storeItem);
                return null;
            }
        }

        // The idle time is extended only after every token passed and every object resolved.
        storeItem.Touch();

        // The result reuses the stored token list, so passing it to Set again keeps the original
        // baselines.
        CacheEntry result = new CacheEntry(storeData.ExpireTokens);
        result.SetObjects(objs);

        return result;
    }

    /// <summary>
    /// Creates cache entry with given dependencies; objects are not cached
    /// </summary>
    public ITopLevelDirectoryObjectCacheEntry Create(TopLevelDirectoryObjectCacheDependencies dependencies)
    {
        // Every token snapshots its state during this call, so changes made after Create expire
        // the entry even if the objects were loaded later.
        var expireTokens = new List<CacheExpireToken>();
        this.AddExpireTokens(expireTokens, dependencies);
        return new CacheEntry(expireTokens);
    }

    /// <summary>
    /// writes given entry to cache
    /// </summary>
    public void Set(ITopLevelDirectoryObjectCacheEntry entry)
    {
        ExceptionHelper.ThrowIfNull(entry, nameof(entry));

        // The entry must be a CacheEntry from this class with SetObjects already called; otherwise
        // the cast or CachedObjects fails.
        CacheEntry cacheEntry = (CacheEntry)entry;

        StoreItemData data = new StoreItemData(cacheEntry.ExpireTokens);
        for (int i = 0; i < cacheEntry.CachedObjects.Count; i++)
        {
            var topLevelObj = cacheEntry.CachedObjects[i];
            Guid objGuid = topLevelObj.Object.GetObjectGuid();

            // store domain name instead of default NC
            string domain = Transform.ExtractDomainNameFromDN(new DN(topLevelObj.Object.GetObjectDN()));
            data.Objects.Add(new CachedObject(objGuid, domain, topLevelObj.CustomDisplayName));
        }

        string key = this.GetKey();
        // The new item's constructor starts a fresh idle period.
        var storeItem = new TopLevelDirectoryObjectCacheStoreItem(key, data);
        store.Set(storeItem);
    }

    /// <summary>
    /// Adds expire tokens to given list
    /// </summary>
    protected virtual void AddExpireTokens(List<CacheExpireToken> expireTokens, TopLevelDirectoryObjectCacheDependencies dependencies)
    {
        // The managed domains token is added regardless of the flags, so a change in the
        // on-premise domain list always expires the entry.
        expireTokens.Add(new ManagedDomainsExpireToken(this.managedDomains));

        // Flags are tested bitwise, so a value that combines both flags adds both tokens.
        if ((dependencies & TopLevelDirectoryObjectCacheDependencies.SecurityRoles) != 0)
        {
            expireTokens.Add(new SecurityRolesExpireToken(this));
        }

        if ((dependencies & TopLevelDirectoryObjectCacheDependencies.AuthUserProperties) != 0)
        {
            expireTokens.Add(new AuthUserPropsExpireToken(this));
        }
    }
}
