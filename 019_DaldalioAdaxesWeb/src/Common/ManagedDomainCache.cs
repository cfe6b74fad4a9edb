/*
 * Builds, per session, a time-limited snapshot of managed domains grouped into forests, and
 * answers domain and forest lookups from that snapshot. The constructor reads the snapshot from
 * the HTTP session, or from the request items when there is no session. If the snapshot is missing
 * or older than the refresh timeout, it queries the nearest service, probes each domain and stores
 * the result back in the context. Storing also subscribes once per process to the current-user
 * change event, whose handler drops the session entry so the next request rebuilds it with the new
 * user's credentials.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Authentication;

namespace Daldalio.Adaxes.Web.Common {
    /// <summary>
    /// Provides methods for access to list of managed domains and forests in context of current user.
    /// </summary>
    public sealed class ManagedDomainCache {
        /// <summary>
        /// The same key is used for both the session and the request items, so a snapshot saved in
        /// items can later be promoted into the session.
        /// </summary>
        private const string cacheKey = "ManagedDomainCache.cacheInfo";
        /// <summary>
        /// Age limit after which a stored snapshot is discarded and rebuilt on the next
        /// construction.
        /// </summary>
        private static readonly TimeSpan cacheRefreshTimeout = new TimeSpan(0, 30, 0);  // 30 minutes
        /// <summary>
        /// Guards the one-time event subscription, which is shared by all instances across
        /// requests.
        /// </summary>
        private static readonly object changeCurrentUserSubscriptionSyncRoot = new object();

        /// <summary>
        /// Assigned only in the constructor and never null afterwards, so the lookup methods can
        /// use it without checks.
        /// </summary>
        private CacheInfo cacheInfo;
        /// <summary>
        /// Static, so the event handler is attached at most once per application domain rather than
        /// once per request.
        /// </summary>
        private static bool isChangeCurrentUserSubscribed;

        /// <summary>
        /// Create instance of <see cref="ManagedDomainCache"/> and load list of domains.
        /// </summary>
        /// <param name="httpContext">Context of the HTTP request.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="httpContext"/> is null.</exception>
        public ManagedDomainCache(IHttpContext httpContext) {
            if (httpContext == null) {
                throw new ArgumentNullException("httpContext");
            }

            // A stale snapshot is treated like a missing one, so the two cases below share a
            // single reload path.
            this.cacheInfo = GetCacheInfoFromContext(httpContext);
            if (this.cacheInfo != null && !this.cacheInfo.IsCacheUpToDate()) {
                this.cacheInfo = null;
            }

            if (this.cacheInfo == null) {
                this.cacheInfo = LoadCacheInfo(httpContext);
                // Saving also replaces the stale entry, which restarts the 30-minute window from
                // this load.
                SaveCacheInfoInContext(this.cacheInfo, httpContext);
            }
        }

        /// <summary>
        /// Get list of managed forests.
        /// </summary>
        public IList<ManagedForest> GetForests() {
            // Returns the snapshot's read-only wrapper, so callers can't add or remove forests,
            // but the forest objects are shared with every other reader of the same session.
            return this.cacheInfo.Forests;
        }

        /// <summary>
        /// Get list of managed domains.
        /// </summary>
        /// <param name="onlyOperational">Return only operational domains (with status
        /// <see cref="ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING"/>).</param>
        public IList<ManagedDomain> GetDomains(bool onlyOperational) {
            // Flattens all forests into a new list; for example, a forest with one operating and
            // one inactive domain contributes two entries when onlyOperational is false and one
            // when it is true.
            List<ManagedDomain> domainList = new List<ManagedDomain>();
            foreach (ManagedForest forest in this.cacheInfo.Forests) {
                if (!onlyOperational) {
                    domainList.AddRange(forest.Domains);
                }
                else {
                    foreach (ManagedDomain domain in forest.Domains) {
                        if (domain.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING) {
                            domainList.Add(domain);
                        }
                    }
                }
            }

            return domainList;
        }

        /// <summary>
        /// Query managed domains within the same forest as the given one. Forest with that domain is searched
        /// in both forest domain names and child domain names.
        /// </summary>
        /// <param name="domainName">Case-insensitive domain name to match against namespace names</param>
        /// <exception cref="ArgumentException">If <paramref name="domainName"/> is null or empty.</exception>
        /// <exception cref="InvalidDomainException">The domain specified as the operation target is invalid.</exception>
        public IList<ManagedDomain> GetDomainsFromTheSameForest(string domainName) {
            ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");

            foreach (ManagedForest forest in this.cacheInfo.Forests) {
                // A forest name match wins before that forest's domains are checked; the group of
                // domains without a forest has a null name and is never matched here.
                if (StringComparer.OrdinalIgnoreCase.Equals(forest.Name, domainName)) {
                    return new List<ManagedDomain>(forest.Domains);
                }
                
                // A match on any child domain returns its whole forest, so passing the name of a
                // domain that has no forest returns every domain in that group.
                foreach (ManagedDomain domain in forest.Domains) {
                    if (StringComparer.OrdinalIgnoreCase.Equals(domain.Name, domainName)) {
                        return new List<ManagedDomain>(forest.Domains);
                    }
                }
            }

            // Thrown when no forest or domain name matches, reporting the inactive status.
            throw new InvalidDomainException(ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE);
        }

        /// <summary>
        /// Return managed domain with the specified name. Please note that managed domain name
        /// should be equal to domain DNS name. NetBIOS name (as well as any other properties)
        /// is ignored.
        /// </summary>
        /// <param name="domainName">Managed domain name to search for.</param>
        /// <exception cref="ArgumentException">If <paramref name="domainName"/> is null or empty.</exception>
        /// <exception cref="InvalidDomainException">If <paramref name="domainName"/> is not within managed domains.</exception>
        public ManagedDomain GetDomain(string domainName) {
            ExceptionHelper.ThrowIfNullOrEmpty(domainName, "domainName");
            // Domains of every status are searched, and the first case-insensitive DNS name match
            // is returned.
            foreach (ManagedForest forest in this.cacheInfo.Forests) {
                foreach (ManagedDomain domain in forest.Domains) {
                    if (StringComparer.OrdinalIgnoreCase.Equals(domain.Name, domainName)) {
                        return domain;
                    }
                }
            }

            throw new InvalidDomainException(ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_INACTIVE);
        }

        #region -- Save/Load cached info -------------------

        /// <summary>
        /// With no session, only the per-request items can hold a snapshot, so it lasts only for
        /// the current request.
        /// </summary>
        private static CacheInfo GetCacheInfoFromContext(IHttpContext httpContext) {
            if(httpContext.Session == null) {
                if(httpContext.Items.Contains(cacheKey)) {
                    return (CacheInfo)httpContext.Items[cacheKey];
                }

                return null;
            }

            CacheInfo cacheInfo = (CacheInfo)httpContext.Session[cacheKey];
            if(cacheInfo == null) {
                // With a session but no session entry, a snapshot saved in items earlier in this
                // request is reused instead of being reloaded.
                if(httpContext.Items.Contains(cacheKey)) {
                    cacheInfo = (CacheInfo)httpContext.Items[cacheKey];
                    // Copying it into the session lets later requests reuse it.
                    httpContext.Session[cacheKey] = cacheInfo;
                }
            }

            return cacheInfo;
        }

        private static void SaveCacheInfoInContext(CacheInfo cacheInfo, IHttpContext httpContext) {
            // Subscribing before storing means a user change that follows clears the stored
            // snapshot.
            EnsureChangeCurrentUserSubscribed();

            // Prefers the session so the snapshot outlives the request; the items fallback lasts
            // only for this request.
            if(httpContext.Session != null) {
                httpContext.Session[cacheKey] = cacheInfo;
            } else {
                httpContext.Items[cacheKey] = cacheInfo;
            }
        }

        private static CacheInfo LoadCacheInfo(IHttpContext context) {
            // Every domain and forest in the snapshot comes from this one service's list of
            // managed domains.
            IAdmService rootAdmService = AdaxesServiceFactory.Instance.GetNearestService(context);

            // Dictionary key is the forest name
            Dictionary<string, List<ManagedDomain>> managedDomainsDictionary = new Dictionary<string, List<ManagedDomain>>(StringComparer.OrdinalIgnoreCase);
            IADsCollection managedDomains = rootAdmService.GetManagedDomains();

            foreach (IAdmManagedDomainInfo managedDomain in managedDomains) {
                // Default context bindability - system degrades gracefully whenever default context isn't bindable
                bool isDefaultNamingContextAccessible = false;

                // Exchange availability
                bool isExchangeSupported = false;
                // Only domains exposing the extended interface are pinged; for the rest, Exchange
                // support stays false.
                IAdmManagedDomainInfo2 managedDomainInfo2 = managedDomain as IAdmManagedDomainInfo2;
                if (managedDomainInfo2 != null) {
                    try {
                        // Any failure here, whether in the ping or in reading the Exchange flag,
                        // leaves isExchangeSupported false and does not stop the loop.
                        managedDomainInfo2.Ping();
                        isExchangeSupported = managedDomainInfo2.IsExchangeSupported;
                    } catch (Exception) {
                        // error checking the connection
                    }
                }

                ManagedDomain domain;
                string forestName;
                // Only operating domains are probed for bindability and keep their naming context,
                // mode and forest name.
                if (managedDomain.Status == ADM_MANAGEDDOMAINSTATUS_ENUM.ADM_MANAGEDDOMAINSTATUS_OPERATING) {
                    // Probes with the current user's credentials, which is why a user change must
                    // clear the snapshot.
                    isDefaultNamingContextAccessible = DetermineIfDefaultContextBindable(managedDomain.Name,
                        managedDomain.DefaultNamingContext, rootAdmService, context.CurrentUser.Credential);
                    domain = new ManagedDomain(managedDomain.Name, managedDomain.NetbiosName,
                        managedDomain.Status,
                        managedDomain.DefaultNamingContext,
                        managedDomain.Mode,
                        isExchangeSupported,
                        isDefaultNamingContextAccessible);
                    forestName = managedDomain.Forest;
                } else {
                    // Non-operating domains get a null naming context, an unknown functional level
                    // and no accessible default context.
                    domain = new ManagedDomain(managedDomain.Name, managedDomain.NetbiosName,
                        managedDomain.Status,
                        null,
                        ADM_DOMAIN_FUNCTIONAL_LEVEL_ENUM.ADM_DOMAIN_FUNCTIONAL_LEVEL_UNKNOWN,
                        isExchangeSupported,
                        isDefaultNamingContextAccessible);
                    // The empty key collects these domains into one group that has no forest.
                    forestName = string.Empty;
                }

                List<ManagedDomain> domains;
                // The dictionary compares keys ignoring case, so forest names that differ only in
                // case end up in one forest.
                if (!managedDomainsDictionary.TryGetValue(forestName, out domains)) {
                    domains = new List<ManagedDomain>();
                    managedDomainsDictionary.Add(forestName, domains);
                }
                domains.Add(domain);
            }

            List<ManagedForest> forests = new List<ManagedForest>();
            foreach (KeyValuePair<string, List<ManagedDomain>> pair in managedDomainsDictionary) {
                // The empty-key group is skipped here so it can be appended once, below.
                if (string.IsNullOrEmpty(pair.Key)) continue;
                string forestName = pair.Key;
                forests.Add(new ManagedForest(forestName, pair.Value));
            }

            List<ManagedDomain> domainsWithoutForest;
            // Domains with an empty forest key, including every non-operating one, become one
            // forest with a null name placed after all named forests.
            if(managedDomainsDictionary.TryGetValue(string.Empty, out domainsWithoutForest)) {
                forests.Add(new ManagedForest(null, domainsWithoutForest));
            }

            return new CacheInfo(forests);
        }

        /// <summary>
        /// Check whether default naming context is bindable
        /// </summary>
        private static bool DetermineIfDefaultContextBindable(string domainName,
            string defaultNamingContext, IAdmService admService, NetworkCredential credential) {
            // Builds the directory path from the domain's DNS name and its default naming context.
            AdsPath path = new AdsPath(domainName, defaultNamingContext);
            string userName = null;
            string password = null;
            // Without a credential, the user name and password stay null when the object is
            // opened.
            if(credential != null) {
                userName = NetworkCredentialHelper.ExtractUserName(credential);
                password = credential.Password;
            }
            try {
                // Bindable means the object opens and its name property is non-null.
                IAdmTop taggedObj = (IAdmTop)admService.OpenObject(path.ToString(), userName, password, 0);
                return taggedObj.Get("name") != null;
            } catch(Exception) {
                // Any error while opening or reading counts as not bindable, so one unreachable
                // domain can't break the whole load.
                return false;
            }
        }

        /// <summary>
        /// Clear the session cache whenever the current user is changed
        /// </summary>
        private static void EnsureChangeCurrentUserSubscribed() {
            // Double-checked test: the first check skips the lock on later calls, and the second
            // stops two threads that passed the first from both subscribing.
            if(!isChangeCurrentUserSubscribed) {
                lock(changeCurrentUserSubscriptionSyncRoot) {
                    if(!isChangeCurrentUserSubscribed) {
                        AuthenticationUtils.ChangeCurrentUser += AuthenticationUtils_ChangeCurrentUser;
                        isChangeCurrentUserSubscribed = true;
                    }
                }
            }
        }

        private static void AuthenticationUtils_ChangeCurrentUser(object sender, ChangeCurrentUserEventArgs e) {
            // Only the session entry is removed; a snapshot held in request items stays for the
            // rest of that request.
            if(e.Context.Session != null) {
                e.Context.Session.Remove(cacheKey);
            }
        }

        /// <summary>
        /// An immutable snapshot of the forest list plus the time it was created.
        /// </summary>
        private class CacheInfo : ICollectableValue {
            public CacheInfo(List<ManagedForest> forests) {
                // Wraps the list as read-only, so the snapshot's contents stay fixed after
                // loading.
                this.forests = forests.AsReadOnly();
            }

            private ReadOnlyCollection<ManagedForest> forests;
            public ReadOnlyCollection<ManagedForest> Forests {
                get { return this.forests; }
            }

            /// <summary>
            /// Taken when the snapshot is constructed, so its age counts from the end of loading.
            /// </summary>
            private readonly DateTime whenCreated = DateTime.Now;
            public bool IsCacheUpToDate() {
                // For example, a snapshot created at 10:00 is current at 10:29 and stale from
                // 10:30 onward, because the comparison is strictly greater than.
                DateTime cacheOutdatedTime = this.whenCreated.Add(cacheRefreshTimeout);
                return cacheOutdatedTime > DateTime.Now;
            }

            public object GetCollectObject() {
                return this;
            }
        }

        #endregion
    }
}
