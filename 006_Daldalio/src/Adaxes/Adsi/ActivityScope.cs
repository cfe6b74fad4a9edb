/*
 * Holds a read-only, sorted list of scope items and answers membership questions about directory
 * objects, DNs and search results using first-match rules. Every constructor sorts the items with
 * ScopeItemComparer, so excluding items come before including ones and are then ordered by a fixed
 * type weight. Each query walks that order and lets the first item that matches an object decide,
 * so an exclusion that matches always beats an inclusion, and an object no item matches counts as
 * out of scope. The scope can also build a search source that combines the members of its
 * including items. That source then filters the combined results through a second scope made from
 * Invert() of each excluding item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Interop;
using System.DirectoryServices.Protocols;

namespace Daldalio.Adaxes.Adsi
{
    internal class ActivityScope
    {
        /// <summary>
        /// Sorted by ScopeItemComparer in every constructor, and the first-match loops below depend
        /// on that order. It is never null, but it can be empty.
        /// </summary>
        private ReadOnlyCollection<ScopeItem> scopeItems;


        /// <summary>
        /// Loads the scope item objects by DN from the replicated partition in one subtree search.
        /// An empty collection gives an empty scope without any directory call. DNs with no
        /// matching object, and results for which ScopeItem.Create returns null, are dropped
        /// silently, so the item count can be lower than the DN count.
        /// </summary>
        public ActivityScope(ICollection<string> scopeItemDNs)
        {
            if (scopeItemDNs == null)
            {
                throw new ArgumentNullException("scopeItemDNs");
            }

            List<ScopeItem> items = new List<ScopeItem>();

            if (scopeItemDNs.Count != 0)
            {
                DirectorySearcher searcher = new DirectorySearcher(null, false);
                searcher.SearchParameters.BaseObjectPath = BackendInfo.Current.ReplicatedPartition.PartitionPath;
                searcher.SearchParameters.Filter = FilterBuilder.CreateOrred("distinguishedName", scopeItemDNs);
                searcher.SearchParameters.PageSize = AdsiHelper.GetServerMaxPageSize(BackendInfo.Current.Server);
                searcher.SearchParameters.PropertiesToLoad.AddRange(new string[] {
                                                                        "objectGuid",
                                                                        "adm-ScopeBaseObjectGuid",
                                                                        "adm-ScopeBaseObjectDomain",
                                                                        "adm-ScopeExclude",
                                                                        "adm-ScopeInheritance",
                                                                        "adm-ScopeType"
                                                                    });
                searcher.SearchParameters.ReferralChasing = ADS_CHASE_REFERRALS_ENUM.ADS_CHASE_REFERRALS_NEVER;
                searcher.SearchParameters.SearchScope = ADS_SCOPEENUM.ADS_SCOPE_SUBTREE;

                foreach (AdmSearchResult item in searcher)
                {
                    ScopeItem scopeItem = ScopeItem.Create(item);
                    if (scopeItem != null)
                    {
                        items.Add(scopeItem);
                    }
                }

                // Sorting has to happen before the list is stored, because IsInScope and the
                // filtering methods rely on excluding items coming first.
                items.Sort(ScopeItemComparer.Instance);
            }

            this.scopeItems = items.AsReadOnly();
        }
        
        /// <summary>
        /// Builds the scope from results that were already fetched. It applies the same create,
        /// skip-null and sort steps as the DN constructor, but runs no search.
        /// </summary>
        public ActivityScope(ICollection<AdmSearchResult> scopeItemSearchResults)
        {
            if (scopeItemSearchResults == null)
            {
                throw new ArgumentNullException("scopeItemSearchResults");
            }

            List<ScopeItem> items = new List<ScopeItem>();

            foreach (AdmSearchResult item in scopeItemSearchResults)
            {
                ScopeItem scopeItem = ScopeItem.Create(item);
                if (scopeItem != null)
                {
                    items.Add(scopeItem);
                }
            }

            items.Sort(ScopeItemComparer.Instance);

            this.scopeItems = items.AsReadOnly();
        }

        /// <summary>
        /// Merges the items of several scopes into one list and sorts it again, so an exclusion
        /// from any source scope takes precedence over an inclusion from any other. Duplicate items
        /// are kept, and the initial capacity is the exact total item count.
        /// </summary>
        public ActivityScope(ICollection<ActivityScope> scopes)
        {
            List<ScopeItem> items = new List<ScopeItem>(scopes.Sum(scope => scope.scopeItems.Count));
            foreach (ActivityScope scope in scopes)
            {
                items.AddRange(scope.scopeItems);
            }

            items.Sort(ScopeItemComparer.Instance);

            this.scopeItems = items.AsReadOnly();
        }

        /// <summary>
        /// Copies the given items, so later changes to the caller's collection do not reach the
        /// scope, then sorts the copy.
        /// </summary>
        public ActivityScope(ICollection<ScopeItem> scopeItems)
        {
            if (scopeItems == null)
            {
                throw new ArgumentNullException("scopeItems");
            }

            List<ScopeItem> items = new List<ScopeItem>(scopeItems);

            items.Sort(ScopeItemComparer.Instance);

            this.scopeItems = items.AsReadOnly();
        }
        

        public bool IsEmpty
        {
            get
            {
                return scopeItems.Count == 0;
            }
        }

        public ReadOnlyCollection<ScopeItem> ScopeItems
        {
            get
            {
                return scopeItems;
            }
        }

        /// <summary>
        /// Returns the DNs whose first matching item is an excluding one.
        /// </summary>
        public ICollection<string> GetOnlyExcluded(ICollection<string> dns)
        {
            if (dns == null)
            {
                throw new ArgumentNullException("dns");
            }

            return GetIncludedOrExcludedObjectDNs(dns, true);
        }

        /// <summary>
        /// Returns the DNs whose first matching item is an including one.
        /// </summary>
        public ICollection<string> GetOnlyIncluded(ICollection<string> dns)
        {
            if (dns == null)
            {
                throw new ArgumentNullException("dns");
            }

            return GetIncludedOrExcludedObjectDNs(dns, false);
        }

        /// <summary>
        /// Returns the DNs whose first matching item, in sorted order, is an including item; DNs
        /// matched first by an excluding item, or by no item, are dropped. The input must not hold
        /// the same DN twice under case-insensitive comparison, because Dictionary.Add throws on a
        /// duplicate key.
        /// </summary>
        public ICollection<string> FilterByMembership(ICollection<string> dns, ScopeCache cache)
        {
            if (dns == null)
            {
                throw new ArgumentNullException("dns");
            }

            Dictionary<string, bool> filteredMap = new Dictionary<string, bool>(dns.Count, StringComparer.OrdinalIgnoreCase);

            foreach (string dn in dns)
            {
                filteredMap.Add(dn, false);
            }

            List<string> includedDns = new List<string>();
            for (int i = 0; i < scopeItems.Count; i++)
            {
                // Stops early once every DN has been claimed by some item.
                if (filteredMap.Count == 0)
                {
                    break;
                }

                // Each item only sees the DNs that no earlier item matched. Removing a DN after
                // its first match is what gives the earlier, excluding items precedence: with
                // items [exclude X, include Y], a DN matched by X is removed and never reaches Y.
                foreach (string includedDn in scopeItems[i].FilterByMembership(filteredMap.Keys, cache))
                {
                    if (!scopeItems[i].Exclude)
                    {
                        includedDns.Add(includedDn);
                    }

                    filteredMap.Remove(includedDn);
                }
            }

            return includedDns;
        }

        /// <summary>
        /// Returns the include or exclude verdict of the first item that contains the object, and
        /// false when no item contains it. The items test the non-pipelined form of the object, and
        /// obj must also implement IAdmObject or the cast throws InvalidCastException.
        /// </summary>
        public bool IsInScope(IAdmTop obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            IAdmObject objIAdmObject = ((IAdmObject)obj).AsNonPipelined();

            foreach (ScopeItem scopeItem in scopeItems)
            {
                if (scopeItem.IsInScope(objIAdmObject))
                {
                    return !scopeItem.Exclude;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps the results whose first matching item is an including one.
        /// </summary>
        public ICollection<AdmSearchResult> IntersectSearchResults(ICollection<AdmSearchResult> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return PerformSearchResultFilterOperation(source, SetOperation.Intersect);
        }

        /// <summary>
        /// Keeps the results whose first matching item is an excluding one, plus the results that
        /// no item matches.
        /// </summary>
        public ICollection<AdmSearchResult> ComplementSearchResult(ICollection<AdmSearchResult> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return PerformSearchResultFilterOperation(source, SetOperation.Complement);
        }

        public ISearchResultSourceFactory CreateMembersSearchResultSourceFactory()
        {
            return new ScopeSearchResultSourceFactory(this);
        }

        /// <summary>
        /// Resolves every item against the given object and returns a new scope, leaving this one
        /// unchanged. The ScopeItem constructor sorts the resolved items again.
        /// </summary>
        public ActivityScope ResolveValueReferences(IAdmObject objectToResolveValueReferences)
        {
            List<ScopeItem> resolvedItems = new List<ScopeItem>();
            foreach (ScopeItem item in ScopeItems)
            {
                resolvedItems.Add(item.ResolveValueReferences(objectToResolveValueReferences));
            }
            return new ActivityScope(resolvedItems);
        }

        /// <summary>
        /// Only including items are asked, so an empty scope, or one with only exclusions, returns
        /// false.
        /// </summary>
        public bool CanHaveObjectsInDomain(string domainName)
        {
            foreach (ScopeItem item in ScopeItems)
            {
                if (!item.Exclude && item.CanHaveObjectsInDomain(domainName))
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Assigns each DN to the first item that matches it; DNs first matched by an item of the
        /// other kind are dropped, following first-match order.
        /// </summary>
        private ICollection<string> GetIncludedOrExcludedObjectDNs(ICollection<string> sourceDNs, bool returnExcluded)
        {
            // The set is case-insensitive, so duplicate input DNs collapse into one and appear at
            // most once in the result. DNs that no item matches end up in neither GetOnlyIncluded
            // nor GetOnlyExcluded.
            HashSet<string> filteredDnsSet = new HashSet<string>(sourceDNs, StringComparer.OrdinalIgnoreCase);
            List<string> includedDns = new List<string>();
            for (int i = 0; i < scopeItems.Count; i++)
            {
                if (filteredDnsSet.Count == 0)
                {
                    break;
                }

                // Example for GetOnlyIncluded (returnExcluded false) with items [exclude X,
                // include Y] and a DN that both match: the first pass takes the else branch and
                // removes the DN, so Y never sees it and the result leaves it out.
                if (scopeItems[i].Exclude == returnExcluded)
                {
                    // A null cache is passed here, whereas the public FilterByMembership forwards
                    // the caller's ScopeCache.
                    ICollection<string> matchedDns = scopeItems[i].FilterByMembership(filteredDnsSet, null);
                    filteredDnsSet.ExceptWith(matchedDns);

                    includedDns.AddRange(matchedDns);
                }
                else
                {
                    filteredDnsSet.ExceptWith(scopeItems[i].FilterByMembership(filteredDnsSet, null));
                }
            }

            return includedDns;
        }

        private List<AdmSearchResult> PerformSearchResultFilterOperation(ICollection<AdmSearchResult> source, SetOperation operation)
        {
            // Results are keyed by DN, case-insensitively; the first result for a DN wins and
            // later duplicates are dropped. Results whose AdsPath is not a DN path are never
            // keyed, so neither operation returns them.
            Dictionary<string, AdmSearchResult> rightSearchResultsMap = new Dictionary<string, AdmSearchResult>(source.Count, StringComparer.OrdinalIgnoreCase);
            foreach (AdmSearchResult searchResult in source)
            {
                if (searchResult.AdsPath.PathType == AdsPathType.DN)
                {
                    if (!rightSearchResultsMap.ContainsKey(searchResult.AdsPath.DN))
                    {
                        rightSearchResultsMap.Add(searchResult.AdsPath.DN, searchResult);
                    }
                }
            }

            List<AdmSearchResult> filteredSearchResults = new List<AdmSearchResult>();
            foreach (ScopeItem scopeItem in scopeItems)
            {
                if (rightSearchResultsMap.Count == 0)
                {
                    break;
                }

                // As in FilterByMembership, each item sees only results that no earlier item has
                // claimed, and a claimed result is removed whether or not it is kept.
                foreach (string dn in scopeItem.FilterByMembership(rightSearchResultsMap.Keys, null))
                {
                    AdmSearchResult searchResult;
                    if (rightSearchResultsMap.TryGetValue(dn, out searchResult))
                    {
                        switch (operation)
                        {
                            case SetOperation.Intersect:
                                if (!scopeItem.Exclude)
                                {
                                    filteredSearchResults.Add(searchResult);
                                }
                                break;
                            case SetOperation.Complement:
                                if (scopeItem.Exclude)
                                {
                                    filteredSearchResults.Add(searchResult);
                                }
                                break;
                            default:
                                return filteredSearchResults;
                        }

                        rightSearchResultsMap.Remove(dn);
                    }
                }
            }

            // Results no item matched are outside the scope, so the complement keeps them. They
            // are appended after the matched ones, so the output follows item order first.
            if (operation == SetOperation.Complement)
            {
                filteredSearchResults.AddRange(rightSearchResultsMap.Values);
            }

            return filteredSearchResults;
        }


        private enum SetOperation
        {
            Intersect,
            Complement
        }

        /// <summary>
        /// Orders items with excluding ones first, then by type weight, then by the integer value
        /// of Inheritance, then by base object path; null sorts before any item. Example: an
        /// including OU item (weight 3) sorts after every excluding item and before an including
        /// group item (weight 4).
        /// </summary>
        private class ScopeItemComparer: Comparer<ScopeItem>
        {
            public static Comparer<ScopeItem> Instance
            {
                get
                {
                    return instance;
                }
            }

            /// <summary>
            /// Types not listed here get 100, so they sort after all listed types within the same
            /// Exclude group.
            /// </summary>
            private static int GetTypeWeight(ADM_SCOPEBASEOBJECTTYPE_ENUM type)
            {
                switch (type)
                {
                    case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_CONTAINER:
                        return 1;
                    case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPE_DOMAIN:
                        return 2;
                    case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPE_OU:
                        return 3;
                    case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPEBASEOBJECTTYPE_GROUP:
                        return 4;
                    case ADM_SCOPEBASEOBJECTTYPE_ENUM.ADM_SCOPE_USER:
                        return 5;
                    default:
                        return 100;
                }
            }

            public override int Compare(ScopeItem x, ScopeItem y)
            {
                if (x == null)
                {
                    return (y == null) ? 0 : -1;
                }
                else if (y == null)
                {
                    return 1;
                }

                if (x.Exclude != y.Exclude)
                {
                    return x.Exclude ? -1 : 1;
                }

                if (x.Type != y.Type)
                {
                    return Comparer<int>.Default.Compare(GetTypeWeight(x.Type), GetTypeWeight(y.Type));
                }

                if (x.Inheritance != y.Inheritance)
                {
                    return Comparer<int>.Default.Compare((int) x.Inheritance, (int) y.Inheritance);
                }

                // Ties on every other key fall back to comparing the base object paths.
                return x.BaseObjectPath.CompareTo(y.BaseObjectPath);
            }


            private static readonly ScopeItemComparer instance = new ScopeItemComparer();
        }

        /// <summary>
        /// Builds one member search source for each including item. It also collects Invert() of
        /// each excluding item into a separate scope, which filters the combined results.
        /// </summary>
        private class ScopeSearchResultSourceFactory : SearchResultSourceFactoryBase
        {
            private ActivityScope scope;

            public ScopeSearchResultSourceFactory(ActivityScope scope)
            {
                this.scope = scope;
            }

            protected override ISearchResultSource CreateNonPipelinedSource(SearchParameters searchParameters, ClientContext clientContext)
            {
                List<ISearchResultSource> searchSources = new List<ISearchResultSource>();
                List<ScopeItem> excludingScopeItems = new List<ScopeItem>();
                try
                {
                    foreach (ScopeItem scopeItem in scope.ScopeItems)
                    {
                        if (scopeItem.Exclude)
                        {
                            excludingScopeItems.Add(scopeItem.Invert());
                        }
                        else
                        {
                            ISearchResultSource searchSource = scopeItem.CreateMembersSearchResultSource(clientContext);
                            searchSources.Add(searchSource);
                        }
                    }

                    ActivityScope excludingScope = null;
                    // With no excluding items the scope stays null, and results pass through
                    // unfiltered.
                    if (excludingScopeItems.Count != 0)
                    {
                        excludingScope = new ActivityScope(excludingScopeItems);
                    }

                    return new ScopeSearchResultSource(excludingScope, searchSources, clientContext);
                }
                catch (Exception)
                {
                    // If creating any source fails, the sources created so far are disposed before
                    // the exception is rethrown, since nothing else holds them yet.
                    foreach (ISearchResultSource searchSource in searchSources)
                    {
                        IDisposable disposable = searchSource as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }

                    throw;
                }
            }
        }

        private class ScopeSearchResultSource : AggregateSearchResultSource
        {
            private ActivityScope excludingScope;

            public ScopeSearchResultSource(ActivityScope excludingScope, ICollection<ISearchResultSource> innerSources, ClientContext clientContext)
                : base(innerSources, true, clientContext)
            {
                this.excludingScope = excludingScope;
            }

            /// <summary>
            /// Each batch is passed through ComplementSearchResult of the excluding scope before it
            /// is added. Only results that this scope's first matching item marks as excluded, or
            /// that no item matches, are kept.
            /// </summary>
            protected override void AddSearchResults(SearchFetchingResultBuilder resultBuilder, ICollection<AdmSearchResult> searchResults)
            {
                if (excludingScope != null)
                {
                    searchResults = excludingScope.ComplementSearchResult(searchResults);
                }

                base.AddSearchResults(resultBuilder, searchResults);
            }
        }
    }
}
