/*
 * Keeps list view rows in two lists, all rows and the rows passing the current filter, which are
 * one shared list when no filter is set. Rows arrive through AddItems until NotifyAllItemsAdded.
 * SetFilter starts a filter pass: its applier hands out pages of pending item IDs, the caller
 * fetches their data and passes it to FilterItems, which moves matching rows into the filtered
 * list. The container's list operations and the applier lock the container itself, so lists,
 * filter parameters and the active applier change together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.State;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	internal abstract class ListViewRowContainer
		: IListViewRowContainer
	{
		private bool allItemsAdded;
		private ListViewFilterParams filterParams;
		/// <summary>
		/// Set while a filter pass still has rows to check; FilterItems clears it when its position
		/// reaches the end, which is what lets IsComplete turn true.
		/// </summary>
		private ListViewRowContainerFilterApplier activeFilterApplier;

		public abstract IListViewRowRange GetRangle(ListViewAnchor anchor, int countBefore, int countAfter);
		public abstract int[] GetAllItemIds(ListViewAnchor startAnchor, ListViewAnchor endAnchor);

		protected abstract IListPair Lists
		{
			get;
		}

		protected abstract void BuildAddItemsFetchParams(ListViewItemFetchInfoBuilder fetchInfoBuilder);

		protected ListViewRowContainer(ListViewFilterParams filterParams)
		{
			this.filterParams = filterParams;
		}

		#region IListViewRowContainer Members

		/// <summary>
		/// Counts the filtered list, which is the full list itself when no filter is active.
		/// </summary>
		public int Count
		{
			get
			{
				lock (this)
				{
					return Lists.Filtered.Count;
				}
			}
		}

		public virtual bool IsComplete
		{
			get
			{
				lock (this)
				{
					return allItemsAdded && activeFilterApplier == null;
				}
			}
		}

		public void AddItems(InsertListViewRowsData insertData)
		{
			if (insertData == null)
			{
				throw new ArgumentNullException("insertData");
			}

			lock (this)
			{
				if (allItemsAdded)
				{
					throw new InvalidOperationException();
				}

				Lists.AddItems(insertData);
			}
		}

		public ListViewItemFetchInfo GetAddItemsFetchParams()
		{
			lock (this)
			{
				ListViewItemFetchInfoBuilder infoBuilder = new ListViewItemFetchInfoBuilder();
				// New rows need the same data the filter tests, so full items are requested when
				// there are item filters and each column adapter adds its fields; the subclass
				// then adds its own needs.
				if (filterParams != null)
				{
					if (filterParams.ItemFilters.Length > 0)
					{
						infoBuilder.SetFetchItems();
					}
					foreach (var columnFilter in filterParams.ColumnFilters)
					{
						columnFilter.ColumnAdapter.AddRequiredFetchInfo(infoBuilder, AddRequiredFetchInfoPurpose.PrefetchFilter);
					}
				}
				BuildAddItemsFetchParams(infoBuilder);

				return infoBuilder.GetResult();
			}
		}

		public ListViewRowInfo? GetRowByIndex(int rowIndex)
		{
			lock (this)
			{
				return Lists.GetRowByIndex(rowIndex);
			}
		}

		public int[] GetAllItemIds()
		{
			lock (this)
			{
				return Lists.GetAllFilteredItemIds();
			}
		}

		public int? GetFirstFilteredItemId()
		{
			lock (this)
			{
				return Lists.GetFirstFilteredItemId();
			}
		}

		public void NotifyAllItemsAdded()
		{
			lock (this)
			{
				allItemsAdded = true;
				TransformListToCompleteState();
			}
		}

		public void RemoveRows(HashSet<int> itemIds)
		{
			lock (this)
			{
				Lists.RemoveItems(Lists.All, itemIds, 0);
				// When no filter is active both properties are the same list, so a second pass is
				// skipped.
				if (Lists.All != Lists.Filtered)
				{
					Lists.RemoveItems(Lists.Filtered, itemIds, 0);
				}
				if (activeFilterApplier != null)
				{
					// Only the part of the pending list at or after the applier's position is
					// pruned, so the positions already consumed stay unchanged.
					Lists.RemoveItems(activeFilterApplier.ItemsToBeFiltered, itemIds, activeFilterApplier.Position);
				}
			}
		}

		public IListViewRowContainerFilterApplier SetFilter(ListViewFilterParams newFilterParams)
		{
			lock (this)
			{
				ListViewFilterParams oldFilterParams = this.filterParams;
				filterParams = newFilterParams;
				OnFilterParamsSet(newFilterParams);

				if (filterParams == null || filterParams.IsEmpty())
				{
					activeFilterApplier = null;
					// No filter: the filtered list becomes the full list again and no pass is
					// needed, so callers get null.
					Lists.ResetFiltered();
					return null;
				}

				IList notFilteredList = Lists.All;
				// When the old parameters report IsMoreSpecificFilter for the new ones, only rows
				// that passed the old filter, plus rows the old pass had not reached yet, are
				// checked again instead of all rows.
				if (oldFilterParams != null && oldFilterParams.IsMoreSpecificFilter(filterParams))
				{
					if (activeFilterApplier == null)
					{
						notFilteredList = Lists.Filtered;
					}
					else
					{
						// Example: 30 matched rows and an old applier at position 70 of 100 give a
						// 60-item list, the 30 matches followed by the 30 unchecked rows.
						notFilteredList = Lists.JoinLists(Lists.Filtered, 0, activeFilterApplier.ItemsToBeFiltered, activeFilterApplier.Position);
					}
				}
				// The source list was captured above, so replacing the filtered list here does not
				// lose the rows about to be rechecked; the new filtered list starts empty and
				// fills as the pass runs.
				Lists.CreateNewFiltered();

				if (notFilteredList.Count == 0)
				{
					activeFilterApplier = null;
				}
				else
				{
					activeFilterApplier = new ListViewRowContainerFilterApplier(this, notFilteredList);
				}
				return activeFilterApplier;
			}
		}

		public virtual void LoadFromState(IListViewState state)
		{ }

		public virtual void SaveToState(IListViewState state)
		{ }

		#endregion

		/// <summary>
		/// Whether the provider has reported that no more rows will be added.
		/// </summary>
		protected bool AllItemsAdded
		{
			get
			{
				lock (this)
				{
					return allItemsAdded;
				}
			}
		}

		protected bool IsBeingFiltered
		{
			get
			{
				lock (this)
				{
					return activeFilterApplier != null;
				}
			}
		}

		protected virtual void TransformListToCompleteState()
		{
		}

		/// <summary>
		/// Called under the lock each time SetFilter stores new filter parameters.
		/// </summary>
		protected virtual void OnFilterParamsSet(ListViewFilterParams newFilterParams)
		{
		}

		/// <summary>
		/// Decides whether one fetched row passes the current filter; item is null when only values
		/// were fetched, and itemValues when only items were.
		/// </summary>
		internal bool DoesItemMatchFilter(ListItem item, IListItemValues itemValues)
		{
			if (filterParams == null)
			{
				return true;
			}

			if (filterParams.ItemFilters.Length > 0)
			{
				if (item == null)
				{
					return false;
				}
				foreach (var itemFilter in filterParams.ItemFilters)
				{
					if (!itemFilter.DoesItemMeet(item))
					{
						return false;
					}
				}
			}

			if (filterParams.ColumnFilters.Length != 0)
			{
				// The result is the outcome of the last adapter tested: with Or the loop stops on
				// the first match, with And on the first mismatch. Example: Or over no, yes, no
				// stops at the second and passes; And over yes, no, yes stops at the second and
				// fails. Filters without an adapter are skipped.
				bool matchesAnyColumnFilter = false;
				// Filter by column values.
				for (int i = 0; i < filterParams.ColumnFilters.Length; ++i)
				{
					var filter = filterParams.ColumnFilters[i];
					if (filter.ColumnAdapter != null)
					{
						if (matchesAnyColumnFilter = filter.ColumnAdapter.DoValuesMatchFilter(item, itemValues, filter.Value))
						{
							if (filterParams.ColumnFiltersOperator == ListViewColumnFilterOperator.Or)
								break;
						}
						else
						{
							if (filterParams.ColumnFiltersOperator == ListViewColumnFilterOperator.And)
								break;
						}
					}
				}
				if (!matchesAnyColumnFilter)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Base for the concrete list pair: subclasses choose the row type and say how to read item
		/// IDs and rows; this class supplies removal, joining and filtered-list handling over
		/// List&lt;T&gt;.
		/// </summary>
		protected abstract  class ListPair<T> : IListPair
		{
			private List<T> all, filtered;
			private ListViewRowContainer container;

			protected ListPair(ListViewRowContainer container)
			{
				this.all = new List<T>();
				// The filtered list gets its own instance only when a non-empty filter is set;
				// otherwise it is the full list, which AreSame, RemoveRows and Reverse depend on.
				if (container.filterParams != null && !container.filterParams.IsEmpty())
				{
					filtered = new List<T>();
				}
				else
				{
					filtered = all;
				}
				this.container = container;
			}

			protected ListPair(ListViewRowContainer container, List<T> all, List<T> filtered)
			{
				this.container = container;
				this.all = all;
				this.filtered = filtered;
			}

			public abstract void AddItems(InsertListViewRowsData insertData);
			public abstract ListViewRowInfo? GetRowByIndex(int rowIndex);
			public abstract int? GetFirstFilteredItemId();

			IList IListPair.All
			{
				get { return All; }
			}

			IList IListPair.Filtered
			{
				get { return Filtered; }
			}

			/// <summary>
			/// Removes rows whose IDs are in the set from positions at or after offset, working
			/// from the end in batches of at most 500 so one ID buffer is reused.
			/// </summary>
			public void RemoveItems(IList source, HashSet<int> itemsIds, int offset)
			{
				const int maxBatchSize = 500;

				List<T> list = (List<T>)source;
				int bachSize = Math.Min(maxBatchSize, list.Count - offset);
				int[] itemIds = new int[bachSize];
				int i = list.Count;
				while (i > offset)
				{
					// Example: 1200 rows from offset 0 give batches 700-1199, 200-699 and 0-199;
					// the last one is cut at offset.
					int firstBatchIndex = Math.Max(offset, i - bachSize);
					int currentBatchSize = i - firstBatchIndex;

					ExtractItemIds(list, firstBatchIndex, currentBatchSize, itemIds);

					// Removing from the highest index down keeps the lower indexes of this batch,
					// and every batch below it, valid.
					for (int j = currentBatchSize - 1; j >= 0; --j)
					{
						if (itemsIds.Contains(itemIds[j]))
						{
							list.RemoveAt(firstBatchIndex + j);
						}
					}
					i -= bachSize;
				}
			}

			protected abstract void ExtractItemIds(List<T> source, int offset, int count, int[] targetArray);

			public void ExtractItemIds(IList source, int offset, int[] targetArray)
			{
				ExtractItemIds((List<T>)source, offset, targetArray.Length, targetArray);
			}

			public void AddToFiltered(IList source, IList<int> indexes)
			{
				List<T> source_ = (List<T>)source;
				foreach (int index in indexes)
				{
					filtered.Add(source_[index]);
				}
			}

			/// <summary>
			/// Builds a new list from the tail of first starting at firstOffset followed by the
			/// tail of second starting at secondOffset; neither input changes.
			/// </summary>
			public IList JoinLists(IList first, int firstOffset, IList second, int secondOffset)
			{
				List<T> first_ = (List<T>)first;
				List<T> second_ = (List<T>)second;

				List<T> retVal = new List<T>(first_.Count - firstOffset +  (second_.Count - secondOffset));
				for (int i = firstOffset; i < first_.Count; ++i)
				{
					retVal.Add(first_[i]);
				}

				for (int i = secondOffset; i < second_.Count; ++i)
				{
					retVal.Add(second_[i]);
				}

				return retVal;
			}

			public void ResetFiltered()
			{
				filtered = all;
			}

			public void CreateNewFiltered()
			{
				filtered = new List<T>();
			}

			public virtual void Reverse()
			{
				all.Reverse();
				if (!AreSame())
				{
					filtered.Reverse();
				}
			}

			public int[] GetAllFilteredItemIds()
			{
				int[] result = new int[Filtered.Count];
				ExtractItemIds(Filtered, 0, result.Length, result);
				return result;
			}

			protected List<T> All
			{
				get { return all; }
			}

			protected List<T> Filtered
			{
				get { return filtered; }
			}

			protected ListViewRowContainer Container
			{
				get { return container; }
			}

			public bool AreSame()
			{
				return all == filtered;
			}
		}

		protected interface IListPair
		{
			IList All
			{
				get;
			}

			IList Filtered
			{
				get;
			}

			void AddItems(InsertListViewRowsData insertData);
			void RemoveItems(IList source, HashSet<int> itemsIds, int offset);
			void ExtractItemIds(IList source, int offset, int[] targetArray);

			void AddToFiltered(IList source, IList<int> indexes);

			IList JoinLists(IList first, int firstOffset, IList second, int secondOffset);

			void CreateNewFiltered();
			void ResetFiltered();
			void Reverse();

			ListViewRowInfo? GetRowByIndex(int rowIndex);
			int? GetFirstFilteredItemId();
			int[] GetAllFilteredItemIds();
		}

		/// <summary>
		/// Runs one filter pass over a fixed list of pending rows; position is the index of the
		/// next row to check and only moves in FilterItems.
		/// </summary>
		private class ListViewRowContainerFilterApplier
			: IListViewRowContainerFilterApplier
		{
			private ListViewRowContainer container;
			private ListViewItemFetchInfo fetchInfo;
			private int position;
			private IList itemsToBeFiltered;

			public ListViewRowContainerFilterApplier(
				ListViewRowContainer container, IList itemsToBeFiltered)
			{
				this.container = container;
				ListViewItemFetchInfoBuilder infoBuilder =
					new ListViewItemFetchInfoBuilder();                    
				if (container.filterParams.ItemFilters.Length > 0)
				{
					infoBuilder.SetFetchItems();
				}
				foreach (var columnFilter in container.filterParams.ColumnFilters)
				{
					columnFilter.ColumnAdapter.AddRequiredFetchInfo(infoBuilder, AddRequiredFetchInfoPurpose.PrefetchFilter);
				}
				fetchInfo = infoBuilder.GetResult();

				this.itemsToBeFiltered = itemsToBeFiltered;
			}

			#region IListViewRowContainerFilterApplier Members

			public ListViewItemFetchInfo FetchInfo
			{
				get { return fetchInfo; }
			}

			public int[] GetItemIds(int pageSize)
			{
				lock(container)
				{
					// Hands out the next page without advancing position, so the caller must pass
					// back data for exactly these IDs, in order. Example: 120 pending rows,
					// position 100 and page size 50 give 20 IDs; at the end it returns null.
					int count = Math.Min(pageSize, itemsToBeFiltered.Count - position);
					if (count == 0)
					{
						return null;
					}
					int[] result = new int[count];
					container.Lists.ExtractItemIds(itemsToBeFiltered, position, result);
					return result;
				}
			}

			public void FilterItems(Core.ListItems.ListItem[] items, Core.ListItems.IListItemValues[] itemValues)
			{
				lock (container)
				{
					int count;
					if (items != null)
					{
						count = items.Length;
					}
					else if (itemValues != null)
					{
						count = itemValues.Length;
					}
					else
					{
						// With no data at all the position does not move, so the same page comes
						// back next time.
						return;
					}

					List<int> addList = new List<int>();
					for (int i = 0; i < count; ++i)
					{
						Core.ListItems.ListItem item = null;
						if (items != null)
						{
							item = items[i];
						}
						Core.ListItems.IListItemValues itemVal = null;
						if (itemValues != null)
						{
							itemVal = itemValues[i];
						}
						if (container.DoesItemMatchFilter(item, itemVal))
						{
							addList.Add(position);
						}
						position++;
					}
					// Past the last pending row the pass ends, which marks the container as no
					// longer being filtered.
					if (position >= itemsToBeFiltered.Count)
					{
						container.activeFilterApplier = null;
					}
					container.Lists.AddToFiltered(itemsToBeFiltered, addList);
				}
			}

			public int Position
			{
				get { return position; }
			}

			public IList ItemsToBeFiltered
			{
				get { return itemsToBeFiltered; }
			}

			#endregion
		}
	}
}
