/*
 * Keeps one process-wide snapshot of the managed domains reported by an Adaxes service, grouped
 * into forests and refreshed when it is older than 30 seconds. The snapshot lives in a static
 * CacheInfo shared by every ManagedDomainCache instance, and each instance only supplies the
 * service that is queried when a refresh falls due. Every public query locks that shared object,
 * calls EnsureCacheIsInitializedAndUpToDate, then reads or copies the forest list. ManagedDomain
 * is the immutable cached item, with case-insensitive ordering and equality.
 */
using System.Net;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.SpmlWebService.Common;

/// <summary>
/// Orders by name, then naming context, then mode, then status; Equals is CompareTo == 0, so
/// "Corp.local" and "corp.local" with otherwise equal fields are equal.
/// </summary>
public class ManagedDomain : IComparable<ManagedDomain>
{
    private readonly string? name;
    private readonly ADM_MANAGEDDOMAINSTATUS_ENUM status;
    private readonly string? defaultNamingContext;
    private readonly ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM mode;

    public ManagedDomain(string name, ADM_MANAGEDDOMAINSTATUS_ENUM status, string? defaultNamingContext,
        ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM mode)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(name, nameof(name));

        // Only operating domains must carry a naming context; FetchManagedForests builds the
        // others with null and mode 0.
        if (status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(defaultNamingContext, nameof(defaultNamingContext));
        }

        this.name = name;
        this.status = status;
        this.defaultNamingContext = defaultNamingContext;
        this.mode = mode;
    }

    public int CompareTo(ManagedDomain? other)
    {
        if (other == null)
        {
            return 1;
        }

        int result = StringComparer.OrdinalIgnoreCase.Compare(this.Name, other.Name);
        if (result != 0)
        {
            return result;
        }

        // A null naming context sorts before any non-null one.
        result = StringComparer.OrdinalIgnoreCase.Compare(this.DefaultNamingContext, other.DefaultNamingContext);
        if (result != 0)
        {
            return result;
        }

        result = this.mode.CompareTo(other.Mode);
        if (result != 0)
        {
            return result;
        }

        return ((int)this.Status).CompareTo((int)other.Status);
    }

    public string? Name { get { return this.name; } }
    public ADM_MANAGEDDOMAINSTATUS_ENUM Status { get { return this.status; } }
    public string? DefaultNamingContext { get { return this.defaultNamingContext; } }
    public ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM Mode { get { return this.mode; } }

    public override bool Equals(object? obj)
    {
        if (this == obj)
        {
            return true;
        }

        if (obj is not ManagedDomain domain)
        {
            return false;
        }

        return CompareTo(domain) == 0;
    }

    public override int GetHashCode()
    {
        // Uses the same fields and the same case-insensitive string hashing as CompareTo, so
        // instances that compare equal also hash equal.
        int result = 0x50045C85;

        if (this.Name != null)
        {
            result ^= StringComparer.OrdinalIgnoreCase.GetHashCode(this.Name);
        }

        if (this.DefaultNamingContext != null)
        {
            result ^= StringComparer.OrdinalIgnoreCase.GetHashCode(this.DefaultNamingContext);
        }

        result ^= this.mode.GetHashCode();
        result ^= this.Status.GetHashCode();

        return result;
    }
}

public sealed class ManagedDomainCache
{
    private static readonly TimeSpan cacheRefreshTimeout = new(0, 0, 30);
    /// <summary>
    /// Static, so all instances share the data; it is also the lock object for every read and
    /// refresh.
    /// </summary>
    private static readonly CacheInfo cacheInfo = new();

    private readonly IAdmService service;

    /// <summary>
    /// A null credential looks up the nearest service without an explicit user name or password.
    /// </summary>
    public ManagedDomainCache(NetworkCredential? credential)
    {
        // Whichever instance triggers a refresh fills the shared snapshot through its own service.
        this.service = AdmObjectFactory.GetNearestService(credential);
    }

    public ManagedDomainCache(IAdmService service)
    {
        if (service == null)
        {
            throw new ArgumentNullException(nameof(service));
        }

        this.service = service;
    }

    public IList<ManagedForest> GetForests()
    {
        lock (cacheInfo)
        {
            EnsureCacheIsInitializedAndUpToDate();

            // Returns a copy of the list so callers can enumerate it after the lock is released;
            // the ManagedForest objects themselves are shared.
            return new List<ManagedForest>(cacheInfo.Forests);
        }
    }

    /// <summary>
    /// With onlyOperational set, domains of any status other than operating are skipped, including
    /// all those grouped in the unnamed forest.
    /// </summary>
    public ICollection<ManagedDomain> GetDomains(bool onlyOperational)
    {
        var result = new List<ManagedDomain>();

        lock (cacheInfo)
        {
            EnsureCacheIsInitializedAndUpToDate();

            foreach (var forest in cacheInfo.Forests)
            {
                if (!onlyOperational)
                {
                    result.AddRange(forest.Domains);
                }
                else
                {
                    foreach (var domain in forest.Domains)
                    {
                        if (domain.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
                        {
                            result.Add(domain);
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Non-operational domains all share the unnamed forest, so asking for one of them returns
    /// every non-operational domain.
    /// </summary>
    public ICollection<ManagedDomain> GetDomainsFromTheSameForest(string domainName)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(domainName, nameof(domainName));

        lock (cacheInfo)
        {
            EnsureCacheIsInitializedAndUpToDate();

            foreach (var forest in cacheInfo.Forests)
            {
                foreach (var domain in forest.Domains)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(domain.Name, domainName))
                    {
                        return new List<ManagedDomain>(forest.Domains);
                    }
                }
            }

            // A domain registered after the last refresh is reported as unregistered until the
            // 30-second timeout passes.
            throw new InvalidDomainException(ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
        }
    }

    public ManagedDomain GetDomain(string domainName)
    {
        ExceptionHelper.ThrowIfNullOrEmpty(domainName, nameof(domainName));

        lock (cacheInfo)
        {
            EnsureCacheIsInitializedAndUpToDate();

            foreach (var forest in cacheInfo.Forests)
            {
                foreach (var domain in forest.Domains)
                {
                    if (StringComparer.OrdinalIgnoreCase.Equals(domain.Name, domainName))
                    {
                        return domain;
                    }
                }
            }
        }

        throw new InvalidDomainException(ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_UNREGISTERED);
    }

    /// <summary>
    /// Checks if the cache initialized and up to date; if it is not the cache is initialized and updated, otherwise nothing is done.
    /// <para>
    /// The method must be called under lock. 
    /// </para>
    /// </summary>
    private void EnsureCacheIsInitializedAndUpToDate()
    {
        // The first call always fetches, because an unset timestamp means not initialized;
        // afterwards a fetch happens only when the snapshot is stale.
        if (!cacheInfo.Initialized)
        {
            FetchManagedForests();
        }
        else if (!IsCacheUpToDate())
        {
            FetchManagedForests();
        }
    }

    /// <summary>
    /// Returns true if the cache was last refreshed less than the refresh timeout ago.
    /// </summary>
    private static bool IsCacheUpToDate()
    {
        // For example, a check at 10:00:00 keeps the cache current until just before 10:00:30,
        // measured in local time.
        DateTime timeout = cacheInfo.CacheLastChecked.Add(cacheRefreshTimeout);

        return timeout > DateTime.Now;
    }

    private void FetchManagedForests()
    {
        // The timestamp is set before the service is queried, so a failed query still counts as a
        // refresh and the previous forests are served until the timeout passes.
        cacheInfo.CacheLastChecked = DateTime.Now;
        // Forest names are grouped case-insensitively, so names differing only in case land in one
        // forest.
        var forestAndDomainMap = new Dictionary<string, List<ManagedDomain>>(StringComparer.OrdinalIgnoreCase);

        var domains = service.GetManagedDomains();
        foreach (IAdmManagedDomainInfo domainInfo in domains)
        {
            ManagedDomain domain;
            string forestName;

            // A non-operating domain is stored without naming context or forest, under the empty
            // key, so all such domains fall into one group.
            if (domainInfo.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING)
            {
                domain = new ManagedDomain(domainInfo.Name!, domainInfo.Status, domainInfo.DefaultNamingContext, domainInfo.Mode);
                forestName = domainInfo.Forest!;
            }
            else
            {
                domain = new ManagedDomain(domainInfo.Name!, domainInfo.Status, null, 0);
                forestName = string.Empty;
            }

            if (!forestAndDomainMap.TryGetValue(forestName, out var forestDomains))
            {
                forestDomains = new List<ManagedDomain>();
                forestAndDomainMap.Add(forestName, forestDomains);
            }

            forestDomains.Add(domain);
        }

        // The old forests are cleared only after the enumeration of the service's domains has
        // completed.
        cacheInfo.Forests.Clear();

        // 'Forest' is empty for non-operational domains
        List<ManagedDomain>? unassignedDomains = null;

        foreach (var pair in forestAndDomainMap)
        {
            if (!string.IsNullOrEmpty(pair.Key))
            {
                string forestName = pair.Key;
                cacheInfo.Forests.Add(new ManagedForest(forestName, pair.Value));
            }
            else
            {
                // The empty-key group is held back so it is appended after every named forest,
                // whatever the dictionary order.
                if (!forestAndDomainMap.TryGetValue(string.Empty, out unassignedDomains))
                {
                    unassignedDomains = null;
                }
            }
        }

        if (unassignedDomains != null)
        {
            // The unnamed forest, with a null name, always comes last in the list.
            cacheInfo.Forests.Add(new ManagedForest(null, unassignedDomains));
        }
    }

    /// <summary>
    /// Holds the shared forests and the time of the last refresh; a timestamp equal to
    /// DateTime.MinValue means nothing has been fetched yet.
    /// </summary>
    private class CacheInfo
    {
        public List<ManagedForest> Forests { get { return this.forests; } }

        public DateTime CacheLastChecked
        {
            get { return this.cacheLastChecked; }
            set { this.cacheLastChecked = value; }
        }

        public bool Initialized
        {
            get { return this.cacheLastChecked != DateTime.MinValue ; }
        }

        private readonly List<ManagedForest> forests = new();
        private DateTime cacheLastChecked = DateTime.MinValue;
    }
}
