/*
 * Resolves Azure AD directory objects by GUID and maps object GUIDs to distinguished names for the
 * connector. Every search first passes through GetDomain, which accepts a forest only if it is an
 * Azure AD forest whose first managed domain is operating; otherwise the caller gets an empty or
 * null result. FindObject tries each Azure AD managed forest in turn and stops at the first one
 * that yields a match. ConvertToDNs searches the cloud domain, holds back synced objects whose
 * on-premises domain is listed in DomainsToHideSyncedObjectsFrom, and then runs one more search
 * per such domain through AddConvertedOnPremiseDNs, so the result maps those objects' cloud GUIDs
 * to the DNs of their on-premises copies.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Ldap;
using System.Linq;

namespace Daldalio.Adaxes.Directory.Connectors.Azure
{
    internal class AzureADDirectoryConnectorQueries : DirectoryConnectorQueries<AzureADDirectoryConnector>
    {
        public AzureADDirectoryConnectorQueries(AzureADDirectoryConnector connector)
            : base(connector)
        {
        }

        #region DirectoryConnectorQueries methods overrides

        /// <summary>
        /// Builds a GUID criterion and searches every Azure AD managed forest, returning the first
        /// matching result, or null when no forest finds the object.
        /// </summary>
        public override AdmSearchResult FindObject(Guid objectGuid, params string[] requiredAttributes)
        {
            var criteria = Criteria.Criteria.Create(objectGuid);
            return FindObject(ManagedDomainServices.GetManagedForests(DirectoryType.AzureAD), criteria, requiredAttributes);
        }

        #endregion DirectoryConnectorQueries methods overrides

        #region Searching

        /// <summary>
        /// Delegates to the static overload, which returns every match in the forest's domain as a
        /// list.
        /// </summary>
        public override IList<AdmSearchResult> FindObjects(
            ManagedForest forest, Criteria.Criteria criteria, bool oneObjectExpected, string[] requiredAttributes)
        {
            return FindObjects(forest, criteria, requiredAttributes);
        }

        /// <summary>
        /// Returns a map keyed by cloud object GUID; GUIDs with no match are simply absent, and the
        /// map is empty when the forest has no usable domain.
        /// </summary>
        public override IDictionary<Guid, string> ConvertToDNs(
            ManagedForest forest, IEnumerable<Guid> objectGuids)
        {
            var result = new Dictionary<Guid, string>();
            var domain = GetDomain(forest);
            if (domain == null) return result;

            var criteria = Criteria.Criteria.Create(objectGuids, "*");
            var searcher = DirectorySearcherBuilder
                .Default(new AdsPath(domain.Name, domain.DefaultNamingContext))
                .Criteria(criteria)
                .AddPropertiesToLoad(AttributeNames.ObjectGuid,
                                     AttributeNames.OnPremisesObjectGuid,
                                     AttributeNames.OnPremisesDomainName)
                .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(domain))
                .Build();

            // Dictionary<domainName, Dictionary<onPremiseObjectGuid: cloudObjectGuid>>
            Dictionary<string, Dictionary<Guid, Guid>> syncedObjMap = null;
            // Results without an object GUID are skipped, since the GUID is the key of both the
            // result and the deferred map.
            foreach (AdmSearchResult searchResult in searcher)
            {
                Guid? objectGuid = searchResult.GetObjectGuid();
                if (!objectGuid.HasValue) continue;

                string onPremiseDomainName = searchResult.GetValue<string>(AttributeNames.OnPremisesDomainName);
                Guid? onPremiseObjectGuid = searchResult.GetGuidValue(AttributeNames.OnPremisesObjectGuid);

                // Example: a cloud object C synced from object P in on-premises domain "corp" is
                // deferred as syncedObjMap["corp"][P] = C when "corp" is in the hide list; it is
                // not added to the result here.
                if (onPremiseDomainName != null && onPremiseObjectGuid.HasValue
                    && domain.DomainsToHideSyncedObjectsFrom.Contains(onPremiseDomainName))
                {
                    // This is a synced user that has a local copy on a managed domain.
                    // Postpone its inclusion into result until we find its local copy.

                    if (syncedObjMap == null)
                        syncedObjMap = new Dictionary<string, Dictionary<Guid, Guid>>(
                            StringComparer.OrdinalIgnoreCase);

                    // The outer map ignores the case of domain names, so "CORP" and "corp" share
                    // one inner map and later one search.
                    Dictionary<Guid, Guid> syncedObjMapPerDomain;
                    if (!syncedObjMap.TryGetValue(onPremiseDomainName, out syncedObjMapPerDomain))
                    {
                        syncedObjMapPerDomain = new Dictionary<Guid, Guid>();
                        syncedObjMap.Add(onPremiseDomainName, syncedObjMapPerDomain);
                    }

                    // If two cloud objects point to the same on-premises GUID, the first one seen
                    // keeps the entry.
                    if (!syncedObjMapPerDomain.ContainsKey(onPremiseObjectGuid.Value))
                        syncedObjMapPerDomain.Add(onPremiseObjectGuid.Value, objectGuid.Value);
                }
                else if (!result.ContainsKey(objectGuid.Value))
                {
                    result.Add(objectGuid.Value, searchResult.AdsPath.DN);
                }
            }

            // No deferred objects means the second search phase is not needed.
            if (syncedObjMap == null) return result;

            // Each on-premises domain gets one search for all of its deferred GUIDs.
            foreach (KeyValuePair<string, Dictionary<Guid, Guid>> pair in syncedObjMap)
            {
                AddConvertedOnPremiseDNs(pair.Key, pair.Value, result);
            }
            return result;
        }

        /// <summary>
        /// Only the first managed domain of the forest is considered, and it is cast to the Azure
        /// AD domain type; a non-Azure forest, an empty domain list or a non-operating domain
        /// yields null.
        /// </summary>
        private static AzureADManagedDomain GetDomain(ManagedForest forest)
        {
            if (forest.DirectoryType != DirectoryType.AzureAD) return null;

            var domains = forest.ManagedDomains;
            if (domains.Count == 0) return null;

            var domain = (AzureADManagedDomain)domains[0];
            if (!domain.Status.IsOperating) return null;

            return domain;
        }

        /// <summary>
        /// Select is lazy, so forests are searched one at a time and the remaining forests are
        /// skipped once one returns results; ?[0] yields null when none do.
        /// </summary>
        private static AdmSearchResult FindObject(
            IList<ManagedForest> forests, Criteria.Criteria criteria, string[] requiredAttributes)
        {
            return forests
                .Select(forest => FindObjects(forest, criteria, requiredAttributes))
                .FirstOrDefault(results => results.Count > 0)
                ?[0];
        }

        #region Searching implementation

        /// <summary>
        /// Searches the whole subtree under the domain's default naming context and loads the
        /// requested attributes, falling back to "1.1" when requiredAttributes is null. All results
        /// are copied into a list before it is returned.
        /// </summary>
        public static IList<AdmSearchResult> FindObjects(
            ManagedForest forest, Criteria.Criteria criteria, string[] requiredAttributes)
        {
            var domain = GetDomain(forest);
            if (domain == null) return Array.Empty<AdmSearchResult>();

            var searcher = DirectorySearcherBuilder.Default(new AdsPath(domain.Name, domain.DefaultNamingContext))
                .Criteria(criteria)
                .Scope(Interop.Adsi.ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                .AddPropertiesToLoad(requiredAttributes ?? new[] { "1.1" })
                .Build();

            var searchResults = new List<AdmSearchResult>();
            foreach (AdmSearchResult searchResult in searcher)
            {
                searchResults.Add(searchResult);
            }

            return searchResults;
        }

        /// <summary>
        /// Finds the on-premises copies of deferred synced objects and stores their DNs under the
        /// cloud GUIDs. If the named domain is not managed or not operating, the method returns at
        /// once, so those objects are left out of the result entirely.
        /// </summary>
        private static void AddConvertedOnPremiseDNs(
            string domainName, Dictionary<Guid, Guid> onPremiseId2AzureIdMap,
            Dictionary<Guid, string> result)
        {
            ManagedDomain cloudDomain;
            if (!ManagedDomainServices.TryGetManagedDomain(domainName, out cloudDomain))
                return;
            if (!cloudDomain.Status.IsOperating)
                return;

            var criteria = Criteria.Criteria.Create(onPremiseId2AzureIdMap.Keys, "*");
            var searcher = DirectorySearcherBuilder.Default(new AdsPath(cloudDomain.Name, cloudDomain.DefaultNamingContext))
                .Criteria(criteria)
                .AddPropertiesToLoad(AttributeNames.ObjectGuid)
                .Build();

            foreach (AdmSearchResult searchResult in searcher)
            {
                Guid? objectGuid = searchResult.GetObjectGuid();
                Guid azureId;
                // Example: searching "corp" finds P, and the map gives C, so result[C] becomes P's
                // on-premises DN.
                if (objectGuid.HasValue && onPremiseId2AzureIdMap.TryGetValue(objectGuid.Value, out azureId))
                {
                    // The indexer is used rather than Add, so an existing entry under the same
                    // cloud GUID is overwritten instead of throwing.
                    result[azureId] = searchResult.AdsPath.DN;
                }
            }
        }

        #endregion Searching implementation

        #endregion Searching
    }
}
