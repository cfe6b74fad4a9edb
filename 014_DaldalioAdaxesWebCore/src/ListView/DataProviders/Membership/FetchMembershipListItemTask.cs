/*
 * Base for tasks that fetch membership list items in pages. It holds the create parameters and the
 * services that the nested MembershipItemFetcher reaches through its owner. On the first
 * TryFetchPage, a fetcher reads a GUID list from the target object's property into a waiting
 * queue, skipping GUIDs already mapped. Each later call takes up to PageSize GUIDs and runs a
 * directory search for them. The results go to the shared list items builder, and each new item is
 * recorded in the shared maps. Reads and writes of the maps happen under a lock on the maps
 * object, which the membership provider also takes.
 */
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search;
using Daldalio.Adaxes.Web.Core.Directory.Search.Dto;
using Daldalio.Adaxes.Web.Core.Directory.Search.Scopes;
using Daldalio.Adaxes.Web.Core.Directory.TopLevelObjects;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.Utils;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders.Membership
{
    /// <summary>
    /// Base class for <see cref="IFetchMembershipListItemTask"/>.
    /// </summary>
    public abstract class FetchMembershipListItemTask : IFetchMembershipListItemTask, IDisposable
    {
        /// <summary>
        /// Upper bound on how many GUIDs go into a single objectGuid search.
        /// </summary>
        protected const int PageSize = 50;
        /// <summary>
        /// The queue is trimmed only when it held at least 500 entries at creation or last trim and
        /// at least 30% of them have been consumed since. For example, with 1000 entries, trimming
        /// happens once 700 or fewer remain.
        /// </summary>
        protected const int TrimWaitingQueueMinCount = 500;
        protected const float TrimWaitingQueueThreshold = 0.3F;

        private readonly MembershipListViewDataProviderCreateParams taskParams;
        private readonly IDirectorySearcherFactory searcherFactory;
        private readonly CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParametersFactory;
        private readonly IManagedDomainsUtils managedDomainsUtils;
        private readonly ITopLevelDirectoryObjectProvider topLevelObjects;
        private readonly ICriteriaUtils criteriaUtils;

        /// <summary>
        /// Decrements a number of pages in the waiting queue and notifies the background task
        /// that another page is required.
        /// </summary>
        public abstract void NotifyNextPageRequired();

        protected FetchMembershipListItemTask(MembershipListViewDataProviderCreateParams taskParams,
            IDirectorySearcherFactory searcherFactory,
            CreateDirectoryObjectDtoParametersFactory createDirectoryObjectParametersFactory,
            IManagedDomainsUtils managedDomainsUtils,
            ITopLevelDirectoryObjectProvider topLevelObjects,
            ICriteriaUtils criteriaUtils)
        {
            this.taskParams = taskParams;
            this.searcherFactory = searcherFactory;
            this.createDirectoryObjectParametersFactory = createDirectoryObjectParametersFactory;
            this.managedDomainsUtils = managedDomainsUtils;
            this.topLevelObjects = topLevelObjects;
            this.criteriaUtils = criteriaUtils;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Standard dispose pattern: the virtual Dispose(bool) is empty here, so derived tasks
            // override it to release what they hold.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected MembershipListViewDataProviderCreateParams TaskParams =>
            this.taskParams;

        internal IDirectorySearcherFactory SearcherFactory
        {
            get => this.searcherFactory;
        }

        internal CreateDirectoryObjectDtoParametersFactory CreateDirectoryObjectParametersFactory
        {
            get => this.createDirectoryObjectParametersFactory;
        }

        internal IManagedDomainsUtils ManagedDomainsUtils
        {
            get => this.managedDomainsUtils;
        }

        internal ITopLevelDirectoryObjectProvider TopLevelObjects
        {
            get => this.topLevelObjects;
        }

        internal ICriteriaUtils CriteriaUtils
        {
            get => this.criteriaUtils;
        }

        protected virtual void Dispose(bool disposing)
        { }

        protected abstract class MembershipItemFetcher
        {
            /// <summary>
            /// Created lazily on the first TryFetchPage call; null means the GUID property has not
            /// been read yet.
            /// </summary>
            private Queue<Guid> waitingQueue;

            private readonly string objectGuidsPropertyName;
            /// <summary>
            /// Queue size at creation or at the last trim; the base of the consumed ratio in
            /// TrimWaitingMemberGuidsIfRequired.
            /// </summary>
            private int lastWaitingQueueCount;

            private readonly FetchMembershipListItemTask owner;

            protected abstract string PrimaryGroupMembershipProperty { get; }

            protected abstract DirectorySearchScopeDto CreateSearchItemsScope(Criteria criteria);

            protected abstract MembershipListItemFlags GetItemFlags(IListItemValues columnValues);

            protected MembershipItemFetcher(FetchMembershipListItemTask owner, string objectGuidsPropertyName)
            {
                this.owner = owner;
                this.objectGuidsPropertyName = objectGuidsPropertyName;
            }

            protected FetchMembershipListItemTask Owner => this.owner;

            /// <summary>
            /// Returns false when nothing is left to fetch, either because the queue is empty or
            /// because every remaining GUID is already mapped. Returns true after a search ran,
            /// even if it added no new items. Cancellation is checked after the GUID list is read
            /// and after the search.
            /// </summary>
            public async Task<bool> TryFetchPage(CancellationToken cancellationToken)
            {
                if (this.waitingQueue == null)
                {
                    // A null property value produces an empty queue, so the next check returns
                    // false.
                    this.waitingQueue = this.CreateWaitingQueue(
                        await this.owner.TaskParams.Object.GetPropertyValuesAsync<object>(this.objectGuidsPropertyName)
                    );
                    this.lastWaitingQueueCount = this.waitingQueue.Count;

                    cancellationToken.ThrowIfCancellationRequested();
                }

                if (this.waitingQueue.Count == 0)
                {
                    return false;
                }

                string primaryGroupMembershipProperty = this.PrimaryGroupMembershipProperty;

                // Dequeuing, searching and updating the maps all happen under this lock. That way
                // no GUID can be mapped between the skip check and the map update.
                lock (this.Owner.taskParams.Maps)
                {
                    // DequePage checks the maps again because GUIDs may have been mapped since the
                    // queue was built.
                    var pageGuids = DequePage(this.waitingQueue, this.Owner.taskParams.Maps);
                    if (pageGuids.Count == 0)
                    {
                        return false;
                    }

                    // One criteria that matches objects of any type whose objectGuid is among this
                    // page's GUIDs.
                    var criteria = new Criteria().AddType("*", new CompoundCriteriaItem().Add("objectGuid", pageGuids));
                    var criteriaScope = CreateSearchItemsScope(criteria);
                    // The set is case-insensitive, so the primary group property is not requested
                    // twice when a data field with a different case already names it.
                    var requestedProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    requestedProperties.UnionWith(this.Owner.taskParams.ItemFetchInfo.DataFieldNames);
                    requestedProperties.Add(primaryGroupMembershipProperty);

                    var objParams = this.owner.CreateDirectoryObjectParametersFactory(requestedProperties.ToArray(), false);
                    var searcher = this.Owner.SearcherFactory.CreateSearcher(criteriaScope, objParams, null, CreateSearcherOptions.None);

                    // Only IDs of items this search newly added come back; an empty result still
                    // counts as a fetched page, but the trim check below is skipped.
                    var newItemIds = this.Owner.taskParams.ListItemsBuilder.AddSearchResults(searcher);
                    cancellationToken.ThrowIfCancellationRequested();

                    if (newItemIds.Length == 0)
                    {
                        return true;
                    }

                    // Only objectGuid and the primary group property are read back: enough to key
                    // the maps and compute flags.
                    var newItemValues = this.Owner.taskParams.ListItemsBuilder.Result.GetColumnValues(
                        newItemIds, ["objectGuid", primaryGroupMembershipProperty]);
                    for (int i = 0; i < newItemIds.Length; i++)
                    {
                        var itemId = newItemIds[i];
                        var itemValues = newItemValues[i];

                        var objectGuid = itemValues.GetColumnValue("objectGuid");
                        // Items without an objectGuid value get no map entries.
                        if (objectGuid is null)
                        {
                            continue;
                        }

                        var itemGuid = new Guid((byte[])objectGuid);
                        var itemFlags = GetItemFlags(itemValues);

                        // Both maps are filled together and only when neither already has the
                        // entry, so they stay in step and the first flags recorded for an item are
                        // kept.
                        if (!this.Owner.taskParams.Maps.Guids2ItemIds.ContainsKey(itemGuid)
                            && !this.Owner.taskParams.Maps.ItemIds2Flags.ContainsKey(itemId))
                        {
                            this.Owner.taskParams.Maps.Guids2ItemIds.Add(itemGuid, itemId);
                            this.Owner.taskParams.Maps.ItemIds2Flags.Add(itemId, itemFlags);
                        }
                    }
                }

                this.TrimWaitingMemberGuidsIfRequired();
                return true;
            }

            /// <summary>
            /// Capacity matches the number of property values; values whose GUID is already mapped
            /// are left out.
            /// </summary>
            private Queue<Guid> CreateWaitingQueue(object[] propertyValues)
            {
                if (propertyValues == null)
                {
                    return new Queue<Guid>(0);
                }

                var waitingQueue = new Queue<Guid>(propertyValues.Length);
                lock (this.Owner.taskParams.Maps)
                {
                    //Note: exclude already fetched item GUIDs
                    //For example, some members are indirect and primary at the same time.
                    foreach (Guid propertyValue in propertyValues)
                    {
                        if (!this.Owner.taskParams.Maps.Guids2ItemIds.ContainsKey(propertyValue))
                        {
                            waitingQueue.Enqueue(propertyValue);
                        }
                    }
                }

                return waitingQueue;
            }

            /// <summary>
            /// Takes up to PageSize GUIDs, discarding already-mapped ones as it goes, so discarded
            /// GUIDs still leave the queue. For example, with 30 queued and 5 of them mapped, all
            /// 30 are dequeued and the page holds 25. A page is shorter than PageSize only when the
            /// queue runs out.
            /// </summary>
            private static List<Guid> DequePage(Queue<Guid> queue, MembershipListItemMaps maps)
            {
                var pageSize = Math.Min(PageSize, queue.Count);
                var page = new List<Guid>(pageSize);
                while (page.Count < pageSize)
                {
                    if (queue.Count == 0)
                    {
                        break;
                    }

                    var itemGuid = queue.Dequeue();
                    if (!maps.Guids2ItemIds.ContainsKey(itemGuid))
                    {
                        page.Add(itemGuid);
                    }
                }

                return page;
            }

            /// <summary>
            /// Example: lastWaitingQueueCount 1000 and 650 still queued gives (1000 - 650) / 1000 =
            /// 0.35, which meets 0.3, so the queue is trimmed and 650 becomes the new base.
            /// </summary>
            private void TrimWaitingMemberGuidsIfRequired()
            {
                if (this.lastWaitingQueueCount < TrimWaitingQueueMinCount)
                {
                    return;
                }

                if ((float)(this.lastWaitingQueueCount - this.waitingQueue.Count) / this.lastWaitingQueueCount < TrimWaitingQueueThreshold)
                {
                    return;
                }

                // TrimExcess drops unused capacity; resetting the count makes the next ratio
                // relative to the trimmed size.
                this.waitingQueue.TrimExcess();
                this.lastWaitingQueueCount = this.waitingQueue.Count;
            }
        }
    }
}
