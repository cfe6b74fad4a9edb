/*
 * Keeps a list view's rows grouped by the value of one column: each visible row is either a group
 * header or an item, and a collapsed group shows only its header. The container owns a groups list
 * whose index is the group id. Its nested GroupByListPair shares that same list and stores the
 * items of the full and filtered lists as (id, group id) pairs, kept in contiguous runs per group.
 * Anchors are resolved into a row plus neighbouring item indexes, and forward and backward row
 * enumerators walk outward from there to build a range. Items whose group value changes are queued
 * and moved between runs, and the container reports itself incomplete until that queue drains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.ListView.State;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	/// <summary>
	/// Group ids are indexes into the groups list. Id 0 is the placeholder entry created with the
	/// list, so real groups start at 1 and 0 also serves as "no group" in the enumerators.
	/// </summary>
	internal abstract class GroupByListViewRowContainer : ListViewRowContainer, IListViewRowGroupableContainer,
            IListViewReallocateRowOps
    {
        #region Data members

        /// <summary>
        /// Supplies both the value used to group items, through the group provider it creates, and
        /// the fetch info that makes that value available.
        /// </summary>
        private readonly IListViewColumnAdapter groupByColumnAdapter;
        /// <summary>
        /// Passed unchanged to CreateGroupProvider when the list pair is built.
        /// </summary>
        private readonly string groupByMode;

        /// <summary>
        /// Id of the default entry at groups[0]. ToggleGroup ignores it, GetGroups returns null for
        /// it, and the backward enumerator treats it as the end of rows.
        /// </summary>
        protected const int NoGroupGroupId = 0;

        /// <summary>
        /// This class only appends to the list, so an id stays valid even after its group loses all
        /// its items. The default entry at index 0 has a null Group, which SaveToState skips.
        /// </summary>
        private readonly System.Collections.Generic.List<GroupableItemGroupInfo> groups =
                new System.Collections.Generic.List<GroupableItemGroupInfo> { default };

        /// <summary>
        /// Snapshot of collapse states taken when the first column filter is applied; null while no
        /// filter is active.
        /// </summary>
        private System.Collections.Generic.List<GroupableItemGroupInfo> beforeFilterGroups;

        /// <summary>
        /// Ids of items waiting to be moved to another group. It is null rather than empty when
        /// nothing is pending, which IsComplete relies on.
        /// </summary>
        private HashSet<int> reallocationQueue;

        #endregion

        #region Constructors

        protected GroupByListViewRowContainer(IListViewColumnAdapter groupByColumnAdapter,
                string groupByMode, ListViewFilterParams filterParams)
                : base(filterParams)
        {
            this.groupByColumnAdapter = groupByColumnAdapter;
            this.groupByMode = groupByMode;
        }

        #endregion

        #region IListViewRowGroupableContainer Members

        public IListViewColumnAdapter GroupByColumnAdapter
        {
            get { return groupByColumnAdapter; }
        }

        /// <summary>
        /// Rejects ids outside the groups list and ignores the placeholder id 0.
        /// </summary>
        public void ToggleGroup(int groupId, bool isCollapsed)
        {
            lock (this)
            {
                if (groupId < 0 || groupId >= groups.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(groupId));
                }

                if (groupId == 0)
                {
                    return;
                }

                // GroupableItemGroupInfo is immutable, so the new value returned by Collapse or
                // Expand must be written back into the list.
                if (isCollapsed)
                {
                    groups[groupId] = groups[groupId].Collapse();
                }
                else
                {
                    groups[groupId] = groups[groupId].Expand();
                }
            }
        }

        /// <summary>
        /// Starts at 1 so the placeholder entry stays untouched. Groups that currently have no
        /// items are toggled too.
        /// </summary>
        public void ToggleAllGroups(bool isCollapsed)
        {
            lock (this)
            {
                for (int i = 1; i < groups.Count; i++)
                {
                    if (isCollapsed)
                    {
                        groups[i] = groups[i].Collapse();
                    }
                    else
                    {
                        groups[i] = groups[i].Expand();
                    }
                }
            }
        }

        /// <summary>
        /// The result is parallel to groupIds, and an id of 0 or outside the list leaves null at
        /// its position. Example: ids {2, 0, 99} with a groups list of count 3 give {name of group
        /// 2, null, null}.
        /// </summary>
        public string[] GetGroups(int[] groupIds)
        {
            lock (this)
            {
                var groupNames = new string[groupIds.Length];
                for (int i = 0; i < groupIds.Length; i++)
                {
                    int groupId = groupIds[i];
                    if (groupId > 0 && groupId < groups.Count)
                    {
                        groupNames[i] = groups[groupId].Group.DisplayName;
                    }
                }
                return groupNames;
            }
        }

        /// <summary>
        /// Items come from the filtered list only, so ids hidden by the current filter are not
        /// returned.
        /// </summary>
        public int[] GetGroupItemIds(int groupId)
        {
            lock (this)
            {
                var lists = (IGroupByListPair)Lists;
                return lists.GetGroupItemIds(groupId);
            }
        }

        public void AddToWaitingQueue(int[] itemIds)
        {
            lock (this)
            {
                // Empty input is ignored so the queue is never created just to stay empty. The set
                // merges duplicate ids.
                if (itemIds.Length == 0)
                {
                    return;
                }

                if (reallocationQueue == null)
                {
                    reallocationQueue = new HashSet<int>(itemIds);
                }
                else
                {
                    reallocationQueue.UnionWith(itemIds);
                }
            }
        }

        /// <summary>
        /// Returns null instead of an empty array when nothing waits, and otherwise a new array
        /// that callers can hold after the lock is released.
        /// </summary>
        public int[] GetWaitingItems()
        {
            lock (this)
            {
                if (reallocationQueue == null || reallocationQueue.Count == 0)
                {
                    return null;
                }

                return reallocationQueue.ToArray();
            }
        }

        /// <summary>
        /// Only the group-by column's value is requested, since regrouping needs nothing else to
        /// find an item's new group. Reads only a readonly field, so it takes no lock.
        /// </summary>
        public ListViewItemFetchInfo GetReallocateItemsFetchParams()
        {
            var builder = new ListViewItemFetchInfoBuilder();
            groupByColumnAdapter.AddRequiredFetchInfo(builder, AddRequiredFetchInfoPurpose.GetValue);
            return builder.GetResult();
        }

        public void ReallocateItems(InsertListViewRowsData insertData)
        {
            lock (this)
            {
                // While filtering runs nothing is moved and the queue is left as is, so IsComplete
                // stays false until a later call succeeds.
                if (IsBeingFiltered)
                {
                    return;
                }

                var lists = (IGroupByListPair)Lists;
                lists.ReallocateItems(insertData);

                if (reallocationQueue != null)
                {
                    // Drops the handled ids. The queue is set back to null once empty, because
                    // IsComplete tests for null.
                    reallocationQueue.ExceptWith(insertData.ItemIds);
                    if (reallocationQueue.Count == 0)
                    {
                        reallocationQueue = null;
                    }
                }
            }
        }

        #endregion

        #region Base class overrides

        /// <summary>
        /// Complete only when the base is complete and no item still waits for reallocation.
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
        /// Added items must carry the group-by value, because GroupByListPair.AddItems asks the
        /// group provider for each item's group.
        /// </summary>
        protected override void BuildAddItemsFetchParams(ListViewItemFetchInfoBuilder fetchInfoBuilder)
        {
            groupByColumnAdapter.AddRequiredFetchInfo(fetchInfoBuilder, AddRequiredFetchInfoPurpose.GetValue);
        }

        /// <summary>
        /// Builds up to countBefore rows above the anchor, the anchor row itself, and up to
        /// countAfter rows below, in display order.
        /// </summary>
        public override IListViewRowRange GetRangle(ListViewAnchor anchor, int countBefore, int countAfter)
        {
            lock (this)
            {
                var lists = (IGroupByListPair)Lists;

                // An empty filtered list, or an anchor that no longer resolves, yields an empty
                // range that still carries the requested counts.
                if (lists.Filtered.Count == 0)
                {
                    return new ListViewEmptyRowRange(
                            countBefore,
                            countAfter,
                            IsComplete,
                            AllItemsAdded ? Lists.All.Count : (int?)null);
                }

                var rows = new System.Collections.Generic.List<ListViewRowInfo>(
                        countBefore + countAfter + 1);

                // Resolves the anchor to its row and to the filtered item indexes just above and
                // below it, where the two enumerators start.
                var anchorTargetInfo = lists.FindAnchorTarget(anchor);
                if (anchorTargetInfo == null)
                {
                    return new ListViewEmptyRowRange(
                            countBefore,
                            countAfter,
                            IsComplete,
                            AllItemsAdded ? Lists.All.Count : (int?)null);
                }

                int countItemsBefore = 0;

                // PrevItemIndex is null when the anchor is the top row. Passing IsGroup keeps the
                // enumerator from producing the anchor's own group header a second time.
                int? prevItemIndex = anchorTargetInfo.PrevItemIndex;
                if (prevItemIndex.HasValue)
                {
                    var prevEnumerator = lists.GetRowEnumerator(prevItemIndex.Value, true,
                            anchorTargetInfo.RowInfo.IsGroup);

                    for (int i = 0; i < countBefore; i++)
                    {
                        if (!prevEnumerator.MoveNext())
                        {
                            break;
                        }

                        rows.Add(prevEnumerator.Current);
                    }
                    // The backward enumerator yields rows bottom-up, so the collected rows are
                    // flipped to top-down before the anchor is appended.
                    rows.Reverse();

                    // GetCountToEnd counts the visible rows the enumerator has not returned, so
                    // this is the number of rows above the range.
                    countItemsBefore = prevEnumerator.GetCountToEnd();
                }

                rows.Add(anchorTargetInfo.RowInfo);

                int countItemsAfter = 0;

                int? nextItemIndex = anchorTargetInfo.NextItemIndex;
                if (nextItemIndex.HasValue)
                {
                    var nextEnumerator = lists.GetRowEnumerator(nextItemIndex.Value, false,
                            anchorTargetInfo.RowInfo.IsGroup);

                    for (int i = 0; i < countAfter; i++)
                    {
                        if (!nextEnumerator.MoveNext())
                        {
                            break;
                        }

                        rows.Add(nextEnumerator.Current);
                    }

                    // Same count for the rows below the range that were not collected.
                    countItemsAfter = nextEnumerator.GetCountToEnd();
                }

                // Example: countBefore 5 and countAfter 5 ask for 11 rows. If only 3 rows exist
                // above the anchor and 5 below, rows holds 9 and missingRowCount is 2.
                int missingRowCount = Math.Max(0, countBefore + countAfter + 1 - rows.Count);
                // The total is the full item count only once all items have been added; until then
                // it is null.
                return new ListViewRowRange(this, missingRowCount, rows, countItemsBefore,
                        countItemsAfter, IsComplete, AllItemsAdded ? Lists.All.Count : (int?)null);
            }
        }

        /// <summary>
        /// Returns the ids between two anchors, both ends included, in no set order and whichever
        /// anchor is higher.
        /// </summary>
        public override int[] GetAllItemIds(ListViewAnchor startAnchor, ListViewAnchor endAnchor)
        {
            lock (this)
            {
                var lists = (IGroupByListPair)Lists;

                // A single anchor on a group header gives all of the group's filtered items,
                // whether the group is collapsed or not.
                if (startAnchor.Equals(endAnchor))
                {
                    var info = lists.FindAnchorTarget(startAnchor);
                    if (info == null)
                    {
                        return System.Array.Empty<int>();
                    }

                    if (info.RowInfo.IsGroup)
                    {
                        return lists.GetGroupItemIds(info.RowInfo.Id);
                    }
                    else
                    {
                        return new[] { info.RowInfo.Id };
                    }
                }

                var startInfo = lists.FindAnchorTarget(startAnchor);

                if (startInfo == null)
                {
                    return System.Array.Empty<int>();
                }

                var endInfo = lists.FindAnchorTarget(endAnchor);

                if (endInfo == null)
                {
                    return System.Array.Empty<int>();
                }

                // The set removes overlap between the edge rows and the middle span.
                var itemIds = new HashSet<int>();

                // The middle span runs from the smaller NextItemIndex to the larger PrevItemIndex
                // of the two anchors. Example: with Count - 1 at least 4, item anchors at filtered
                // indexes 3 and 8 give next indexes 4 and 9 and prev indexes 2 and 7, so indexes 4
                // through 7 are taken, plus the two anchor items.
                int minNextItemIndex = Count - 1;
                int maxPrevItemIndex = 0;

                if (startInfo.NextItemIndex.HasValue)
                {
                    minNextItemIndex = Math.Min(minNextItemIndex, startInfo.NextItemIndex.Value);
                }
                if (endInfo.NextItemIndex.HasValue)
                {
                    minNextItemIndex = Math.Min(minNextItemIndex, endInfo.NextItemIndex.Value);
                }
                if (startInfo.PrevItemIndex.HasValue)
                {
                    maxPrevItemIndex = Math.Max(maxPrevItemIndex, startInfo.PrevItemIndex.Value);
                }
                if (endInfo.PrevItemIndex.HasValue)
                {
                    maxPrevItemIndex = Math.Max(maxPrevItemIndex, endInfo.PrevItemIndex.Value);
                }

                // A start group header adds all of its items, since the middle span may end before
                // the group when the end anchor lies above it.
                if (startInfo.RowInfo.IsGroup)
                {
                    itemIds.UnionWith(lists.GetGroupItemIds(startInfo.RowInfo.Id));
                }
                else
                {
                    itemIds.Add(startInfo.RowInfo.Id);
                }

                // The span is empty when the anchors are adjacent: items at 3 and 4 give next 4
                // and prev 3. Items of collapsed groups inside the span are included, because it
                // is taken by filtered index rather than by visible row.
                if (minNextItemIndex <= maxPrevItemIndex)
                {
                    var middleItems = new int[maxPrevItemIndex - minNextItemIndex + 1];
                    lists.ExtractItemIds(lists.Filtered, minNextItemIndex, middleItems);

                    itemIds.UnionWith(middleItems);
                }

                if (endInfo.RowInfo.IsGroup)
                {
                    itemIds.UnionWith(lists.GetGroupItemIds(endInfo.RowInfo.Id));
                }
                else
                {
                    itemIds.Add(endInfo.RowInfo.Id);
                }

                return itemIds.ToArray();
            }
        }

        public override void LoadFromState(IListViewState state)
        {
            // The base state is loaded outside this class's lock.
            base.LoadFromState(state);

            lock (this)
            {
                var inner = (IGroupByListPair)Lists;
                // The saved collapsed groups are only kept on the list pair; they take effect when
                // the pair creates a new groups entry, not for groups that already exist.
                inner.SetInitiallyCollapsedGroups(state.GetCollapsedGroups());
            }
        }

        public override void SaveToState(IListViewState state)
        {
            if (state == null)
            {
                throw new ArgumentNullException(nameof(state));
            }

            var collapsedGroups = new System.Collections.Generic.List<ListViewGroup>();
            var expandedGroups = new System.Collections.Generic.List<ListViewGroup>();

            // Collapse states are gathered under the lock, and state is written only after the
            // lock is released.
            lock(this)
            {
                foreach (var group in groups)
                {
                    // Entries without a group, such as the placeholder at index 0, are skipped.
                    if (group.Group != null)
                    {
                        if (group.IsCollapsed)
                        {
                            collapsedGroups.Add(group.Group);
                        }
                        else
                        {
                            expandedGroups.Add(group.Group);
                        }
                    }
                }
            }

            state.ChangeCollapsedGroups(collapsedGroups, expandedGroups);

            base.SaveToState(state);
        }

        protected override void OnFilterParamsSet(ListViewFilterParams newFilterParams)
        {
            // Applying a column filter expands every group so matches are visible. If filters
            // change while one is active, only the first snapshot is kept. Clearing the filter
            // restores that snapshot.
            base.OnFilterParamsSet(newFilterParams);

            //new filter is set
            if (newFilterParams != null && newFilterParams.ColumnFilters.Length > 0)
            {
                //Save only first non-filtered state
                if (beforeFilterGroups != null)
                {
                    return;
                }

                // The list holds structs, so this copies their values, and the Expand calls below
                // do not change the snapshot.
                beforeFilterGroups =
                        new System.Collections.Generic.List<GroupableItemGroupInfo>(this.groups);
                for (int i = 1; i < this.groups.Count; i++)
                {
                    this.groups[i] = this.groups[i].Expand();
                }
            }
            else //clear filter
            {
                if (beforeFilterGroups == null)
                {
                    return;
                }
                // Restores by index, which works because groups is only appended to. Groups
                // created while filtering lie beyond the snapshot and keep their current state.
                for (int i = 0; i < beforeFilterGroups.Count; i++)
                {
                    this.groups[i] = beforeFilterGroups[i];
                }
                beforeFilterGroups = null;
            }
        }

        #endregion

        #region Protected properties

        /// <summary>
        /// The live list shared with the list pair, not a copy.
        /// </summary>
        protected System.Collections.Generic.List<GroupableItemGroupInfo> Groups
        {
            get { return groups; }
        }

        #endregion

        #region Group structs

        /// <summary>
        /// Immutable pairing of a group with its collapse flag. Expand and Collapse return new
        /// values, so callers must store the result back into the groups list.
        /// </summary>
        protected readonly struct GroupableItemGroupInfo
        {
            #region Fields

            private readonly ListViewGroup group;
            /// <summary>
            /// Bit 0 holds the collapsed state; no other bit is set here.
            /// </summary>
            private readonly byte flags;
            private const byte IsCollapsedFlag = 0b_0000_0001;

            #endregion

            #region Constructors

            public GroupableItemGroupInfo(ListViewGroup group, bool isCollapsed)
            {
                this.group = group;
                flags = (byte)(isCollapsed ? IsCollapsedFlag : 0);
            }

            #endregion

            #region Public properties

            public ListViewGroup Group
            {
                get { return group; }
            }

            public bool IsCollapsed
            {
                get { return (flags & IsCollapsedFlag) != 0; }
            }

            #endregion

            #region Public methods

            /// <summary>
            /// Keeps the same group and clears the flag; the placeholder keeps its null group.
            /// </summary>
            public GroupableItemGroupInfo Expand()
            {
                return new GroupableItemGroupInfo(group, false);
            }

            public GroupableItemGroupInfo Collapse()
            {
                return new GroupableItemGroupInfo(group, true);
            }

            #endregion

            #region Object methods

            /// <summary>
            /// Groups are compared with object.Equals, so two null groups count as equal.
            /// </summary>
            public bool Equals(GroupableItemGroupInfo other)
            {
                return
                    object.Equals(group, other.group) &&
                    flags == other.flags;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                try
                {
                    return Equals((GroupableItemGroupInfo)obj);
                }
                catch (InvalidCastException)
                {
                    return false;
                }
            }

            /// <summary>
            /// Combines the group hash and the flags by multiplying by 397 and XOR-ing; unchecked
            /// lets the product wrap instead of throwing.
            /// </summary>
            public override int GetHashCode()
            {
                return unchecked(((group != null ? group.GetHashCode() : 0) * 397) ^ flags.GetHashCode());
            }

            #endregion
        }

        #endregion

        #region GroupableItem struct

        /// <summary>
        /// One stored item: its id and the id of its group, which is an index into the groups list.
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

            public int Id { get { return id; } }
            public int GroupId { get { return groupId; } }

            public bool Equals(GroupableItem other)
            {
                return this.id == other.id && this.groupId == other.groupId;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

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
                return unchecked(this.id * 397) ^ this.groupId.GetHashCode();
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

        #endregion

        #region ListViewRowRange nested class

        /// <summary>
        /// Rows captured by GetRangle together with the counts around them. Selection state is
        /// applied later, in ToViewport.
        /// </summary>
        private class ListViewRowRange : IListViewRowRange
        {
            private readonly GroupByListViewRowContainer parentContainer;
            private readonly int missingRowCount;
            private readonly System.Collections.Generic.List<ListViewRowInfo> rows;
            private readonly int countItemsBefore;
            private readonly int countItemsAfter;
            private readonly bool isStable;
            private readonly int? totalCount;

            public ListViewRowRange(GroupByListViewRowContainer parentContainer,
                    int missingRowCount, System.Collections.Generic.List<ListViewRowInfo> rows,
                    int countItemsBefore, int countItemsAfter, bool isStable, int? totalCount)
            {
                this.parentContainer = parentContainer;
                this.missingRowCount = missingRowCount;
                this.countItemsBefore = countItemsBefore;
                this.countItemsAfter = countItemsAfter;
                this.rows = rows;
                this.isStable = isStable;
                this.totalCount = totalCount;
            }

            #region IListViewContainerData Members

            public int MissingRowCount
            {
                get { return missingRowCount; }
            }

            /// <summary>
            /// Copies the rows into the viewport, then marks the selection. Selected item rows get
            /// a selected flag. Collapsed group headers get the number of selected items they hide.
            /// Expanded headers are left unchanged.
            /// </summary>
            public ListViewViewport ToViewport(IListViewSelection selection)
            {
                var result = new ListViewViewport(rows.ToArray(), countItemsBefore, countItemsAfter,
                        isStable, totalCount);

                // With an empty selection every row keeps the unselected form built by the
                // enumerators.
                if (!selection.IsEmpty())
                {
                    for (int i = 0; i < result.Rows.Length; i++)
                    {
						ListViewRowInfo rowInfo = result.Rows[i];

                        if (rowInfo.IsGroup)
                        {
                            if (rowInfo.IsCollapsed)
                            {
                                int groupSelectedCount =
                                        GetGroupSelectedItemCount(rowInfo.Id, selection);

                                if (groupSelectedCount != 0)
                                {
                                    result.Rows[i] = new ListViewRowInfo(rowInfo.Id, rowInfo.ItemCount,
                                            true, groupSelectedCount);
                                }
                            }
                        }
                        else if (selection.Contains(rowInfo.Id))
                        {
                            result.Rows[i] = new ListViewRowInfo(rowInfo.Id, true);
                        }
                    }
                }

				return result;
            }

            #endregion

            /// <summary>
            /// Locks the parent because this can run after GetRangle released its lock and it reads
            /// the filtered list. The parent's GetGroupItemIds takes the same lock again, which a
            /// C# lock allows on the same thread.
            /// </summary>
            private int GetGroupSelectedItemCount(int groupId, IListViewSelection selection)
            {
                if (selection.IsEmpty())
                {
                    return 0;
                }

                int[] itemIds;
                lock (parentContainer)
                {
                    itemIds = parentContainer.GetGroupItemIds(groupId);
                }

                return selection.ContainsCount(itemIds);
            }
        }

        #endregion

        #region IGroupByListPair interface

        /// <summary>
        /// List operations that need group knowledge; the container casts Lists to this type before
        /// calling them.
        /// </summary>
        protected interface IGroupByListPair : IListPair
        {
            ListViewAnchorTargetInfo FindAnchorTarget(ListViewAnchor anchor);
            IListViewRowInfoEnumerator GetRowEnumerator(int startIndex, bool backward, bool skipEdgeGroup);
            int[] GetGroupItemIds(int groupId);
            void SetInitiallyCollapsedGroups(HashSet<ListViewGroup> value);
            void ReallocateItems(InsertListViewRowsData insertData);
        }

        #endregion

        #region GroupByListPair class

        /// <summary>
        /// Stores items as runs sharing one group id, in both the full and the filtered list, with
        /// each run placed by the group comparer.
        /// </summary>
        protected class GroupByListPair : ListPair<GroupableItem>, IGroupByListPair
        {
            private readonly IListViewColumnGroupProvider groupProvider;
            private readonly System.Collections.Generic.List<GroupableItemGroupInfo> groups;
            /// <summary>
            /// Groups to create collapsed; consulted only when a new groups entry is added.
            /// </summary>
            private HashSet<ListViewGroup> initiallyCollapsedGroups;

            /// <summary>
            /// Shares the container's groups list, so a group id means the same thing on both
            /// sides.
            /// </summary>
            public GroupByListPair(GroupByListViewRowContainer container)
                    : base(container)
            {
                groupProvider = container.groupByColumnAdapter.CreateGroupProvider(container.groupByMode);
                groups = container.groups;
            }

            /// <summary>
            /// Casts by the reported anchor type; an unknown type throws.
            /// </summary>
            public ListViewAnchorTargetInfo FindAnchorTarget(ListViewAnchor anchor)
            {
                switch (anchor.AnchorType)
                {
                    case ListViewAnchorType.Index:
                        var indexAnchor = (IndexListViewAnchor)anchor;
                        return FindAnchorTarget(indexAnchor);
                    case ListViewAnchorType.ItemId:
                        var itemIdAnchor = (ItemIdListViewAnchor)anchor;
                        return FindAnchorTarget(itemIdAnchor);
                    case ListViewAnchorType.GroupId:
                        var groupIdAnchor = (GroupIdListViewAnchor)anchor;
                        return FindAnchorTarget(groupIdAnchor);
                    default:
                        throw new ArgumentOutOfRangeException(nameof(anchor));
                }
            }

            public IListViewRowInfoEnumerator GetRowEnumerator(int startIndex, bool backward, bool skipEdgeGroup)
            {
                if (backward)
                {
                    return new BackwardListViewRowInfoEnumerator(this, startIndex, skipEdgeGroup);
                }
                else
                {
                    return new ForwardListViewRowInfoEnumerator(this, startIndex, skipEdgeGroup);
                }
            }

            /// <summary>
            /// Collects the run that starts at the group's first filtered index and stops at the
            /// first different group id. This yields every item only because each group's items are
            /// contiguous.
            /// </summary>
            public int[] GetGroupItemIds(int groupId)
            {
                int firstItemIndex = GetFirstItemIndexInGroup(groupId);
                if (firstItemIndex < 0)
                {
                    return System.Array.Empty<int>();
                }

                var result = new System.Collections.Generic.List<int>();
                for (int i = firstItemIndex; i < Filtered.Count; i++)
                {
                    var item = Filtered[i];

                    if (item.GroupId != groupId)
                    {
                        break;
                    }

                    result.Add(item.Id);
                }

                return result.ToArray();
            }

            public void SetInitiallyCollapsedGroups(HashSet<ListViewGroup> value)
            {
                this.initiallyCollapsedGroups = value;
            }

            /// <summary>
            /// All is regrouped first, so any new groups entry it creates is found by Filtered's
            /// pass instead of being made twice. Filtered gets its own pass only when AreSame
            /// reports a separate list.
            /// </summary>
            public void ReallocateItems(InsertListViewRowsData insertData)
            {
                ReallocateItems(All, insertData);
                if (!AreSame())
                {
                    ReallocateItems(Filtered, insertData);
                }
            }

            /// <summary>
            /// Buckets the batch by group, keeping each item's position in insertData, then inserts
            /// each bucket as one run. Items and ItemValues may be null, in which case the provider
            /// gets null for that part.
            /// </summary>
            public override void AddItems(InsertListViewRowsData insertData)
            {
                var groupItems = new Dictionary<ListViewGroup, System.Collections.Generic.List<int>>();

                // Group by ListViewGroup
                for (int i = 0; i < insertData.ItemIds.Length; i++)
                {
					ListItem listItem = insertData.Items?[i];
					IListItemValues listItemValues = insertData.ItemValues?[i];

                    ListViewGroup itemGroup = groupProvider.GetGroup(listItem, listItemValues);
                    // The provider's group is a Dictionary key, so it must not be null, and its
                    // Equals and GetHashCode decide which items share a run.
                    if (!groupItems.TryGetValue(itemGroup, out System.Collections.Generic.List<int> list))
                    {
                        list = new System.Collections.Generic.List<int>();
                        groupItems.Add(itemGroup, list);
                    }
                    list.Add(i);
                }

                // Insert into each group
                foreach (var groupList in groupItems)
                {
                    var itemsToAdd = new ListItemInfo[groupList.Value.Count];
                    for (int i = 0; i < groupList.Value.Count; i++)
                    {
                        int idx = groupList.Value[i];

                        int itemId = insertData.ItemIds[idx];

						ListItem listItem = null;
                        if(insertData.Items != null)
                        {
                            listItem = insertData.Items[idx];
                        }

						IListItemValues listItemValues = null;
						if (insertData.ItemValues != null)
						{
							listItemValues = insertData.ItemValues[idx];
						}

						itemsToAdd[i] = new ListItemInfo(itemId, listItem, listItemValues);
                    }

                    // Each bucket holds exactly one group, which the private AddItems and
                    // InsertItems require.
                    AddItems(itemsToAdd, groupList.Key);
                }
            }

            /// <summary>
            /// A negative index gives null, and an index past the last visible row gives null
            /// through FindAnchorTarget.
            /// </summary>
            public override ListViewRowInfo? GetRowByIndex(int rowIndex)
            {
                if (rowIndex < 0)
                {
                    return null;
                }

                var firstPass = FindAnchorTarget(new IndexListViewAnchor(rowIndex));
                return firstPass?.RowInfo;
            }

            /// <summary>
            /// Copies count ids starting at offset; the caller sizes targetArray.
            /// </summary>
            protected override void ExtractItemIds(List<GroupableItem> source, int offset, int count, int[] targetArray)
            {
                for (int i = 0; i < count; i++)
                {
                    targetArray[i] = source[offset + i].Id;
                }
            }

            /// <summary>
            /// Returns the first item shown as a row, skipping items whose group is collapsed.
            /// Returns null when the filtered list is empty or every group in it is collapsed.
            /// </summary>
            public override int? GetFirstFilteredItemId()
            {
                foreach (var item in Filtered)
                {
                    var groupInfo = groups[item.GroupId];
                    if (groupInfo.IsCollapsed)
                    {
                        continue;
                    }

                    return item.Id;
                }

                return null;
            }

            protected List<GroupableItemGroupInfo> Groups
            {
                get { return groups; }
            }

            /// <summary>
            /// Moves startIndex past the run of itemsToAdd's group, so new items go after that
            /// group's existing ones. Example: group ids [1, 1, 2, 2] with startIndex 2 and items
            /// for group 2 insert at index 4. For a group not yet in the list, startIndex already
            /// points at another group and the items go there. itemsToAdd must be non-empty and
            /// share one group id.
            /// </summary>
            protected virtual void InsertItems(List<GroupableItem> list, int startIndex,
                    GroupableItem[] itemsToAdd)
            {
                int groupId = itemsToAdd[0].GroupId;
                for (; startIndex < list.Count; startIndex++)
                {
                    if (list[startIndex].GroupId != groupId)
                    {
                        break;
                    }
                }
                list.InsertRange(startIndex, itemsToAdd);
            }

            /// <summary>
            /// Virtual, so a derived pair can supply another group order.
            /// </summary>
            protected virtual ListViewGroupComparer GetGroupComparer()
            {
                return new ListViewGroupComparer(false);
            }

            protected virtual GroupableItem[] ConvertToGroupableItems(IList<int> itemIds, int groupId)
            {
                var itemsToAdd = new GroupableItem[itemIds.Count];
                for (int i = 0; i < itemIds.Count; i++)
                {
                    itemsToAdd[i] = new GroupableItem(itemIds[i], groupId);
                }
                return itemsToAdd;
            }

            #region Private methods

            /// <summary>
            /// Adds a batch of one group to All. If Filtered is a separate list, it then adds only
            /// the items passing the container's filter, using the group id returned for All so
            /// that no second groups entry is made.
            /// </summary>
            private void AddItems(ListItemInfo[] items, ListViewGroup itemGroup)
            {
                var itemIds = new int[items.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    itemIds[i] = items[i].Id;
                }

                int itemGroupId = AddItems(this.All, itemIds, itemGroup, 0);

                if (!AreSame())
                {
                    var filteredItemIds = new List<int>();

                    foreach (var itemInfo in items)
                    {
                        if (Container.DoesItemMatchFilter(itemInfo.Item, itemInfo.Values))
                        {
                            filteredItemIds.Add(itemInfo.Id);
                        }
                    }

                    if (filteredItemIds.Count > 0)
                    {
                        AddItems(Filtered, filteredItemIds, itemGroup, itemGroupId);
                    }
                }
            }

            /// <summary>
            /// Finds where the run for itemGroup belongs and returns its group id, creating a
            /// groups entry when none exists. The scan jumps one run at a time. A matching id or an
            /// equal group ends the scan at that run's start, a lesser group is skipped, and a
            /// greater group marks the insertion point. Example: runs for A (id 1) and C (id 2) and
            /// a new group B: A is skipped, C compares greater so insertIndex is C's first item,
            /// and B gets id 3.
            /// </summary>
            private int AddItems(List<GroupableItem> list, IList<int> itemIds, ListViewGroup itemGroup,
                    int itemGroupId)
            {
                int targetItemGroupId = itemGroupId;
                // When no run compares greater, the new run is appended at the end of the list.
                int insertIndex = list.Count;

                var comparer = GetGroupComparer();

                int i = 0;
                while (i < list.Count)
                {
                    var item = list[i];
                    if (targetItemGroupId == item.GroupId)
                    {
                        insertIndex = i;
                        break;
                    }

                    var curGroup = groups[item.GroupId];

                    int groupCompareResult = comparer.Compare(curGroup.Group, itemGroup);
                    if (groupCompareResult < 0)
                    {
                        int itemCount = GetGroupItemCount(list, i);
                        i += itemCount;
                    }
                    else if (groupCompareResult == 0)
                    {
                        insertIndex = i;
                        targetItemGroupId = item.GroupId;
                        break;
                    }
                    else if (groupCompareResult > 0)
                    {
                        insertIndex = i;
                        break;
                    }
                }

                // Id 0 means no matching run or id was found. The new id is the next groups index,
                // which is never 0 because the placeholder occupies index 0.
                if (targetItemGroupId == 0)
                {
                    targetItemGroupId = groups.Count;

                    bool collapseInitially = this.initiallyCollapsedGroups != null &&
                            this.initiallyCollapsedGroups.Contains(itemGroup);
                    groups.Add(new GroupableItemGroupInfo(itemGroup, collapseInitially));
                }

                var itemsToAdd = ConvertToGroupableItems(itemIds, targetItemGroupId);
                InsertItems(list, insertIndex, itemsToAdd);

                return targetItemGroupId;
            }

            /// <summary>
            /// Length of the run starting at firstItemIndex, running to the end of the list for the
            /// last run. Example: group ids [1, 1, 1, 2] give 3 from index 0 and 1 from index 3.
            /// </summary>
            private static int GetGroupItemCount(List<GroupableItem> list, int firstItemIndex)
            {
                var startItem = list[firstItemIndex];

                for (int i = firstItemIndex + 1; i < list.Count; i++)
                {
                    if (list[i].GroupId != startItem.GroupId)
                    {
                        return i - firstItemIndex;
                    }
                }

                return list.Count - firstItemIndex;
            }

            /// <summary>
            /// Counts visible rows while walking Filtered: one header whenever the group id
            /// changes, then one row per item of an expanded group. Example: A expanded with 2
            /// items, then B collapsed with 3, gives rows 0 A, 1 and 2 A's items, 3 B; index 4
            /// returns null.
            /// </summary>
            private ListViewAnchorTargetInfo FindAnchorTarget(IndexListViewAnchor anchor)
            {
                int i = -1;
                // Starts at 0, which stored items do not use as a group id, so the first item
                // always opens a header.
                int currentItemGroupId = 0;

                for (int j = 0; j < Filtered.Count; j++)
                {
					GroupableItem item = Filtered[j];
					GroupableItemGroupInfo groupInfo = groups[item.GroupId];

                    if (item.GroupId != currentItemGroupId)
                    {
                        i++;
                        currentItemGroupId = item.GroupId;

                        if (i == anchor.Index)
                        {
                            int itemCount = GetGroupItemCount(Filtered, j);
                            var rowInfo = new ListViewRowInfo(item.GroupId, itemCount, groupInfo.IsCollapsed, 0);

                            int? prevItemIndex = null;
                            if (j > 0)
                            {
                                prevItemIndex = j - 1;
                            }
                            // For a header, the previous index is the last item of the group
                            // above, or null at the top, and the next index is the group's first
                            // item.
                            return new ListViewAnchorTargetInfo(rowInfo, prevItemIndex, j);
                        }
                    }

                    if (!groupInfo.IsCollapsed)
                    {
                        i++;
                        if (i == anchor.Index)
                        {
                            int? nextItemIndex = null;
                            if (j < Filtered.Count - 1)
                            {
                                nextItemIndex = j + 1;
                            }

                            var rowInfo = new ListViewRowInfo(item.Id, false);
                            return new ListViewAnchorTargetInfo(rowInfo, j - 1, nextItemIndex);
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Finds the item by a linear search of Filtered.
            /// </summary>
            private ListViewAnchorTargetInfo FindAnchorTarget(ItemIdListViewAnchor anchor)
            {
                int itemIndex = GetItemIndexByItemId(anchor.ItemId);
                if (itemIndex < 0)
                {
                    return null;
                }

                var item = Filtered[itemIndex];
                var group = groups[item.GroupId];

                // An item inside a collapsed group is not a row, so the anchor falls back to its
                // group header. The header is found by walking back to the run's first item.
                if (group.IsCollapsed)
                {
                    int firstGroupItemIndex = itemIndex;
                    while (firstGroupItemIndex >= 0)
                    {
                        if (Filtered[firstGroupItemIndex].GroupId != item.GroupId)
                        {
                            break;
                        }
                        --firstGroupItemIndex;
                    }
                    ++firstGroupItemIndex;

                    return CreateGroupRowAnchorTargetInfo(item.GroupId, firstGroupItemIndex);
                }
                else
                {
                    var rowInfo = new ListViewRowInfo(anchor.ItemId, false);
                    int? prevItemIndex = itemIndex - 1;
                    int? nextItemIndex = null;
                    if (itemIndex < Filtered.Count - 1)
                    {
                        nextItemIndex = itemIndex + 1;
                    }
                    return new ListViewAnchorTargetInfo(rowInfo, prevItemIndex, nextItemIndex);
                }
            }

            /// <summary>
            /// Null when the group has no items in the filtered list.
            /// </summary>
            private ListViewAnchorTargetInfo FindAnchorTarget(GroupIdListViewAnchor anchor)
            {
                int itemIndex = GetFirstItemIndexInGroup(anchor.GroupId);
                if (itemIndex < 0)
                {
                    return null;
                }

                return CreateGroupRowAnchorTargetInfo(anchor.GroupId, itemIndex);
            }

            /// <summary>
            /// Header rows are built with a selected count of 0; ToViewport fills in the count
            /// later for collapsed groups.
            /// </summary>
            private ListViewAnchorTargetInfo CreateGroupRowAnchorTargetInfo(int groupId,
                int groupFirstItemIndex)
            {
                var group = groups[groupId];
                int itemCount = GetGroupItemCount(Filtered, groupFirstItemIndex);
                var rowInfo = new ListViewRowInfo(groupId, itemCount, group.IsCollapsed, 0);

                int? prevItemIndex = null;
                if (groupFirstItemIndex > 0)
                {
                    prevItemIndex = groupFirstItemIndex - 1;
                }
                return new ListViewAnchorTargetInfo(rowInfo, prevItemIndex, groupFirstItemIndex);
            }

            private int GetFirstItemIndexInGroup(int groupId)
            {
                for (int i = 0; i < Filtered.Count; i++)
                {
                    var item = Filtered[i];
                    if (item.GroupId == NoGroupGroupId)
                    {
                        return 0;
                    }

                    if (item.GroupId == groupId)
                    {
                        return i; //first group item
                    }
                }

                return -1;
            }

            /// <summary>
            /// Linear search over the filtered list; -1 when the id is absent.
            /// </summary>
            private int GetItemIndexByItemId(int itemId)
            {
                for (int i = 0; i < Filtered.Count; i++)
                {
                    if (Filtered[i].Id == itemId)
                    {
                        return i;
                    }
                }

                return -1;
            }

            /// <summary>
            /// Works in two passes. First, every item whose group has changed is removed from list
            /// and bucketed by its new group; items absent from list or already in the right group
            /// are left alone. Then each bucket is inserted as a run, reusing the id of an equal
            /// groups entry, or 0 so that AddItems creates one.
            /// </summary>
            private void ReallocateItems(List<GroupableItem> list, InsertListViewRowsData insertData)
            {
                var newItemGroups = new Dictionary<ListViewGroup, System.Collections.Generic.List<int>>();

                for (int i = 0; i < insertData.ItemIds.Length; i++)
                {
                    int itemId = insertData.ItemIds[i];

					ListItem listItem = insertData.Items?[i];
                    IListItemValues listItemValues = insertData.ItemValues?[i];

                    ListViewGroup itemGroup = groupProvider.GetGroup(listItem, listItemValues);

                    bool found = false;
                    for (int index = 0; index < list.Count; index++)
                    {
                        GroupableItem item = list[index];
                        if (item.Id == itemId)
                        {
                            var curGroup = groups[item.GroupId];

                            if (curGroup.Group.Equals(itemGroup))
                            {
                                break;
                            }
                            // Removing inside the loop is safe only because the loop breaks right
                            // after.
                            list.RemoveAt(index);

                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        if (!newItemGroups.TryGetValue(itemGroup, out System.Collections.Generic.List<int> tIdsList))
                        {
                            tIdsList = new System.Collections.Generic.List<int>();
                            newItemGroups.Add(itemGroup, tIdsList);
                        }

                        tIdsList.Add(itemId);
                    }
                }

                foreach (var kvp in newItemGroups)
                {
                    int groupId = 0;

                    for (int i = 0; i < groups.Count; i++)
                    {
                        var groupInfo = groups[i];
                        if (kvp.Key.Equals(groupInfo.Group))
                        {
                            groupId = i;
                            break;
                        }
                    }

                    // Emptied groups keep their entries, so a group that loses all its items
                    // simply produces no rows.
                    AddItems(list, kvp.Value, kvp.Key, groupId);
                }
            }

            #endregion

            #region ListViewRowInfoEnumerator nested classes

            /// <summary>
            /// Walks visible rows from an item index in Filtered. The cursor always points at an
            /// item, and headers are produced between items wherever the group changes.
            /// </summary>
            private abstract class ListViewRowInfoEnumerator : IListViewRowInfoEnumerator
            {
                private readonly GroupByListPair owner;

                private int itemIndex;
                /// <summary>
                /// Kept so Reset can return the cursor to where the enumerator began.
                /// </summary>
                private readonly int startItemIndex;
                private ListViewRowInfo? current;

                public abstract int GetCountToEnd();

                protected ListViewRowInfoEnumerator(GroupByListPair owner, int startItemIndex)
                {
                    this.owner = owner;
                    this.startItemIndex = startItemIndex;
                    itemIndex = startItemIndex;
                }

                public abstract bool MoveNext();

                #region IEnumerator Members

                /// <summary>
                /// Throws until MoveNext has produced a row, and again after Reset.
                /// </summary>
                ListViewRowInfo IEnumerator<ListViewRowInfo>.Current
                {
                    get
                    {
                        if (!current.HasValue)
                        {
                            throw new InvalidOperationException();
                        }

                        return current.Value;
                    }
                }

                public void Reset()
                {
                    itemIndex = startItemIndex;
                    current = null;
                }

                object IEnumerator.Current
                {
                    get
                    {
                        return Current;
                    }
                }

                public void Dispose()
                {
                }

                #endregion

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
                /// Reads the count from the run starting at firstItemIndex, so the caller must pass
                /// the group's first filtered item.
                /// </summary>
                protected ListViewRowInfo CreateGroupRowInfo(int groupId, int firstItemIndex)
                {
                    int itemCount = GetGroupItemCount(owner.Filtered, firstItemIndex);
                    var group = owner.groups[groupId];
                    return new ListViewRowInfo(groupId, itemCount, group.IsCollapsed, 0);
                }
            }

            /// <summary>
            /// Yields rows upward. pendingGroupId is the group whose header is still owed. That
            /// header comes after the group's items, because it sits above them, and 0 means no
            /// rows are left.
            /// </summary>
            private class BackwardListViewRowInfoEnumerator : ListViewRowInfoEnumerator
            {
                private int pendingGroupId;

                public BackwardListViewRowInfoEnumerator(GroupByListPair owner, int startItemIndex,
                        bool skipEdgeGroup)
                        : base(owner, startItemIndex)
                {
                    // When the anchor is a header, the item above belongs to the previous group,
                    // so that group is owed. Otherwise the anchor item's own group is owed, read
                    // from the item just below the start. The last-index check keeps that read
                    // inside the list.
                    if (skipEdgeGroup || startItemIndex == Owner.Filtered.Count - 1)
                    {
                        pendingGroupId = GetGroupableItem(startItemIndex).GroupId;
                    }
                    else
                    {
                        pendingGroupId = GetGroupableItem(startItemIndex + 1).GroupId;
                    }
                }

                /// <summary>
                /// Counts without moving the cursor: one row per item of an expanded group from the
                /// cursor upward, one header per group change, plus the pending header. Returns 0
                /// once no header is pending.
                /// </summary>
                public override int GetCountToEnd()
                {
                    int result = 0;

                    if (pendingGroupId == NoGroupGroupId)
                    {
                        return result;
                    }

                    int lastProcessedGroupId = pendingGroupId;
                    var lastProcessedGroup = Owner.groups[lastProcessedGroupId];

                    for (int i = ItemIndex; i >= 0; i--)
                    {
                        var item = GetGroupableItem(i);

                        if (item.GroupId != lastProcessedGroupId)
                        {
                            result++; //row
                            lastProcessedGroupId = item.GroupId;
                            lastProcessedGroup = Owner.groups[lastProcessedGroupId];
                        }

                        if (!lastProcessedGroup.IsCollapsed)
                        {
                            result++; //row
                        }
                    }

                    result++; //row (pending group)

                    return result;
                }

                /// <summary>
                /// Example: filtered groups [A, A, B, B], all expanded, starting at index 2 with B
                /// pending, yield item 2, B's header, item 1, item 0, A's header, then false.
                /// </summary>
                public override bool MoveNext()
                {
                    if (ItemIndex >= 0)
                    {
                        var item = GetGroupableItem(ItemIndex);

                        if (item.GroupId == pendingGroupId)
                        {
                            var group = Owner.groups[item.GroupId];

                            if (!group.IsCollapsed)
                            {
                                Current = new ListViewRowInfo(item.Id, false);
                                ItemIndex--;
                                return true;
                            }
                            else
                            {
                                // A collapsed group shows no items, so the cursor jumps above its
                                // run and only its header is produced below.
                                MoveToNextGroup();
                            }
                        }
                    }

                    if (pendingGroupId != NoGroupGroupId)
                    {
                        // ItemIndex + 1 is the owed group's first item, because the cursor now
                        // sits above that run.
                        Current = CreateGroupRowInfo(pendingGroupId, ItemIndex + 1);

                        if (ItemIndex >= 0)
                        {
                            pendingGroupId = GetGroupableItem(ItemIndex).GroupId;
                        }
                        else
                        {
                            // Reaching the top with the last header produced ends the enumeration
                            // on the next call.
                            pendingGroupId = NoGroupGroupId; //no more groups and items
                        }

                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                /// <summary>
                /// Moves the cursor to the last item of the group above, or to -1 at the top.
                /// </summary>
                private void MoveToNextGroup()
                {
                    var previous = GetGroupableItem(ItemIndex);
                    GroupableItem current;

                    do
                    {
                        ItemIndex--;

                        if (ItemIndex < 0)
                        {
                            break;
                        }

                        current = GetGroupableItem(ItemIndex);
                    } while (current.GroupId == previous.GroupId);
                }
            }

            /// <summary>
            /// Yields rows downward. lastProcessedGroupId is the group whose header has already
            /// been produced. An item in another group first yields that group's header without
            /// advancing the cursor, so the next call then returns the item itself.
            /// </summary>
            private class ForwardListViewRowInfoEnumerator : ListViewRowInfoEnumerator
            {
                private int lastProcessedGroupId;

                public ForwardListViewRowInfoEnumerator(GroupByListPair owner, int startItemIndex,
                        bool skipEdgeGroup)
                        : base(owner, startItemIndex)
                {
                    // A header anchor has already shown its own group, so its items follow without
                    // a header. For an item anchor, the group comes from the item just above the
                    // start, and a start of 0 means no group has been shown yet.
                    if (skipEdgeGroup)
                    {
                        lastProcessedGroupId = GetGroupableItem(startItemIndex).GroupId;
                    }
                    else
                    {
                        if (startItemIndex == 0)
                        {
                            lastProcessedGroupId = NoGroupGroupId;
                        }
                        else
                        {
                            lastProcessedGroupId = GetGroupableItem(startItemIndex - 1).GroupId;
                        }
                    }
                }

                /// <summary>
                /// Counts on a copy of lastProcessedGroupId, so the enumerator's state is
                /// unchanged. groups[0] is an uncollapsed placeholder, so counting from no group
                /// still counts items normally.
                /// </summary>
                public override int GetCountToEnd()
                {
                    int result = 0;

                    int lastProcessedGroupId = this.lastProcessedGroupId;
                    var lastProcessedGroup = Owner.groups[lastProcessedGroupId];

                    for (int i = ItemIndex; i < Owner.Filtered.Count; i++)
                    {
                        var item = GetGroupableItem(i);

                        if (item.GroupId != lastProcessedGroupId)
                        {
                            result++; //row
                            lastProcessedGroupId = item.GroupId;
                            lastProcessedGroup = Owner.groups[lastProcessedGroupId];
                        }

                        if (!lastProcessedGroup.IsCollapsed)
                        {
                            result++; //row
                        }
                    }

                    return result;
                }

                /// <summary>
                /// Example: filtered groups [A, A, B] with B collapsed, starting at 0 with no group
                /// shown, yield A's header, item 0, item 1, B's header, then false.
                /// </summary>
                public override bool MoveNext()
                {
                    if (ItemIndex < Owner.Filtered.Count)
                    {
                        var item = GetGroupableItem(ItemIndex);

                        if (item.GroupId == lastProcessedGroupId)
                        {
                            var group = Owner.groups[item.GroupId];
                            if (!group.IsCollapsed)
                            {
                                Current = new ListViewRowInfo(item.Id, false);
                                ItemIndex++;
                                return true;
                            }
                            else
                            {
                                // Skips the collapsed group's items; the header after them, if
                                // any, is produced below in the same call.
                                MoveToNextGroup();
                            }
                        }

                        if (ItemIndex < Owner.Filtered.Count)
                        {
                            item = GetGroupableItem(ItemIndex);

                            Current = CreateGroupRowInfo(item.GroupId, ItemIndex);
                            lastProcessedGroupId = item.GroupId;
                            return true;
                        }
                    }
                    return false;
                }

                /// <summary>
                /// Moves the cursor to the first item of the next group, or to Filtered.Count at
                /// the end.
                /// </summary>
                private void MoveToNextGroup()
                {
                    var previous = GetGroupableItem(ItemIndex);
                    GroupableItem current;

                    do
                    {
                        ItemIndex++;

                        if (ItemIndex >= Owner.Filtered.Count)
                        {
                            break;
                        }

                        current = GetGroupableItem(ItemIndex);
                    } while (current.GroupId == previous.GroupId);
                }
            }

            #endregion
        }

        #endregion

        #region IListViewRowInfoEnumerator nested class

        /// <summary>
        /// GetCountToEnd reports how many visible rows remain beyond those already yielded.
        /// </summary>
        protected interface IListViewRowInfoEnumerator : System.Collections.Generic.IEnumerator<ListViewRowInfo>
        {
            int GetCountToEnd();
        }

        #endregion

        #region ListViewAnchorTargetInfo class

        /// <summary>
        /// A resolved anchor: its row plus the filtered indexes where backward and forward
        /// enumeration start. Either index is null at that end of the list.
        /// </summary>
        protected class ListViewAnchorTargetInfo
        {
            private readonly ListViewRowInfo rowInfo;
            private readonly int? prevItemIndex;
            private readonly int? nextItemIndex;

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
        }

        #endregion
    }
}
