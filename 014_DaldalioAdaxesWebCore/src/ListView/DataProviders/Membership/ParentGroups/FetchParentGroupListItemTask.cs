/*
 * Loads the groups an object belongs to, page by page on the thread pool, into
 * TaskParams.ListItemsBuilder. Direct parent groups come first; when TaskParams.Indirect is set,
 * indirect ones follow. NotifyNextPageRequired allows one queued FetchNextPage run at a time, and
 * each run fetches a single page. loadedTypes records finished phases, and parentGroupFetcher
 * keeps the current phase's fetcher between pages, both under syncRoot. The builder is completed
 * when no phase has items left, and marked failed on errors other than cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.Dto;
using Daldalio.Adaxes.Web.Core.Utils.DI;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership.ParentGroups;

[ServiceRegistration]
public class FetchParentGroupListItemTask : FetchMembershipListItemTask
{
    /// <summary>
    /// Non-null while a run is queued or executing, and cleared in FetchNextPage's finally block.
    /// </summary>
    private CancellationTokenSource? fetchNextPageCts;

    /// <summary>
    /// Phases whose fetcher has reported no more items.
    /// </summary>
    private LoadedParentGroupTypes loadedTypes;

    /// <summary>
    /// Current phase's fetcher, kept between pages and cleared when the phase ends.
    /// </summary>
    private ParentGroupFetcher? parentGroupFetcher;

    private readonly object syncRoot = new();

    public FetchParentGroupListItemTask(MembershipListViewDataProviderCreateParams taskParams,
        Directory.Search.IDirectorySearcherFactory searcherFactory, Common.Dto.CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParametersFactory, Utils.IManagedDomainsUtils managedDomainsUtils, Directory.TopLevelObjects.ITopLevelDirectoryObjectProvider topLevelObjects, Directory.Search.ICriteriaUtils criteriaUtils)
        : base(taskParams, searcherFactory, createDirectoryObjectParametersFactory, managedDomainsUtils, topLevelObjects, criteriaUtils)
    {
    }

    /// <summary>
    /// Returns early once the needed phases are loaded: Direct without indirect membership, All
    /// with it. Requests that arrive during a pending run are dropped.
    /// </summary>
    public override void NotifyNextPageRequired()
    {
        lock (syncRoot)
        {
            if (TaskParams.Indirect)
            {
                if (loadedTypes == LoadedParentGroupTypes.All)
                {
                    return;
                }
            }
            else if (loadedTypes == LoadedParentGroupTypes.Direct)
            {
                return;
            }

            if (fetchNextPageCts == null)
            {
                fetchNextPageCts = new CancellationTokenSource();
                ThreadPool.QueueUserWorkItem(FetchNextPage, fetchNextPageCts.Token);
            }
        }
    }

    /// <summary>
    /// Cancels a pending run's token so an in-flight fetch stops with OperationCanceledException.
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
    /// async void thread-pool callback. Nothing awaits it, so its exceptions are handled inside.
    /// </summary>
    private async void FetchNextPage(object? state)
    {
        CancellationToken cancellationToken = (CancellationToken)state!;
        try
        {
            // True means a page was produced and more may follow, so the run ends. False means the
            // direct phase is finished, and the same run moves on to the indirect phase.
            if (await TryFetchDirectParentGroupsPage(cancellationToken))
            {
                return;
            }

            if (TaskParams.Indirect && await TryFetchIndirectParentGroupsPage(cancellationToken))
            {
                return;
            }

            // Reached when the direct phase ended without indirect membership requested, or when
            // both phases ended.
            TaskParams.ListItemsBuilder.SetCompleted();
        }
        catch (OperationCanceledException)
        {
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
                // Clearing the token under the lock lets the next NotifyNextPageRequired queue a
                // run.
                fetchNextPageCts = null;
            }
        }
    }

    /// <summary>
    /// The fetcher is captured under the lock and awaited outside it, because a lock cannot span an
    /// await.
    /// </summary>
    private async Task<bool> TryFetchDirectParentGroupsPage(CancellationToken cancellationToken)
    {
        ParentGroupFetcher fetcher;
        lock (syncRoot)
        {
            if ((loadedTypes & LoadedParentGroupTypes.Direct) != LoadedParentGroupTypes.None)
            {
                return false;
            }

            parentGroupFetcher ??= new DirectMemberFetcher(this);
            fetcher = parentGroupFetcher;
        }

        bool hasMoreItems = await fetcher.TryFetchPage(cancellationToken);
        if (!hasMoreItems)
        {
            lock (syncRoot)
            {
                // Marking the phase loaded and dropping the fetcher makes the indirect phase
                // create its own fetcher.
                loadedTypes |= LoadedParentGroupTypes.Direct;
                parentGroupFetcher = null;
            }
        }

        return hasMoreItems;
    }

    /// <summary>
    /// Same pattern as the direct phase, for indirect parent groups and the Indirect flag.
    /// </summary>
    private async Task<bool> TryFetchIndirectParentGroupsPage(CancellationToken cancellationToken)
    {
        ParentGroupFetcher fetcher;
        lock (syncRoot)
        {
            if ((loadedTypes & LoadedParentGroupTypes.Indirect) != LoadedParentGroupTypes.None)
            {
                return false;
            }

            parentGroupFetcher ??= new IndirectMemberFetcher(this);
            fetcher = parentGroupFetcher;
        }

        bool hasMoreItems = await fetcher.TryFetchPage(cancellationToken);
        if (!hasMoreItems)
        {
            lock (syncRoot)
            {
                loadedTypes |= LoadedParentGroupTypes.Indirect;
                parentGroupFetcher = null;
            }
        }

        return hasMoreItems;
    }

    /// <summary>
    /// Shared base for both phases. Unlike the group members fetchers, the scope here is limited to
    /// the object's own domain, with no forest domain list.
    /// </summary>
    private abstract class ParentGroupFetcher : MembershipItemFetcher
    {
        protected ParentGroupFetcher(FetchParentGroupListItemTask owner, string objectGuidsPropertyName)
            : base(owner, objectGuidsPropertyName)
        {
        }

        /// <summary>
        /// Listed groups carry primaryGroupToken, which DirectMemberFetcher compares with the
        /// object's primaryGroupID.
        /// </summary>
        protected override string PrimaryGroupMembershipProperty => "primaryGroupToken";

        protected override Directory.Search.Dto.DirectorySearchScopeDto CreateSearchItemsScope(Daldalio.Adaxes.Directory.Criteria.Criteria? criteria)
        {
            FetchParentGroupListItemTask owner = (FetchParentGroupListItemTask)Owner;
            Daldalio.Adaxes.Directory.Criteria.Criteria? criteriaSettings = null;
            if (owner.TaskParams.CriteriaSettings != null)
            {
                criteriaSettings = owner.CriteriaUtils.ToCriteria(owner.TaskParams.CriteriaSettings);
            }

            Daldalio.Adaxes.Directory.Criteria.Criteria? mergedCriteria;
            // With criteria A and settings B the result is A AND B. If one is null, the other is
            // used alone.
            if (criteria != null && criteriaSettings != null)
            {
                mergedCriteria = criteria.MergeWith(criteriaSettings, LogicalOperator.And);
            }
            else
            {
                mergedCriteria = criteria ?? criteriaSettings;
            }

            string? domainName;
            try
            {
                string directoryObjectDN = owner.TaskParams.Object.GetObjectDN();
                domainName = owner.ManagedDomainsUtils.GetObjectDomain(directoryObjectDN)?.Name;
            }
            catch (Exception)
            {
                // A failed domain lookup is swallowed, and the scope is built without a domain
                // name.
                domainName = null;
            }

            return owner.TopLevelObjects.CreateDescendantsSearchScope(mergedCriteria.ToDto(), domainName);
        }
    }

    /// <summary>
    /// Direct phase: reads GUIDs from adm-DirectMemberOfGuid and flags as Primary the group whose
    /// token matches the object's primaryGroupID.
    /// </summary>
    private class DirectMemberFetcher : ParentGroupFetcher
    {
        private int? primaryGroupIdCache;

        public DirectMemberFetcher(FetchParentGroupListItemTask owner)
            : base(owner, "adm-DirectMemberOfGuid")
        {
        }

        protected override MembershipListItemFlags GetItemFlags(IListItemValues columnValues)
        {
            MembershipListItemFlags flags = MembershipListItemFlags.None;

            // A missing token value leaves the group without the Primary flag.
            object? primaryGroupIdValue = columnValues.GetColumnValue("primaryGroupToken");
            if (primaryGroupIdValue != null)
            {
                int primaryGroupId = (int)primaryGroupIdValue;
                // For example, an object with primaryGroupID 513 marks the listed group whose
                // primaryGroupToken is 513 as Primary.
                if (GetPrimaryGroupId() == primaryGroupId)
                {
                    flags |= MembershipListItemFlags.Primary;
                }
            }

            return flags;
        }

        /// <summary>
        /// Cached per fetcher, so the object's primaryGroupID is read at most once per direct
        /// phase.
        /// </summary>
        private int GetPrimaryGroupId()
        {
            if (primaryGroupIdCache != null)
            {
                return primaryGroupIdCache.Value;
            }

            FetchParentGroupListItemTask owner = (FetchParentGroupListItemTask)Owner;
            primaryGroupIdCache = owner.TaskParams.Object.GetPropertyValue<int>("primaryGroupID");

            return primaryGroupIdCache.Value;
        }
    }

    /// <summary>
    /// Indirect phase: reads GUIDs from adm-MemberOfGuid and flags every item Indirect.
    /// </summary>
    private class IndirectMemberFetcher : ParentGroupFetcher
    {
        public IndirectMemberFetcher(FetchParentGroupListItemTask owner)
            : base(owner, "adm-MemberOfGuid")
        {
        }

        protected override MembershipListItemFlags GetItemFlags(IListItemValues columnValues)
            => MembershipListItemFlags.Indirect;
    }

    /// <summary>
    /// Flags, so phases combine with bitwise OR; All needs both phases finished.
    /// </summary>
    [Flags]
    private enum LoadedParentGroupTypes
    {
        None = 0,
        Direct = 1,
        Indirect = 2,
        All = Direct | Indirect
    }
}
