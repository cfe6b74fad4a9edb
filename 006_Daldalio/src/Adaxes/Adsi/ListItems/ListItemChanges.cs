/*
 * Finds which directory-object items in an AdmListItems collection were modified or deleted in the
 * directory after a snapshot of each domain's highest committed USN. The snapshot is loaded on a
 * thread-pool thread when the instance is built, and WaitForInit blocks until loading ends. Called
 * without IDs, GetStrategy chooses between two strategies. Lists of up to 5000 items get per-item
 * GUID queries, and larger or forced lists get broad per-domain, per-type queries. The chosen
 * strategy is rebuilt whenever the item count changes. Both strategies walk the list in pages and
 * return list item IDs, not GUIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Connectors;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Interop.Adsi.ListItems;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Remoting;
using Daldalio.Serialization;

namespace Daldalio.Adaxes.Adsi.ListItems
{
    internal class ListItemChanges : MarshalByRefObjectBase, IListItemChanges2, IListItemChanges
    {
        /// <summary>
        /// Number of items fetched per page while walking the list, and so the largest batch of IDs
        /// sent to one column-value query.
        /// </summary>
        private const int defaultPageSize = 1000;
        /// <summary>
        /// Above this many items, GetStrategy switches from per-item GUID queries to the
        /// per-domain, per-type strategy.
        /// </summary>
        private const int hugeCountLimit = 5000;

        private readonly AdmListItems items;
        private readonly int pageSize;
        private readonly bool forceUseHugeStrategy;
        /// <summary>
        /// Created together with the instance, so USN loading starts at once; every strategy built
        /// later shares it.
        /// </summary>
        private readonly HighestCommittedUsnStorage highestUsns = new HighestCommittedUsnStorage();
        /// <summary>
        /// Kept between calls and replaced only when the item count differs from the count it was
        /// built for.
        /// </summary>
        private ListItemChangesStrategy strategy;

        public ListItemChanges(AdmListItems items, int pageSize = defaultPageSize, bool forceUseHugeStrategy = false)
        {
            this.items = items;
            this.pageSize = pageSize;
            this.forceUseHugeStrategy = forceUseHugeStrategy;
        }

        /// <summary>
        /// With explicit IDs, a temporary default strategy checks just those IDs in one batch,
        /// without paging, whatever the list size or forceUseHugeStrategy. With null, the cached
        /// strategy covers the whole list.
        /// </summary>
        public int[] GetModifiedItems(int[] itemIds = null)
        {
            if (itemIds == null)
            {
                return GetStrategy().GetModifiedItems();
            }

            var strategy = new DefaultListItemChangesStrategy(items, highestUsns, itemIds.Length, pageSize);
            return strategy.GetModifiedItems(itemIds);
        }

        /// <summary>
        /// Splits on itemIds the same way as GetModifiedItems, but looks for tombstoned objects.
        /// </summary>
        public int[] GetDeletedItems(int[] itemIds = null)
        {
            if (itemIds == null)
            {
                return GetStrategy().GetDeletedItems();
            }

            var strategy = new DefaultListItemChangesStrategy(items, highestUsns, itemIds.Length, pageSize);
            return strategy.GetDeletedItems(itemIds);
        }

        public void Ping()
        {
        }

        /// <summary>
        /// Blocks until the USN snapshot has finished loading, whether or not loading succeeded.
        /// </summary>
        internal void WaitForInit()
        {
            highestUsns.WaitForInit();
        }

        private ListItemChangesStrategy GetStrategy()
        {
            int itemCount = items.GetCount(false);
            // Example: with 4000 items a default strategy is built. If the list grows to 6000, the
            // count no longer matches, so a huge-count strategy replaces it, and its constructor
            // walks all 6000 items. An unchanged count reuses the old strategy even if the items
            // themselves changed.
            if (strategy == null || strategy.ItemCount != itemCount)
            {
                if (itemCount <= hugeCountLimit && forceUseHugeStrategy == false)
                {
                    strategy = new DefaultListItemChangesStrategy(items, highestUsns, itemCount, pageSize);
                }
                else
                {
                    strategy = new HugeCountListItemChangesStrategy(items, highestUsns, itemCount, pageSize);
                }
            }

            return strategy;
        }

        /// <summary>
        /// Maps a domain name to the highest committed USN read at startup; the empty-string key
        /// holds the backend server's value. Every access locks the map itself, which is also the
        /// monitor that WaitForInit waits on.
        /// </summary>
        private class HighestCommittedUsnStorage
        {
            private bool initialized;
            private readonly Dictionary<string, long> map = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

            public HighestCommittedUsnStorage()
            {
                ThreadPool.QueueUserWorkItem(LoadUsns);
            }

            public Dictionary<string, long> GetAll()
            {
                lock (map)
                {
                    // Returns a copy, so callers can iterate without holding the lock while the
                    // loader may still be adding entries.
                    return new Dictionary<string, long>(map, StringComparer.OrdinalIgnoreCase);
                }
            }

            public bool TryGetValue(string domain, out long value)
            {
                lock (map)
                {
                    return map.TryGetValue(domain, out value);
                }
            }

            /// <summary>
            /// Blocks until loading signals completion; loading signals completion even when it
            /// throws.
            /// </summary>
            public void WaitForInit()
            {
                lock (map)
                {
                    // The flag is checked inside the lock, and the loader sets it under the same
                    // lock before PulseAll, so a waiter cannot miss the signal.
                    if (!initialized)
                    {
                        Monitor.Wait(map);
                    }
                }
            }

            private void LoadUsns(object state)
            {
                try
                {
                    foreach (var mDomain in ManagedDomainServices.AllManagedDomains)
                    {
                        // Only domains whose status is operating get an entry; the others stay
                        // absent and fall under each strategy's handling of missing domains.
                        if (mDomain.Status.IsOperating)
                        {
                            LoadHighestCommittedUsn(mDomain.Name);
                        }
                    }
                    // The empty name stands for the backend server and is read after the managed
                    // domains.
                    LoadHighestCommittedUsn(String.Empty);
                }
                catch (Exception)
                {
                }
                finally
                {
                    // This runs even after an exception, so callers of WaitForInit are always
                    // released; the map may then be partial or empty.
                    lock (map)
                    {
                        initialized = true;
                        Monitor.PulseAll(map);
                    }
                }
            }

            private void LoadHighestCommittedUsn(string domainName)
            {
                IDirectoryServerInfo serverInfo;
                // An exact empty-string match selects the backend server; any other name is
                // resolved as a domain.
                if (domainName == string.Empty)
                {
                    serverInfo = ServerInfoFactory.GetServerInfo(BackendInfo.Instance.Server);
                }
                else
                {
                    serverInfo = ServerInfoFactory.GetServerInfo(domainName);
                }
                // If reading one server's USN fails, that domain is left out of the map and the
                // remaining domains are still read.
                try
                {
                    long usn = serverInfo.RootDse.FetchHighestCommittedUsn();
                    lock (map)
                    {
                        // Indexer assignment, so a repeated name overwrites the earlier value.
                        map[domainName] = usn;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Base for both strategies. It holds the list, the shared USN snapshot and the item count
        /// it was built for, and supplies paging and search-root helpers.
        /// </summary>
        private abstract class ListItemChangesStrategy
        {
            public readonly int ItemCount;

            protected readonly AdmListItems ListItems;
            protected readonly HighestCommittedUsnStorage HighestUsns;

            private readonly int pageSize;
            private int[] page;

            public abstract int[] GetModifiedItems();
            public abstract int[] GetDeletedItems();

            protected ListItemChangesStrategy(AdmListItems listItems, HighestCommittedUsnStorage highestUsns, int itemCount, int pageSize)
            {
                ListItems = listItems;
                HighestUsns = highestUsns;
                ItemCount = itemCount;
                this.pageSize = pageSize;
            }

            /// <summary>
            /// Walks the list in batches of min(pageSize, ItemCount) and passes the
            /// directory-object item IDs of each batch to the action. Example: 2500 items with
            /// pageSize 1000 give batches of 1000, 1000 and 500, and 300 items give one batch of
            /// 300. Walking stops early when the iterator returns nothing, and batches without
            /// directory-object items are skipped. With ItemCount 0 the action is never called.
            /// </summary>
            protected void IteratePageByPage(Action<int[]> action)
            {
                IAdmListItemIterator iterator = ListItems.CreateIterator();
                var number = Math.Min(pageSize, ItemCount);

                for (int i = 0; i < ItemCount; i += number)
                {
                    IAdmListItem[] listItems = iterator.GetNext(number);
                    if (listItems == null || listItems.Length == 0)
                    {
                        break;
                    }

                    int[] itemIds = ToItemIds(listItems);
                    if (itemIds.Length == 0)
                    {
                        continue;
                    }
                    action(itemIds);
                }
            }

            /// <summary>
            /// Root for searching live objects. The empty (backend) name gives the configuration
            /// container, a managed domain gives its default naming context, and any other name
            /// gives null so the caller skips it.
            /// </summary>
            protected static AdsPath GetAliveObjectsRoot(string domainName)
            {
                if (string.IsNullOrEmpty(domainName))
                {
                    return BackendInfo.Instance.ConfigurationContainerPath;
                }

                ManagedDomain mDomain;
                if (!ManagedDomainServices.TryGetManagedDomain(domainName, out mDomain))
                {
                    return null;
                }
                return new AdsPath(domainName, mDomain.DefaultNamingContext);
            }

            /// <summary>
            /// Root for tombstone searches; it differs from the live root only for the empty name,
            /// which maps to the replicated partition.
            /// </summary>
            protected static AdsPath GetDeletedObjectsRoot(string domainName)
            {
                if (string.IsNullOrEmpty(domainName))
                {
                    return BackendInfo.Instance.ReplicatedPartition.PartitionPath;
                }

                ManagedDomain mDomain;
                if (!ManagedDomainServices.TryGetManagedDomain(domainName, out mDomain))
                {
                    return null;
                }
                return new AdsPath(domainName, mDomain.DefaultNamingContext);
            }

            /// <summary>
            /// Counts the eligible items first so the result has the exact size. A full page (count
            /// equal to pageSize) reuses the single page buffer, so an action must not keep the
            /// array after it returns; any other count gets a new array.
            /// </summary>
            private int[] ToItemIds(IAdmListItem[] items)
            {
                var number = 0;
                foreach (IAdmListItem item in items)
                {
                    if (CanProcessItem(item))
                    {
                        number++;
                    }
                }

                if (number == 0)
                {
                    return Array.Empty<int>();
                }

                int[] itemIds;
                if (number == pageSize)
                {
                    if (page == null)
                    {
                        page = new int[pageSize];
                    }
                    itemIds = page;
                }
                else
                {
                    itemIds = new int[number];
                }

                int idx = 0;
                foreach (IAdmListItem item in items)
                {
                    if (CanProcessItem(item))
                    {
                        itemIds[idx] = item.ID;
                        idx++;
                    }
                }
                return itemIds;
            }

            private static bool CanProcessItem(IAdmListItem item)
            {
                return item.Type == Interop.Adsi.ListItems.ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT ||
                    item.Type == Interop.Adsi.ListItems.ADM_LISTITEMTYPE_ENUM.ADM_LISTITEMTYPE_ADOBJECT;
            }
        }

        /// <summary>
        /// Queries the directory by the GUIDs of the items themselves, with one search per domain
        /// for each batch, so the cost grows with the number of items.
        /// </summary>
        private class DefaultListItemChangesStrategy : ListItemChangesStrategy
        {
            public DefaultListItemChangesStrategy(AdmListItems listItems, HighestCommittedUsnStorage highestUsns, int itemCount, int pageSize) :
                base(listItems, highestUsns, itemCount, pageSize)
            {
            }

            public override int[] GetModifiedItems()
            {
                var collector = new ModifiedItemsCollector(ListItems, HighestUsns);
                // Results from all pages build up in one collector.
                IteratePageByPage(ids => collector.CollectItems(ids));
                return collector.Result.ToArray();
            }

            public override int[] GetDeletedItems()
            {
                var collector = new DeletedItemsCollector(ListItems, HighestUsns);
                IteratePageByPage(ids => collector.CollectItems(ids));
                return collector.Result.ToArray();
            }

            public int[] GetModifiedItems(int[] ids)
            {
                var collector = new ModifiedItemsCollector(ListItems, HighestUsns);
                collector.CollectItems(ids);
                return collector.Result.ToArray();
            }

            public int[] GetDeletedItems(int[] ids)
            {
                var collector = new DeletedItemsCollector(ListItems, HighestUsns);
                collector.CollectItems(ids);
                return collector.Result.ToArray();
            }
            /// <summary>
            /// Turns a batch of item IDs into object GUIDs grouped by domain, then lets a subclass
            /// search each group for matching changes.
            /// </summary>
            private abstract class ListItemCollector
            {
                private readonly AdmListItems listItems;
                private readonly HighestCommittedUsnStorage highestUsns;

                public readonly List<int> Result = new List<int>();
                protected ListItemCollector(AdmListItems listItems, HighestCommittedUsnStorage highestUsns)
                {
                    this.listItems = listItems;
                    this.highestUsns = highestUsns;
                }

                public void CollectItems(int[] ids)
                {
                    // searchResults[i] is taken to belong to ids[i]; the loop reads both arrays by
                    // the same index.
                    IAdmSearchResult[] searchResults = listItems.GetColumnValues(ids, new object[] { "objectGuid", "adspath" });
                    var guid2ItemIdMap = new Dictionary<Guid, int>();
                    var domain2ItemGuidMap = new Dictionary<string, Dictionary<Guid, int>>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < ids.Length; i++)
                    {
                        int id = ids[i];
                        var uiInfo = AdmSearchResult.ToAdmSearchResult(searchResults[i]);
                        Guid? guid = uiInfo.GetObjectGuid();
                        // Items without an object GUID cannot be matched and are dropped.
                        if (!guid.HasValue)
                        {
                            continue;
                        }

                        AdsPath path = uiInfo.AdsPath;
                        // An item with a GUID but no path has no known domain. It goes into one
                        // map that is searched in every domain of the snapshot.
                        if (path == null)
                        {
                            guid2ItemIdMap[guid.Value] = id;
                            continue;
                        }

                        var domain = AdsiHelper.GetObjectDomain(path);
                        Dictionary<Guid, int> sMap;
                        if (!domain2ItemGuidMap.TryGetValue(domain, out sMap))
                        {
                            sMap = new Dictionary<Guid, int>();
                            domain2ItemGuidMap.Add(domain, sMap);
                        }
                        // If two items share a GUID, the later item ID replaces the earlier one,
                        // so only one of them is reported.
                        sMap[guid.Value] = id;
                    }

                    foreach (var pair in domain2ItemGuidMap)
                    {
                        var domainName = pair.Key;
                        long usn;
                        // A domain missing from the snapshot uses USN 0, which matches any object
                        // with one of these GUIDs whose uSNChanged is above zero.
                        if (!highestUsns.TryGetValue(domainName, out usn))
                        {
                            usn = 0;
                        }
                        ProcessCore(domainName, usn, pair.Value);
                    }

                    if (guid2ItemIdMap.Count != 0)
                    {
                        // GetAll returns a copy. Each stored domain, including the empty backend
                        // entry, is searched with the full map of items that have no path.
                        foreach (var pair in highestUsns.GetAll())
                        {
                            var domainName = pair.Key;
                            ProcessCore(domainName, pair.Value, guid2ItemIdMap);
                        }
                    }
                }

                protected abstract void ProcessCore(string domainName, long maxUsn, Dictionary<Guid, int> map);

                /// <summary>
                /// Builds the filter: objectGuid equal to any of the GUIDs AND uSNChanged greater
                /// than maxUsn, plus isDeleted = true for tombstone searches. Example: GUIDs {a, b}
                /// with maxUsn 500 match a or b changed after USN 500.
                /// </summary>
                protected static Criteria CreateCriteria(IEnumerable<Guid> objectGuids, long maxUsn, bool isDeleted)
                {
                    var compound = new CompoundCriteriaItem()
                    {
                        LogicalOperator = LogicalOperator.And,
                        Items =
                        {
                            SimpleCriteriaItem.CombineWithOr("objectGuid", objectGuids),
                            new SimpleCriteriaItem()
                            {
                                Property = "uSNChanged",
                                Operator = "gt",
                                Values = { maxUsn }
                            }
                        }
                    };

                    if (isDeleted)
                    {
                        compound.Items.Add(SimpleCriteriaItem.CreateEqual("isDeleted", true));
                    }

                    return new Criteria(compound, "*");
                }
            }

            private class ModifiedItemsCollector : ListItemCollector
            {
                public ModifiedItemsCollector(AdmListItems listItems, HighestCommittedUsnStorage highestUsns) :
                    base(listItems, highestUsns)
                {
                }

                protected override void ProcessCore(string domainName, long maxUsn, Dictionary<Guid, int> guid2ItemIdMap)
                {
                    // collect updated objects for each domain
                    AdsPath path;
                    // Picks the same root as GetAliveObjectsRoot; a name that is not a managed
                    // domain returns without adding anything.
                    if (string.IsNullOrEmpty(domainName))
                    {
                        path = BackendInfo.Instance.ConfigurationContainerPath;
                    }
                    else
                    {
                        ManagedDomain mDomain;
                        if (!ManagedDomainServices.TryGetManagedDomain(domainName, out mDomain))
                        {
                            return;
                        }
                        path = new AdsPath(domainName, mDomain.DefaultNamingContext);
                    }

                    DirectorySearcher searcher = DirectorySearcherBuilder.Default(path)
                        .Criteria(CreateCriteria(guid2ItemIdMap.Keys, maxUsn, false))
                        .AddPropertiesToLoad("objectGuid")
                        .Build();


                    foreach (AdmSearchResult searchResult in searcher)
                    {
                        Guid? guid = searchResult.GetGuidValue("objectGuid");
                        int itemId;
                        // A GUID returned by the search is mapped back to its item ID, and GUIDs
                        // not in this map are ignored.
                        if (guid.HasValue && guid2ItemIdMap.TryGetValue(guid.Value, out itemId))
                        {
                            Result.Add(itemId);
                        }
                    }
                }
            }

            private class DeletedItemsCollector : ListItemCollector
            {
                public DeletedItemsCollector(AdmListItems listItems, HighestCommittedUsnStorage highestUsns) :
                    base(listItems, highestUsns)
                {
                }

                protected override void ProcessCore(string domainName, long maxUsn, Dictionary<Guid, int> guid2ItemIdMap)
                {
                    AdsPath path;
                    // The empty name searches the replicated partition; any other name searches
                    // the domain's default naming context.
                    if (string.IsNullOrEmpty(domainName))
                    {
                        path = BackendInfo.Instance.ReplicatedPartition.PartitionPath;
                    }
                    else
                    {
                        ManagedDomain mDomain;
                        if (!ManagedDomainServices.TryGetManagedDomain(domainName, out mDomain))
                        {
                            return;
                        }
                        path = new AdsPath(domainName, mDomain.DefaultNamingContext);
                    }

                    // Tombstone(true) lets the search return deleted objects, and the isDeleted
                    // criterion limits the results to them.
                    DirectorySearcher searcher = DirectorySearcherBuilder.Default(path)
                        .Criteria(CreateCriteria(guid2ItemIdMap.Keys, maxUsn, true))
                        .AddPropertiesToLoad("objectGuid")
                        .Tombstone(true)
                        .Build();

                    foreach (AdmSearchResult searchResult in searcher)
                    {
                        Guid? guid = searchResult.GetGuidValue("objectGuid");
                        if (guid.HasValue && guid2ItemIdMap.TryGetValue(guid.Value, out int itemId))
                        {
                            Result.Add(itemId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used for large lists. The constructor walks every item once to gather the distinct
        /// domains and object classes. Each query then searches every domain for all objects of
        /// those classes changed after the snapshot USN. A second walk of the list keeps the items
        /// whose GUID was found, so the cost follows directory activity rather than the number of
        /// items.
        /// </summary>
        private class HugeCountListItemChangesStrategy : ListItemChangesStrategy
        {
            private readonly HashSet<string> itemDomains;
            private readonly HashSet<string> itemObjectTypes;

            public HugeCountListItemChangesStrategy(AdmListItems listItems, HighestCommittedUsnStorage highestUsns, int itemCount, int pageSize) :
                base(listItems, highestUsns, itemCount, pageSize)
            {
                itemDomains = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                itemObjectTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                // Runs during construction, so creating this strategy pages through the whole
                // list.
                IteratePageByPage(CollectItemsInfo);
            }

            public override int[] GetModifiedItems()
            {
                // With no domains or no object types collected, there is nothing to search.
                if (itemObjectTypes.Count == 0 || itemDomains.Count == 0)
                {
                    return Array.Empty<int>();
                }

                var modifiedObjectIds = new HashSet<Guid>();
                foreach (string domain in itemDomains)
                {
                    long maxUsn;
                    // Unlike the default strategy, a domain with no snapshot USN is skipped
                    // instead of being searched with USN 0.
                    if (!HighestUsns.TryGetValue(domain, out maxUsn))
                    {
                        continue;
                    }

                    AdsPath path = GetAliveObjectsRoot(domain);
                    if (path == null)
                    {
                        continue;
                    }

                    var criteria = new SimpleCriteriaItem()
                    {
                        Property = "uSNChanged",
                        Operator = "gt",
                        Values = { maxUsn }
                    };

                    var searchCriteria = new Criteria();
                    // The same uSNChanged condition is attached to each object type collected from
                    // the items.
                    foreach (string objType in itemObjectTypes)
                    {
                        searchCriteria.AddType(objType, criteria);
                    }

                    DirectorySearcher searcher = DirectorySearcherBuilder.Default(path)
                        .Criteria(searchCriteria)
                        .PropertiesToLoad("objectGuid")
                        .Build();

                    // Gathers every changed object of those types in the domain, including objects
                    // not in the list; the second pass filters them out.
                    foreach (AdmSearchResult searchResult in searcher)
                    {
                        Guid? guid = searchResult.GetGuidValue("objectGuid");
                        if (guid.HasValue)
                        {
                            modifiedObjectIds.Add(guid.Value);
                        }
                    }
                }

                if (modifiedObjectIds.Count == 0)
                {
                    return Array.Empty<int>();
                }

                var result = new List<int>();
                // Second full pass: it reads each item's GUID and keeps the items whose GUID was
                // found, so the result follows list order.
                IteratePageByPage(itemIds => AddItemIdsWithGuids(itemIds, modifiedObjectIds, result));
                return result.ToArray();
            }

            public override int[] GetDeletedItems()
            {
                if (itemObjectTypes.Count == 0 || itemDomains.Count == 0)
                {
                    return Array.Empty<int>();
                }

                var deletedObjectIds = new HashSet<Guid>();
                foreach (string domain in itemDomains)
                {
                    long maxUsn;
                    // A domain without a snapshot USN is skipped here as well.
                    if (!HighestUsns.TryGetValue(domain, out maxUsn))
                    {
                        continue;
                    }

                    AdsPath path = GetDeletedObjectsRoot(domain);
                    if (path == null)
                    {
                        continue;
                    }

                    var criteria = new CompoundCriteriaItem()
                    {
                        LogicalOperator = LogicalOperator.And,
                        Items =
                        {
                            new SimpleCriteriaItem()
                            {
                                Property = "uSNChanged",
                                Operator = "gt",
                                Values = { maxUsn }
                            },
                            SimpleCriteriaItem.CreateEqual("isDeleted", true)
                        }
                    };

                    var searchCriteria = new Criteria();
                    foreach (string objType in itemObjectTypes)
                    {
                        searchCriteria.AddType(objType, criteria);
                    }

                    // Tombstone(true) includes deleted objects, and the isDeleted criterion limits
                    // the results to them.
                    DirectorySearcher searcher = DirectorySearcherBuilder.Default(path)
                        .Criteria(searchCriteria)
                        .PropertiesToLoad("objectGuid")
                        .Tombstone(true)
                        .Build();

                    foreach (AdmSearchResult searchResult in searcher)
                    {
                        Guid? guid = searchResult.GetGuidValue("objectGuid");
                        if (guid.HasValue)
                        {
                            deletedObjectIds.Add(guid.Value);
                        }
                    }
                }

                if (deletedObjectIds.Count == 0)
                {
                    return Array.Empty<int>();
                }

                var result = new List<int>();
                IteratePageByPage(itemIds => AddItemIdsWithGuids(itemIds, deletedObjectIds, result));
                return result.ToArray();
            }

            private void CollectItemsInfo(int[] itemIds)
            {
                // An item without a path adds its object type but no domain.
                IAdmSearchResult[] columnValuesResults = ListItems.GetColumnValues(itemIds, new object[] { "adspath", "objectClass" });
                foreach (IAdmSearchResult columnValuesResult in columnValuesResults)
                {
                    var searchResult = AdmSearchResult.ToAdmSearchResult(columnValuesResult);
                    AdsPath path = searchResult.AdsPath;
                    if (path != null)
                    {
                        string domain = AdsiHelper.GetObjectDomain(path);
                        itemDomains.Add(domain);
                    }
                    itemObjectTypes.Add(searchResult.ObjectType);
                }
            }

            private void AddItemIdsWithGuids(int[] itemIds, HashSet<Guid> modifiedObjectIds, List<int> result)
            {
                // Results are read by the same index as itemIds, so the two arrays must line up.
                IAdmSearchResult[] columnValuesResults = ListItems.GetColumnValues(itemIds, new object[] { "objectGuid" });
                for (int i = 0; i < itemIds.Length; i++)
                {
                    int itemId = itemIds[i];
                    var guid = columnValuesResults[i].GetObjectGuid();
                    if (guid.HasValue && modifiedObjectIds.Contains(guid.Value))
                    {
                        result.Add(itemId);
                    }
                }
            }
        }
    }
}
