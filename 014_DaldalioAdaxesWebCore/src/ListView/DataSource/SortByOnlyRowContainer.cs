/*
 * Keeps ungrouped list rows ordered by a single column, using item ids to break ties. The nested
 * list pair caches each inserted item's sort value, keyed by item id. It sorts each incoming batch
 * through an index array and merges the batch into the All list, and into the Filtered list when
 * that is separate, by scanning backwards from the end. ReverseSortOrder flips the stored
 * direction and reverses the lists in place. Once the base container moves the list to its
 * complete state, the cached values are dropped and any further AddItems call throws.
 */
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using System;
using System.Collections.Generic;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
    internal class SortByOnlyRowContainer<T> : NoGroupListViewRowContainer, IListViewRowSortableContainer
    {
        private readonly IListViewColumnAdapter sortByColumnAdapter;
        /// <summary>
        /// Not readonly because ReverseSortOrder flips it; AddItems builds a new comparer from the
        /// current value on every call.
        /// </summary>
        private Models.Common.SortDirection sortDirection;

        private readonly INoGroupListPair lists;

        public SortByOnlyRowContainer(IListViewColumnAdapter sortByColumnAdapter, Models.Common.SortDirection sortDirection, ListViewFilterParams filterParams) : base(filterParams)
        {
            this.sortByColumnAdapter = sortByColumnAdapter;
            this.sortDirection = sortDirection;
            // Must come after the adapter is assigned: the list pair copies
            // container.sortByColumnAdapter in its constructor and would otherwise get null.
            this.lists = new SortableListPair(this);
        }

        public IListViewColumnAdapter SortByColumnAdapter
        {
            get { return this.sortByColumnAdapter; }
        }

        public Models.Common.SortDirection SortDirection
        {
            get { return this.sortDirection; }
        }

        public bool CanReverseSortOrder
        {
            get { return true; }
        }

        public void ReverseSortOrder()
        {
            // Any direction other than Asc becomes Asc.
            if (this.sortDirection == Models.Common.SortDirection.Asc)
            {
                this.sortDirection = Models.Common.SortDirection.Desc;
            }
            else
            {
                this.sortDirection = Models.Common.SortDirection.Asc;
            }

            // Reversing the stored lists in place keeps the rows matching the new direction
            // without re-sorting; the list pair reads the flipped direction for later inserts.
            this.Lists.Reverse();
        }

        protected override IListPair Lists
        {
            get { return this.lists; }
        }

        protected override NoGroupListViewRowRange CreateRange(int startIndex, int length, ListViewAnchor anchor, int missingItemCount)
        {
            return new ListViewRowRange(startIndex, length, this, missingItemCount);
        }

        /// <summary>
        /// Adds the sort column's value requirements to the fetch, so inserted rows carry the data
        /// that GetValueForSort reads in AddItems.
        /// </summary>
        protected override void BuildAddItemsFetchParams(ListViewItemFetchInfoBuilder fetchInfoBuilder)
        {
            this.sortByColumnAdapter.AddRequiredFetchInfo(
                fetchInfoBuilder,
                AddRequiredFetchInfoPurpose.GetValue);
        }

        protected override void TransformListToCompleteState()
        {
            // Cached sort values are released only after the base transition; from then on
            // AddItems throws InvalidOperationException.
            base.TransformListToCompleteState();
            ((SortableListPair)this.lists).CleanupValues();
        }

        private class SortableItemComparer : Comparer<int>
        {
            private readonly IListViewColumnAdapter sortByColumnAdapter;
            private readonly Models.Common.SortDirection sortDirection;
            private readonly Dictionary<int, T> itemCompareValues;

            public SortableItemComparer(
                IListViewColumnAdapter sortByColumnAdapter,
                Models.Common.SortDirection sortDirection,
                Dictionary<int, T> itemCompareValues)
            {
                this.sortByColumnAdapter = sortByColumnAdapter;
                this.sortDirection = sortDirection;
                this.itemCompareValues = itemCompareValues;
            }

            /// <summary>
            /// Items without a cached value order after items that have one, and ties fall back to
            /// item id. Desc negates the finished result, so under Desc valueless items come first
            /// and tied ids run from high to low. Example: x has a value and y does not, which
            /// gives -1 in Asc and 1 in Desc.
            /// </summary>
            public override int Compare(int x, int y)
            {
                int comparisonResult;

                bool hasX = this.itemCompareValues.TryGetValue(x, out T xCompareValue);
                bool hasY = this.itemCompareValues.TryGetValue(y, out T yCompareValue);

                if (!hasX && !hasY)
                {
                    comparisonResult = 0;
                }
                else if (!hasX)
                {
                    comparisonResult = 1;
                }
                else if (!hasY)
                {
                    comparisonResult = -1;
                }
                else
                {
                    comparisonResult = this.sortByColumnAdapter.CompareValues(xCompareValue, yCompareValue);
                }

                if (comparisonResult == 0)
                {
                    // When sort values compare equally, sort by value for the unique ItemId column.
                    // This is needed to guarantee consistent sort order among different calls to this comparer,
                    // between which the set of input values can change.
                    comparisonResult = x.CompareTo(y);
                }

                if (this.sortDirection == Models.Common.SortDirection.Desc)
                {
                    comparisonResult = -comparisonResult;
                }

                return comparisonResult;
            }
        }

        private class ListViewRowRange : NoGroupListViewRowRange
        {
            public ListViewRowRange(
                int startIndex,
                int length,
                SortByOnlyRowContainer<T> parentContainer,
                int missingRowCount) : base(startIndex, length, parentContainer, missingRowCount)
            {
            }

            protected override bool IsStableIfIncomplete(int countItemsAfter)
            {
                return false;
            }
        }

        /// <summary>
        /// Sorts positions within an insert batch rather than ids, so ItemIds, Items and ItemValues
        /// stay aligned and are read through the sorted index array.
        /// </summary>
        private class IndexComparer : Comparer<int>
        {
            private readonly SortableItemComparer innerComparer;
            private readonly int[] itemIds;

            public IndexComparer(SortableItemComparer innerComparer, int[] itemIds)
            {
                this.innerComparer = innerComparer;
                this.itemIds = itemIds;
            }

            public override int Compare(int x, int y)
            {
                int itemIdX = this.itemIds[x];
                int itemIdY = this.itemIds[y];

                return this.innerComparer.Compare(itemIdX, itemIdY);
            }
        }

        private class SortableListPair : ItemIdOnlyListPair
        {
            private readonly IListViewColumnAdapter sortByColumnAdapter;
            /// <summary>
            /// Maps item id to its typed sort value; shared with every comparer built in AddItems
            /// and set to null by CleanupValues.
            /// </summary>
            private Dictionary<int, T> itemCompareValues;

            public SortableListPair(SortByOnlyRowContainer<T> container) : base(container)
            {
                this.sortByColumnAdapter = container.sortByColumnAdapter;
                this.itemCompareValues = new Dictionary<int, T>();
            }

            public override void AddItems(InsertListViewRowsData insertData)
            {
                // Null here means CleanupValues already ran after the list became complete.
                if (this.itemCompareValues == null)
                {
                    throw new InvalidOperationException();
                }

                // Starts as 0..n-1 and is sorted in place; the arrays in insertData are never
                // reordered.
                int[] itemIndexes = new int[insertData.ItemIds.Length];

                // collect values first since sorting accesses values for multiple indexes at once.
                // the values should be freed after items are removed from the list
                for (int i = 0; i < insertData.ItemIds.Length; i++)
                {
                    itemIndexes[i] = i;

                    int itemId = insertData.ItemIds[i];

                    // Items and ItemValues are optional; when present they are indexed in parallel
                    // with ItemIds.
                    ListItem item = insertData.Items == null ? null : insertData.Items[i];
                    IListItemValues itemValues = insertData.ItemValues == null ? null : insertData.ItemValues[i];

                    object sortValue = this.sortByColumnAdapter.GetValueForSort(item, itemValues);
                    // Items with a null sort value, or whose value is not a T, get no dictionary
                    // entry and are ordered as valueless by the comparer.
                    if (sortValue != null)
                    {
                        try
                        {
                            // A repeated item id overwrites its earlier value.
                            this.itemCompareValues[itemId] = (T)sortValue;
                        }
                        catch (InvalidCastException)
                        {
                            // don't treat empty values as errors if the provider returned a wrong type
                        }
                    }
                }

                // Sort the index array by item the values that they reference.
                // This does not change the order of item ids.
                SortableItemComparer innerComparer = new SortableItemComparer(this.sortByColumnAdapter, ((SortByOnlyRowContainer<T>)this.Container).sortDirection, this.itemCompareValues);
                // The same innerComparer is reused below for merging, so batch order and list
                // order agree.
                IndexComparer comparer = new IndexComparer(innerComparer, insertData.ItemIds);
                Array.Sort(itemIndexes, comparer);

                // Both counts only shrink. Items are taken from largest to smallest, so each one
                // belongs at or before the place where the previous one went, and inserting at
                // index countAll leaves the positions below it untouched. Example: All holds
                // values 10, 20, 30 and the batch sorts to 5, 25; 25 stops at countAll 2, giving
                // 10, 20, 25, 30, then 5 scans down to 0 and is inserted first.
                int countAll = this.All.Count;
                int countFiltered = this.Filtered.Count;

                for (int i = itemIndexes.Length - 1; i >= 0; i--)
                {
                    int itemIndex = itemIndexes[i];
                    int itemId = insertData.ItemIds[itemIndex];

                    ListItem item = null;
                    if (insertData.Items != null)
                    {
                        item = insertData.Items[itemIndex];
                    }
                    IListItemValues itemValues = null;
                    if (insertData.ItemValues != null)
                    {
                        itemValues = insertData.ItemValues[itemIndex];
                    }

                    bool isInserted = false;
                    while (countAll > 0)
                    {
                        int precedingId = this.All[countAll - 1];
                        // Strictly greater is required; with the id tiebreak only the same id
                        // compares equal, and such an entry keeps the scan moving so the new one
                        // lands before it.
                        if (innerComparer.Compare(itemId, precedingId) > 0)
                        {
                            this.All.Insert(countAll, itemId);
                            isInserted = true;
                            break;
                        }
                        countAll--;
                    }
                    // The item is smaller than everything scanned, or the list was empty.
                    if (!isInserted)
                    {
                        this.All.Insert(0, itemId);
                    }

                    // When AreSame() is false, Filtered is merged separately, only with items the
                    // container's filter accepts, using its own shrinking countFiltered.
                    if (!this.AreSame())
                    {
                        bool doesItemMatchFilter = Container.DoesItemMatchFilter(item, itemValues);
                        if (doesItemMatchFilter)
                        {
                            isInserted = false;
                            while (countFiltered > 0)
                            {
                                int precedingId = this.Filtered[countFiltered - 1];
                                if (innerComparer.Compare(itemId, precedingId) > 0)
                                {
                                    this.Filtered.Insert(countFiltered, itemId);
                                    isInserted = true;
                                    break;
                                }
                                countFiltered--;
                            }

                            if (!isInserted)
                            {
                                this.Filtered.Insert(0, itemId);
                            }
                        }
                    }
                }
            }

            public void CleanupValues()
            {
                // Comparers created earlier keep their own reference to the old dictionary; only
                // this pair's field is cleared.
                this.itemCompareValues = null;
            }
        }
    }
}
