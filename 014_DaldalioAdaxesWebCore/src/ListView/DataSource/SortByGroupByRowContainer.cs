/*
 * Keeps items grouped by one column and ordered within each group by the value of a second column,
 * of type T. As items arrive, SortableListPair takes each item's sort value from the sort column
 * adapter and stores it by item id. Its overrides then sort the new groupable items with
 * SortableItemComparer and merge them into the existing run of their group. When the container
 * reaches its complete state the stored values are dropped, and after that the overrides fall back
 * to the base ordering. Reversing flips the stored direction and reverses the lists in place, and
 * the direction is read and changed under a lock on the container.
 */
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

/// <summary>
/// The container that can sort and group items.
/// </summary>
internal class SortByGroupByRowContainer<T> : GroupByListViewRowContainer, IListViewRowSortableContainer
{
	private readonly IListViewColumnAdapter sortByColumnAdapter;
	private readonly IGroupByListPair lists;
	private SortDirection sortDirection;

	public SortByGroupByRowContainer(
		IListViewColumnAdapter groupByColumnAdapter,
		string groupByMode,
		IListViewColumnAdapter sortByColumnAdapter,
		SortDirection sortDirection,
		ListViewFilterParams filterParams)
		: base(groupByColumnAdapter, groupByMode, filterParams)
	{
		this.sortByColumnAdapter = sortByColumnAdapter;
		this.sortDirection = sortDirection;
		this.lists = new SortableListPair(this);
	}

	public IListViewColumnAdapter SortByColumnAdapter => this.sortByColumnAdapter;

	public SortDirection SortDirection
	{
		get
		{
			lock (this)
			{
				return this.sortDirection;
			}
		}
	}

	/// <summary>
	/// Reversing is allowed only when the sort column and the group column have the same name,
	/// compared case-insensitively.
	/// </summary>
	public bool CanReverseSortOrder =>
		StringComparer.OrdinalIgnoreCase.Equals(this.sortByColumnAdapter.ColumnName, this.GroupByColumnAdapter.ColumnName);

	/// <summary>
	/// Flipping the direction and reversing the lists in place happen under a single lock. This
	/// keeps them consistent without sorting the items again.
	/// </summary>
	public void ReverseSortOrder()
	{
		lock (this)
		{
			if (this.sortDirection == SortDirection.Asc)
			{
				this.sortDirection = SortDirection.Desc;
			}
			else
			{
				this.sortDirection = SortDirection.Asc;
			}
			this.lists.Reverse();
		}
	}

	protected override IListPair Lists => this.lists;

	/// <summary>
	/// Once the base class has completed the lists, the stored sort values are no longer needed.
	/// Dropping them makes later adds throw in AddItems.
	/// </summary>
	protected override void TransformListToCompleteState()
	{
		base.TransformListToCompleteState();
		((SortableListPair)this.lists).CleanupValues();
	}

	protected override void BuildAddItemsFetchParams(ListViewItemFetchInfoBuilder fetchInfoBuilder)
	{
		base.BuildAddItemsFetchParams(fetchInfoBuilder);
		// The sort column's value is requested along with each fetch, so that GetValueForSort has
		// data to read.
		this.sortByColumnAdapter.AddRequiredFetchInfo(fetchInfoBuilder, AddRequiredFetchInfoPurpose.GetValue);
	}

	private class SortableItemComparer(
		IListViewColumnAdapter sortByColumnAdapter,
		SortDirection sortDirection,
		Dictionary<int, T> itemCompareValues) : Comparer<GroupableItem>
	{
		private readonly IListViewColumnAdapter sortByColumnAdapter = sortByColumnAdapter;
		private readonly SortDirection sortDirection = sortDirection;
		private readonly Dictionary<int, T> itemCompareValues = itemCompareValues;

		/// <summary>
		/// Items with no stored value sort after items that have one, and ties are broken by item
		/// id so the order is total. The whole result is then negated for Desc. For example, if x
		/// has a value and y doesn't, the result is -1 ascending (x first) but 1 descending (y
		/// first).
		/// </summary>
		public override int Compare(GroupableItem x, GroupableItem y)
		{
			var xValueFound = this.itemCompareValues.TryGetValue(x.Id, out var xValue);
			var yValueFound = this.itemCompareValues.TryGetValue(y.Id, out var yValue);
			int result;
			if (!xValueFound && !yValueFound)
			{
				result = 0;
			}
			else if (!xValueFound)
			{
				result = 1;
			}
			else if (!yValueFound)
			{
				result = -1;
			}
			else
			{
				result = this.sortByColumnAdapter.CompareValues(xValue, yValue);
			}

			if (result == 0)
			{
				result = x.Id.CompareTo(y.Id);
			}

			if (this.sortDirection == SortDirection.Desc)
			{
				result = -result;
			}

			return result;
		}
	}

	private class SortableListPair : GroupByListPair
	{
		private Dictionary<int, T>? itemCompareValues;

		public SortableListPair(SortByGroupByRowContainer<T> container)
			: base(container)
		{
			this.itemCompareValues = [];
		}

		public override void AddItems(InsertListViewRowsData insertData)
		{
			if (insertData == null)
			{
				throw new ArgumentNullException(nameof(insertData));
			}
			// The stored values are cleared by CleanupValues, so adding items after the complete
			// state throws here.
			if (this.itemCompareValues == null)
			{
				throw new InvalidOperationException();
			}

			var container = (SortByGroupByRowContainer<T>)this.Container;
			// extract sort values for the added items
			for (int i = 0; i < insertData.ItemIds.Length; i++)
			{
				var itemId = insertData.ItemIds[i];
				var item = insertData.Items == null ? null : insertData.Items[i];
				var itemValues = insertData.ItemValues == null ? null : insertData.ItemValues[i];
				// Values that are null or can't be cast to T are not stored. The comparer then
				// treats those items as having no value.
				var itemCompareValue = container.SortByColumnAdapter.GetValueForSort(item, itemValues);
				if (itemCompareValue != null)
				{
					try
					{
						this.itemCompareValues[itemId] = (T)itemCompareValue;
					}
					catch (InvalidCastException)
					{ }
				}
			}

			// Values are stored first, so that the comparer used by this class's overrides can
			// already find the new items.
			base.AddItems(insertData);
		}

		public override void Reverse()
		{
			if (this.All.Count == 0)
			{
				return;
			}
			// The group of the last item in All decides whether a trailing unnamed group (one with
			// an empty display name) must stay at the end.
			var firstItemGroupId = this.All[^1].GroupId;
			var firstGroup = this.Groups[firstItemGroupId];
			if (!string.IsNullOrEmpty(firstGroup.Group.DisplayName))
			{
				base.Reverse();
				return;
			}

			// reverse the named groups and the 'others' group separately, keeping 'others' at the end
			int index = this.All.Count - 1;
			for (; index >= 0; index--)
			{
				if (this.All[index].GroupId != firstItemGroupId)
				{
					break;
				}
			}
			// If every item is in the unnamed group, a plain reverse is enough.
			if (index < 0)
			{
				base.Reverse();
				return;
			}

			this.All.Reverse(0, index + 1);
			this.All.Reverse(index + 1, this.All.Count - index - 1);
			// The filtered list is split in the same way, but only when its own last item is in
			// that unnamed group. Otherwise it is reversed whole.
			if (!this.AreSame())
			{
				if (this.Filtered.Count == 0)
				{
					return;
				}
				if (this.Filtered[^1].GroupId != firstItemGroupId)
				{
					this.Filtered.Reverse();
					return;
				}
				index = this.Filtered.Count - 1;
				for (; index >= 0; index--)
				{
					if (this.Filtered[index].GroupId != firstItemGroupId)
					{
						break;
					}
				}
				if (index < 0)
				{
					this.Filtered.Reverse();
					return;
				}
				this.Filtered.Reverse(0, index + 1);
				this.Filtered.Reverse(index + 1, this.Filtered.Count - index - 1);
			}
		}

		/// <summary>
		/// This merge is correct only if itemsToAdd all share one group and are already sorted by
		/// the same comparer, as ConvertToGroupableItems leaves them. Example: the group's run [2,
		/// 5, 9] plus [3, 7, 10] gives 3 inserted before 5, then 7 before 9. The value 10 reaches
		/// the end of the run and is added there by the fill step.
		/// </summary>
		protected override void InsertItems(List<GroupableItem> list, int startIndex, GroupableItem[] itemsToAdd)
		{
			if (itemsToAdd.Length == 0)
			{
				return;
			}

			if (this.itemCompareValues == null)
			{
				base.InsertItems(list, startIndex, itemsToAdd);
				return;
			}

			// The group is taken from the first new item only, and the run starting at startIndex
			// is taken to be that group's run.
			var groupId = itemsToAdd[0].GroupId;
			var container = (SortByGroupByRowContainer<T>)this.Container;
			var comparer = new SortableItemComparer(container.SortByColumnAdapter, container.SortDirection, this.itemCompareValues);
			int addIndex = 0;
			int listIndex = startIndex;
			for (; addIndex < itemsToAdd.Length; addIndex++)
			{
				var addItem = itemsToAdd[addIndex];
				for (; listIndex < list.Count; listIndex++)
				{
					if (list[listIndex].GroupId != groupId)
					{
						break;
					}
					if (comparer.Compare(addItem, list[listIndex]) < 0)
					{
						list.Insert(listIndex, addItem);
						listIndex++;
						break;
					}
				}
				// The loop breaks before addIndex advances, so the current item is still included
				// in the fill at the end of the run.
				if (listIndex == list.Count)
				{
					break;
				}
				if (list[listIndex].GroupId != groupId)
				{
					break;
				}
			}

			// no more items matched by groupId, put the rest to the end
			if (addIndex < itemsToAdd.Length)
			{
				var fillItems = new GroupableItem[itemsToAdd.Length - addIndex];
				Array.Copy(itemsToAdd, addIndex, fillItems, 0, fillItems.Length);
				list.InsertRange(listIndex, fillItems);
			}
		}

		/// <summary>
		/// Groups use a comparer created with true only when sorting Desc by the group column
		/// itself. In every other case the base comparer is used.
		/// </summary>
		protected override ListViewGroupComparer GetGroupComparer()
		{
			var container = (SortByGroupByRowContainer<T>)this.Container;
			if (container.SortDirection == SortDirection.Desc
				&& StringComparer.OrdinalIgnoreCase.Equals(container.SortByColumnAdapter.ColumnName, container.GroupByColumnAdapter.ColumnName))
			{
				return new ListViewGroupComparer(true);
			}

			return base.GetGroupComparer();
		}

		/// <summary>
		/// New items are sorted before they are merged. After CleanupValues they keep the base
		/// order instead.
		/// </summary>
		protected override GroupableItem[] ConvertToGroupableItems(IList<int> itemIds, int groupId)
		{
			var groupableItems = base.ConvertToGroupableItems(itemIds, groupId);
			if (this.itemCompareValues != null)
			{
				var container = (SortByGroupByRowContainer<T>)this.Container;
				var comparer = new SortableItemComparer(container.SortByColumnAdapter, container.SortDirection, this.itemCompareValues);
				Array.Sort(groupableItems, comparer);
			}
			return groupableItems;
		}

		public void CleanupValues()
		{
			this.itemCompareValues = null;
		}
	}
}
