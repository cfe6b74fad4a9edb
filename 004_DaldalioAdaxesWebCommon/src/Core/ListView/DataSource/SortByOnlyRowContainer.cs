/*
 * Keeps ungrouped rows sorted by one column, whose compare values have type T. For each incoming
 * batch, sort values are read through the column adapter into a dictionary, the batch is sorted,
 * and it is then merged into the already sorted all and filtered lists. In ascending order, extra
 * items, and items whose value is missing or not a T, sort after the rest. Once the list becomes
 * complete the stored values are dropped, and adding more items throws. Reversing the direction
 * flips the lists in place.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	//Is thread safe
	internal class SortByOnlyRowContainer<T> : NoGroupListViewRowContainer, IListViewRowSortableContainer
	{
		//Not thread safe
		private class SortableItemComparer : Comparer<int>
		{
			private IListViewColumnAdapter sortByColumnAdapter;
			private ListViewSortDirection sortDirection;
			private Dictionary<int, T> itemCompareValues;
			private HashSet<int> extraItemIds;

			public SortableItemComparer(IListViewColumnAdapter sortByColumnAdapter, ListViewSortDirection sortDirection,
				Dictionary<int, T> itemCompareValues, HashSet<int> extraItemIds)
			{
				this.sortByColumnAdapter = sortByColumnAdapter;
				this.sortDirection = sortDirection;
				this.itemCompareValues = itemCompareValues;
				this.extraItemIds = extraItemIds;
			}

			/// <summary>
			/// Gives a total order: extra items come after all others, and items without a value
			/// come after items with one. Next comes the column's own comparison, and finally the
			/// item id breaks ties. Desc negates the whole result, so extra and valueless items
			/// come first in that direction; for example, x extra and y not gives 1, which becomes
			/// -1 in Desc.
			/// </summary>
			public override int Compare(int x, int y)
			{
				int cmp;
				bool xIsExtra = false, yIsExtra = false;
				if (extraItemIds != null)
				{
					xIsExtra = extraItemIds.Contains(x);
					yIsExtra = extraItemIds.Contains(y);
				}
				if (xIsExtra || yIsExtra)
				{
					if (xIsExtra && yIsExtra)
						cmp = 0;
					else if (xIsExtra)
						cmp = 1;
					else
						cmp = -1;
				}
				else
				{
					T xvalue;
					bool xvalueExists = itemCompareValues.TryGetValue(x, out xvalue);
					T yvalue;
					bool yvalueExists = itemCompareValues.TryGetValue(y, out yvalue);

					if (!xvalueExists && !yvalueExists)
						cmp = 0;
					else if (!xvalueExists)
						cmp = 1;
					else if (!yvalueExists)
						cmp = -1;
					else
						cmp = sortByColumnAdapter.CompareValues(xvalue, yvalue);
				}

				// The id tie-break keeps equal values in a fixed order, so the merge in AddItems
				// finds a single position for each item.
				if (cmp == 0)
					cmp = x.CompareTo(y);

				if (sortDirection == ListViewSortDirection.Desc)
					cmp = -cmp;

				return cmp;
			}
		}

		private class ListViewRowRange : NoGroupListViewRowRange
		{
			public ListViewRowRange(int startIndex, int length, SortByOnlyRowContainer<T> parentContainer, int missingRowCount)
				: base(startIndex, length, parentContainer, missingRowCount)
			{
			}

 			/// <summary>
 			/// While items are still arriving, a new item can sort into any position, so an
 			/// incomplete range is never stable.
 			/// </summary>
 			protected override bool IsStableIfIncomplete()
			{
				return false;
			}
		}

		//Not thread-safe
		private class IndexComparer : Comparer<int>
		{
			private SortableItemComparer innerComparer;
			private int[] itemIds;

			public IndexComparer(SortableItemComparer innerComparer, int[] itemIds)
			{
				this.innerComparer = innerComparer;
				this.itemIds = itemIds;
			}

			/// <summary>
			/// Compares two batch positions by the ids stored at them. Sorting positions rather
			/// than ids keeps Items and ItemValues reachable through the same index.
			/// </summary>
			public override int Compare(int x, int y)
			{
				var xitemId = itemIds[x];
				var yitemId = itemIds[y];
				return innerComparer.Compare(xitemId, yitemId);
			}
		}

		//Not thread-safe
		private class SortableListPair : ItemIdOnlyListPair
		{
			private IListViewColumnAdapter sortByColumnAdapter;
			private ListViewSortDirection sortDirection;
			private Dictionary<int, T> itemCompareValues;
			private HashSet<int> extraItemIds;
			private SortByOnlyRowContainer<T> container;

			public SortableListPair(SortByOnlyRowContainer<T> container) :
				base(container)
			{
				this.sortByColumnAdapter = container.sortByColumnAdapter;
				this.sortDirection = container.sortDirection;
				this.container = container;
				itemCompareValues = new Dictionary<int, T>();
			}

			public override void AddItems(InsertListViewRowsData insertData)
			{
				// CleanupValues nulls the values once the list is complete, and after that adding
				// throws.
				if (itemCompareValues == null)
					throw new InvalidOperationException();

				//Sort locally before inserting
				int[] indexes = new int[insertData.ItemIds.Length];
				for (int i = 0; i < insertData.ItemIds.Length; i++)
				{
					indexes[i] = i;
					var itemId = insertData.ItemIds[i];
					// Extra items get no sort value; they are only recorded so that the comparer
					// can place them last.
					if (insertData.IsExtraItem(itemId))
					{
						AddExtraItemId(itemId);
						continue;
					}
					ListItem item = null;
					if (insertData.Items != null)
					{
						item = insertData.Items[i];
					}
					ListItemValues itemValues = null;
					if (insertData.ItemValues != null)
					{
						itemValues = insertData.ItemValues[i];
					}
					// A null value, or one that is not a T, leaves the item without an entry, so
					// it sorts with the valueless items.
					var v = sortByColumnAdapter.GetValueForSort(item, itemValues);
					if (v != null)
					{
						try
						{
							itemCompareValues[itemId] = (T)v;
						}
						catch (InvalidCastException)
						{
						}
					}
				}

				// Read from the container, so a direction changed later is seen by this
				// comparer.
				sortDirection = container.sortDirection;
				var comparer = new SortableItemComparer(sortByColumnAdapter, sortDirection, itemCompareValues, extraItemIds);
				var indexComparer = new IndexComparer(comparer, insertData.ItemIds);

				//Sort indexes by inner comparer
				Array.Sort(indexes, indexComparer);

				// Merges the sorted batch from its largest item down, scanning the existing list
				// from its end. Each next item is smaller, so the pointers only move left and the
				// scan never restarts. Example: All [2,5,9] with batch [3,7]. First 7 goes in
				// after 5, at index 2, giving [2,5,7,9]. Then 3 scans from index 2 and goes in
				// after 2, giving [2,3,5,7,9].
				int allp = All.Count;
				int filteredp = Filtered.Count;
				for (int i = indexes.Length - 1; i >= 0; i--)
				{
					var index = indexes[i];
					var itemId = insertData.ItemIds[index];
					ListItem item = null;
					if (insertData.Items != null)
					{
						item = insertData.Items[index];
					}
					ListItemValues itemValues = null;
					if (insertData.ItemValues != null)
					{
						itemValues = insertData.ItemValues[index];
					}
					bool inserted = false;
					for (; allp > 0; allp--)
					{
						var o = All[allp - 1];
						var cmp = comparer.Compare(itemId, o);
						if (cmp > 0)
						{
							All.Insert(allp, itemId);
							inserted = true;
							break;
						}
					}
					// The item is smaller than every remaining row, so it goes first.
					if (!inserted)
						All.Insert(0, itemId);
					// Only items that pass the filter enter Filtered, merged the same way using a
					// separate pointer.
					if (!AreSame() && Container.DoesItemMatchFilter(item, itemValues))
					{
						inserted = false;
						for (; filteredp > 0; filteredp--)
						{
							var o = Filtered[filteredp - 1];
							var cmp = comparer.Compare(itemId, o);
							if (cmp > 0)
							{
								Filtered.Insert(filteredp, itemId);
								inserted = true;
								break;
							}
						}
						if (!inserted)
							Filtered.Insert(0, itemId);
					}
				}
			}

			public void CleanupValues()
			{
				itemCompareValues = null;
			}

			private void AddExtraItemId(int itemId)
			{
				// The set is created lazily, so the comparer sees null until the first extra item
				// arrives.
				if (extraItemIds == null)
				{
					extraItemIds = new HashSet<int>();
				}
				extraItemIds.Add(itemId);
			}
		}

		private IListViewColumnAdapter sortByColumnAdapter;
		private ListViewSortDirection sortDirection;
		private INoGroupListPair lists;

		public SortByOnlyRowContainer(IListViewColumnAdapter sortByColumnAdapter, ListViewSortDirection sortDirection,
			ListViewFilterParams filterParams)
			: base(filterParams)
		{
			this.sortByColumnAdapter = sortByColumnAdapter;
			this.sortDirection = sortDirection;
			this.lists = new SortableListPair(this);
		}

		public IListViewColumnAdapter SortByColumnAdapter
		{
			get
			{
				return sortByColumnAdapter;
			}
		}

		public ListViewSortDirection SortDirection
		{
			get
			{
				return sortDirection;
			}
		}

		/// <summary>
		/// Desc only negates the comparer, so reversing the lists gives the same order a fresh sort
		/// would. Later batches read the new direction from this field.
		/// </summary>
		public void ReverseSortOrder()
		{
			if (sortDirection == ListViewSortDirection.Asc)
				sortDirection = ListViewSortDirection.Desc;
			else
				sortDirection = ListViewSortDirection.Asc;

			Lists.Reverse();
		}

		protected override IListPair Lists
		{
			get
			{
				return lists;
			}
		}

		protected override NoGroupListViewRowRange CreateRange(int startIndex, int length,
			ListViewAnchor anchor, int missingItemCount)
		{
			return new ListViewRowRange(startIndex, length, this, missingItemCount);
		}

		/// <summary>
		/// Only the sort column's data is requested, since there is no grouping.
		/// </summary>
		protected override void BuildAddItemsFetchParams(ListViewItemFetchInfoBuilder fetchInfoBuilder)
		{
			sortByColumnAdapter.AddRequiredFetchInfo(fetchInfoBuilder);
		}

		/// <summary>
		/// After the base completes the list, the compare values are released, and any later
		/// AddItems throws InvalidOperationException.
		/// </summary>
		protected override void TransformListToCompleteState()
		{
			base.TransformListToCompleteState();
			((SortableListPair)this.lists).CleanupValues();
		}
	}
}
