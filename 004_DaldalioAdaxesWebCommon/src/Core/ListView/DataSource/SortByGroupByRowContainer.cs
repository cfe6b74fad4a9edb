using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	//Is thread safe
	internal class SortByGroupByRowContainer<T> : GroupByListViewRowContainer, IListViewRowSortableContainer
	{
		//Not thread safe
		private class SortableItemComparer : Comparer<GroupableItem>
		{
			private IListViewColumnAdapter sortByColumnAdapter;
			private ListViewSortDirection sortDirection;
			private Dictionary<int, T> itemCompareValues;

			public SortableItemComparer(IListViewColumnAdapter sortByColumnAdapter, ListViewSortDirection sortDirection,
				Dictionary<int, T> itemCompareValues)
			{
				this.sortByColumnAdapter = sortByColumnAdapter;
				this.sortDirection = sortDirection;
				this.itemCompareValues = itemCompareValues;
			}

			/// <summary>
			/// Items that have no sort value go after those that do. Ties are broken by id so the
			/// order is total, and the whole result is negated for descending order.
			/// </summary>
			public override int Compare(GroupableItem x, GroupableItem y)
			{
				T xvalue;
				bool xvalueExists = itemCompareValues.TryGetValue(x.Id, out xvalue);
				T yvalue;
				bool yvalueExists = itemCompareValues.TryGetValue(y.Id, out yvalue);

				int cmp;
				if (!xvalueExists && !yvalueExists)
					cmp = 0;
				else if (!xvalueExists)
					cmp = 1;
				else if (!yvalueExists)
					cmp = -1;
				else
					cmp = sortByColumnAdapter.CompareValues(xvalue, yvalue);

				if (cmp == 0)
					cmp = x.Id.CompareTo(y.Id);

				if (sortDirection == ListViewSortDirection.Desc)
					cmp = -cmp;

				return cmp;
			}
		}

		//Not thread-safe
		private class SortableListPair : GroupByListPair
		{
			private Dictionary<int, T> itemCompareValues;

			public SortableListPair(SortByGroupByRowContainer<T> container)
				: base(container)
			{
				itemCompareValues = new Dictionary<int, T>();
			}

			public override void AddItems(InsertListViewRowsData insertData)
			{
				if (insertData == null)
					throw new ArgumentNullException("insertData");
				if (itemCompareValues == null)
					throw new InvalidOperationException();

				var container = (SortByGroupByRowContainer<T>)Container;
				for (int i = 0; i < insertData.ItemIds.Length; i++)
				{
					var itemId = insertData.ItemIds[i];
					// Extra items get no sort value, so the comparer puts them last.
					if (insertData.IsExtraItem(itemId))
						continue;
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
					var v = container.SortByColumnAdapter.GetValueForSort(item, itemValues);
					if (v != null)
					{
						try
						{
							// A value that cannot be cast to T is dropped, and the item is treated
							// as having no value.
							itemCompareValues[itemId] = (T)v;
						}
						catch (InvalidCastException)
						{
						}
					}
				}
				base.AddItems(insertData);
			}

			/// <summary>
			/// When the last group has an empty display name, it stays at the end and only the part
			/// before it is reversed. That part and the group are each reversed in place.
			/// </summary>
			public override void Reverse()
			{
				if (All.Count == 0)
					return;

				int lastGroupId = All[All.Count - 1].GroupId;
				var group = Groups[lastGroupId];
				if (!string.IsNullOrEmpty(group.Group.DisplayName))
				{
					base.Reverse();
					return;
				}

				int first;
				for (first = All.Count - 1; first >= 0; first--)
				{
					if (All[first].GroupId != lastGroupId)
						break;
				}
				// The loop stops at the first row from another group, so when there is no such row
				// the whole list is reversed in one call.
				if (first < 0)
				{
					base.Reverse();
					return;
				}
				All.Reverse(0, first + 1);
				All.Reverse(first + 1, All.Count - first - 1);

				if (!AreSame())
				{
					if (Filtered.Count == 0)
						return;
					if (Filtered[Filtered.Count - 1].GroupId != lastGroupId)
					{
						Filtered.Reverse();
						return;
					}
					for (first = Filtered.Count - 1; first >= 0; first--)
					{
						if (Filtered[first].GroupId != lastGroupId)
							break;
					}
					if (first < 0)
					{
						Filtered.Reverse();
						return;
					}
					Filtered.Reverse(0, first + 1);
					Filtered.Reverse(first + 1, Filtered.Count - first - 1);
				}
			}

			/// <summary>
			/// Merges items that are already sorted and all share one group into that group's run,
			/// which starts at startIndex, so both lists stay in comparer order.
			/// </summary>
			protected override void InsertItems(List<GroupableItem> list, int startIndex, GroupableItem[] itemsToAdd)
			{
				if (itemsToAdd.Length == 0)
					return;

				// Once the values have been cleared after the list completed, items are inserted
				// without comparing them.
				if (itemCompareValues == null)
				{
					base.InsertItems(list, startIndex, itemsToAdd);
					return;
				}

				var groupId = itemsToAdd[0].GroupId;

				var container = (SortByGroupByRowContainer<T>)Container;
				var comparer = new SortableItemComparer(
					container.SortByColumnAdapter,
					container.SortDirection,
					itemCompareValues
				);

				int item;
				int target = startIndex;
				for (item = 0; item < itemsToAdd.Length; item++)
				{
					var itemToAdd = itemsToAdd[item];
					for (; target < list.Count; target++)
					{
						if (list[target].GroupId != groupId)
							break;
						if (comparer.Compare(itemToAdd, list[target]) < 0)
						{
							list.Insert(target, itemToAdd);
							target++;
							break;
						}
					}
					if (target == list.Count)
						break;
					//Some items with the same groupId may remain on the list.
					//These items can not be compared with the items we are inserting.
					//We just ignore this and generalize two sublists into one, while insertting new items (without comparison).
					//This will also prevent situations when some of the bottom items with the same groupId is removed from the list on next view synchronization (all is ok then).
					//Why we don't just remove them here? Because remove operation is slow and can scan whole list for some removed ids.
					//Needless to do that when sorting isn't correct anyway.
					//If this group has with items in list (for example if page size is small) and these
					//items can not be matched with newly added ones, the resulted order will be propper only after
					//some items are added/removed that require resynchronization (see resynchronization logic).
					if (list[target].GroupId != groupId)
						break;
				}
				// Items that did not find a place are appended as one block at the stop point, in
				// their sorted order.
				if (item < itemsToAdd.Length)
				{
					var tailItems = new GroupableItem[itemsToAdd.Length - item];
					Array.Copy(itemsToAdd, item, tailItems, 0, tailItems.Length);
					list.InsertRange(target, tailItems);
				}
			}

			protected override ListViewGroupComparer GetGroupComparer()
			{
				var sgContainer = (SortByGroupByRowContainer<T>)Container;
				// In descending order the groups are ordered in reverse as well.
				if (sgContainer.SortDirection == ListViewSortDirection.Desc)
				{
					return new ListViewGroupComparer(true);
				}
				return base.GetGroupComparer();
			}

			protected override GroupableItem[] ConvertToGroupableItems(IList<int> itemIds, int groupId)
			{
				var res = base.ConvertToGroupableItems(itemIds, groupId);

				if (itemCompareValues != null)
				{
					var container = (SortByGroupByRowContainer<T>)Container;
					var comparer = new SortableItemComparer(
						container.SortByColumnAdapter,
						container.SortDirection,
						itemCompareValues
					);
					Array.Sort(res, comparer);
				}
				return res;
			}

			public void CleanupValues()
			{
				itemCompareValues = null;
			}
		}

		private readonly IListViewColumnAdapter sortByColumnAdapter;
		private ListViewSortDirection sortDirection;
		private IGroupByListPair lists;

		public SortByGroupByRowContainer(IListViewColumnAdapter groupByColumnAdapter, string groupByMode,
			IListViewColumnAdapter sortByColumnAdapter, ListViewSortDirection sortDirection, ListViewFilterParams filterParams)
			: base(groupByColumnAdapter, groupByMode, filterParams)
		{
			this.sortByColumnAdapter = sortByColumnAdapter;
			this.sortDirection = sortDirection;
			this.lists = new SortableListPair(this);
		}

		/// <summary>
		/// After the list completes the sort values are released, and later inserts do no
		/// comparing.
		/// </summary>
		protected override void TransformListToCompleteState()
		{
			base.TransformListToCompleteState();
			((SortableListPair)lists).CleanupValues();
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
				lock (this)
				{
					return sortDirection;
				}
			}
		}

		/// <summary>
		/// Flips the direction and reverses the lists under one lock, so readers never see the two
		/// out of step.
		/// </summary>
		public void ReverseSortOrder()
		{
			lock (this)
			{
				if (sortDirection == ListViewSortDirection.Asc)
					sortDirection = ListViewSortDirection.Desc;
				else
					sortDirection = ListViewSortDirection.Asc;

				lists.Reverse();
			}
		}

		protected override IListPair Lists
		{
			get
			{
				return lists;
			}
		}

		protected override void BuildAddItemsFetchParams(ListViewItemFetchInfoBuilder fetchInfoBuilder)
		{
			base.BuildAddItemsFetchParams(fetchInfoBuilder);
			sortByColumnAdapter.AddRequiredFetchInfo(fetchInfoBuilder);
		}
	}
}
