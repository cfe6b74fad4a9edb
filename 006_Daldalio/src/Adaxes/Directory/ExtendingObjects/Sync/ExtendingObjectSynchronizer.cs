/*
 * Keeps a fixed set of enrollment and self-service properties equal across the extending users
 * that belong to one person. Sync runs a fixed sequence: it stamps extending users with
 * synchronization ids from source users changed since each domain's stored uSNChanged (On-Premise
 * domains first, then Azure AD), then stamps extending users whose objectVersion is empty or below
 * the fetcher's version, and finally copies properties in two DirSync passes, one over changed ids
 * and one over changed properties. Every watermark, preferred DC, anchor list and DirSync cookie
 * lives in a SyncContext that is rebuilt from the previous ExtendingObjectSynchronizerState and
 * saved into the result, so each run continues from where the last one stopped. Init prepares that
 * state and registers a task manager client that is unregistered and disposed when the service
 * shuts down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Connectors.Azure;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Ldap;

using TaskManager = Daldalio.Adaxes.Utils.TaskManager;

namespace Daldalio.Adaxes.Directory.ExtendingObjects.Sync
{
    /// <summary>
    /// <para>Synchronizes extending users of source users, so that the properties specified in
    /// <see cref="ExtendingObjectSynchronizer.propertiesToSync"/> have equal values on all extending
    /// users that correspond to the same person.</para>
    ///
    /// <para>Synchronization algorithm works as follows:</para>
    ///
    /// <para>1. Stamp extending users with synchronization ids. Go over all managed domains and fetch
    /// source users modified since the last synchronization. For On-Premise managed domains the ids are
    /// computed from the source anchors configured in this managed domain. For Azure AD managed domains
    /// the ids are computed from the values of onPremisesImmutableId and onPremisesObjectGuid properties.
    /// If only one of an On-Premise user and the corresponding Azure user has an extending user that
    /// holds properties to sync, an extending user is created for the other one. Extending users created
    /// by legacy servers are stamped with synchronization ids as well.</para>
    ///
    /// <para>2. Sync the properties.<br />
    /// 2.1 <see cref="SyncPropsOnSyncIdChange(SyncContext, System.Threading.CancellationToken)"/> syncs
    /// properties after synchronization ids of extending users are changed. Those changes are acquired
    /// via DirSync over the 'adm-ExtendingObjectSyncIds' attribute. Extending users that share the
    /// changed ids are grouped and the properties are synced from the primary extending user to the
    /// secondary one.<br />
    /// 2.2 <see cref="SyncPropsOnChange(SyncContext, System.Threading.CancellationToken)"/> syncs the
    /// properties after they are modified on extending users that have synchronization ids. The
    /// modifications are acquired via DirSync and ensured on the other extending users of the same
    /// group.</para>
    /// </summary>
    internal sealed class ExtendingObjectSynchronizer
    {
        /// <summary>
        /// Page size shared by every paged search in this class: user scans, the legacy scan and
        /// both DirSync passes.
        /// </summary>
        private const int pageSize = 256;

        /// <summary>
        /// Win32 directory-service error codes. Each is turned into an HRESULT with
        /// ComHresult.FromWin32 before it is compared with COMException.HResult.
        /// </summary>
        private const int errorDsUnavailable = 8207;
        /// <summary>
        /// Caught only around the two DirSync passes. It causes one retry with a null cookie when a
        /// cookie was sent, and is rethrown otherwise.
        /// </summary>
        private const int errorDsUnavailableCritExtension = 8236;
        /// <summary>
        /// Used by BindToObject to drop from a domain-scoped bind to a guid-only bind, and then to
        /// return null.
        /// </summary>
        private const int errorDsNoSuchObject = 8240;
        /// <summary>
        /// Together with errorDsUnavailable, lets the On-Premise stamping loop skip a domain it
        /// can't reach instead of failing the whole run.
        /// </summary>
        private const int errorDsServerDown = 8250;

        /// <summary>
        /// Fixed list of properties that are synced from source users to extending users.
        /// </summary>
        private static readonly string[] propertiesToSync =
        [
            "adm-TotpEnrollmentInfo",
            "adm-PasswordSelfServiceEnrollmentInfo",
            "adm-PasswordSelfServiceEnrollmentPolicyDN",
            "adm-PasswordSelfServiceBlockAttemptInfo",
            "adm-PasswordSelfServiceUnblockTimestamp",
        ];

        /// <summary>
        /// All reads and creations of extending objects go through this fetcher. Its ObjectVersion
        /// is the value written to objectVersion and the threshold the legacy pass filters on.
        /// </summary>
        private readonly IExtendingObjectFetcher extendingObjectFetcher;

        /// <summary>
        /// A null argument falls back to the shared ExtendingObjectFetcher.Instance, so callers may
        /// omit it or supply their own implementation.
        /// </summary>
        public ExtendingObjectSynchronizer(IExtendingObjectFetcher extendingObjectFetcher = null)
        {
            this.extendingObjectFetcher = extendingObjectFetcher ?? ExtendingObjectFetcher.Instance;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Init(InitializationContext context)
        {
            // On first start, or when starting after the upgrade checked here, the sync root is
            // seized before the client is created.
            if (context.IsFirstStart || context.IsItStartingAfterUpgrade(AdaxesVersions.Adaxes20261))
            {
                SyncExtendingObjectTaskManagerClient.SeizeSyncRoot();
            }

            // On first start or after a configuration restore, the stored synchronizer state is
            // reset. Watermarks and cookies saved earlier are therefore not carried over.
            if (context.IsFirstStart || context.RestoreConfigurationInfo != null)
            {
                SyncExtendingObjectTaskManagerClient.ResetSynchronizerState();
            }

            // One client is created per service start and kept by the closure below, so shutdown
            // can unregister the same instance.
            var taskManagerClient = SyncExtendingObjectTaskManagerClient.Create();

            TaskManager.Instance.RegisterClient(taskManagerClient);

            // Unregistering comes before Dispose, so the task manager no longer holds the client
            // once it is disposed.
            Initializer.ServiceShuttingDown += (_, _) =>
            {
                TaskManager.Instance.UnregisterClient(taskManagerClient);
                taskManagerClient.Dispose();
            };
        }

        /// <summary>
        /// A null lastKnownState gives an empty context: every domain is scanned from zero, the
        /// legacy pass has no uSNCreated filter and both DirSync passes start without a cookie.
        /// Stamping comes before property sync so that grouping sees the ids written in this same
        /// run. Cancellation throws out of the method, and no result or state is returned.
        /// </summary>
        public ExtendingObjectSyncResult Sync(ExtendingObjectSynchronizerState lastKnownState, System.Threading.CancellationToken cancellationToken)
        {
            var context = new SyncContext(lastKnownState);

            // Stamp Extending Users with Source Anchors
            foreach (var managedDomain in ManagedDomainServices.GetManagedDomains(DirectoryType.OnPremise))
            {
                // A domain that is not operating is skipped. Its stored DomainData is left as it
                // was, so its watermark resumes on a later run.
                if (!managedDomain.Status.IsOperating)
                {
                    continue;
                }

                cancellationToken.ThrowIfCancellationRequested();

                // The cast relies on GetManagedDomains(DirectoryType.OnPremise) returning only
                // On-Premise domains.
                var onPremiseDomain = (OnPremiseManagedDomain)managedDomain;

                try
                {
                    StampUsersWithSyncIds(onPremiseDomain, context, cancellationToken);
                }
                catch (COMException e) when (e.HResult == Interop.ComHresult.FromWin32(errorDsServerDown)
                                          || e.HResult == Interop.ComHresult.FromWin32(errorDsUnavailable))
                {
                    // The managed domain is not available at the moment.
                    // We just skip this managed domain and continue processing others.
                }
            }

            foreach (var managedDomain in ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD))
            {
                if (!managedDomain.Status.IsOperating)
                {
                    continue;
                }

                cancellationToken.ThrowIfCancellationRequested();

                var azureADDomain = (AzureADManagedDomain)managedDomain;
                // This call has no catch, so any failure in an Azure AD domain ends the run.
                StampUsersWithSyncIds(azureADDomain, context, cancellationToken);
            }

            // Runs after both domain passes. Users already stamped above have an up-to-date
            // objectVersion and so no longer match the legacy filter.
            StampUsersCreatedByLegacyServersWithSyncIds(context, cancellationToken);

            SyncProperties(context, cancellationToken);

            // Stops the stopwatch and snapshots the context into the state that the next call
            // should receive as lastKnownState.
            return context.GetResult();
        }

        #region Data types

        /// <summary>
        /// Mutable state for a single Sync call. It is seeded from the saved state and turned back
        /// into state by GetResult. Domain maps are keyed by managed domain name, ignoring case.
        /// </summary>
        private class SyncContext
        {
            private readonly Dictionary<string, DomainData> onPremiseDomains = new(StringComparer.OrdinalIgnoreCase);
            private readonly Dictionary<string, DomainData> azureADDomains = new(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// Started in the constructor, so the reported Duration runs from context creation to
            /// GetResult.
            /// </summary>
            private readonly System.Diagnostics.Stopwatch stopwatch;

            /// <summary>
            /// Highest uSNCreated handled by the legacy pass. Zero means no uSNCreated filter is
            /// applied.
            /// </summary>
            public long LastProcessedLegacyCreatedUsn { get; set; }
            /// <summary>
            /// DirSync cookie for the sync-ids pass. Null asks the server for a full DirSync from
            /// the start.
            /// </summary>
            public byte[] ChangeSyncIdCookies { get; set; }
            /// <summary>
            /// DirSync cookie for the property-change pass. It is kept separately from the ids
            /// cookie because the two searches load different attributes and criteria.
            /// </summary>
            public byte[] ChangeSyncPropertiesCookies { get; set; }

            /// <summary>
            /// Incremented once per sync pair that reports it changed something, in either property
            /// pass.
            /// </summary>
            public int SyncedObjectsCount { get; set; }

            public SyncContext(ExtendingObjectSynchronizerState state)
            {
                if (state != null)
                {
                    RestoreState(state);
                }

                this.stopwatch = new();
                this.stopwatch.Start();
            }

            /// <summary>
            /// Cached data is reused only when the preferred DC and the source anchor list both
            /// match. SequenceEqual is order-sensitive, so reordering the anchors also counts as a
            /// change. uSNChanged values are local to each domain controller, so a new DC or new
            /// anchors yields fresh data with LastUsnChanged 0 and a full rescan. For example,
            /// stored DC dc1 with preferred DC now dc2 gives a rescan from zero.
            /// </summary>
            public DomainData GetDomainData(OnPremiseManagedDomain domain)
            {
                var preferredDc = GetPreferredDc(domain.Name);
                var sourceAnchors = domain.Settings.GetSourceAnchors();

                if (this.onPremiseDomains.TryGetValue(domain.Name, out var domainData)
                    && StringComparer.OrdinalIgnoreCase.Equals(domainData.Dc, preferredDc)
                    && domainData.SourceAnchors.SequenceEqual(sourceAnchors, StringComparer.OrdinalIgnoreCase))
                {
                    return domainData;
                }

                domainData = new()
                {
                    Dc = preferredDc,
                    SourceAnchors = sourceAnchors
                };
                this.onPremiseDomains[domain.Name] = domainData;

                // Whenever On-Premise data is recreated, every Azure AD domain also loses its
                // watermark. The Azure pass runs after the On-Premise one, so those domains are
                // rescanned from zero in the same run.
                this.azureADDomains.Clear();

                return domainData;
            }

            /// <summary>
            /// Azure AD data is keyed only by the anchor list, with no DC. An unchanged anchor list
            /// keeps the stored watermark.
            /// </summary>
            public DomainData GetDomainData(AzureADManagedDomain domain)
            {
                var sourceAnchors = domain.Settings.GetSourceAnchors();

                if (this.azureADDomains.TryGetValue(domain.Name, out var domainData)
                    && domainData.SourceAnchors.SequenceEqual(sourceAnchors, StringComparer.OrdinalIgnoreCase))
                {
                    return domainData;
                }

                domainData = new()
                {
                    SourceAnchors = sourceAnchors
                };
                this.azureADDomains[domain.Name] = domainData;

                return domainData;
            }

            /// <summary>
            /// Asks the On-Premise connector for the preferred DC without requiring a writable one,
            /// because this DC is only searched.
            /// </summary>
            private static string GetPreferredDc(string domain)
            {
                return DirectoryConnectorProvider.Instance
                    .GetConnector(DirectoryType.OnPremise)
                    .GetGetPreferredDomainController(domain, false /* don't writable */);
            }

            /// <summary>
            /// Meant to be called once, at the end of Sync. It stops the stopwatch, so a later call
            /// would report the same elapsed time.
            /// </summary>
            public ExtendingObjectSyncResult GetResult()
            {
                this.stopwatch.Stop();

                return new()
                {
                    State = SaveState(),
                    Duration = this.stopwatch.Elapsed,
                    SyncedObjectsCount = this.SyncedObjectsCount
                };
            }

            #region Save State

            /// <summary>
            /// Null domain arrays are skipped, leaving the matching map empty so those domains
            /// start from zero.
            /// </summary>
            private void RestoreState(ExtendingObjectSynchronizerState dto)
            {
                if (dto.OnPremiseDomains != null)
                {
                    FromDomainsDto(this.onPremiseDomains, dto.OnPremiseDomains);
                }

                if (dto.AzureADDomains != null)
                {
                    FromDomainsDto(this.azureADDomains, dto.AzureADDomains);
                }

                this.LastProcessedLegacyCreatedUsn = dto.LastProcessedLegacyCreatedUsn;
                this.ChangeSyncIdCookies = dto.ChangeSyncIdCookies;
                this.ChangeSyncPropertiesCookies = dto.ChangeSyncPropertiesCookies;
            }

            /// <summary>
            /// Cookies and the legacy watermark are written as they stand. A null cookie is saved
            /// as null and makes the next pass start over.
            /// </summary>
            private ExtendingObjectSynchronizerState SaveState()
            {
                return new()
                {
                    OnPremiseDomains = ToDomainsDto(this.onPremiseDomains),
                    AzureADDomains = ToDomainsDto(this.azureADDomains),
                    LastProcessedLegacyCreatedUsn = this.LastProcessedLegacyCreatedUsn,
                    ChangeSyncIdCookies = this.ChangeSyncIdCookies,
                    ChangeSyncPropertiesCookies = this.ChangeSyncPropertiesCookies,
                };
            }

            /// <summary>
            /// One DTO per map entry, carrying the domain name, DC, anchors and last processed
            /// uSNChanged.
            /// </summary>
            private static ExtendingObjectSynchronizerState.DomainDataDto[] ToDomainsDto(
                Dictionary<string, DomainData> map)
            {
                return map.Select(p => new ExtendingObjectSynchronizerState.DomainDataDto()
                {
                    Domain = p.Key,
                    Dc = p.Value.Dc,
                    SourceAnchors = p.Value.SourceAnchors,
                    LastUsnChanged = p.Value.LastUsnChanged
                }).ToArray();
            }

            /// <summary>
            /// Entries that are null or lack a domain name are dropped. Null anchors become an
            /// empty array, which won't match a non-empty configured list, so such a domain is
            /// rescanned. The map ignores case, so TryAdd keeps the first of two names that differ
            /// only in case.
            /// </summary>
            private void FromDomainsDto(Dictionary<string, DomainData> map, ExtendingObjectSynchronizerState.DomainDataDto[] domainsDto)
            {
                foreach (var domainDataDto in domainsDto)
                {
                    if (domainDataDto == null || string.IsNullOrEmpty(domainDataDto.Domain))
                    {
                        continue;
                    }

                    DomainData domainData = new()
                    {
                        Dc = domainDataDto.Dc,
                        SourceAnchors = domainDataDto.SourceAnchors ?? [],
                        LastUsnChanged = domainDataDto.LastUsnChanged
                    };

                    map.TryAdd(domainDataDto.Domain, domainData);
                }
            }

            #endregion Save State
        }

        /// <summary>
        /// Per-domain cursor. Dc and SourceAnchors are fixed at creation, while LastUsnChanged is
        /// advanced by the stamping passes.
        /// </summary>
        private class DomainData
        {
            public string Dc { get; init; }
            public long LastUsnChanged { get; set; }
            public string[] SourceAnchors { get; init; }
        }

        /// <summary>
        /// On-Premise link data read from an Azure AD user. It is used to compute sync ids and to
        /// find the matching On-Premise user.
        /// </summary>
        private class AzureADUserInfo
        {
            public string OnPremisesImmutableId { get; init; }
            public Guid? OnPremisesObjectGuid { get; init; }
            public string OnPremisesDomainName { get; init; }

            /// <summary>
            /// Returns null when all three link properties are absent. Callers treat null as an
            /// Azure user with no On-Premise counterpart, which gets null sync ids.
            /// </summary>
            public static AzureADUserInfo FromSearchResult(AdmSearchResult searchResult)
            {
                var onPremisesImmutableId = searchResult.GetValue<string>("onPremisesImmutableId");
                var onPremisesObjectGuid = searchResult.GetGuidValue("onPremisesObjectGuid");
                var onPremisesDomainName = searchResult.GetValue<string>("onPremisesDomainName");

                if (onPremisesImmutableId == null
                    && onPremisesObjectGuid == null
                    && onPremisesDomainName == null)
                {
                    // We won't use these empty values, so no need to create a new object, we'll just return null instead.
                    return null;
                }

                return new()
                {
                    OnPremisesImmutableId = searchResult.GetValue<string>("onPremisesImmutableId"),
                    OnPremisesObjectGuid = searchResult.GetGuidValue("onPremisesObjectGuid"),
                    OnPremisesDomainName = searchResult.GetValue<string>("onPremisesDomainName"),
                };
            }
        }

        #endregion Data types

        #region 1. Synchronize extending objects' ids. Stamp users

        /// <summary>
        /// Stamps extending users with synchronization ids, that is sets the attribute that holds ids which
        /// correspond to the given source user. The ids are computed from the source anchors configured in the
        /// managed domain.
        ///
        /// This method acquires source users that were modified since last synchronization (the last processed
        /// uSNChanged of the managed domain) and stamps their extending users with synchronization ids.
        /// </summary>
        private void StampUsersWithSyncIds(OnPremiseManagedDomain domain, SyncContext context, System.Threading.CancellationToken cancellationToken)
        {
            // Searches the cached preferred DC, not any DC, because the stored watermark belongs
            // to that DC. Sorting by uSNChanged ascending lets the last value read on a page serve
            // as the new watermark.
            var domainData = context.GetDomainData(domain);

            using var iterator = DirectorySearcherBuilder
                .Default(new AdsPath(domainData.Dc, domain.DefaultNamingContext))
                .AddPropertiesToLoad(["objectGuid", "uSNChanged"])
                .AddPropertiesToLoad(domainData.SourceAnchors)
                .Criteria(GetCriteriaForStampUsersWithSyncIds(domainData.LastUsnChanged))
                .Sort(new AdmSortOption("uSNChanged", AdmSortDirection.Ascending))
                .PageSize(pageSize)
                .Build()
                .ExecuteSearch();

            // One dictionary serves every page. It is created with the first page's size and
            // cleared before each later page, so each batch holds only that page's users.
            Dictionary<Guid, string[]> map = null;
            var lastUsnChanged = domainData.LastUsnChanged;

            bool searchCompleted = false;
            while (!searchCompleted)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var page = iterator.GetNextPage();

                // An empty page does not end the loop unless the iterator reports completion.
                // Until then it sleeps 1 ms to avoid a tight spin while the next page is fetched.
                if (page.Length == 0)
                {
                    searchCompleted = iterator.IsSearchCompleted;
                    if (!searchCompleted)
                    {
                        Thread.Sleep(1);
                    }
                    continue;
                }

                if (map == null)
                {
                    map = new(page.Length);
                }
                else
                {
                    map.Clear();
                }

                foreach (var result in page)
                {
                    // Results without an objectGuid are skipped and do not move the watermark.
                    var objectGuid = result.GetObjectGuid();

                    if (objectGuid == null)
                    {
                        continue;
                    }

                    // Because results are sorted ascending, this holds the highest uSNChanged seen
                    // so far. For example, pages ending at 1200 and then 1450 leave 1450.
                    lastUsnChanged = result.GetValue<long>("uSNChanged");
                    // Ids come from the anchors configured for this domain. A later result with
                    // the same guid overwrites the earlier entry.
                    map[objectGuid.Value] = ExtendingObjectSyncIds.Get(
                        result, domainData.SourceAnchors, objectGuid);
                }

                if (map.Count == 0)
                {
                    continue;
                }

                // Fetches the extending users of this page's source users. objectVersion is loaded
                // because StampUserWithSyncIds compares it with the fetcher's version.
                var extendingObjects = extendingObjectFetcher.FetchExtendingObjects(map.Keys, [
                    "objectGuid",
                    "objectClass",
                    AttributeNames.AdmExtendingObjectGuid,
                    AttributeNames.AdmExtendingObjectSyncIds,
                    "objectVersion"
                ]);

                foreach (var extendingObject in extendingObjects)
                {
                    var extendingObjectGuid = extendingObject.GetGuidValue(AttributeNames.AdmExtendingObjectGuid);

                    if (!extendingObjectGuid.HasValue)
                    {
                        // An extending object without the extended-object guid can't be matched to
                        // a source user, so it is left untouched.
                        continue;
                    }

                    // A guid missing from the map leaves syncableIds null, and that null is passed
                    // on as the new id list.
                    map.TryGetValue(extendingObjectGuid.Value, out var syncableIds);
                    StampUserWithSyncIds(extendingObject, syncableIds);
                }
            }

            // The watermark is stored only after the whole search has completed. On cancellation
            // or an exception the next run repeats this domain from the previous value.
            domainData.LastUsnChanged = lastUsnChanged;
        }

        /// <summary>
        /// Stamps extending users of the Azure Users which were modified recently with synchronization ids
        /// and creates missing extending users where needed.
        ///
        /// The way it works is similar to StampUsersWithSyncIds for OnPremise domain. See comment
        /// there for details.
        /// </summary>
        private void StampUsersWithSyncIds(AzureADManagedDomain domain, SyncContext context, System.Threading.CancellationToken cancellationToken)
        {
            // Unlike the On-Premise variant, this search has no DC pinning. Its result source
            // factory is asked to make all synced objects visible, and it loads the three
            // On-Premise link properties.
            var domainData = context.GetDomainData(domain);

            using var iterator = DirectorySearcherBuilder
                .Default(domain)
                .AddPropertiesToLoad(["objectGuid", "uSNChanged", "onPremisesImmutableId", "onPremisesObjectGuid",
                                      "onPremisesDomainName"])
                .Criteria(GetCriteriaForStampUsersWithSyncIds(domainData.LastUsnChanged))
                .Sort(new AdmSortOption("uSNChanged", AdmSortDirection.Ascending))
                .PageSize(pageSize)
                .SearchResultSourceFactory(AzureADSearchResultSourceFactory.CreateAllSyncedObjectVisible(domain))
                .Build()
                .ExecuteSearch();

            Dictionary<Guid, AzureADUserInfo> map = null;
            var lastUsnChanged = domainData.LastUsnChanged;

            bool searchCompleted = false;
            while (!searchCompleted)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var page = iterator.GetNextPage();
                if (page.Length == 0)
                {
                    searchCompleted = iterator.IsSearchCompleted;
                    if (!searchCompleted)
                    {
                        Thread.Sleep(1);
                    }
                    continue;
                }

                if (map == null)
                {
                    map = new(page.Length);
                }
                else
                {
                    map.Clear();
                }

                foreach (var result in page)
                {
                    var objectGuid = result.GetObjectGuid();
                    if (objectGuid == null)
                    {
                        continue;
                    }

                    lastUsnChanged = result.GetValue<long>("uSNChanged");
                    // May store null when the user has no link properties. The batch method still
                    // visits that entry, and its extending user is stamped with null ids.
                    map[objectGuid.Value] = AzureADUserInfo.FromSearchResult(result);
                }

                // The watermark advances after each processed page. A failure part-way through a
                // domain keeps the progress of the pages already stamped.
                if (map.Count > 0)
                {
                    StampUsersWithSyncIds(map, cancellationToken);
                    domainData.LastUsnChanged = lastUsnChanged;
                }
            }
        }

        /// <summary>
        /// One fetch covers both sides: the extending users of the Azure users and those of their
        /// linked On-Premise users. Capacity is twice the batch for that reason. The five sync
        /// properties are loaded so HasPropertyToSync can decide whether a counterpart has to be
        /// created.
        /// </summary>
        private void StampUsersWithSyncIds(Dictionary<Guid, AzureADUserInfo> map, System.Threading.CancellationToken cancellationToken)
        {
            var idsToFetch = new List<Guid>(map.Count * 2);
            idsToFetch.AddRange(map.Keys);
            idsToFetch.AddRange(map.Values.Where(x => x != null && x.OnPremisesObjectGuid.HasValue)
                                          .Select(x => x.OnPremisesObjectGuid.Value));

            var extendingObjects = extendingObjectFetcher.FetchExtendingObjects(idsToFetch,
            [
                "objectGuid",
                "objectClass",
                AttributeNames.AdmExtendingObjectGuid,
                AttributeNames.AdmExtendingObjectSyncIds,

                .. propertiesToSync
            ]);

            // Re-keyed by the guid of the extended user, so an Azure user id or an On-Premise guid
            // finds its extending user directly.
            Dictionary<Guid, AdmSearchResult> extendingObjectMap = new(idsToFetch.Count);
            foreach (var extendingObject in extendingObjects)
            {
                var extendingObjectGuid = extendingObject.GetGuidValue(AttributeNames.AdmExtendingObjectGuid);
                if (extendingObjectGuid.HasValue)
                {
                    extendingObjectMap[extendingObjectGuid.Value] = extendingObject;
                }
            }

            foreach (var pair in map)
            {
                cancellationToken.ThrowIfCancellationRequested();

                StampUserWithSyncIds(pair.Key, pair.Value, extendingObjectMap);
            }
        }

        /// <summary>
        /// Builds the new ids from onPremisesImmutableId and then onPremisesObjectGuid, skipping a
        /// duplicate string. An immutable id X and guid G give [ToSyncId(X), ToSyncId(G)], and no
        /// link data gives null. It stamps the Azure user's extending user, then uses the
        /// On-Premise link to create whichever side's extending user is missing when the existing
        /// one holds a sync property.
        /// </summary>
        private void StampUserWithSyncIds(Guid azureUserId, AzureADUserInfo azureUserInfo,
            Dictionary<Guid, AdmSearchResult> extendingObjectMap)
        {
            extendingObjectMap.TryGetValue(azureUserId, out var extendingObject);

            List<string> newSyncSourceIds = null;
            if (azureUserInfo != null)
            {
                if (azureUserInfo.OnPremisesImmutableId != null)
                {
                    newSyncSourceIds = [ExtendingObjectSyncIds.ToSyncId(azureUserInfo.OnPremisesImmutableId)];
                }
                if (azureUserInfo.OnPremisesObjectGuid.HasValue)
                {
                    newSyncSourceIds ??= [];
                    var syncId = ExtendingObjectSyncIds.ToSyncId(azureUserInfo.OnPremisesObjectGuid.Value);
                    if (!newSyncSourceIds.Contains(syncId))
                    {
                        newSyncSourceIds.Add(syncId);
                    }
                }
            }

            // An Azure user without an extending user is not stamped here. It may still get one
            // created below.
            if (extendingObject != null)
            {
                StampUserWithSyncIds(extendingObject, newSyncSourceIds);
            }

            // Without an On-Premise guid there is no counterpart to look up or create.
            if (azureUserInfo == null || !azureUserInfo.OnPremisesObjectGuid.HasValue)
            {
                return;
            }

            // Found only if it was part of the batch fetch, which includes every linked On-Premise
            // guid.
            extendingObjectMap.TryGetValue(azureUserInfo.OnPremisesObjectGuid.Value, out var onPremisesExtendingObject);

            if (extendingObject != null)
            {
                if (onPremisesExtendingObject != null)
                {
                    // Both OnPremise User and the corresponding Azure User have extended users
                    // we don't need to create one anymore, both were processed in this method and stamped
                    // with synchronization ids correctly.

                    return;
                }
                else if (!HasPropertyToSync(extendingObject))
                {
                    // Azure User doesn't have any properties to sync and the corresponding On-Premise user doesn't
                    // have extending user. Don't create it, since it's not needed.

                    return;
                }
                else
                {
                    // Binds to the On-Premise source user, first through the named domain and then
                    // by guid. A null result means the user is not found, and creation is skipped.
                    var syncSource = BindToObject(azureUserInfo.OnPremisesObjectGuid.Value,
                                                  azureUserInfo.OnPremisesDomainName);
                    if (syncSource == null)
                    {
                        return;
                    }

                    // Asks the fetcher for the source user's extending object, with a factory that
                    // builds creation parameters from the bound source user.
                    this.extendingObjectFetcher.BindToExtendingObject(syncSource.ObjectInfo.ObjectGuid,
                                                                        AdsiHelper.GetObjectClassName(syncSource),
                                                                        null,
                                                                        () => CreateExtendingObjectParams.Create(syncSource));
                }
            }
            else if (onPremisesExtendingObject != null)
            {
                // On-Premise user has extending user (otherwise we'd handled that case in different if statement above),
                // but corresponding Azure User doesn't have it yet.

                if (!HasPropertyToSync(onPremisesExtendingObject))
                {
                    // On-Premise User doesn't have any properties to sync and the corresponding Azure user doesn't
                    // have extending user. Don't create it, since it's not needed.

                    return;
                }

                // Creates the Azure-side extending user as a User of DirectoryType AzureAD,
                // pre-stamped with the ids computed above. The On-Premise extending user's ids are
                // not touched here.
                extendingObjectFetcher.BindToExtendingObject(azureUserId, ObjectClassNames.User, null, () => new CreateExtendingObjectParams()
                {
                    DirectoryType = DirectoryType.AzureAD,
                    SynchronizationIds = newSyncSourceIds?.ToArray()
                });
            }
        }

        /// <summary>
        /// Writes only what differs: ids are compared ignoring order and case, and objectVersion
        /// against the fetcher's version. For example, current ["a","B"] against new ["b","a"] with
        /// a matching version writes nothing. Both changes go out in a single SetInfo.
        /// </summary>
        private void StampUserWithSyncIds(AdmSearchResult searchResult, ICollection<string> immutableIds)
        {
            var immutableIdsAttrName = AttributeNames.AdmExtendingObjectSyncIds;

            string[] currentIds = searchResult.GetValues<string>(immutableIdsAttrName);
            var currentObjectVersion = searchResult.GetValue<int>("objectVersion");

            bool sameIds = AreValuesSame(currentIds, immutableIds);
            var sameObjectVersion = currentObjectVersion == extendingObjectFetcher.ObjectVersion;

            if (sameIds && sameObjectVersion)
            {
                return;
            }

            var admObject = AdmObjectBinder.BindToObject(searchResult);

            if (!sameIds)
            {
                // A null or empty list compares equal to absent ids. Passing null here stores
                // whatever Put does with null.
                admObject.Put(immutableIdsAttrName, immutableIds?.ToArray());
            }
            if (!sameObjectVersion)
            {
                // Raising objectVersion to the fetcher's version takes the object out of the
                // legacy pass, which selects only empty or lower versions.
                admObject.Put("objectVersion", this.extendingObjectFetcher.ObjectVersion);
            }
            admObject.SetInfo();
        }

        /// <summary>
        /// True when any of the five sync properties has at least one value. This only works on
        /// results that loaded those properties, such as the batch fetch in the Azure path.
        /// </summary>
        private static bool HasPropertyToSync(AdmSearchResult searchResult)
        {
            foreach (var propName in propertiesToSync)
            {
                if (searchResult.ContainsProperty(propName) && searchResult.Properties[propName].Values.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A watermark of 0 means no USN filter, so all users match. Otherwise only users with
        /// uSNChanged strictly greater are returned, for example 5001 and up when the watermark is
        /// 5000.
        /// </summary>
        private static Criteria.Criteria GetCriteriaForStampUsersWithSyncIds(long lastProcessedUsn)
        {
            SimpleCriteriaItem usnChangedCriteria = null;
            if (lastProcessedUsn != 0)
            {
                usnChangedCriteria = new()
                {
                    Property = "uSNChanged",
                    Operator = "gt",
                    Values = { lastProcessedUsn }
                };
            }

            return new Criteria.Criteria().AddType(ObjectClassNames.User, usnChangedCriteria);
        }

        /// <summary>
        /// Selects AdmUser objects whose objectVersion is empty or below the fetcher's version.
        /// After the first run it also requires uSNCreated above the stored watermark. Results are
        /// sorted by uSNCreated ascending so that watermark can advance page by page.
        /// </summary>
        private void StampUsersCreatedByLegacyServersWithSyncIds(SyncContext context, System.Threading.CancellationToken cancellationToken)
        {
            var previousLastProcessedUsn = context.LastProcessedLegacyCreatedUsn;

            var compoundCriteria = new CompoundCriteriaItem()
            {
                LogicalOperator = LogicalOperator.And,
                Items =
                {
                    new CompoundCriteriaItem()
                    {
                        LogicalOperator = LogicalOperator.Or,
                        Items =
                        {
                            new SimpleCriteriaItem()
                            {
                                Property = "objectVersion",
                                Operator = "empty",
                                Values = { true }
                            },
                            new SimpleCriteriaItem()
                            {
                                Property = "objectVersion",
                                Operator = "lt",
                                Values = { this.extendingObjectFetcher.ObjectVersion }
                            }
                        }
                    }
                }
            };

            if (previousLastProcessedUsn != 0)
            {
                compoundCriteria.Items.Add(new SimpleCriteriaItem()
                {
                    Property = "uSNCreated",
                    Operator = "gt",
                    Values = { previousLastProcessedUsn }
                });
            }

            var criteria = new Criteria.Criteria()
                .AddType(ObjectClassNames.AdmUser, compoundCriteria);

            // The searcher comes from the fetcher, which decides where extending objects are
            // searched. The directory type attribute is loaded so each object can be routed to the
            // right kind of domain.
            var searcher = this.extendingObjectFetcher.CreateSearcher(builder =>
                builder.Criteria(criteria)
                .Sort(new AdmSortOption("uSNCreated", AdmSortDirection.Ascending))
                .AddPropertiesToLoad(["objectClass", "objectGuid",
                                      AttributeNames.AdmExtendingObjectGuid, "uSNCreated",
                                      AttributeNames.AdmDirectoryType])
                .PageSize(pageSize));

            Dictionary<Guid, AdmSearchResult> map = null;
            using var iterator = searcher.ExecuteSearch();
            bool searchCompleted = false;
            while (!searchCompleted)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var page = iterator.GetNextPage();
                if (page.Length == 0)
                {
                    searchCompleted = iterator.IsSearchCompleted;
                    if (!searchCompleted)
                    {
                        Thread.Sleep(1);
                    }
                    continue;
                }

                if (map == null)
                {
                    map = new(page.Length);
                }
                else
                {
                    map.Clear();
                }

                foreach (var result in page)
                {
                    // Keyed by the guid of the user being extended. Objects without it are skipped
                    // and do not advance the uSNCreated watermark.
                    var objectGuid = result.GetGuidValue(AttributeNames.AdmExtendingObjectGuid);
                    if (objectGuid != null)
                    {
                        previousLastProcessedUsn = result.GetValue<long>("uSNCreated");
                        map[objectGuid.Value] = result;
                    }
                }

                if (map.Count > 0)
                {
                    StampUsersCreatedByLegacyServersWithSyncIds(map, cancellationToken);
                    // Saved after each page is stamped, so later runs skip objects created at or
                    // below this uSNCreated.
                    context.LastProcessedLegacyCreatedUsn = previousLastProcessedUsn;
                }
            }
        }

        /// <summary>
        /// Routes one page of legacy extending users to managed domains. DirectoryType None or
        /// OnPremise goes to On-Premise domains, AzureAD to Azure AD domains. Matched entries are
        /// removed from the map by the per-domain methods, so each later domain searches only what
        /// is still unmatched, and the loops return once the map is empty.
        /// </summary>
        private void StampUsersCreatedByLegacyServersWithSyncIds(Dictionary<Guid, AdmSearchResult> extendingObjectMap, System.Threading.CancellationToken cancellationToken)
        {
            foreach (var managedDomain in ManagedDomainServices.GetManagedDomains(DirectoryType.OnPremise))
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (!managedDomain.Status.IsOperating)
                {
                    continue;
                }

                if (extendingObjectMap.Count == 0)
                {
                    return;
                }

                List<Guid> idsToFetch = [];
                foreach (var pair in extendingObjectMap)
                {
                    // The directory type is read as an int and cast, and both None and OnPremise
                    // count as On-Premise extending users.
                    var dirType = (DirectoryType)pair.Value.GetValue<int>(AttributeNames.AdmDirectoryType);
                    if (dirType == DirectoryType.None || dirType == DirectoryType.OnPremise)
                    {
                        idsToFetch.Add(pair.Key);
                    }
                }

                if (idsToFetch.Count > 0)
                {
                    StampUsersCreatedByLegacyServersWithSyncIds(
                        (OnPremiseManagedDomain)managedDomain, idsToFetch, extendingObjectMap, cancellationToken);
                }
            }

            foreach (var managedDomain in ManagedDomainServices.GetManagedDomains(DirectoryType.AzureAD))
            {
                cancellationToken.ThrowIfCancellationRequested();

                if (!managedDomain.Status.IsOperating)
                {
                    continue;
                }

                if (extendingObjectMap.Count == 0)
                {
                    return;
                }

                List<Guid> idsToFetch = [];
                foreach (var pair in extendingObjectMap)
                {
                    var dirType = (DirectoryType)pair.Value.GetValue<int>(AttributeNames.AdmDirectoryType);
                    if (dirType == DirectoryType.AzureAD)
                    {
                        idsToFetch.Add(pair.Key);
                    }
                }

                if (idsToFetch.Count > 0)
                {
                    StampUsersCreatedByLegacyServersWithSyncIds(
                        (AzureADManagedDomain)managedDomain, idsToFetch, extendingObjectMap, cancellationToken);
                }
            }
        }

        /// <summary>
        /// Looks up the source users for the given guids in this domain, loading its current
        /// anchors. Remove with out both claims the entry and hands back its extending object, so a
        /// user found in one domain is not processed again for another.
        /// </summary>
        private void StampUsersCreatedByLegacyServersWithSyncIds(
            OnPremiseManagedDomain domain, ICollection<Guid> idsToFetch,
            Dictionary<Guid, AdmSearchResult> extendingObjectMap, System.Threading.CancellationToken cancellationToken)
        {
            var sourceAnchors = domain.Settings.GetSourceAnchors();

            foreach (var result in DirectorySearcherBuilder.Default(domain)
                                                           .Criteria(Criteria.Criteria.Create(idsToFetch, "*"))
                                                           .AddPropertiesToLoad(["objectGuid"])
                                                           .AddPropertiesToLoad(sourceAnchors)
                                                           .Build())
            {
                cancellationToken.ThrowIfCancellationRequested();

                var objectGuid = result.GetObjectGuid();
                if (objectGuid != null && extendingObjectMap.Remove(objectGuid.Value, out var extendingObject))
                {
                    var syncIds = ExtendingObjectSyncIds.Get(result, sourceAnchors, objectGuid);
                    StampUserWithSyncIds(extendingObject, syncIds);
                }
            }
        }

        /// <summary>
        /// Removes every found Azure user from the shared map, then hands the batch to the Azure
        /// stamping path. That path stamps ids and may also create a missing counterpart extending
        /// user.
        /// </summary>
        private void StampUsersCreatedByLegacyServersWithSyncIds(AzureADManagedDomain domain,
            ICollection<Guid> idsToFetch, Dictionary<Guid, AdmSearchResult> extendingObjectMap,
            System.Threading.CancellationToken cancellationToken)
        {
            var searcher = DirectorySearcherBuilder.Default(domain)
                                                   .Criteria(Criteria.Criteria.Create(idsToFetch, "*"))
                                                   .AddPropertiesToLoad(["objectGuid",
                                                                          "onPremisesImmutableId",
                                                                          "onPremisesObjectGuid",
                                                                          "onPremisesDomainName"])
                                                   .Build();

            Dictionary<Guid, AzureADUserInfo> map = new(idsToFetch.Count);
            foreach (var result in searcher)
            {
                var objectGuid = result.GetObjectGuid();
                if (objectGuid != null)
                {
                    map[objectGuid.Value] = AzureADUserInfo.FromSearchResult(result);
                    extendingObjectMap.Remove(objectGuid.Value);
                }
            }

            if (map.Count == 0)
            {
                return;
            }

            StampUsersWithSyncIds(map, cancellationToken);
        }

        #endregion 1. Synchronize extending objects' ids. Stamp users

        /// <summary>
        /// Id-change sync runs first, so groups just formed or changed are aligned before
        /// individual property changes are pushed within them.
        /// </summary>
        private void SyncProperties(SyncContext context, System.Threading.CancellationToken cancellationToken)
        {
            SyncPropsOnSyncIdChange(context, cancellationToken);

            SyncPropsOnChange(context, cancellationToken);
        }

        #region 2. Synchronize extending objects' ids. Sync properties on sync id change

        /// <summary>
        /// Syncs the properties of extending users whose synchronization ids were changed since the last
        /// synchronization. The changes are acquired using DirSync over the 'adm-ExtendingObjectSyncIds'
        /// property. Extending users that share the changed ids are grouped, and the properties are synced
        /// from the primary extending user of a group to the secondary one.
        /// </summary>
        private void SyncPropsOnSyncIdChange(
            SyncContext context,
            System.Threading.CancellationToken cancellationToken)
        {
            // DirSync over AdmUser objects in the replicated partition, loading only the sync-ids
            // attribute. Each page's current id values are flattened and handed on for grouping
            // and syncing. The cookie is replaced only after every page is handled, so a
            // cancellation or failure replays the same changes next run.
            try
            {
                using var iterator = DirectorySearcherBuilder
                    .Default(BackendInfo.Instance.ReplicatedPartition.PartitionPath)
                    .Criteria(new Criteria.Criteria().AddType(ObjectClassNames.AdmUser))
                    .AddPropertiesToLoad([AttributeNames.AdmExtendingObjectSyncIds])
                    .DirSync(context.ChangeSyncIdCookies)
                    .Build()
                    .ExecuteSearch();

                bool searchCompleted = false;
                while (!searchCompleted)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var page = iterator.GetNextPage();
                    if (page.Length == 0)
                    {
                        searchCompleted = iterator.IsSearchCompleted;
                        if (!searchCompleted)
                        {
                            Thread.Sleep(1);
                        }
                        continue;
                    }

                    // Only the ids an object holds now are seen. An object whose ids were cleared
                    // adds nothing to the grouping.
                    SyncPropsOnSyncIdChange(
                        page.SelectMany(x => x.GetValues<string>(AttributeNames.AdmExtendingObjectSyncIds) ?? []),
                        context, cancellationToken);
                }

                // If no DirSync control came back the cookie becomes null, and the next run starts
                // a full DirSync.
                var cookies = iterator.ResultDirectorySynchronization?.GetCookie();
                context.ChangeSyncIdCookies = cookies;
            }
            catch (COMException e) when (e.HResult == Interop.ComHresult.FromWin32(errorDsUnavailableCritExtension))
            {
                // Retries once with a null cookie. A failure without a cookie is rethrown, so the
                // recursion can't go past one level.
                if (context.ChangeSyncIdCookies != null)
                {
                    // Cookies were not accepted by the server.
                    // Start over with syncing properties.
                    context.ChangeSyncIdCookies = null;
                    SyncPropsOnSyncIdChange(context, cancellationToken);
                }
                else
                {
                    throw;
                }
            }
        }
        /// <param name="changedIds">Ids changed since last sync</param>
        private void SyncPropsOnSyncIdChange(
            IEnumerable<string> changedIds,
            SyncContext context,
            System.Threading.CancellationToken cancellationToken)
        {
            // Each group holds extending users sharing at least one of the changed ids.
            // ExtendingObjectSyncPair.TryCreate decides the primary and secondary. When a
            // secondary exists, the primary copies its properties to it, and the count rises only
            // if that call reports a change.
            foreach (var idsGroup in GroupBySyncedIds(changedIds))
            {
                cancellationToken.ThrowIfCancellationRequested();
                if (idsGroup.Count == 0)
                {
                    continue;
                }

                if (ExtendingObjectSyncPair.TryCreate(idsGroup, out var extSyncPair))
                {
                    if (extSyncPair.Secondary != null && extSyncPair.Primary.SyncProperties(propertiesToSync, extSyncPair.Secondary))
                    {
                        context.SyncedObjectsCount++;
                    }
                }
            }
        }
        #endregion 2. Synchronize extending objects' ids. Sync properties on sync id change

        #region --- Synchronize properties on property change ---

        /// <summary>
        /// Sync the properties through DirSync over users with synchronized IDs
        /// </summary>
        private void SyncPropsOnChange(SyncContext context, System.Threading.CancellationToken cancellationToken)
        {
            try
            {
                // Builds the criterion on the sync-ids attribute that confines this pass to
                // extending users that have synchronization ids.
                var syncedIdCriteria = SimpleCriteriaItem.CreateEmpty(
                    AttributeNames.AdmExtendingObjectSyncIds, false);

                // DirSync loading the five sync properties. Each page lists objects with changes
                // to them, and the values they carry are pushed to the rest of each group.
                using var iterator = DirectorySearcherBuilder
                    .Default(BackendInfo.Instance.ReplicatedPartition.PartitionPath)
                    .Criteria(new Criteria.Criteria().AddType(ObjectClassNames.AdmUser, syncedIdCriteria))
                    .AddPropertiesToLoad(propertiesToSync)
                    .DirSync(context.ChangeSyncPropertiesCookies)
                    .Build()
                    .ExecuteSearch();

                bool searchCompleted = false;
                while (!searchCompleted)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var page = iterator.GetNextPage();
                    if (page.Length == 0)
                    {
                        searchCompleted = iterator.IsSearchCompleted;
                        if (!searchCompleted)
                        {
                            Thread.Sleep(1);
                        }
                        continue;
                    }

                    SyncPropsOnChange(page, context, cancellationToken);
                }

                // Saved only after the whole DirSync has been read. On earlier failure the stored
                // cookie is kept and the changes are seen again.
                var cookies = iterator.ResultDirectorySynchronization?.GetCookie();
                context.ChangeSyncPropertiesCookies = cookies;
            }
            catch (COMException e) when (e.HResult == Interop.ComHresult.FromWin32(errorDsUnavailableCritExtension))
            {
                // Same single retry without a cookie as in the sync-ids pass. Without a cookie the
                // error is rethrown.
                if (context.ChangeSyncPropertiesCookies != null)
                {
                    // Cookies were not accepted by the server.
                    // Start over with syncing properties.
                    context.ChangeSyncPropertiesCookies = null;
                    SyncPropsOnChange(context, cancellationToken);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// (Part of main sync algorithm responsible for syncing only properties of extending objects)
        /// </summary>
        /// <param name="modifications">
        /// Objects whose synced properties were modified since the last synchronization.
        /// </param>
        private void SyncPropsOnChange(AdmSearchResult[] modifications, SyncContext context, System.Threading.CancellationToken cancellationToken)
        {
            // Indexes the page by objectGuid. A repeated guid keeps its first result, and entries
            // without a guid are dropped.
            var modifiedMap = new Dictionary<Guid, AdmSearchResult>(modifications.Length);
            foreach (var modification in modifications)
            {
                var objectGuid = modification.GetObjectGuid();
                if (objectGuid != null)
                {
                    modifiedMap.TryAdd(objectGuid.Value, modification);
                }
            }
            if (modifiedMap.Count == 0)
            {
                return;
            }

            // Reads the sync ids of the modified objects and flattens them, so every extending
            // user sharing any of those ids is brought into the grouping.
            var syncedIds = this.extendingObjectFetcher.FetchExtendingObjects(
                Criteria.Criteria.Create(modifiedMap.Keys, "*"), [AttributeNames.AdmExtendingObjectSyncIds],
                skipConflictCheck: false)
                .SelectMany(x => x.GetValues<string>(AttributeNames.AdmExtendingObjectSyncIds) ?? []);
            foreach (var idsGroup in GroupBySyncedIds(syncedIds))
            {
                for (var i = 0; i < idsGroup.Count; ++i)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    var admObject = idsGroup[i];

                    // Only group members that appear in this DirSync page act as sources. A group
                    // with two modified members pushes from each of them in turn.
                    if (!modifiedMap.TryGetValue(admObject.ObjectInfo.ObjectGuid, out var modifiedSearchResult))
                    {
                        continue;
                    }

                    var modifiedProperties = new Dictionary<string, object[]>(propertiesToSync.Length,
                                                                              StringComparer.OrdinalIgnoreCase);
                    foreach (var syncedPropertyName in propertiesToSync)
                    {
                        var syncedPropertyValues = modifiedSearchResult.GetValues<object>(syncedPropertyName);
                        // GetValues returns null when the property is absent from the DirSync
                        // result, and only properties present are pushed. A page entry with TOTP
                        // info only yields a one-entry map.
                        if (syncedPropertyValues != null)
                        {
                            modifiedProperties.Add(syncedPropertyName, syncedPropertyValues);
                        }
                    }

                    // The object was returned but carries none of the five properties, so there is
                    // nothing to push.
                    if (modifiedProperties.Count == 0)
                    {
                        continue;
                    }

                    IList<IAdmObject> otherObjects;
                    // A lone member gets an empty list, and EnsureModificationsSynced is still
                    // called for it.
                    if (idsGroup.Count == 1)
                    {
                        otherObjects = [];
                    }
                    else
                    {
                        // All other members of the group become secondaries. For group [A,B,C]
                        // with A modified, the pair is A with [B,C].
                        otherObjects = new List<IAdmObject>(idsGroup.Count - 1);
                        for (var j = 0; j < idsGroup.Count; ++j)
                        {
                            if (i != j)
                                otherObjects.Add(idsGroup[j]);
                        }
                    }

                    var syncPair = ExtendingObjectSyncPair.Create(admObject, otherObjects);

                    if (syncPair.Primary.EnsureModificationsSynced(modifiedProperties, syncPair.Secondary))
                    {
                        context.SyncedObjectsCount++;
                    }
                }
            }
        }

        #endregion --- Synchronize properties on property change ---

        #region ####################### Synchronize extending objects' ids ########################

        /// <summary>
        /// Given list of extending user ids fetch and group users by ids, i.e. users that have at least one intersection
        /// between their synchronization ids are put to the same group/list (for example users that have 'a', 'b', 'c'
        /// ids will be group together with users that have 'b', 'd', 'e' ids, since they have 'b' in common). Returns
        /// list of such groups.
        /// </summary>
        private IList<List<IAdmObject>> GroupBySyncedIds(IEnumerable<string> syncIds)
        {
            // One OR criterion over all given ids. When it has no values, an empty list is
            // returned without querying.
            var criteria = SimpleCriteriaItem.CombineWithOr(
                AttributeNames.AdmExtendingObjectSyncIds, syncIds);

            if (criteria.Values.Count == 0)
                return [];

            var searchResults = this.extendingObjectFetcher.FetchExtendingObjects(new Criteria.Criteria(criteria, "*"), [
                "objectGuid",
                "objectClass",
                "adm-DirectoryType",
                AttributeNames.AdmExtendingObjectSyncIds
            ], skipConflictCheck: false);

            List<List<IAdmObject>> list = [];
            // Maps each id to the group that first claimed it. Keys use the default comparer, so
            // ids match case-sensitively here.
            Dictionary<string, List<IAdmObject>> map = new();

            foreach (var searchResult in searchResults)
            {
                var syncIdStrings = searchResult.GetValues<string>(AttributeNames.AdmExtendingObjectSyncIds);
                // Objects without ids can't be linked to any group and are skipped.
                if (syncIdStrings is null or { Length: 0 })
                    continue;

                var admObject = AdmObjectBinder.BindToObject(searchResult);

                List<IAdmObject> group = null;
                foreach (var syncIdString in syncIdStrings)
                {
                    // The object joins the group of the first of its ids that is already mapped,
                    // in the order its ids are stored. If none is mapped it starts a new group.
                    if (map.TryGetValue(syncIdString, out group))
                        break;
                }

                if (group == null)
                {
                    group = [];
                    list.Add(group);
                }

                group.Add(admObject);

                foreach (var syncIdString in syncIdStrings)
                {
                    // TryAdd keeps the existing mapping for an id, so an id is always tied to the
                    // group that saw it first.
                    map.TryAdd(syncIdString, group);
                }
            }

            return list;
        }

        #endregion ####################### Synchronize extending objects' ids ########################

        #region Misc

        /// <summary>
        /// Tries the named managed domain first, and only if it is known and operating. A missing
        /// object there falls back to a guid-only bind, and a missing object on that bind returns
        /// null. Any other COM error propagates.
        /// </summary>
        private static IAdmObject BindToObject(Guid objectGuid, string domainName)
        {
            if (!string.IsNullOrEmpty(domainName)
                && ManagedDomainServices.TryGetManagedDomain(domainName, out var managedDomain)
                && managedDomain.Status.IsOperating)
            {
                try
                {
                    return AdmObjectBinder.BindToObject(new AdsPath(domainName, objectGuid));
                }
                catch (COMException e) when (e.HResult == Interop.ComHresult.FromWin32(errorDsNoSuchObject))
                {
                    // The object doesn't exist in specified domain, but might exist in other managed domain,
                    // for example in parent domain so need to fallback to binding by guid.
                }
            }

            try
            {
                return AdmObjectBinder.BindToObject(objectGuid);
            }
            catch (COMException e) when (e.HResult == Interop.ComHresult.FromWin32(errorDsNoSuchObject))
            {
                // The object doesn't exist.
            }

            // Can't find object with such guid in connected forest.
            return null;
        }

        /// <summary>
        /// Compares two collections that don't have to be sorted.
        /// </summary>
        private bool AreValuesSame(ICollection<string> values1, ICollection<string> values2)
        {
            // Null and empty count as equal to each other and to nothing else. Otherwise the
            // counts must match and every value of the first list must appear in the second,
            // ignoring case. For example, ["X","y"] and ["Y","x"] compare equal, and null against
            // [] does too.
            if (values1.IsNullOrEmpty() || values2.IsNullOrEmpty())
            {
                return values1.IsNullOrEmpty() && values2.IsNullOrEmpty();
            }

            if (values1.Count != values2.Count)
            {
                return false;
            }

            foreach (var v1 in values1)
            {
                if (!values2.Any(v2 => StringComparer.OrdinalIgnoreCase.Equals(v1, v2)))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion Misc
    }
}
