/*
 * Keeps the rows of a list view grouped by one column. Each item is stored as an id paired with a
 * group id, in an All list and a Filtered list, where every group's items sit together and groups
 * follow the order of a group comparer. The visible rows are one header row per group, followed by
 * that group's items unless the group is collapsed. The groups list is shared by the container and
 * its GroupByListPair, with slot 0 reserved as an empty placeholder, so a group id is an index
 * into it. Range requests resolve an anchor to a row, then walk backward and forward enumerators
 * over Filtered to fill the window and count the rows beyond it, while items waiting in a
 * reallocation queue keep the container incomplete until ReallocateItems moves them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Common.Core.ListView.State;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
    /// <summary>
    /// Several members cast Lists to IGroupByListPair, so the list pair behind the base must
    /// implement that interface, as GroupByListPair does.
    /// </summary>
    internal abstract class GroupByListViewRowContainer : ListViewRowContainer,
                                                          IListViewRowGroupableContainer, IListViewReallocateRowOps
    {
        /// <summary>
        /// Group id 0 is the placeholder slot in groups. AddItems never assigns it to a stored
        /// item. It also serves as the "find or create a group" argument to AddItems and as the "no
        /// group" state of the enumerators.
        /// </summary>
        protected const int NoGroupGroupId = 0;

        /// <summary>
        /// Seeded with one default entry so real group ids start at 1. That entry's Group is null,
        /// which is why ToggleAllGroups starts at 1, GetGroups accepts only ids above 0 and
        /// SaveToState skips null groups. Entries are only appended or replaced, never removed, so
        /// an id stays valid even after its group loses all items.
        /// </summary>
        private readonly List<GroupableItemGroupInfo> groups
            = new List<GroupableItemGroupInfo>(new[] {default(GroupableItemGroupInfo)});

        private IListViewColumnAdapter groupByColumnAdapter;
        private string groupByMode;
        /// <summary>
        /// Ids waiting for reallocation; reset to null whenever it empties, which IsComplete relies
        /// on.
        /// </summary>
        private HashSet<int> reallocationQueue;

        /// <summary>
        /// The adapter and mode are read by GroupByListPair's constructor to create its group
        /// provider.
        /// </summary>
        protected GroupByListViewRowContainer(IListViewColumnAdapter groupByColumnAdapter,
                                              string groupByMode,
                                              ListViewFilterParams filterParams)
            : base(filterParams)
        {
            this.groupByColumnAdapter = groupByColumnAdapter;
            this.groupByMode = groupByMode;
        }

        public IListViewColumnAdapter GroupByColumnAdapter
        {
            get { return groupByColumnAdapter; }
        }

        /// <summary>
        /// Ids outside the groups list throw, while the placeholder id 0 is accepted and ignored.
        /// GroupableItemGroupInfo is an immutable struct read as a copy from the list, so the
        /// changed value has to be written back.
        /// </summary>
        public void ToggleGroup(int groupId, bool isCollapsed)
        {
            lock (this)
            {
                if (groupId < 0 || groupId >= groups.Count)
                    throw new ArgumentOutOfRangeException("groupId");

                if (groupId == NoGroupGroupId)
                    return;

                if (isCollapsed)
                    groups[groupId] = groups[groupId].Collapse();
                else
                    groups[groupId] = groups[groupId].Expand();
            }
        }

        /// <summary>
        /// Starts at 1 to leave the placeholder untouched; it changes every other entry, including
        /// groups that currently have no items.
        /// </summary>
        public void ToggleAllGroups(bool isCollapsed)
        {
            lock (this)
            {
                for (var i = 1; i < groups.Count; i++)
                {
                    if (isCollapsed)
                        groups[i] = groups[i].Collapse();
                    else
                        groups[i] = groups[i].Expand();
                }
            }
        }

        /// <summary>
        /// Returns one display name per requested id, in the same order; positions for id 0 or
        /// unknown ids stay null rather than throwing.
        /// </summary>
        public string[] GetGroups(int[] groupIds)
        {
            lock (this)
            {
                var result = new string[groupIds.Length];

                for (var i = 0; i < groupIds.Length; i++)
                {
                    var groupId = groupIds[i];

                    if (groupId > 0 && groupId < groups.Count)
                        result[i] = groups[groupId].Group.DisplayName;
                }

                return result;
            }
        }

        /// <summary>
        /// Ids come from the Filtered list only, so items hidden by the filter are not returned.
        /// </summary>
        public int[] GetGroupItemIds(int groupId)
        {
            lock (this)
            {
                return ((IGroupByListPair)Lists).GetGroupItemIds(groupId);
            }
        }

        /// <summary>
        /// Empty input returns early so the queue stays null and IsComplete is unaffected. The
        /// HashSet drops duplicates, e.g. queuing [3, 5] then [5, 7] leaves {3, 5, 7}.
        /// </summary>
        public void AddToWaitingQueue(int[] itemIds)
        {
            lock (this)
            {
                if (itemIds.Length == 0)
                    return;

                if (reallocationQueue == null)
                {
                    reallocationQueue = new HashSet<int>(itemIds);
                    return;
                }

                reallocationQueue.UnionWith(itemIds);
            }
        }

        /// <summary>
        /// Null, not an empty array, means nothing is waiting.
        /// </summary>
        public int[] GetWaitingItems()
        {
            lock (this)
            {
                if (reallocationQueue == null || reallocationQueue.Count == 0)
                    return null;

                return reallocationQueue.ToArray();
            }
        }

        /// <summary>
        /// Has the group-by column add what it needs to the fetch description, so items fetched for
        /// reallocation carry the data the group provider reads. Unlike the other public members it
        /// takes no lock.
        /// </summary>
        public ListViewItemFetchInfo GetReallocateItemsFetchParams()
        {
            var builder = new ListViewItemFetchInfoBuilder();

            groupByColumnAdapter.AddRequiredFetchInfo(builder);

            return builder.GetResult();
        }

        /// <summary>
        /// While the container is being filtered the call does nothing and the ids stay queued, so
        /// IsComplete keeps returning false and the items can be passed again later.
        /// </summary>
        public void ReallocateItems(InsertListViewRowsData insertData)
        {
            lock (this)
            {
                if (IsBeingFiltered)
                    return;

                ((IGroupByListPair)Lists).ReallocateItems(insertData);

                if (reallocationQueue != null)
                {
                    // Only the ids just processed leave the queue; once the last one goes the
                    // queue becomes null so IsComplete can report true.
                    reallocationQueue.ExceptWith(insertData.ItemIds);

                    if (reallocationQueue.Count == 0)
                        reallocationQueue = null;
                }
            }
        }

        /// <summary>
        /// Complete only when the base is complete and no reallocation is pending.
        /// </summary>
        public override bool IsComplete
        {
            get
            {
                lock (this)
                {
                    return base.IsComplete && reallocationQueue == null;
                }
            }
        }

        /// <summary>
        /// Makes items added through the base carry the values GroupByListPair.AddItems needs to
        /// compute their group.
        /// </summary>
        protected override void BuildAddItemsFetchParams(ListViewItemFetchInfoBuilder fetchInfoBuilder)
        {
            groupByColumnAdapter.AddRequiredFetchInfo(fetchInfoBuilder);
        }

        /// <summary>
        /// Builds the window around an anchor: up to countBefore rows above it, the anchor row and
        /// up to countAfter rows below, plus how many rows lie beyond each edge.
        /// </summary>
        public override IListViewRowRange GetRangle(ListViewAnchor anchor, int countBefore, int countAfter)
        {
            lock (this)
            {
                var lists = (IGroupByListPair)Lists;

                // An empty Filtered list yields an empty range; the last argument tells "no items
                // at all" (All empty) apart from "everything filtered out".
                if (lists.Filtered.Count == 0)
                    return new ListViewEmptyRowRange(countBefore, countAfter, IsComplete, Lists.All.Count == 0);

                var rows = new List<ListViewRowInfo>(countBefore + countAfter + 1);

                var anchorTargetInfo = lists.FindAnchorTarget(anchor);

                // An anchor that does not resolve, e.g. an item id absent from Filtered or a row
                // index past the end, also gives an empty range.
                if (anchorTargetInfo == null)
                    return new ListViewEmptyRowRange(countBefore, countAfter, IsComplete, Lists.All.Count == 0);

                var countRowsBefore = 0;

                // PrevItemIndex can be -1 when the target is item 0; the backward enumerator then
                // yields just that item's group header.
                if (anchorTargetInfo.PrevItemIndex != null)
                {
                    // When the anchor is a group header, skipEdgeGroup tells the enumerators that
                    // header is already shown: backward they start with the group above, forward
                    // they return the anchor group's items without a second header.
                    var enumerator = lists.GetRowEnumerator(
                        anchorTargetInfo.PrevItemIndex.Value, true, anchorTargetInfo.RowInfo.IsGroup);

                    for (var i = 0; i < countBefore; i++)
                    {
                        if (!enumerator.MoveNext())
                            break;

                        rows.Add(enumerator.Current);
                    }

                    // Rows were collected nearest first, so they are reversed into display order
                    // before the anchor row is appended.
                    rows.Reverse();

                    // Rows above the collected ones that the enumerator has not returned.
                    countRowsBefore = enumerator.GetCountToEnd();
                }

                rows.Add(anchorTargetInfo.RowInfo);

                var countRowsAfter = 0;

                if (anchorTargetInfo.NextItemIndex != null)
                {
                    var enumerator = lists.GetRowEnumerator(
                        anchorTargetInfo.NextItemIndex.Value, false, anchorTargetInfo.RowInfo.IsGroup);

                    for (var i = 0; i < countAfter; i++)
                    {
                        if (!enumerator.MoveNext())
                            break;

                        rows.Add(enumerator.Current);
                    }

                    countRowsAfter = enumerator.GetCountToEnd();
                }

                // Shortfall against the requested window; e.g. 5 before, 5 after and 7 rows found
                // gives 5 + 5 + 1 - 7 = 4.
                var missingRowCount = Math.Max(0, countBefore + countAfter + 1 - rows.Count);

                // IsComplete is passed as the range's stability flag.
                return new ListViewRowRange(this, missingRowCount, rows, countRowsBefore, countRowsAfter,
                                            IsComplete, Lists.All.Count == 0);
            }
        }

        /// <summary>
        /// Returns the ids of all items from one anchor to the other, inclusive, in either order; a
        /// HashSet makes overlaps between the anchors and the span count once.
        /// </summary>
        public override int[] GetAllItemIds(ListViewAnchor startAnchor, ListViewAnchor endAnchor)
        {
            lock (this)
            {
                var lists = (IGroupByListPair)Lists;

                // Same anchor on both ends: a group header gives the group's filtered items, an
                // item gives its own id.
                if (startAnchor.Equals(endAnchor))
                {
                    var anchorTargetInfo = lists.FindAnchorTarget(startAnchor);

                    if (anchorTargetInfo == null)
                        return new int[0];

                    if (anchorTargetInfo.RowInfo.IsGroup)
                        return lists.GetGroupItemIds(anchorTargetInfo.RowInfo.Id);

                    return new[] {anchorTargetInfo.RowInfo.Id};
                }

                var startAnchorInfo = lists.FindAnchorTarget(startAnchor);

                if (startAnchorInfo == null)
                    return new int[0];

                var endAnchorInfo = lists.FindAnchorTarget(endAnchor);

                if (endAnchorInfo == null)
                    return new int[0];

                var result = new HashSet<int>();

                // The span between the anchors is bounded by Filtered item indexes: the smaller of
                // the next indexes and the larger of the previous ones. For item anchors at 2 and
                // 8, lastItemIndex = min(3, 9) = 3 and firstItemIndex = max(1, 7) = 7, so indexes
                // 3..7 lie between them; note the lower bound ends up in lastItemIndex.
                var lastItemIndex = Count - 1;
                var firstItemIndex = 0;

                if (startAnchorInfo.NextItemIndex != null)
                    lastItemIndex = Math.Min(lastItemIndex, startAnchorInfo.NextItemIndex.Value);

                if (endAnchorInfo.NextItemIndex != null)
                    lastItemIndex = Math.Min(lastItemIndex, endAnchorInfo.NextItemIndex.Value);

                if (startAnchorInfo.PrevItemIndex != null)
                    firstItemIndex = Math.Max(firstItemIndex, startAnchorInfo.PrevItemIndex.Value);

                if (endAnchorInfo.PrevItemIndex != null)
                    firstItemIndex = Math.Max(firstItemIndex, endAnchorInfo.PrevItemIndex.Value);

                // A start anchor that is a group header adds all of its items, since the bounds may
                // end before the group when the end anchor lies above it.
                if (startAnchorInfo.RowInfo.IsGroup)
                    result.UnionWith(lists.GetGroupItemIds(startAnchorInfo.RowInfo.Id));
                else
                    result.Add(startAnchorInfo.RowInfo.Id);

                // Adjacent anchors leave lastItemIndex above firstItemIndex (items 2 and 3 give 3
                // and 2), so only the anchors' own ids are added. The span uses item indexes, so
                // items of collapsed groups between the anchors are included even without a
                // visible row.
                if (lastItemIndex <= firstItemIndex)
                {
                    // Sized for the inclusive span, e.g. 7 - 3 + 1 = 5 ids for indexes 3..7.
                    var itemIds = new int[firstItemIndex - lastItemIndex + 1];
                    lists.ExtractItemIds(lists.Filtered, lastItemIndex, itemIds);

                    result.UnionWith(itemIds);
                }

                // An end anchor on a group header contributes its whole group, mirroring the start
                // anchor.
                if (endAnchorInfo.RowInfo.IsGroup)
                    result.UnionWith(lists.GetGroupItemIds(endAnchorInfo.RowInfo.Id));
                else
                    result.Add(endAnchorInfo.RowInfo.Id);

                return result.ToArray();
            }
        }

        /// <summary>
        /// The collapsed groups from the state are applied after the base load and only take effect
        /// when GroupByListPair creates a new group entry; entries already in groups keep their
        /// current state.
        /// </summary>
        public override void LoadFromState(IListViewState state)
        {
            base.LoadFromState(state);

            lock (this)
            {
                ((IGroupByListPair)Lists).SetInitiallyCollapsedGroups(state.GetCollapsedGroups());
            }
        }

        /// <summary>
        /// Sorts every real group entry into collapsed or expanded under the lock, then hands both
        /// lists to the state outside it; the placeholder entry has a null Group and is skipped.
        /// </summary>
        public override void SaveToState(IListViewState state)
        {
            if (state == null)
                throw new ArgumentNullException("state");

            var collapsed = new List<ListViewGroup>();
            var expanded = new List<ListViewGroup>();

            lock (this)
            {
                foreach (var groupableItemGroupInfo in groups)
                {
                    if (groupableItemGroupInfo.Group == null)
                        continue;

                    if (groupableItemGroupInfo.IsCollapsed)
                        collapsed.Add(groupableItemGroupInfo.Group);
                    else
                        expanded.Add(groupableItemGroupInfo.Group);
                }
            }

            state.ChangeCollapsedGroups(collapsed, expanded);

            base.SaveToState(state);
        }

        /// <summary>
        /// The same list instance GroupByListPair holds, so changes made through either are seen by
        /// both.
        /// </summary>
        protected List<GroupableItemGroupInfo> Groups
        {
            get { return groups; }
        }

        /// <summary>
        /// One stored item: its id and the index of its group in groups. Equality and hashing use
        /// both fields, so the same id under two groups gives unequal values.
        /// </summary>
        protected struct GroupableItem
        {
            private readonly int id;
            private readonly int groupId;

            public GroupableItem(int id, int groupId)
            {
                this.id = id;
                this.groupId = groupId;
            }

            /// <summary>
            /// Unboxing an object of any other type throws InvalidCastException, which is turned
            /// into false.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                try
                {
                    return Equals((GroupableItem)obj);
                }
                catch (InvalidCastException)
                {
                    return false;
                }
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Unchecked arithmetic lets large ids wrap instead of throwing; e.g. id 2 in
                    // group 1 hashes to 794 ^ 1 = 795.
                    return (id * 397) ^ groupId.GetHashCode();
                }
            }

            public int Id
            {
                get { return id; }
            }

            public int GroupId
            {
                get { return groupId; }
            }

            public bool Equals(GroupableItem other)
            {
                return id == other.id && groupId == other.groupId;
            }

            public static bool operator ==(GroupableItem left, GroupableItem right)
            {
                return left.Equals(right);
            }

            public static bool operator !=(GroupableItem left, GroupableItem right)
            {
                return !left.Equals(right);
            }
        }

        /// <summary>
        /// Immutable pair of a group and its collapsed state, the state kept in bit 0 of flags.
        /// Expand and Collapse return new values, so callers must store the result back.
        /// </summary>
        protected struct GroupableItemGroupInfo
        {
            private readonly ListViewGroup group;
            private readonly byte flags;

            public GroupableItemGroupInfo(ListViewGroup group, bool isCollapsed)
            {
                this.group = group;
                flags = (byte)(isCollapsed ? IsCollapsedFlag : 0);
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                try
                {
                    return Equals((GroupableItemGroupInfo)obj);
                }
                catch (InvalidCastException)
                {
                    return false;
                }
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return ((group != null ? group.GetHashCode() : 0) * 397) ^ flags.GetHashCode();
                }
            }

            public ListViewGroup Group
            {
                get { return group; }
            }

            public bool IsCollapsed
            {
                get { return (flags & IsCollapsedFlag) != 0; }
            }

            public GroupableItemGroupInfo Expand()
            {
                return new GroupableItemGroupInfo(group, false);
            }

            public GroupableItemGroupInfo Collapse()
            {
                return new GroupableItemGroupInfo(group, true);
            }

            public bool Equals(GroupableItemGroupInfo other)
            {
                // Groups compare through the static object.Equals, so two null groups, such as two
                // placeholders, are equal.
                return Equals(group, other.group) && flags == other.flags;
            }

            private const byte IsCollapsedFlag = (1 << 0);
        }

        /// <summary>
        /// Snapshot of the rows found by GetRangle with the counts of rows beyond each edge; it
        /// keeps the container so group items can be looked up when a viewport is built.
        /// </summary>
        private class ListViewRowRange : IListViewRowRange
        {
            public ListViewRowRange(GroupByListViewRowContainer parentContainer,
                                    int missingRowCount,
                                    List<ListViewRowInfo> rows,
                                    int countItemsBefore,
                                    int countItemsAfter,
                                    bool isStable,
                                    bool isEmpty)
            {
                this.parentContainer = parentContainer;

                this.missingRowCount = missingRowCount;
                this.countItemsBefore = countItemsBefore;
                this.countItemsAfter = countItemsAfter;
                this.rows = rows;
                this.isStable = isStable;
                this.isEmpty = isEmpty;
            }

            public int MissingRowCount
            {
                get { return missingRowCount; }
            }

            /// <summary>
            /// Creates the viewport from a copy of the rows. When something is selected, item rows
            /// whose id is selected, and collapsed group rows hiding a selected item, are rebuilt
            /// with the last constructor argument true instead of false. Expanded group rows are
            /// left unchanged, since their items have rows of their own.
            /// </summary>
            public ListViewViewport ToViewport(IListViewSelection selection)
            {
                var viewPort = new ListViewViewport(rows.ToArray(), countItemsBefore, countItemsAfter, isStable, isEmpty);

                if (selection.IsEmpty())
                    return viewPort;

                for (var i = 0; i < viewPort.Rows.Length; i++)
                {
                    var rowInfo = viewPort.Rows[i];

                    if (rowInfo.IsGroup)
                    {
                        if (rowInfo.IsCollapsed && DoesGroupContainsSelectedItem(rowInfo.Id, selection))
                            viewPort.Rows[i] = new ListViewRowInfo(rowInfo.Id, rowInfo.ItemCount, true, true);
                    }
                    else if (selection.Contains(rowInfo.Id))
                        viewPort.Rows[i] = new ListViewRowInfo(rowInfo.Id, true);
                }

                return viewPort;
            }

            /// <summary>
            /// Takes the container lock itself, because ToViewport runs after GetRangle has
            /// released it; Monitor locks are re-entrant, so the nested lock in GetGroupItemIds
            /// also works. Ids come from the current Filtered list, which may have changed since
            /// the range was built.
            /// </summary>
            private bool DoesGroupContainsSelectedItem(int groupId, IListViewSelection selection)
            {
                int[] groupItems;

                lock (parentContainer)
                {
                    groupItems = parentContainer.GetGroupItemIds(groupId);
                }

                return selection.ContainsAny(groupItems);
            }

            private GroupByListViewRowContainer parentContainer;
            private int missingRowCount;
            private List<ListViewRowInfo> rows;
            private int countItemsBefore;
            private int countItemsAfter;
            private bool isStable;
            private bool isEmpty;
        }

        /// <summary>
        /// Grouped version of the All/Filtered list pair: both lists hold GroupableItem values,
        /// each group's items are contiguous, and groups follow the order of GetGroupComparer.
        /// </summary>
        protected class GroupByListPair
            : ListPair<GroupableItem>, IGroupByListPair
        {
            public GroupByListPair(GroupByListViewRowContainer container)
                : base(container)
            {
                // The provider maps an item and its values to a ListViewGroup; the groups list is
                // the container's own instance, so a group id means the same in both lists and in
                // the container.
                groupProvider = container.groupByColumnAdapter.CreateGroupProvider(container.groupByMode);
                groups = container.groups;
            }

            /// <summary>
            /// Unknown anchor types throw ArgumentOutOfRangeException; each known type is cast to
            /// its class and resolved by the matching overload below.
            /// </summary>
            public ListViewAnchorTargetInfo FindAnchorTarget(ListViewAnchor anchor)
            {
                switch (anchor.AnchorType)
                {
                case ListViewAnchorType.Index:
                    var indexListViewAnchor = (IndexListViewAnchor)anchor;
                    return FindAnchorTarget(indexListViewAnchor);

                case ListViewAnchorType.ItemId:
                    var itemIdListViewAnchor = (ItemIdListViewAnchor)anchor;
                    return FindAnchorTarget(itemIdListViewAnchor);

                case ListViewAnchorType.GroupId:
                    var groupIdListViewAnchor = (GroupIdListViewAnchor)anchor;
                    return FindAnchorTarget(groupIdListViewAnchor);

                default:
                    throw new ArgumentOutOfRangeException("anchor");
                }
            }

            public IListViewRowInfoEnumerator GetRowEnumerator(int startIndex, bool backward, bool skipEdgeGroup)
            {
                if (backward)
                {
                    return new BackwardListViewRowInfoEnumerator(this, startIndex, skipEdgeGroup);
                }

                return new ForwardListViewRowInfoEnumerator(this, startIndex, skipEdgeGroup);
            }

            /// <summary>
            /// Relies on each group's items being contiguous in Filtered: it starts at the group's
            /// first item and stops at the first item of another group. A group without filtered
            /// items yields an empty array.
            /// </summary>
            public int[] GetGroupItemIds(int groupId)
            {
                var startIndex = GetFirstItemIndexInGroup(groupId);

                if (startIndex < 0)
                    return new int[0];

                var result = new List<int>();

                for (var i = startIndex; i < Filtered.Count; i++)
                {
                    var item = Filtered[i];

                    if (item.GroupId != groupId)
                        break;

                    result.Add(item.Id);
                }

                return result.ToArray();
            }

            /// <summary>
            /// Kept for later; AddItems consults it only when it appends a new group entry.
            /// </summary>
            public void SetInitiallyCollapsedGroups(HashSet<ListViewGroup> value)
            {
                initiallyCollapsedGroups = value;
            }

            /// <summary>
            /// Moves items in All, then in Filtered unless AreSame() is true. All goes first so
            /// that a group created there is found by equality in the Filtered pass and reused,
            /// giving both lists one group id.
            /// </summary>
            public void ReallocateItems(InsertListViewRowsData insertData)
            {
                ReallocateItems(All, insertData);

                if (AreSame())
                    return;

                ReallocateItems(Filtered, insertData);
            }

            /// <summary>
            /// Buckets the new items by computed group, keeping their order inside each bucket,
            /// then adds each bucket as one block. All extra items share one group built from an
            /// empty name and a fixed value; item or values passed to the provider are null when
            /// the insert data lacks those arrays.
            /// </summary>
            public override void AddItems(InsertListViewRowsData insertData)
            {
                var groups = new Dictionary<ListViewGroup, List<int>>();

                for (var i = 0; i < insertData.ItemIds.Length; i++)
                {
                    var itemId = insertData.ItemIds[i];

                    ListViewGroup group;

                    if (insertData.IsExtraItem(itemId))
                    {
                        group = new ListViewGroup(string.Empty, 1001);
                    }
                    else
                    {
                        var item = insertData.Items == null ? null : insertData.Items[i];
                        var itemValues = insertData.ItemValues == null ? null : insertData.ItemValues[i];

                        group = groupProvider.GetGroup(item, itemValues);
                    }

                    List<int> indexes;
                    // The dictionary matches keys through ListViewGroup's own equality and hash,
                    // so items whose groups compare equal share one bucket.
                    if (!groups.TryGetValue(@group, out indexes))
                    {
                        indexes = new List<int>();
                        groups.Add(@group, indexes);
                    }

                    indexes.Add(i);
                }

                // Bucket order does not affect the result, since each bucket finds its own sorted
                // position in the lists.
                foreach (var pair in groups)
                {
                    var itemInfos = new ListItemInfo[pair.Value.Count];

                    for (var j = 0; j < pair.Value.Count; j++)
                    {
                        var index = pair.Value[j];

                        var itemId = insertData.ItemIds[index];
                        ListItem item = null;

                        if (insertData.Items != null)
                            item = insertData.Items[index];

                        ListItemValues itemValues = null;

                        if (insertData.ItemValues != null)
                            itemValues = insertData.ItemValues[index];

                        itemInfos[j] = new ListItemInfo(itemId, item, itemValues);
                    }

                    AddItems(itemInfos, pair.Key);
                }
            }

            /// <summary>
            /// Row indexes count group headers and the items of expanded groups, so the row is
            /// found through an index anchor; a negative or too large index gives null.
            /// </summary>
            public override ListViewRowInfo? GetRowByIndex(int rowIndex)
            {
                if (rowIndex < 0)
                    return null;

                var target = FindAnchorTarget(new IndexListViewAnchor(rowIndex));

                if (target == null)
                    return null;

                return target.RowInfo;
            }

            /// <summary>
            /// Copies count ids starting at offset; e.g. offset 3 and count 5 copy the ids at 3..7
            /// into targetArray[0..4].
            /// </summary>
            protected override void ExtractItemIds(List<GroupableItem> source, int offset, int count, int[] targetArray)
            {
                for (var i = 0; i < count; i++)
                    targetArray[i] = source[offset + i].Id;
            }

            protected List<GroupableItemGroupInfo> Groups
            {
                get { return groups; }
            }

            /// <summary>
            /// Moves startIndex past the existing items of the new items' group that begin there,
            /// so additions land at the end of their group; if startIndex already points at another
            /// group or the end, they go in right there. itemsToAdd must not be empty, as its first
            /// element supplies the group id.
            /// </summary>
            protected virtual void InsertItems(List<GroupableItem> list, int startIndex, GroupableItem[] itemsToAdd)
            {
                var groupId = itemsToAdd[0].GroupId;

                for (; startIndex < list.Count; startIndex++)
                {
                    if (list[startIndex].GroupId != groupId)
                        break;
                }

                list.InsertRange(startIndex, itemsToAdd);
            }

            /// <summary>
            /// Decides the order of groups in both lists; overriding it changes where new groups
            /// are placed.
            /// </summary>
            protected virtual ListViewGroupComparer GetGroupComparer()
            {
                return new ListViewGroupComparer(false);
            }

            /// <summary>
            /// Pairs every id with the one group id, keeping the order of itemIds.
            /// </summary>
            protected virtual GroupableItem[] ConvertToGroupableItems(IList<int> itemIds, int groupId)
            {
                var result = new GroupableItem[itemIds.Count];

                for (var i = 0; i < itemIds.Count; i++)
                    result[i] = new GroupableItem(itemIds[i], groupId);

                return result;
            }

            /// <summary>
            /// Adds one bucket of same-group items: first to All with NoGroupGroupId, which finds
            /// or creates the group entry, then, unless the lists are the same, only the items
            /// passing the container filter go to Filtered under the group id All produced.
            /// </summary>
            private void AddItems(ListItemInfo[] items, ListViewGroup itemGroup)
            {
                var itemIds = new int[items.Length];

                for (var i = 0; i < items.Length; i++)
                    itemIds[i] = items[i].Id;

                var itemGroupId = AddItems(All, itemIds, itemGroup, NoGroupGroupId);

                if (AreSame())
                    return;

                var filteredItemIds = new List<int>();

                foreach (var info in items)
                {
                    if (Container.DoesItemMatchFilter(info.Item, info.Values))
                        filteredItemIds.Add(info.Id);
                }

                // When no item passes the filter, Filtered gets nothing, so a group can exist in
                // All with no filtered items.
                if (filteredItemIds.Count == 0)
                    return;

                AddItems(Filtered, filteredItemIds, itemGroup, itemGroupId);
            }

            /// <summary>
            /// Finds where a block belongs in list and which group id it gets. Groups ordering
            /// before itemGroup are skipped whole; the walk stops at a group with the given id, at
            /// one the comparer finds equal (taking its id), or at the first one ordering after
            /// itemGroup; with no stop the block goes at the end. E.g. list [A(1), A(1), C(2)] plus
            /// new group B: A is skipped to i = 2, C compares greater, itemIndex = 2, B gets id 3
            /// and the list becomes [A, A, B, C].
            /// </summary>
            private int AddItems(List<GroupableItem> list, IList<int> itemIds, ListViewGroup itemGroup, int itemGroupId)
            {
                int groupId = itemGroupId;
                var itemIndex = list.Count;
                var groupComparer = this.GetGroupComparer();

                var i = 0;

                while (i < list.Count) 
                {
                    var groupableItem = list[i];

                    if (groupId == groupableItem.GroupId) 
                    {
                        itemIndex = i;
                        break;
                    }

                    // The stored group is looked up by the item's group id; the walk depends on
                    // the list already being contiguous and sorted by group.
                    var info = groups[groupableItem.GroupId];
                    var compareResult = groupComparer.Compare(info.Group, itemGroup);

                    if (compareResult < 0) 
                    {
                        var skip = GetGroupItemCount(list, i);
                        i += skip;
                        continue;
                    } 

                    if (compareResult == 0) 
                    {
                        itemIndex = i;
                        groupId = groupableItem.GroupId;
                        break;
                    } 

                    if (compareResult > 0) 
                    {
                        itemIndex = i;
                        break;
                    }
                }

                // No existing group matched, so a new entry is appended, its index becoming the id
                // and its initial collapsed state coming from the loaded state, if any.
                if (groupId == NoGroupGroupId) 
                {
                    groupId = groups.Count;
                    var isInitiallyCollapsed = (initiallyCollapsedGroups != null && 
                                                initiallyCollapsedGroups.Contains(itemGroup));

                    groups.Add(new GroupableItemGroupInfo(itemGroup, isInitiallyCollapsed));
                }

                var toInsert = ConvertToGroupableItems(itemIds, groupId);
                InsertItems(list, itemIndex, toInsert);

                return groupId;
            }

            /// <summary>
            /// Counts the run of items sharing the group of the item at firstItemIndex; e.g. [g1,
            /// g1, g2] from 0 gives 2. Started inside a group, it counts only the rest of that
            /// group.
            /// </summary>
            private int GetGroupItemCount(List<GroupableItem> list, int firstItemIndex)
            {
                var item = list[firstItemIndex];

                var result = firstItemIndex + 1;

                for (; result < list.Count; result++)
                {
                    var next = list[result];

                    if (next.GroupId != item.GroupId)
                        break;
                }

                return result - firstItemIndex;
            }

            /// <summary>
            /// Shared base of the row enumerators: it walks item indexes in Filtered and produces
            /// ListViewRowInfo values for headers and items.
            /// </summary>
            private abstract class ListViewRowInfoEnumerator : IListViewRowInfoEnumerator
            {
                protected ListViewRowInfoEnumerator(GroupByListPair owner, int startItemIndex)
                {
                    this.owner = owner;
                    this.startItemIndex = startItemIndex;
                    itemIndex = startItemIndex;
                }

                /// <summary>
                /// Throws until MoveNext has produced a row.
                /// </summary>
                ListViewRowInfo IEnumerator<ListViewRowInfo>.Current
                {
                    get
                    {
                        if (current == null)
                            throw new InvalidOperationException();

                        return current.Value;
                    }
                }

                /// <summary>
                /// Restores the start index and clears the current row.
                /// </summary>
                public void Reset()
                {
                    itemIndex = startItemIndex;
                    current = null;
                }

                object System.Collections.IEnumerator.Current
                {
                    get { return Current; }
                }

                /// <summary>
                /// Holds no resources.
                /// </summary>
                public void Dispose()
                {
                }

                public abstract int GetCountToEnd();
                public abstract bool MoveNext();

                protected ListViewRowInfo? Current
                {
                    get { return current; }
                    set { current = value; }
                }

                protected int ItemIndex
                {
                    get { return itemIndex; }
                    set { itemIndex = value; }
                }

                protected GroupByListPair Owner
                {
                    get { return owner; }
                }

                protected GroupableItem GetGroupableItem(int index)
                {
                    return owner.Filtered[index];
                }

                /// <summary>
                /// Header row whose item count is the run of filtered items starting at
                /// firstItemIndex, with the group's current collapsed state.
                /// </summary>
                protected ListViewRowInfo CreateGroupRowInfo(int groupId, int firstItemIndex)
                {
                    var itemCount = owner.GetGroupItemCount(owner.Filtered, firstItemIndex);

                    var groupInfo = owner.groups[groupId];

                    return new ListViewRowInfo(groupId, itemCount, groupInfo.IsCollapsed, false);
                }

                private GroupByListPair owner;
                private int itemIndex;
                private int startItemIndex;

                private ListViewRowInfo? current;
            }

            /// <summary>
            /// Walks rows upward. pendingGroupId is the group whose header is still owed: its
            /// visible items are returned bottom up, then its header, then the group above becomes
            /// pending.
            /// </summary>
            private class BackwardListViewRowInfoEnumerator : ListViewRowInfoEnumerator
            {
                public BackwardListViewRowInfoEnumerator(GroupByListPair owner, int startItemIndex, bool skipEdgeGroup)
                    : base(owner, startItemIndex)
                {
                    // For a group-header anchor the owed header is that of the start item, the
                    // group above the anchor. For an item anchor the start is the item just above
                    // it, so the owed header is that of the anchor's group at startItemIndex + 1;
                    // at the last filtered index no next item exists, so the start item's group is
                    // used.
                    if (skipEdgeGroup || startItemIndex == Owner.Filtered.Count - 1)
                    {
                        pendingGroupId = this.GetGroupableItem(startItemIndex).GroupId;
                        return;
                    }

                    pendingGroupId = this.GetGroupableItem(startItemIndex + 1).GroupId;
                }

                /// <summary>
                /// Counts rows above the current position not yet returned: each item of an
                /// expanded group, one header per group change, and the topmost header after the
                /// loop. E.g. [g1, g1] with ItemIndex 0 and g1 pending and expanded: item 0 gives
                /// 1, the final header makes 2. Once every header is returned, pendingGroupId is 0
                /// and the count is 0.
                /// </summary>
                public override int GetCountToEnd()
                {
                    var result = 0;

                    if (pendingGroupId == NoGroupGroupId)
                        return result;

                    var lastGroupId = pendingGroupId;
                    var groupInfo = Owner.groups[lastGroupId];

                    for (var i = ItemIndex; i >= 0; i--)
                    {
                        var item = GetGroupableItem(i);

                        if (item.GroupId != lastGroupId)
                        {
                            result++;

                            lastGroupId = item.GroupId;
                            groupInfo = Owner.groups[lastGroupId];
                        }

                        if (groupInfo.IsCollapsed)
                            continue;

                        result++;
                    }

                    result++;

                    return result;
                }

                /// <summary>
                /// Returns the item at ItemIndex if it is in the pending group and that group is
                /// expanded; a collapsed pending group is skipped whole. Otherwise it returns the
                /// pending header, built from the item after ItemIndex, which is the group's first
                /// item, and makes the group at ItemIndex pending, or none at the top.
                /// </summary>
                public override bool MoveNext()
                {
                    if (ItemIndex >= 0)
                    {
                        var groupableItem = this.GetGroupableItem(ItemIndex);

                        if (groupableItem.GroupId == pendingGroupId)
                        {
                            var groupInfo = Owner.groups[groupableItem.GroupId];

                            if (!groupInfo.IsCollapsed)
                            {
                                Current = new ListViewRowInfo(groupableItem.Id, false);
                                ItemIndex--;
                                return true;
                            }

                            MoveToNextGroup();
                        }
                    }

                    if (pendingGroupId != NoGroupGroupId)
                    {
                        Current = this.CreateGroupRowInfo(pendingGroupId, ItemIndex + 1);

                        if (ItemIndex >= 0)
                            pendingGroupId = this.GetGroupableItem(ItemIndex).GroupId;
                        else
                            pendingGroupId = NoGroupGroupId;

                        return true;
                    }

                    return false;
                }

                /// <summary>
                /// Moves ItemIndex down past the rest of the current group, to the last item of the
                /// group above or to -1.
                /// </summary>
                private void MoveToNextGroup()
                {
                    var groupableItem = this.GetGroupableItem(this.ItemIndex);

                    do
                    {
                        ItemIndex--;

                        if (ItemIndex < 0)
                            break;
                    }
                    while (this.GetGroupableItem(ItemIndex).GroupId == groupableItem.GroupId);
                }

                private int pendingGroupId;
            }

            /// <summary>
            /// Walks rows downward. lastProcessedGroupId is the group whose header is already
            /// shown, so its items may follow directly; an item of any other group is preceded by
            /// that group's header.
            /// </summary>
            private class ForwardListViewRowInfoEnumerator : ListViewRowInfoEnumerator
            {
                public ForwardListViewRowInfoEnumerator(GroupByListPair owner, int startItemIndex, bool skipEdgeGroup)
                    : base(owner, startItemIndex)
                {
                    // A group-header anchor has already shown its own header, so its items follow
                    // without another. For an item anchor, the group is that of the item just
                    // before the start; at index 0 nothing precedes, so the first item starts with
                    // its header.
                    if (skipEdgeGroup)
                    {
                        lastProcessedGroupId = GetGroupableItem(startItemIndex).GroupId;
                        return;
                    }

                    if (startItemIndex == 0)
                    {
                        lastProcessedGroupId = NoGroupGroupId;
                        return;
                    }

                    lastProcessedGroupId = GetGroupableItem(startItemIndex - 1).GroupId;
                }

                /// <summary>
                /// Counts rows from ItemIndex to the end not yet returned: a header per group
                /// change plus each item of an expanded group. E.g. remaining [g1, g1, g2] with g1
                /// last processed and expanded and g2 collapsed gives 2 items + 1 header = 3.
                /// </summary>
                public override int GetCountToEnd()
                {
                    var result = 0;

                    var lastGroupId = lastProcessedGroupId;
                    var groupInfo = Owner.groups[lastGroupId];

                    for (var i = ItemIndex; i < Owner.Filtered.Count; i++)
                    {
                        var item = GetGroupableItem(i);

                        if (item.GroupId != lastGroupId)
                        {
                            result++;

                            lastGroupId = item.GroupId;
                            groupInfo = Owner.groups[lastGroupId];
                        }

                        if (groupInfo.IsCollapsed)
                            continue;

                        result++;
                    }

                    return result;
                }

                /// <summary>
                /// Returns the next item of the last processed group while that group is expanded;
                /// a collapsed group is skipped whole. Then, if items remain, it returns the header
                /// of the group at ItemIndex without advancing, so the next call starts on that
                /// group's first item.
                /// </summary>
                public override bool MoveNext()
                {
                    if (ItemIndex < Owner.Filtered.Count)
                    {
                        var groupableItem = GetGroupableItem(ItemIndex);

                        if (groupableItem.GroupId == lastProcessedGroupId)
                        {
                            var groupInfo = Owner.groups[groupableItem.GroupId];

                            if (!groupInfo.IsCollapsed)
                            {
                                Current = new ListViewRowInfo(groupableItem.Id, false);
                                ItemIndex++;
                                return true;
                            }

                            MoveToNextGroup();
                        }

                        if (ItemIndex < Owner.Filtered.Count)
                        {
                            groupableItem = GetGroupableItem(ItemIndex);

                            Current = CreateGroupRowInfo(groupableItem.GroupId, ItemIndex);
                            lastProcessedGroupId = groupableItem.GroupId;
                            return true;
                        }
                    }

                    return false;
                }

                /// <summary>
                /// Moves ItemIndex up past the rest of the current group, to the first item of the
                /// next group or to Filtered.Count.
                /// </summary>
                private void MoveToNextGroup()
                {
                    var groupableItem = GetGroupableItem(ItemIndex);

                    do
                    {
                        ItemIndex++;

                        if (ItemIndex >= Owner.Filtered.Count)
                            break;
                    }
                    while (GetGroupableItem(ItemIndex).GroupId == groupableItem.GroupId);
                }

                private int lastProcessedGroupId;
            }

            /// <summary>
            /// Walks Filtered counting visible rows: a header whenever the group changes and a row
            /// for each item of an expanded group. With g1 expanded holding [a, b] and g2 collapsed
            /// holding [c], rows are 0 header g1, 1 a, 2 b, 3 header g2; index 3 resolves to g2's
            /// header with previous item 1 and next item 2, and index 4 gives null.
            /// </summary>
            private ListViewAnchorTargetInfo FindAnchorTarget(IndexListViewAnchor anchor)
            {
                var index = -1;
                var lastProcessedGroupId = NoGroupGroupId;

                for (var i = 0; i < Filtered.Count; i++)
                {
                    var item = Filtered[i];

                    var groupInfo = groups[item.GroupId];

                    if (item.GroupId != lastProcessedGroupId)
                    {
                        index += 1;
                        lastProcessedGroupId = item.GroupId;

                        if (index == anchor.Index)
                        {
                            var itemCount = GetGroupItemCount(Filtered, i);

                            var rowInfo = new ListViewRowInfo(item.GroupId, itemCount,
                                                              groupInfo.IsCollapsed, false);

                            // For a header, the previous item is the one before the group (none at
                            // index 0) and the next is the group's first item.
                            int? prevItemIndex = null;

                            if (i > 0)
                                prevItemIndex = i - 1;

                            return new ListViewAnchorTargetInfo(rowInfo, prevItemIndex, i);
                        }
                    }

                    if (groupInfo.IsCollapsed)
                        continue;

                    index += 1;

                    if (index != anchor.Index)
                        continue;

                    // For an item row the previous index is i - 1, which is -1 for the first item;
                    // the backward enumerator then yields only that item's header.
                    int? nextItemIndex = null;

                    if (i < Filtered.Count - 1)
                        nextItemIndex = i + 1;

                    return new ListViewAnchorTargetInfo(new ListViewRowInfo(item.Id, false), i - 1, nextItemIndex);
                }

                return null;
            }

            /// <summary>
            /// Linear search of Filtered. An item in a collapsed group has no row of its own, so
            /// the anchor resolves to that group's header, found by walking back to the group's
            /// first item.
            /// </summary>
            private ListViewAnchorTargetInfo FindAnchorTarget(ItemIdListViewAnchor anchor)
            {
                var itemIndex = GetItemIndexByItemId(anchor.ItemId);

                if (itemIndex < 0)
                    return null;

                var item = Filtered[itemIndex];

                var groupInfo = groups[item.GroupId];

                if (groupInfo.IsCollapsed)
                {
                    int i;

                    for (i = itemIndex; i >= 0; i--)
                    {
                        var currentItem = Filtered[i];

                        if (currentItem.GroupId != item.GroupId)
                            break;
                    }

                    // The loop stops one before the group's start, or at -1, so adding 1 lands on
                    // the first item.
                    i += 1;

                    return CreateGroupRowAnchorTargetInfo(item.GroupId, i);
                }

                var rowInfo = new ListViewRowInfo(anchor.ItemId, false);

                var prevItemIndex = itemIndex - 1;

                int? nextItemIndex = null;

                if (itemIndex < Filtered.Count - 1)
                    nextItemIndex = itemIndex + 1;

                return new ListViewAnchorTargetInfo(rowInfo, prevItemIndex, nextItemIndex);
            }

            /// <summary>
            /// A group with no filtered items has no header row, so the anchor resolves to null.
            /// </summary>
            private ListViewAnchorTargetInfo FindAnchorTarget(GroupIdListViewAnchor anchor)
            {
                var firstItemIndex = GetFirstItemIndexInGroup(anchor.GroupId);

                if (firstItemIndex < 0)
                    return null;

                return CreateGroupRowAnchorTargetInfo(anchor.GroupId, firstItemIndex);
            }

            /// <summary>
            /// The next index is the group's own first item; GetRangle pairs it with skipEdgeGroup
            /// so the forward walk returns those items without repeating the header.
            /// </summary>
            private ListViewAnchorTargetInfo CreateGroupRowAnchorTargetInfo(int groupId, int groupFirstItemIndex)
            {
                var groupInfo = groups[groupId];

                var itemCount = GetGroupItemCount(Filtered, groupFirstItemIndex);

                var rowInfo = new ListViewRowInfo(groupId, itemCount,
                                                  groupInfo.IsCollapsed, false);

                int? prevItemIndex = null;

                if (groupFirstItemIndex > 0)
                    prevItemIndex = groupFirstItemIndex - 1;

                var nextItemIndex = groupFirstItemIndex;

                return new ListViewAnchorTargetInfo(rowInfo, prevItemIndex, nextItemIndex);
            }

            /// <summary>
            /// Linear scan for the first filtered item of groupId, where its contiguous run begins;
            /// it returns 0 as soon as it meets an item carrying NoGroupGroupId, and -1 when the
            /// group has no item.
            /// </summary>
            private int GetFirstItemIndexInGroup(int groupId)
            {
                for (var i = 0; i < Filtered.Count; i++)
                {
                    var item = Filtered[i];

                    if (item.GroupId == NoGroupGroupId)
                        return 0;

                    if (item.GroupId == groupId)
                        return i;
                }

                return -1;
            }

            /// <summary>
            /// Linear scan; -1 when the id is not in Filtered.
            /// </summary>
            private int GetItemIndexByItemId(int itemId)
            {
                for (var i = 0; i < Filtered.Count; i++)
                {
                    var item = Filtered[i];

                    if (item.Id == itemId)
                        return i;
                }

                return -1;
            }

            /// <summary>
            /// Recomputes each given item's group as AddItems does and moves the item only when its
            /// group changed. An item absent from list is ignored, so the Filtered pass leaves
            /// filtered-out items alone. Moved ids are bucketed by new group and re-added per
            /// bucket through AddItems.
            /// </summary>
            private void ReallocateItems(List<GroupableItem> list, InsertListViewRowsData insertData)
            {
                var groups = new Dictionary<ListViewGroup, List<int>>();

                for (var i = 0; i < insertData.ItemIds.Length; i++)
                {
                    var itemId = insertData.ItemIds[i];

                    ListViewGroup group;

                    if (insertData.IsExtraItem(itemId))
                    {
                        group = new ListViewGroup(string.Empty, 1001);
                    }
                    else
                    {
                        var item = insertData.Items == null ? null : insertData.Items[i];
                        var itemValues = insertData.ItemValues == null ? null : insertData.ItemValues[i];

                        group = groupProvider.GetGroup(item, itemValues);
                    }

                    var containsInList = false;

                    for (var j = 0; j < list.Count; j++)
                    {
                        var groupableItem = list[j];

                        if (groupableItem.Id != itemId)
                            continue;

                        var otherGroup = this.groups[groupableItem.GroupId];

                        // Unchanged group: the item keeps its position. Stored items always carry
                        // real group ids, so the stored Group here is an actual group.
                        if (otherGroup.Group.Equals(group))
                            break;

                        // Removing shifts later items, which is harmless because the loop breaks
                        // right away.
                        list.RemoveAt(j);
                        containsInList = true;
                        break;
                    }

                    if (!containsInList)
                        continue;

                    List<int> indexes;
                    if (!groups.TryGetValue(@group, out indexes))
                    {
                        indexes = new List<int>();
                        groups.Add(@group, indexes);
                    }

                    indexes.Add(itemId);
                }

                foreach (var groupPair in groups)
                {
                    // The index of an entry equal to the new group is reused; with none,
                    // NoGroupGroupId makes AddItems find or create one.
                    var groupId = NoGroupGroupId;

                    for (var i = 0; i < this.groups.Count; i++)
                    {
                        var otherGroup = this.groups[i];

                        if (groupPair.Key.Equals(otherGroup.Group))
                        {
                            groupId = i;
                            break;
                        }
                    }

                    this.AddItems(list, groupPair.Value, groupPair.Key, groupId);
                }
            }

            private IListViewColumnGroupProvider groupProvider;
            private List<GroupableItemGroupInfo> groups;
            /// <summary>
            /// Null until state is loaded; afterwards, groups created that appear in it start
            /// collapsed.
            /// </summary>
            private HashSet<ListViewGroup> initiallyCollapsedGroups;
        }

        /// <summary>
        /// A resolved anchor: its row plus the Filtered item indexes where a backward and a forward
        /// walk resume; null means nothing lies on that side.
        /// </summary>
        protected class ListViewAnchorTargetInfo
        {
            public ListViewAnchorTargetInfo(ListViewRowInfo rowInfo, int? prevItemIndex, int? nextItemIndex)
            {
                this.rowInfo = rowInfo;
                this.prevItemIndex = prevItemIndex;
                this.nextItemIndex = nextItemIndex;
            }

            public ListViewRowInfo RowInfo
            {
                get { return rowInfo; }
            }

            public int? PrevItemIndex
            {
                get { return prevItemIndex; }
            }

            public int? NextItemIndex
            {
                get { return nextItemIndex; }
            }

            private ListViewRowInfo rowInfo;
            private int? prevItemIndex;
            private int? nextItemIndex;
        }

        /// <summary>
        /// Grouping operations the container needs from its list pair, reached by casting Lists.
        /// </summary>
        protected interface IGroupByListPair : IListPair
        {
            ListViewAnchorTargetInfo FindAnchorTarget(ListViewAnchor anchor);
            IListViewRowInfoEnumerator GetRowEnumerator(int startIndex, bool backward, bool skipEdgeGroup);

            int[] GetGroupItemIds(int groupId);
            void SetInitiallyCollapsedGroups(HashSet<ListViewGroup> value);

            void ReallocateItems(InsertListViewRowsData insertData);
        }

        /// <summary>
        /// Row enumerator that also reports how many rows remain past its position, which GetRangle
        /// uses for the counts outside the window.
        /// </summary>
        protected interface IListViewRowInfoEnumerator : IEnumerator<ListViewRowInfo>
        {
            int GetCountToEnd();
        }
    }
}
