using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors.Azure.Syncing;
using Daldalio.Adaxes.Directory.Connectors.OnPremise;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Directory.Connectors.Azure.Store;

/// <summary>
/// Holds no state besides the store, and each public call builds its own resolver and synchronizer.
/// </summary>
[SuppressMessage("Style", "IDE0305:Simplify collection initialization")]
internal class OnPremiseAttributesSyncer
{
    /// <summary>
    /// Gives the backend search root through DomainDnsDN and the managed domain that the group
    /// membership synchronizer is built for.
    /// </summary>
    private readonly AzureADObjectBackendStore store;

    public OnPremiseAttributesSyncer(AzureADObjectBackendStore store)
    {
        this.store = store;
    }

    /// <summary>
    /// Fills attributes only for the given Azure AD ids and never clears outdated values; group
    /// membership type sync runs after resolution, and only when the SyncGroupMembership flag is
    /// set in options.
    /// </summary>
    public void FillMissingAttributes(
        IEnumerable<string> azureADIds,
        SyncOnPremiseAttributesOptions options,
        CancellationToken cancellationToken)
    {
        // Materialized once because the same ids go to both the resolver and the synchronizer; an
        // empty sequence makes the resolver return without any search.
        string[] azureADObjectIds = azureADIds.ToArray();
        // A null domain lets the resolver group candidates by their own recorded domain and send
        // those with none to a search over all on-premises forests.
        var objectGuidResolver = new OnPremiseObjectGuidResolver(store, azureADObjectIds, null);
        objectGuidResolver.Resolve(cancellationToken);

        if ((options & SyncOnPremiseAttributesOptions.SyncGroupMembership) != 0)
        {
            var synchronizer = new AzureADSyncedGroupMembershipTypeSynchronizer(store.ManagedDomain);
            synchronizer.Synchronize(azureADObjectIds, cancellationToken);
        }
    }

    /// <summary>
    /// Full pass for one on-premises domain: clear stale links recorded for it, resolve unlinked
    /// synced objects with no recorded domain or this one, then sync group membership for the
    /// domain. Clearing comes first, so a user whose stale link was cleared but whose
    /// onPremisesImmutableId remains already matches the resolver's criteria in this same pass.
    /// </summary>
    public void EnsureAttributesUpToDate(
        string onPremiseDomain,
        CancellationToken cancellationToken)
    {
        Criteria.Criteria criteria = new Criteria.Criteria();
        // Selects backend objects of any type that are linked to this domain, have an
        // onPremisesObjectGuid value, do not have onPremisesSyncEnabled set to true and are not
        // flagged as deleted; all four items must hold.
        criteria.AddType("*", new CompoundCriteriaItem() {
            LogicalOperator = LogicalOperator.And,
            Items = {
                SimpleCriteriaItem.CreateEqual("onPremisesDomainName", onPremiseDomain),
                SimpleCriteriaItem.CreateEmpty("onPremisesObjectGuid", false),
                SimpleCriteriaItem.CreateNotEqual("onPremisesSyncEnabled", true),
                SimpleCriteriaItem.CreateNotEqual("adm-AzureIsDeleted", true),
            }});

        ResetOutDatedAttributes(criteria, cancellationToken);

        OnPremiseObjectGuidResolver objectGuidResolver = new OnPremiseObjectGuidResolver(store, null, onPremiseDomain);
        objectGuidResolver.Resolve(cancellationToken);

        AzureADSyncedGroupMembershipTypeSynchronizer synchronizer = new AzureADSyncedGroupMembershipTypeSynchronizer(store.ManagedDomain);
        synchronizer.SynchronizeAll(onPremiseDomain, cancellationToken);
    }

    /// <summary>
    /// Same three steps with no domain filter: clearing covers links to any domain, and the
    /// resolver and synchronizer work across all domains.
    /// </summary>
    public void EnsureAttributesUpToDate(
        CancellationToken cancellationToken)
    {
        Criteria.Criteria criteria = new Criteria.Criteria();
        criteria.AddType("*", new CompoundCriteriaItem() {
            LogicalOperator = LogicalOperator.And,
            Items = {
                SimpleCriteriaItem.CreateEmpty("onPremisesObjectGuid", false),
                SimpleCriteriaItem.CreateNotEqual("onPremisesSyncEnabled", true),
                SimpleCriteriaItem.CreateNotEqual("adm-AzureIsDeleted", true),
            }});

        ResetOutDatedAttributes(criteria, cancellationToken);

        OnPremiseObjectGuidResolver objectGuidResolver = new OnPremiseObjectGuidResolver(store, null, null);
        objectGuidResolver.Resolve(cancellationToken);

        AzureADSyncedGroupMembershipTypeSynchronizer synchronizer = new AzureADSyncedGroupMembershipTypeSynchronizer(store.ManagedDomain);
        synchronizer.SynchronizeAll(cancellationToken);
    }

    /// <summary>
    /// Searches the backend for objects matching the criteria and loads only the attributes the
    /// reset step reads.
    /// </summary>
    private void ResetOutDatedAttributes(Criteria.Criteria criteria, CancellationToken cancellationToken)
    {
        ResetOutDatedAttributes(
            BuildBackendSearcher()
            .Criteria(criteria)
            .PropertiesToLoad("objectClass", "objectGuid", "onPremisesDomainName", "onPremisesObjectGuid")
            .Build(),
            cancellationToken);
    }

    /// <summary>
    /// Groups candidates by recorded on-premises domain, compared case-insensitively, and decides
    /// per domain: a name that is not a managed domain has all its objects cleared outright, a
    /// managed and operating domain has its objects checked against the directory, and a managed
    /// domain that is not operating is skipped, leaving its links untouched.
    /// </summary>
    private static void ResetOutDatedAttributes(
        IEnumerable<AdmSearchResult> backendSearchResults,
        CancellationToken cancellationToken)
    {
        Dictionary<string, List<AdmSearchResult>> synchandlerSearchResultsMap = new Dictionary<string, List<AdmSearchResult>>(StringComparer.OrdinalIgnoreCase);
        foreach (AdmSearchResult searchResult in backendSearchResults)
        {
            cancellationToken.ThrowIfCancellationRequested();

            string domain = searchResult.GetValue<string>("onPremisesDomainName");
            // Objects without a recorded domain cannot be checked against any directory and are
            // left unchanged.
            if (!string.IsNullOrEmpty(domain))
            {
                List<AdmSearchResult> searchResults;
                if (!synchandlerSearchResultsMap.TryGetValue(domain, out searchResults))
                {
                    searchResults = new List<AdmSearchResult>();
                    synchandlerSearchResultsMap.Add(domain, searchResults);
                }
                searchResults.Add(searchResult);
            }
        }

        foreach (KeyValuePair<string, List<AdmSearchResult>> item in synchandlerSearchResultsMap)
        {
            // Cancellation is checked once per domain group, before any write for that group.
            cancellationToken.ThrowIfCancellationRequested();

            if (!ManagedDomainServices.TryGetManagedDomain(item.Key, out ManagedDomain domain))
            {
                ResetOnPremiseProperties(item.Value);
            }
            else if (domain.Status.IsOperating)
            {
                ResetOutDatedAttributes(domain, item.Value, cancellationToken);
            }
        }
    }

    /// <summary>
    /// Finds which recorded onPremisesObjectGuid values still exist in the domain and clears the
    /// link on backend objects whose GUID was not found. For example, with GUIDs A, B and C
    /// recorded on three backend objects and a directory search that returns only A and C, only the
    /// object recorded with B is cleared.
    /// </summary>
    private static void ResetOutDatedAttributes(
        ManagedDomain domain,
        IList<AdmSearchResult> backendSearchResults,
        CancellationToken cancellationToken)
    {
        // The raw byte arrays are what the GUID search source is given; objects without a GUID are
        // skipped and are never cleared by this method.
        List<object> objectGuids = new List<object>(backendSearchResults.Count);
        foreach (AdmSearchResult searchResult in backendSearchResults)
        {
            byte[] objectGuid = searchResult.GetValue<byte[]>("onPremisesObjectGuid");
            if (objectGuid != null)
            {
                objectGuids.Add(objectGuid);
            }
        }

        // No GUIDs means nothing to verify, so no directory search is made.
        if (objectGuids.Count == 0)
        {
            return;
        }

        HashSet<Guid> onPremiseObjectGuids = new HashSet<Guid>(backendSearchResults.Count);
        // Searches the domain's default naming context using a result source built from the GUID
        // list, and loads only objectGuid for the comparison below.
        DirectorySearcher searcher = DirectorySearcherBuilder.Default(
                new AdsPath(domain.Name, domain.DefaultNamingContext))
            .SearchResultSourceFactory(
                new ObjectGuidSearchResultSourceFactory(objectGuids, false))
            .PropertiesToLoad("objectGuid")
            .Build();
        foreach (AdmSearchResult searchResult in searcher)
        {
            cancellationToken.ThrowIfCancellationRequested();

            Guid? itemGuid = searchResult.GetObjectGuid();
            if (itemGuid != null)
            {
                onPremiseObjectGuids.Add(itemGuid.Value);
            }
        }

        // The same attribute is read again as a Guid so it can be compared with the set built from
        // directory results.
        foreach (AdmSearchResult searchResult in backendSearchResults)
        {
            Guid? itemGuid = searchResult.GetGuidValue("onPremisesObjectGuid");
            // An object for which GetGuidValue returns null is kept as is.
            if (itemGuid != null && !onPremiseObjectGuids.Contains(itemGuid.Value))
            {
                ResetOnPremiseProperties(searchResult);
                cancellationToken.ThrowIfCancellationRequested();
            }
        }
    }

    /// <summary>
    /// Each object is handled on its own, so one failed write does not stop the others.
    /// </summary>
    private static void ResetOnPremiseProperties(IEnumerable<AdmSearchResult> searchResults)
    {
        foreach (AdmSearchResult searchResult in searchResults)
        {
            ResetOnPremiseProperties(searchResult);
        }
    }

    /// <summary>
    /// Clears all three link attributes and commits them in one SetInfo call. A COMException from
    /// binding or writing is swallowed, so the object keeps its old values and the caller moves on.
    /// </summary>
    private static void ResetOnPremiseProperties(AdmSearchResult searchResult)
    {
        try
        {
            IADs adsObject = (IADs)AdmObjectBinder.BindToObject(searchResult, null, false);
            adsObject.Put("onPremisesDomainName", null);
            adsObject.Put("onPremisesObjectGuid", null);
            adsObject.Put("onPremisesSecurityIdentifier", null);
            adsObject.SetInfo();
        }
        catch (COMException)
        {
        }
    }

    /// <summary>
    /// Root for backend searches: the backend server plus the store's domain DN, the same root
    /// GetObjectsToResolve builds.
    /// </summary>
    private DirectorySearcherBuilder BuildBackendSearcher()
    {
        return DirectorySearcherBuilder.Default(
            new AdsPath(BackendInfo.Instance.Server, store.DomainDnsDN));
    }

    /// <summary>
    /// Fills onPremisesObjectGuid, onPremisesSecurityIdentifier and onPremisesDomainName on synced
    /// users and groups in the backend that have no on-premises GUID yet. Both filters are
    /// optional: null ids means every synced candidate, and a null or empty domain means no domain
    /// restriction.
    /// </summary>
    [SuppressMessage("Style", "IDE0008:Use explicit type")]
    private class OnPremiseObjectGuidResolver
    {
        private readonly AzureADObjectBackendStore store;
        /// <summary>
        /// Null means no id filter; an empty list means there is nothing to resolve.
        /// </summary>
        private readonly List<string> azureADObjectIds;
        /// <summary>
        /// When set, limits candidates to those with this recorded domain or none, and becomes the
        /// grouping key for candidates with no recorded domain.
        /// </summary>
        private readonly string onPremiseDomain;

        public OnPremiseObjectGuidResolver(
            AzureADObjectBackendStore store,
            IEnumerable<string> azureADObjectIds,
            string onPremiseDomain)
        {
            this.store = store;

            if (azureADObjectIds != null)
            {
                // Copied into a new list, so later changes to the caller's sequence do not affect
                // the filter.
                this.azureADObjectIds = new List<string>(azureADObjectIds);
            }

            this.onPremiseDomain = onPremiseDomain;
        }

        public void Resolve(CancellationToken token)
        {
            // An empty id list returns before any search, whereas a null list goes on to resolve
            // every candidate.
            if (azureADObjectIds != null && azureADObjectIds.Count == 0)
            {
                return;
            }

            // Candidates come grouped by domain name; the empty-string key holds those whose
            // domain is unknown, and they are searched for in every on-premises forest and domain.
            Dictionary<string, List<AdmSearchResult>> syncedObjects = GetObjectsToResolve(token);
            foreach (KeyValuePair<string, List<AdmSearchResult>> kvp in syncedObjects)
            {
                if (!string.IsNullOrEmpty(kvp.Key))
                {
                    ResolveInDomain(kvp.Key, kvp.Value, token);
                }
                else
                {
                    ResolveInAllDomains(kvp.Value, token);
                }
            }
        }

        /// <summary>
        /// Matches candidates in one domain in two phases: SID and GUID-from-immutable-id searches
        /// first, then source anchor searches. The anchor criteria are built only after the first
        /// phase has run, and ResolveObject removes matched entries, so the second phase looks only
        /// for candidates the first one left unresolved.
        /// </summary>
        private void ResolveInDomain(
            string domainName,
            List<AdmSearchResult> syncedObjects,
            CancellationToken token)
        {
            // Returns without changes when the domain is not managed, not operating or not an
            // on-premises directory; its candidates stay unresolved.
            if (!ManagedDomainServices.TryGetManagedDomain(domainName, out ManagedDomain managedDomain)
                || !managedDomain.Status.IsOperating)
            {
                return;
            }

            if (managedDomain.DirectoryType != DirectoryType.OnPremise)
            {
                return;
            }

            ResolveSyncedObjectsMap objectsMap = new ResolveSyncedObjectsMap(syncedObjects);
            foreach (Criteria.Criteria criteria in objectsMap.CreateObjectGuidAndSidCriteria())
            {
                token.ThrowIfCancellationRequested();

                // Each criteria holds at most 1000 values of one kind and is searched over the
                // whole subtree; objectGuid and objectSid are loaded because ResolveObject matches
                // on them and writes them back.
                DirectorySearcher searcher = DirectorySearcherBuilder.Default(
                        new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext))
                    .Criteria(criteria)
                    .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                    .AddPropertiesToLoad("objectGuid", "objectSid")
                    .Build();
                foreach (AdmSearchResult searchResult in searcher)
                {
                    token.ThrowIfCancellationRequested();
                    // Null anchors limit matching to SID and objectGuid.
                    objectsMap.ResolveObject(searchResult, null);
                }
            }

            // Anchor attribute names come from the settings of the store's managed domain, not
            // from the on-premises domain being searched.
            string[] sourceAnchors = store.ManagedDomain.Settings.GetSourceAnchors();
            foreach (Criteria.Criteria criteria in objectsMap.CreateSourceAnchorsCriteria(sourceAnchors))
            {
                token.ThrowIfCancellationRequested();

                // The anchor attributes are loaded as well so TryGetSyncedObjectId can compare
                // their values with the stored immutable ids.
                DirectorySearcher searcher = DirectorySearcherBuilder.Default(
                        new AdsPath(managedDomain.Name, managedDomain.DefaultNamingContext))
                    .Criteria(criteria)
                    .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                    .AddPropertiesToLoad("objectGuid", "objectSid")
                    .AddPropertiesToLoad(sourceAnchors)
                    .Build();
                foreach (AdmSearchResult searchResult in searcher)
                {
                    token.ThrowIfCancellationRequested();
                    objectsMap.ResolveObject(searchResult, sourceAnchors);
                }
            }
        }

        /// <summary>
        /// Handles candidates with no known domain: SID and GUID matching runs forest by forest
        /// through the on-premises connector queries, then anchor matching runs domain by domain.
        /// Each loop stops early once a pass has resolved something and no remaining candidate can
        /// still be covered by its criteria.
        /// </summary>
        private void ResolveInAllDomains(
            List<AdmSearchResult> syncedObjects,
            CancellationToken token)
        {
            ResolveSyncedObjectsMap objectsMap = new ResolveSyncedObjectsMap(syncedObjects);

            IList<ManagedForest> forests = ManagedDomainServices.GetManagedForests(DirectoryType.OnPremise);
            OnPremiseDirectoryConnectorQueries queries = DirectoryConnectorProvider.Instance.OnPremiseConnector.Queries;
            foreach (ManagedForest forest in forests)
            {
                // Forests with no operating domain are skipped without a query.
                if (!forest.HasOperatingDomains)
                {
                    continue;
                }

                bool someIdsResolved = false;
                foreach (Criteria.Criteria criteria in objectsMap.CreateObjectGuidAndSidCriteria())
                {
                    token.ThrowIfCancellationRequested();

                    IEnumerable<AdmSearchResult> searchResults = queries
                        .FindObjects(forest, criteria, false, new[] { "objectGuid", "objectSid" });
                    foreach (AdmSearchResult searchResult in searchResults)
                    {
                        token.ThrowIfCancellationRequested();
                        if (objectsMap.ResolveObject(searchResult, null))
                        {
                            someIdsResolved = true;
                        }
                    }
                }

                // Rebuilding the criteria measures what is left: an empty list means no unresolved
                // entry still has a SID or a 16-byte immutable id. If nothing was resolved in this
                // forest the loop goes on even when the list is empty, which costs no searches
                // since there are no criteria to run.
                if (someIdsResolved
                    && objectsMap.CreateObjectGuidAndSidCriteria().Count == 0)
                {
                    break;
                }
            }

            string[] sourceAnchors = store.ManagedDomain.Settings.GetSourceAnchors();
            // Anchor searches go to each operating on-premises domain directly rather than through
            // forest queries.
            foreach (ManagedDomain domain in ManagedDomainServices.GetManagedDomains(DirectoryType.OnPremise))
            {
                if (!domain.Status.IsOperating)
                {
                    continue;
                }

                bool someIdsResolved = false;
                foreach (Criteria.Criteria criteria in objectsMap.CreateSourceAnchorsCriteria(sourceAnchors))
                {
                    token.ThrowIfCancellationRequested();

                    DirectorySearcher searcher = DirectorySearcherBuilder.Default(
                            new AdsPath(domain.Name, domain.DefaultNamingContext))
                        .Criteria(criteria)
                        .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                        .AddPropertiesToLoad("objectGuid", "objectSid")
                        .AddPropertiesToLoad(sourceAnchors)
                        .Build();
                    foreach (AdmSearchResult searchResult in searcher)
                    {
                        token.ThrowIfCancellationRequested();
                        if (objectsMap.ResolveObject(searchResult, sourceAnchors))
                        {
                            someIdsResolved = true;
                        }
                    }
                }

                // Same early stop as the forest loop, measured with the anchor criteria.
                if (someIdsResolved
                    && objectsMap.CreateSourceAnchorsCriteria(sourceAnchors).Count == 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Reads candidates from the backend and groups them by domain name, compared
        /// case-insensitively. The key is the object's recorded onPremisesDomainName, else the
        /// resolver's domain filter, else the empty string; so with a domain filter set, an object
        /// with no recorded domain is grouped under the filter domain and searched for only there.
        /// </summary>
        private Dictionary<string, List<AdmSearchResult>> GetObjectsToResolve(CancellationToken token)
        {
            AdsPath adsPath = new AdsPath(BackendInfo.Instance.Server, store.DomainDnsDN);
            Criteria.Criteria criteria = BuildCriteria();
            // Loads the SID and immutable id that SyncedObjectId.TryCreate reads, plus the domain
            // name used for grouping.
            DirectorySearcher searcher = DirectorySearcherBuilder.Default(adsPath)
                .Criteria(criteria)
                .Scope(ADS_SCOPEENUM.ADS_SCOPE_SUBTREE)
                .PropertiesToLoad("objectClass", "objectGuid", "onPremisesDomainName", "onPremisesSecurityIdentifier", "onPremisesImmutableId")
                .Build();
            Dictionary<string, List<AdmSearchResult>> syncedObjects = new Dictionary<string, List<AdmSearchResult>>(StringComparer.OrdinalIgnoreCase);
            foreach (AdmSearchResult searchResult in searcher)
            {
                token.ThrowIfCancellationRequested();
                string domain = searchResult.GetValue<string>("onPremisesDomainName") ?? onPremiseDomain ?? string.Empty;
                List<AdmSearchResult> searchResults;
                if (!syncedObjects.TryGetValue(domain, out searchResults))
                {
                    searchResults = new List<AdmSearchResult>();
                    syncedObjects.Add(domain, searchResults);
                }
                searchResults.Add(searchResult);
            }
            return syncedObjects;
        }

        /// <summary>
        /// Builds one criteria with two object types: synced users qualify when they have an
        /// immutable id but no on-premises GUID, synced groups when they have an on-premises SID
        /// but no GUID, and both exclude objects flagged as deleted. The optional id and domain
        /// filters are added to both branches.
        /// </summary>
        private Criteria.Criteria BuildCriteria()
        {
            Criteria.Criteria criteria = new Criteria.Criteria();
            CompoundCriteriaItem userCriteria = new CompoundCriteriaItem() {
                LogicalOperator = LogicalOperator.And,
                Items = {
                    new SimpleCriteriaItem() {
                        Property = "onPremisesImmutableId",
                        Operator = "empty",
                        Values = { false } },
                    new SimpleCriteriaItem() {
                        Property = "onPremisesObjectGuid",
                        Operator = "empty",
                        Values = { true } },
                    new SimpleCriteriaItem() {
                        Property = "adm-AzureIsDeleted",
                        Operator = "ne",
                        Values = { true } },
                }
            };
            CompoundCriteriaItem groupCriteria = new CompoundCriteriaItem() {
                LogicalOperator = LogicalOperator.And,
                Items = {
                    new SimpleCriteriaItem() {
                        Property = "onPremisesSecurityIdentifier",
                        Operator = "empty",
                        Values = { false } },
                    new SimpleCriteriaItem() {
                        Property = "onPremisesObjectGuid",
                        Operator = "empty",
                        Values = { true } },
                    new SimpleCriteriaItem() {
                        Property = "adm-AzureIsDeleted",
                        Operator = "ne",
                        Values = { true } },
                }
            };
            if (azureADObjectIds != null)
            {
                // One item matching any of the ids; the user branch gets a clone so each branch
                // has its own instance.
                SimpleCriteriaItem azureIdCriteriaItem = SimpleCriteriaItem
                            .CombineWithOr("adm-AzureId", azureADObjectIds);
                groupCriteria.Add(azureIdCriteriaItem);
                userCriteria.Add(azureIdCriteriaItem.Clone());
            }
            if (!string.IsNullOrEmpty(onPremiseDomain))
            {
                // Objects with no recorded domain are kept so they can be resolved in the filter
                // domain, while objects recorded for another domain are excluded.
                CompoundCriteriaItem domainCriteriaItem = new CompoundCriteriaItem() {
                    LogicalOperator = LogicalOperator.Or,
                    Items = {
                        new SimpleCriteriaItem() {
                            Property = "onPremisesDomainName",
                            Operator = "empty",
                            Values = { true } },
                        new SimpleCriteriaItem() {
                            Property = "onPremisesDomainName",
                            Operator = "eq",
                            Values = { onPremiseDomain } },
                    }
                };
                groupCriteria.Add(domainCriteriaItem);
                userCriteria.Add(domainCriteriaItem);
            }
            criteria
                .AddType("adm-AzureSyncedUser", userCriteria)
                .AddType("adm-AzureSyncedGroup", groupCriteria);
            return criteria;
        }

        /// <summary>
        /// Holds the unresolved candidates keyed by identifier, builds batched search criteria from
        /// them, and drops each entry once its backend object is written. Criteria are always built
        /// from the current map, so the lists callers get shrink as matching proceeds.
        /// </summary>
        private class ResolveSyncedObjectsMap
        {
            private readonly Dictionary<SyncedObjectId, AdmSearchResult> map;
            /// <summary>
            /// Upper bound on values OR-ed into one criteria item; for example, 2,500 SIDs give
            /// items of 1,000, 1,000 and 500 values, each searched on its own.
            /// </summary>
            private const int criteriaValueLimit = 1000;

            /// <summary>
            /// Keys each candidate by SID when it has one, otherwise by its immutable id;
            /// candidates with neither are dropped, and of several candidates sharing a key only
            /// the first is kept.
            /// </summary>
            public ResolveSyncedObjectsMap(List<AdmSearchResult> syncedObjects)
            {
                map = new Dictionary<SyncedObjectId, AdmSearchResult>(syncedObjects.Count);
                foreach (AdmSearchResult admSearchResult in syncedObjects)
                {
                    SyncedObjectId syncedObjectAnchor;
                    if (SyncedObjectId.TryCreate(admSearchResult, out syncedObjectAnchor)
                        && !map.ContainsKey(syncedObjectAnchor))
                    {
                        map.Add(syncedObjectAnchor, admSearchResult);
                    }
                }
            }

            /// <summary>
            /// Returns one criteria per batch, SID batches first and then GUID batches built from
            /// immutable ids; the list is empty when no remaining entry yields either.
            /// </summary>
            public IList<Criteria.Criteria> CreateObjectGuidAndSidCriteria()
            {
                List<Criteria.Criteria> criterias = new List<Criteria.Criteria>(4);
                foreach (SimpleCriteriaItem criteriaItem in GetCriteriaItemForObjectSid())
                {
                    criterias.Add(new Criteria.Criteria()
                        .AddType("*", criteriaItem));
                }
                foreach (SimpleCriteriaItem criteriaItem in GetCriteriaItemForObjectGuid())
                {
                    criterias.Add(new Criteria.Criteria()
                        .AddType("*", criteriaItem));
                }
                return criterias;
            }

            /// <summary>
            /// Builds batches per anchor attribute from every remaining entry with an immutable id;
            /// anchor names not found in the schema produce no criteria.
            /// </summary>
            public IList<Criteria.Criteria> CreateSourceAnchorsCriteria(string[] sourceAnchors)
            {
                List<Criteria.Criteria> criterias = new List<Criteria.Criteria>(sourceAnchors.Length);
                foreach (string attributeName in sourceAnchors)
                {
                    AttributeType attributeType = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(attributeName);
                    if (attributeType != null)
                    {
                        foreach (SimpleCriteriaItem criteriaItem in GetCriteriaItemForImmutableId(attributeType))
                        {
                            criterias.Add(new Criteria.Criteria()
                                .AddType("*", criteriaItem));
                        }
                    }
                }
                return criterias;
            }

            /// <summary>
            /// Yields items of up to criteriaValueLimit SIDs and then the partly filled last one;
            /// entries keyed by immutable id carry no SID and are skipped.
            /// </summary>
            private IEnumerable<SimpleCriteriaItem> GetCriteriaItemForObjectSid()
            {
                SimpleCriteriaItem item = null;
                foreach (KeyValuePair<SyncedObjectId, AdmSearchResult> kvp in map)
                {
                    if (kvp.Key.ObjectSid != null)
                    {
                        if (item == null)
                        {
                            item = new SimpleCriteriaItem()
                            {
                                Property = "objectSid",
                                Operator = "eq",
                                ValueLogicalOperator = LogicalOperator.Or
                            };
                        }

                        item.Values.Add(kvp.Key.ObjectSid);
                        if (item.Values.Count == criteriaValueLimit)
                        {
                            yield return item;
                            item = null;
                        }
                    }
                }

                if (item != null)
                {
                    yield return item;
                }
            }

            /// <summary>
            /// Turns each immutable id into the objectGuid bytes to search for, skipping ids that
            /// are not valid Base64; entries keyed by SID have a null ImmutableId, so only
            /// candidates without a SID are covered.
            /// </summary>
            private IEnumerable<SimpleCriteriaItem> GetCriteriaItemForObjectGuid()
            {
                SimpleCriteriaItem item = null;
                foreach (KeyValuePair<SyncedObjectId, AdmSearchResult> kvp in map)
                {
                    if (kvp.Key.ImmutableId != null)
                    {
                        byte[] immutableIdBytes;
                        try
                        {
                            immutableIdBytes = Convert.FromBase64String(kvp.Key.ImmutableId);
                        }
                        catch (FormatException)
                        {
                            continue;
                        }

                        // Only values that decode to exactly 16 bytes, the size of a GUID, are
                        // used; a 24-character Base64 string ending in two padding characters
                        // decodes to 16 bytes.
                        if (immutableIdBytes.Length == 16)
                        {
                            if (item == null)
                            {
                                item = new SimpleCriteriaItem()
                                {
                                    Property = "objectGuid",
                                    Operator = "eq",
                                    ValueLogicalOperator = LogicalOperator.Or
                                };
                            }
                            item.Values.Add(immutableIdBytes);
                            if (item.Values.Count == criteriaValueLimit)
                            {
                                yield return item;
                                item = null;
                            }
                        }
                    }
                }

                if (item != null)
                {
                    yield return item;
                }
            }

            /// <summary>
            /// Builds values for one anchor attribute: for binary syntax the immutable id is
            /// Base64-decoded with no length check and invalid Base64 is skipped, and for any other
            /// syntax the string is used as is.
            /// </summary>
            private IEnumerable<SimpleCriteriaItem> GetCriteriaItemForImmutableId(AttributeType attribute)
            {
                SimpleCriteriaItem item = null;
                foreach (KeyValuePair<SyncedObjectId, AdmSearchResult> kvp in map)
                {
                    if (kvp.Key.ImmutableId != null)
                    {
                        object filterParam;
                        if (attribute.Syntax.Type.GetBaseSyntax() == SyntaxType.Binary)
                        {
                            try
                            {
                                filterParam = Convert.FromBase64String(kvp.Key.ImmutableId);
                            }
                            catch (FormatException)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            filterParam = kvp.Key.ImmutableId;
                        }

                        if (item == null)
                        {
                            item = new SimpleCriteriaItem()
                            {
                                Property = attribute.Name,
                                Operator = "eq",
                                ValueLogicalOperator = LogicalOperator.Or
                            };
                        }

                        item.Values.Add(filterParam);
                        if (item.Values.Count == criteriaValueLimit)
                        {
                            yield return item;
                            item = null;
                        }
                    }
                }

                if (item != null)
                {
                    yield return item;
                }
            }

            /// <summary>
            /// Finds the candidate matching a directory object and writes its objectGuid, objectSid
            /// and domain to the backend object. Returns true only after a successful write and
            /// then removes the entry, so it is not searched for or written again; a lookup miss or
            /// a COMException returns false and leaves the entry in the map.
            /// </summary>
            public bool ResolveObject(AdmSearchResult directoryObject, string[] sourceAnchors)
            {
                SyncedObjectId syncedObjectId;
                if (!TryGetSyncedObjectId(directoryObject, sourceAnchors, out syncedObjectId))
                {
                    return false;
                }

                AdmSearchResult syncedObject;
                if (!map.TryGetValue(syncedObjectId, out syncedObject))
                {
                    return false;
                }

                byte[] objectGuid = directoryObject.GetValue<byte[]>("objectGuid");
                byte[] objectSid = directoryObject.GetValue<byte[]>("objectSid");
                // Taken from the directory object's ADs path, so a candidate matched in a
                // forest-wide search records the domain the object was actually found in.
                string onPremiseDomain = AdsiHelper.GetObjectDomain(directoryObject.AdsPath);
                try
                {
                    IADs adsObject = (IADs)AdmObjectBinder.BindToObject(syncedObject, null, false);
                    adsObject.Put("onPremisesObjectGuid", objectGuid);
                    adsObject.Put("onPremisesSecurityIdentifier", objectSid);
                    adsObject.Put("onPremisesDomainName", onPremiseDomain);
                    adsObject.SetInfo();
                }
                catch (COMException)
                {
                    // Something is wrong with the on-premise object.
                    return false;
                }

                map.Remove(syncedObjectId);
                return true;
            }

            /// <summary>
            /// Tries keys in a fixed order and returns the first one present in the map: the
            /// object's SID, then its objectGuid Base64-encoded for comparison with immutable ids,
            /// then each source anchor value. Immutable ids compare ordinally, so the encoded or
            /// anchor string must match exactly, case included.
            /// </summary>
            private bool TryGetSyncedObjectId(
                AdmSearchResult directoryObject,
                string[] sourceAnchors,
                out SyncedObjectId result)
            {
                byte[] objectSid = directoryObject.GetValue<byte[]>("objectSid");
                if (objectSid != null)
                {
                    SyncedObjectId syncedObjectId = new SyncedObjectId(objectSid);
                    if (map.ContainsKey(syncedObjectId))
                    {
                        result = syncedObjectId;
                        return true;
                    }
                }

                byte[] objectGuid = directoryObject.GetValue<byte[]>("objectGuid");
                if (objectGuid != null)
                {
                    var immutableId = Convert.ToBase64String(objectGuid);
                    SyncedObjectId syncedObjectId = new SyncedObjectId(immutableId);
                    if (map.ContainsKey(syncedObjectId))
                    {
                        result = syncedObjectId;
                        return true;
                    }
                }

                if (sourceAnchors != null)
                {
                    foreach (var anchor in sourceAnchors)
                    {
                        object val = directoryObject.GetValue<object>(anchor);
                        if (val != null)
                        {
                            string immutableId;
                            // Binary anchor values are Base64-encoded into the stored immutable id
                            // form, string values are compared as is, and values of any other type
                            // are skipped.
                            byte[] binaryAnchor = val as byte[];
                            if (binaryAnchor != null)
                            {
                                immutableId = Convert.ToBase64String(binaryAnchor);
                            }
                            else
                            {
                                string stringAnchor = val as string;
                                if (stringAnchor == null)
                                {
                                    continue;
                                }
                                immutableId = stringAnchor;
                            }
                            SyncedObjectId syncedObjectId = new SyncedObjectId(immutableId);
                            if (map.ContainsKey(syncedObjectId))
                            {
                                result = syncedObjectId;
                                return true;
                            }
                        }
                    }
                }

                result = default(SyncedObjectId);
                return false;
            }

            /// <summary>
            /// Key holding either a SID or an immutable id; each constructor sets just one, so a
            /// SID key never equals an immutable-id key.
            /// </summary>
            private readonly struct SyncedObjectId
            {
                private readonly byte[] objectSid;
                private readonly string immutableId;

                public SyncedObjectId(byte[] objectSid)
                    : this()
                {
                    this.objectSid = objectSid;
                }

                public SyncedObjectId(string immutableId)
                    : this()
                {
                    this.immutableId = immutableId;
                }

                public override bool Equals(object obj)
                {
                    if (obj is SyncedObjectId)
                    {
                        SyncedObjectId other = (SyncedObjectId)obj;
                        return Equals(other);
                    }
                    return false;
                }

                /// <summary>
                /// Hashes the same field Equals compares, the SID bytes through ByteArrayComparer
                /// or else the immutable id ordinally, so equal keys hash alike.
                /// </summary>
                public override int GetHashCode()
                {
                    if (objectSid != null)
                    {
                        return ByteArrayComparer.Default.GetHashCode(objectSid);
                    }

                    return StringComparer.Ordinal.GetHashCode(immutableId);
                }

                public byte[] ObjectSid => objectSid;

                public string ImmutableId => immutableId;

                /// <summary>
                /// The SID wins: a synced object with both an on-premises SID and an immutable id
                /// is keyed by SID only, and an empty immutable id counts as missing.
                /// </summary>
                public static bool TryCreate(AdmSearchResult syncedObject, out SyncedObjectId result)
                {
                    byte[] onPremiseSid = syncedObject.GetValue<byte[]>("onPremisesSecurityIdentifier");
                    if (onPremiseSid != null)
                    {
                        result = new SyncedObjectId(onPremiseSid);
                        return true;
                    }

                    string onPremiseImmutableId = syncedObject.GetValue<string>("onPremisesImmutableId");
                    if (!string.IsNullOrEmpty(onPremiseImmutableId))
                    {
                        result = new SyncedObjectId(onPremiseImmutableId);
                        return true;
                    }

                    result = default(SyncedObjectId);
                    return false;
                }

                /// <summary>
                /// SID keys compare byte by byte; otherwise the immutable ids compare ordinally and
                /// case-sensitively.
                /// </summary>
                private bool Equals(SyncedObjectId other)
                {
                    if (objectSid != null)
                    {
                        if (other.objectSid == null)
                        {
                            return false;
                        }
                        return ByteArrayComparer.Default.Equals(objectSid, other.objectSid);
                    }

                    return StringComparer.Ordinal.Equals(immutableId, other.immutableId);
                }
            }
        }
    }
}
