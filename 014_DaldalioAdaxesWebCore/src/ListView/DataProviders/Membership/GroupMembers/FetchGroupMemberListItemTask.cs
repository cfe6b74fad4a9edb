/*
 * Loads a group's members page by page on the thread pool and feeds them into
 * TaskParams.ListItemsBuilder. Direct members come first; when TaskParams.Indirect is set,
 * indirect members follow. NotifyNextPageRequired queues at most one FetchNextPage run at a time,
 * and that run fetches one page and stops, so the caller must ask again for each further page.
 * loadedTypes records which phases are exhausted, and memberFetcher keeps the current phase's
 * fetcher between pages. Both are shared with the background run and are guarded by syncRoot. When
 * no phase has items left, the builder is marked completed. Errors other than cancellation mark it
 * failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Models.ServiceConfiguration.ManagedDomains;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.GroupMembers;

[ServiceRegistration]
public sealed class FetchGroupMemberListItemTask : FetchMembershipListItemTask
{
    /// <summary>
    /// Non-null while a run is queued or executing. FetchNextPage clears it in its finally block,
    /// which is what allows the next run.
    /// </summary>
    private CancellationTokenSource? fetchNextPageCts;

    /// <summary>
    /// Cached value of the group's groupType property, filled by GetGroupType on first use.
    /// </summary>
    private ADS_GROUP_TYPE_ENUM? groupType;

    /// <summary>
    /// Phases whose fetcher has reported no more items.
    /// </summary>
    private LoadedMemberTypes loadedTypes;

    /// <summary>
    /// Fetcher for the phase in progress, reused so each page continues where the last one ended.
    /// It is reset to null when the phase ends, so the next phase creates its own.
    /// </summary>
    private MemberFetcher? memberFetcher;

    private readonly object syncRoot = new();

    public FetchGroupMemberListItemTask(MembershipListViewDataProviderCreateParams taskParams,
        Directory.Search.IDirectorySearcherFactory searcherFactory, Common.Dto.CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParametersFactory, Utils.IManagedDomainsUtils managedDomainsUtils, Directory.TopLevelObjects.ITopLevelDirectoryObjectProvider topLevelObjects, Directory.Search.ICriteriaUtils criteriaUtils)
        : base(taskParams, searcherFactory, createDirectoryObjectParametersFactory, managedDomainsUtils, topLevelObjects, criteriaUtils)
    {
    }

    /// <summary>
    /// Does nothing once every needed phase is loaded: Direct alone without indirect members, All
    /// with them. A request that arrives while a run is pending is dropped rather than queued.
    /// </summary>
    public override void NotifyNextPageRequired()
    {
        lock (syncRoot)
        {
            if (TaskParams.Indirect)
            {
                if (loadedTypes == LoadedMemberTypes.All)
                {
                    return;
                }
            }
            else if (loadedTypes == LoadedMemberTypes.Direct)
            {
                return;
            }

            if (fetchNextPageCts == null)
            {
                fetchNextPageCts = new CancellationTokenSource();
                // The token travels as the work item state and is unboxed at the start of
                // FetchNextPage.
                ThreadPool.QueueUserWorkItem(FetchNextPage, fetchNextPageCts.Token);
            }
        }
    }

    /// <summary>
    /// Cancels the token of a pending run so an in-flight fetch can end with
    /// OperationCanceledException instead of writing to the builder.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (!disposing)
        {
            return;
        }

        lock (syncRoot)
        {
            if (fetchNextPageCts == null)
            {
                return;
            }

            fetchNextPageCts.Cancel();
            fetchNextPageCts.Dispose();
        }
    }

    /// <summary>
    /// async void because it runs as a thread-pool callback with nothing awaiting it, so exceptions
    /// are handled here.
    /// </summary>
    private async void FetchNextPage(object? state)
    {
        CancellationToken cancellationToken = (CancellationToken)state!;
        try
        {
            // True means a direct page was produced and more may follow, so the run stops until
            // the next request. False means the direct phase is now marked loaded, and the same
            // run moves straight to the indirect phase.
            if (await TryFetchDirectMembersPage(cancellationToken))
            {
                return;
            }

            if (TaskParams.Indirect && await TryFetchIndirectMembersPage(cancellationToken))
            {
                return;
            }

            // Reached when the direct phase ended and indirect members were not requested, or when
            // both phases ended.
            TaskParams.ListItemsBuilder.SetCompleted();
        }
        catch (OperationCanceledException)
        {
            // Cancellation comes from Dispose, and the builder is then left untouched.
            return;
        }
        catch (Exception exception)
        {
            TaskParams.ListItemsBuilder.SetFailed(exception);
        }
        finally
        {
            lock (syncRoot)
            {
                // Cleared under the lock so a concurrent NotifyNextPageRequired sees a consistent
                // state and can queue the next run.
                fetchNextPageCts = null;
            }
        }
    }

    /// <summary>
    /// Returns false at once if the direct phase is already loaded. The fetcher is taken under the
    /// lock but awaited outside it, because a lock cannot span an await.
    /// </summary>
    private async Task<bool> TryFetchDirectMembersPage(CancellationToken cancellationToken)
    {
        MemberFetcher fetcher;
        lock (syncRoot)
        {
            if ((loadedTypes & LoadedMemberTypes.Direct) != LoadedMemberTypes.None)
            {
                return false;
            }

            // Reuses the fetcher from this phase's earlier pages, so only the first direct page
            // creates one.
            memberFetcher ??= new DirectMemberFetcher(this);
            fetcher = memberFetcher;
        }

        bool hasMoreItems = await fetcher.TryFetchPage(cancellationToken);
        if (!hasMoreItems)
        {
            lock (syncRoot)
            {
                // Setting the flag and clearing the fetcher together makes the indirect phase
                // start with a fresh IndirectMemberFetcher.
                loadedTypes |= LoadedMemberTypes.Direct;
                memberFetcher = null;
            }
        }

        return hasMoreItems;
    }

    /// <summary>
    /// Same pattern as the direct phase, applied to indirect members and the Indirect flag.
    /// </summary>
    private async Task<bool> TryFetchIndirectMembersPage(CancellationToken cancellationToken)
    {
        MemberFetcher fetcher;
        lock (syncRoot)
        {
            if ((loadedTypes & LoadedMemberTypes.Indirect) != LoadedMemberTypes.None)
            {
                return false;
            }

            memberFetcher ??= new IndirectMemberFetcher(this);
            fetcher = memberFetcher;
        }

        bool hasMoreItems = await fetcher.TryFetchPage(cancellationToken);
        if (!hasMoreItems)
        {
            lock (syncRoot)
            {
                loadedTypes |= LoadedMemberTypes.Indirect;
                memberFetcher = null;
            }
        }

        return hasMoreItems;
    }

    /// <summary>
    /// Reads groupType from the group once and keeps it for later scope builds.
    /// </summary>
    private ADS_GROUP_TYPE_ENUM GetGroupType()
    {
        if (groupType != null)
        {
            return groupType.Value;
        }

        groupType = (ADS_GROUP_TYPE_ENUM)TaskParams.Object.GetPropertyValue<int>("groupType");

        return groupType.Value;
    }

    /// <summary>
    /// Shared base for both phases. It fixes the primary-group column and builds the search scope,
    /// while subclasses choose the GUID list property and the item flags.
    /// </summary>
    private abstract class MemberFetcher : MembershipItemFetcher
    {
        protected MemberFetcher(FetchGroupMemberListItemTask owner, string memberGuidsPropertyName)
            : base(owner, memberGuidsPropertyName)
        {
        }

        /// <summary>
        /// Members carry primaryGroupID, which DirectMemberFetcher compares with the group's
        /// primaryGroupToken.
        /// </summary>
        protected override string PrimaryGroupMembershipProperty => "primaryGroupID";

        /// <summary>
        /// Criteria are combined with AND. Domain local and universal groups also search the running
        /// domains of the group's forest, since their members can come from other domains.
        /// </summary>
        protected override Directory.Search.Dto.DirectorySearchScopeDto CreateSearchItemsScope(Daldalio.Adaxes.Directory.Criteria.Criteria? criteria)
        {
            FetchGroupMemberListItemTask owner = (FetchGroupMemberListItemTask)Owner;
            ADS_GROUP_TYPE_ENUM groupType = owner.GetGroupType();
            Daldalio.Adaxes.Directory.Criteria.Criteria? criteriaSettings = null;
            // Criteria configured in the request are converted on each scope build.
            if (owner.TaskParams.CriteriaSettings != null)
            {
                criteriaSettings = owner.CriteriaUtils.ToCriteria(owner.TaskParams.CriteriaSettings);
            }

            Daldalio.Adaxes.Directory.Criteria.Criteria? mergedCriteria;
            // With criteria A and settings B the result is A AND B. If either is null, the other
            // is used alone. If both are null, the merged value is null.
            if (criteria != null && criteriaSettings != null)
            {
                mergedCriteria = criteria.MergeWith(criteriaSettings, LogicalOperator.And);
            }
            else
            {
                mergedCriteria = criteria ?? criteriaSettings;
            }

            // Both stay null if a lookup throws, because the catch below swallows the exception
            // and the scope is still built.
            string? domainName = null;
            List<string>? forestDomainNames = null;
            try
            {
                string directoryObjectDN = owner.TaskParams.Object.GetObjectDN();
                var domainInfo = owner.ManagedDomainsUtils.GetObjectDomain(directoryObjectDN);
                if (domainInfo != null)
                {
                    domainName = domainInfo.Name;
                }

                // groupType is a bit field, so each group type is tested with its own mask.
                if (((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_DOMAIN_LOCAL_GROUP) != 0)
                    || ((groupType & ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP) != 0))
                {
                    var managedDomains = owner.ManagedDomainsUtils.GetObjectForestDomains(directoryObjectDN);
                    if (managedDomains != null)
                    {
                        forestDomainNames = new List<string>(managedDomains.Count);
                        foreach (var di in managedDomains)
                        {
                            // Domains in any status other than Running are left out of the list.
                            if (di.Status == ManagedDomainStatus.Running)
                            {
                                forestDomainNames.Add(di.Name);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return owner.TopLevelObjects.CreateDescendantsSearchScope(mergedCriteria.ToDto(), domainName, forestDomainNames?.ToArray());
        }
    }

    /// <summary>
    /// Direct phase: reads GUIDs from adm-DirectMembersGuid and may flag an item as Primary.
    /// </summary>
    private class DirectMemberFetcher : MemberFetcher
    {
        private int? primaryGroupTokenCache;

        public DirectMemberFetcher(FetchGroupMemberListItemTask owner)
            : base(owner, "adm-DirectMembersGuid")
        {
        }

        protected override MembershipListItemFlags GetItemFlags(IListItemValues columnValues)
        {
            MembershipListItemFlags flags = MembershipListItemFlags.None;
            // A missing primaryGroupID value leaves the item without the Primary flag.
            object? primaryGroupIdValue = columnValues.GetColumnValue("primaryGroupID");
            if (primaryGroupIdValue != null)
            {
                // The value must be a boxed int, otherwise the cast throws. For example, a member
                // with primaryGroupID 513 in a group whose token is 513 is flagged Primary.
                int primaryGroupId = (int)primaryGroupIdValue;
                if (primaryGroupId == GetPrimaryGroupToken())
                {
                    flags |= MembershipListItemFlags.Primary;
                }
            }

            return flags;
        }

        /// <summary>
        /// Cached per fetcher instance, so the group's primaryGroupToken is read at most once per
        /// direct phase.
        /// </summary>
        private int GetPrimaryGroupToken()
        {
            if (primaryGroupTokenCache != null)
            {
                return primaryGroupTokenCache.Value;
            }

            FetchGroupMemberListItemTask owner = (FetchGroupMemberListItemTask)Owner;
            primaryGroupTokenCache = owner.TaskParams.Object.GetPropertyValue<int>("primaryGroupToken");

            return primaryGroupTokenCache.Value;
        }
    }

    /// <summary>
    /// Indirect phase: reads GUIDs from adm-MembersGuid and flags every item Indirect, with no
    /// primary-group check.
    /// </summary>
    private class IndirectMemberFetcher : MemberFetcher
    {
        public IndirectMemberFetcher(FetchGroupMemberListItemTask owner)
            : base(owner, "adm-MembersGuid")
        {
        }

        protected override MembershipListItemFlags GetItemFlags(IListItemValues columnValues) => MembershipListItemFlags.Indirect;
    }

    /// <summary>
    /// Flags, so phases combine with bitwise OR; All is set only after both phases finish.
    /// </summary>
    [Flags]
    private enum LoadedMemberTypes
    {
        None = 0,
        Direct = 1,
        Indirect = 2,
        All = Direct | Indirect
    }
}
