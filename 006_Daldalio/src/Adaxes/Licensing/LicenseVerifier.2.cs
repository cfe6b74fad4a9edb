/*
 * Counts users that need a license: users matching LicenseVerifier's enabled-and-not-expired
 * criteria in every operating managed domain, minus accounts the unmanaged-accounts cache lists.
 * Counts are cached per domain together with the host queried and its highest committed USN. A
 * later refresh can then skip a domain or only advance its USN when no user changed, instead of
 * recounting. The whole cache expires after its lifetime. Event handlers clear it entirely or drop
 * one domain and force the next GetCount to refresh.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Timers;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Management;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Licensing
{
    /// <summary>
    /// The exception that is thrown for an unknown trait type.
    /// </summary>
    public class UnknownTraitTypeException : Exception
    {
        /// <summary>
        /// Creates default instance of the exception.
        /// </summary>
        public UnknownTraitTypeException()
            : base()
        {
        }

        /// <summary>
        /// Creates an instance of the exception with the message specified.
        /// </summary>
        /// <param name="message">Message describing exception issue.</param>
        public UnknownTraitTypeException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates an instance of the exception with the message specified.
        /// </summary>
        /// <param name="message">Message describing exception issue.</param>
        /// <param name="innerException">The exception that caused this one.</param>
        public UnknownTraitTypeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    internal class UsersRequiringLicense
    {
        public static UsersRequiringLicense Instance
        {
            get
            {
                return instance.Value;
            }
        }

        /// <summary>
        /// Lazy's default thread-safe mode runs this factory once. The event subscriptions are made
        /// together with creation, so only the singleton is invalidated by events, while directly
        /// constructed instances rely on expiry alone.
        /// </summary>
        private static readonly Lazy<UsersRequiringLicense> instance =
            new Lazy<UsersRequiringLicense>(() =>
            {
                var result = new UsersRequiringLicense(TimeSpan.FromMinutes(3));

                var unamagedAccCache = UnmanagedAccountsCache.Instance;
                unamagedAccCache.CacheUpdated += result.UnmanagedAccountsCache_OnCacheUpdated;

                ManagedDomainServices.Registration += result.ManagedDomainServices_OnRegistration;
                ManagedDomainServices.StatusChanged += result.ManagedDomainServices_OnStatusChanged;

                return result;
            });

        /// <summary>
        /// A per-domain snapshot: the host that answered, its highest committed USN when last
        /// checked, and the user count from the last full count.
        /// </summary>
        private readonly struct DomainUsersCache
        {
            public readonly string DnsHostName;
            public readonly long MaxUsn;
            public readonly int UsersCount;

            public DomainUsersCache(string dnsHostname, long maxUsn, int usersCount)
            {
                this.DnsHostName = dnsHostname;
                this.MaxUsn = maxUsn;
                this.UsersCount = usersCount;
            }

            /// <summary>
            /// Used when no user changed since the old USN, so the count carries over and only the
            /// watermark moves forward.
            /// </summary>
            public DomainUsersCache CloneWithNewUsn(long usn)
            {
                return new DomainUsersCache(DnsHostName, usn, UsersCount);
            }
        }

        private readonly TimeSpan cacheLifetime;
        private readonly object syncRoot = new object();

        private Dictionary<string, DomainUsersCache> domainUsersCache = new Dictionary<string, DomainUsersCache>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Starting at MinValue makes the first GetCount refresh.
        /// </summary>
        private DateTime cacheExpirationDate = DateTime.MinValue;

        public UsersRequiringLicense(TimeSpan cacheLifetime)
        {
            this.cacheLifetime = cacheLifetime;
        }

        /// <summary>
        /// Everything runs under syncRoot, so a refresh and the event handlers never interleave.
        /// The result sums every cached entry, including domains skipped in this refresh because
        /// they are not operating or failed. For example, entries of 120 and 30 return 150.
        /// </summary>
        public int GetCount()
        {
            lock (syncRoot)
            {
                if (DateTime.Now >= cacheExpirationDate)
                {
                    RefreshCache();
                }

                int currentAllowedUsersNumber = 0;

                foreach (var cache in domainUsersCache)
                {
                    currentAllowedUsersNumber += cache.Value.UsersCount;
                }

                return currentAllowedUsersNumber;
            }
        }

        /// <summary>
        /// A change to the unmanaged-account list can alter every domain's count, so the whole
        /// cache is cleared.
        /// </summary>
        internal void UnmanagedAccountsCache_OnCacheUpdated(object sender, EventArgs e)
        {
            lock (syncRoot)
            {
                InvalidateCache();
            }
        }

        internal void ManagedDomainServices_OnRegistration(object sender, ManagedDomainRegistrationEventArgs e)
        {
            lock (syncRoot)
            {
                InvalidateCache(e.ManagedDomain);
            }
        }

        internal void ManagedDomainServices_OnStatusChanged(object sender, ManagedDomainStatusEventArgs e)
        {
            lock (syncRoot)
            {
                InvalidateCache(e.ManagedDomain);
            }
        }

        /// <summary>
        /// USNs are local to each domain controller, so a cached entry is only reused when the same
        /// host answers. If the USN is unchanged the entry stays as is. Otherwise the domain is
        /// searched for users changed or deleted since the cached USN. For example, cached (dc1,
        /// 5000, 40) with dc1 now at 5200 and no such users becomes (dc1, 5200, 40). A different
        /// host, a missing entry or a detected change leads to a full recount.
        /// </summary>
        private void RefreshCache()
        {
            foreach (var domain in ManagedDomainServices.AllManagedDomains)
            {
                if (!domain.Status.IsOperating)
                {
                    continue;
                }

                try
                {
                    var serverInfo = ServerInfoFactory.GetServerInfo(domain.Name);
                    string domainDnsHostname = serverInfo.RootDse.DnsHostname;
                    long maxUsn = serverInfo.RootDse.FetchHighestCommittedUsn();

                    DomainUsersCache domainCache;
                    if (domainUsersCache.TryGetValue(domain.Name, out domainCache)
                        && StringComparer.OrdinalIgnoreCase.Equals(domainDnsHostname, domainCache.DnsHostName))
                    {
                        if (maxUsn == domainCache.MaxUsn)
                        {
                            continue;
                        }

                        if (!IsAnyUserChanged(domain, domainCache.MaxUsn))
                        {
                            domainUsersCache[domain.Name] = domainCache.CloneWithNewUsn(maxUsn);
                            continue;
                        }
                    }

                    int domainUsersCount = CalculateNumberOfUsers(domain);
                    domainUsersCache[domain.Name] = new DomainUsersCache(domainDnsHostname, maxUsn, domainUsersCount);
                }
                catch
                {
                    // ignore
                }
            }

            // The expiry moves forward even when some domains failed, so they are retried only
            // after the lifetime passes or an event invalidates the cache.
            cacheExpirationDate = DateTime.Now.Add(cacheLifetime);
        }

        private void InvalidateCache()
        {
            domainUsersCache.Clear();
            cacheExpirationDate = DateTime.MinValue;
        }

        /// <summary>
        /// Drops one domain and forces a refresh; the other domains' entries stay and can still be
        /// reused by the USN check.
        /// </summary>
        private void InvalidateCache(ManagedDomain domain)
        {
            domainUsersCache.Remove(domain.Name);
            cacheExpirationDate = DateTime.MinValue;
        }

        /// <summary>
        /// Only objectSid is loaded, because it is all that is needed to test each result against
        /// the unmanaged-accounts cache. Results without objectSid are not counted.
        /// </summary>
        private int CalculateNumberOfUsers(ManagedDomain domain)
        {
            var searcher = DirectorySearcherBuilder.Default(domain)
                .DoNotCacheResults()
                .AddPropertiesToLoad("objectSid")
                .Criteria(LicenseVerifier.BuildEnabledAndNotExpiredUsersCriteria())
                .Build();

            int n = 0;
            foreach (var searchResult in searcher)
            {
                var objectSidName = "objectSid";
                if (searchResult.Properties.Contains(objectSidName))
                {
                    var objectSid = new Sid((byte[])searchResult.Properties[objectSidName].Value, 0);
                    if (!UnmanagedAccountsCache.Instance.IsAccountUnmanaged(objectSid))
                    {
                        n++;
                    }
                }
            }
            return n;
        }

        private bool IsAnyUserChanged(ManagedDomain domain, long maxUsn)
        {
            // The deletion search runs only when the created-or-updated search finds nothing.
            return IsAnyUserCreatedOrUpdated(domain, maxUsn) || IsAnyUsersDeleted(domain, maxUsn);
        }

        /// <summary>
        /// Only existence matters, so a size limit of 1 and a single MoveNext are enough. It
        /// returns true when at least one user has uSNChanged above the cached USN.
        /// </summary>
        private bool IsAnyUserCreatedOrUpdated(ManagedDomain domain, long maxUsn)
        {
            var criteria = new Criteria(
                new CompoundCriteriaItem
                {
                    Items =
                    {
                        new SimpleCriteriaItem
                        {
                            Property = "uSNChanged",
                            Operator = "gt",
                            Values = { maxUsn },
                        },
                    },
                },
                "user");

            using (var enumerator = DirectorySearcherBuilder.Default(domain)
                .DoNotCacheResults()
                .Criteria(criteria)
                .SizeLimit(1)
                .Build()
                .GetEnumerator())
            {
                return enumerator.MoveNext();
            }
        }

        /// <summary>
        /// Deleted users do not appear in normal searches, so this enables a tombstone search for
        /// deleted users whose uSNChanged exceeds the cached USN.
        /// </summary>
        private bool IsAnyUsersDeleted(ManagedDomain domain, long maxUsn)
        {
            var criteria = new Criteria(
                new CompoundCriteriaItem
                {
                    Items =
                    {
                        new SimpleCriteriaItem
                        {
                            Property = "isDeleted",
                            Operator = "eq",
                            Values = { true },
                        },
                        new SimpleCriteriaItem
                        {
                            Property = "uSNChanged",
                            Operator = "gt",
                            Values = { maxUsn },
                        },
                    },
                },
                "user");

            using (var enumerator = DirectorySearcherBuilder.Default(domain)
                .DoNotCacheResults()
                .Criteria(criteria)
                .Tombstone(true)
                .SizeLimit(1)
                .Build()
                .GetEnumerator())
            {
                return enumerator.MoveNext();
            }
        }
    }
}
