/*
 * Serves pages of rows from a flat, ungrouped list of item ids. It resolves an anchor (an item id
 * or an index) to a position in the filtered list and cuts a range around that position. GetRangle
 * and GetAllItemIds both resolve anchors through GetAnchorIndex while holding a lock on the
 * container. The range that GetRangle returns stores only a start and a length, and reads the
 * actual rows later in ToViewport under the same lock. Subclasses supply the list pair and
 * CreateRange. ItemIdOnlyListPair appends ids in arrival order and, when AreSame returns false,
 * adds to the filtered list only the ids that match the container's filter.
 */
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.ListView.Selection;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

/// <summary>
/// Base class for list view row containers that don't have groups.
/// </summary>
internal abstract class NoGroupListViewRowContainer : ListViewRowContainer
{
	protected NoGroupListViewRowContainer(ListViewFilterParams filterParams)
		: base(filterParams)
	{ }

	public override IListViewRowRange GetRangle(
		ListViewAnchor anchor,
		int countBefore,
		int countAfter)
	{
		// The range objects lock this same container in ToViewport, so resolving positions here
		// and reading rows there never overlap with each other.
		lock (this)
		{
			var anchorIndex = this.GetAnchorIndex(anchor);

			if (anchorIndex < 0)
			{
				// An anchor that doesn't resolve on an incomplete container gives an empty range
				// with its third argument false. The total is passed only once AllItemsAdded is
				// true, and null otherwise.
				if (!this.IsComplete)
				{
					// return empty range, container is not fully loaded
					return new ListViewEmptyRowRange(countBefore, countAfter, false, this.AllItemsAdded ? this.Lists.All.Count : null);
				}
				// An item-id anchor whose item is not in the filtered list falls back to the first
				// filtered row. An index anchor can only reach this point when the filtered list
				// is empty, because GetAnchorIndex clamps it.
				if (anchor.AnchorType == ListViewAnchorType.ItemId
					&& this.Lists.Filtered.Count > 0)
				{
					anchorIndex = 0;
				}
				if (anchorIndex < 0)
				{
					// return empty range, anchor not found
					return new ListViewEmptyRowRange(
						countBefore, countAfter, true, this.AllItemsAdded ? this.Lists.All.Count : null);
				}
			}

			// Example: anchorIndex 10, countBefore 5, countAfter 5 and Count 12 give startIndex 5
			// and lastIndex 11. That is a length of 7, and missingItemCount is max(0, 5 - (11 -
			// 10)) = 4.
			var startIndex = Math.Max(0, anchorIndex - countBefore);
			var lastIndex = Math.Min(anchorIndex + countAfter, this.Count - 1);
			int missingItemCount;
			switch (anchor.AnchorType)
			{
				// anchor is the last item on the page, return (countAfter - count_of_following_items) empty rows at the end
				case ListViewAnchorType.Index:
				case ListViewAnchorType.ItemId:
					missingItemCount = Math.Max(0, countAfter - (lastIndex - anchorIndex));
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(anchor));
			}

			return this.CreateRange(startIndex, lastIndex - startIndex + 1, anchor, missingItemCount);
		}
	}

	/// <summary>
	/// Returns the ids of the filtered rows between two anchors, both ends included, with the
	/// anchors in either order. For example, anchors that resolve to 7 and 3 give the ids at
	/// positions 3 through 7, which is five ids. If either anchor doesn't resolve, the result is an
	/// empty array.
	/// </summary>
	public override int[] GetAllItemIds(
		ListViewAnchor startAnchor,
		ListViewAnchor endAnchor)
	{
		lock (this)
		{
			var lists = (INoGroupListPair)this.Lists;

			if (startAnchor.Equals(endAnchor))
			{
				var index = this.GetAnchorIndex(startAnchor);
				if (index < 0)
				{
					return [];
				}
				var itemIds = new int[1];
				lists.ExtractItemIds(lists.Filtered, index, itemIds);
				return itemIds;
			}
			else
			{
				var firstIndex = this.GetAnchorIndex(startAnchor);
				if (firstIndex < 0)
				{
					return [];
				}
				var lastIndex = this.GetAnchorIndex(endAnchor);
				if (lastIndex < 0)
				{
					return [];
				}
				var startIndex = Math.Min(firstIndex, lastIndex);

				var itemIds = new int[Math.Max(firstIndex, lastIndex) - startIndex + 1];
				lists.ExtractItemIds(lists.Filtered, startIndex, itemIds);
				return itemIds;
			}
		}
	}

	/// <summary>
	/// Item-id anchors are found by a linear search of the filtered list. Index anchors are clamped
	/// to the last filtered index, so they give -1 only when that list is empty. Group anchors
	/// always give -1, because this container has no groups.
	/// </summary>
	private int GetAnchorIndex(ListViewAnchor anchor)
	{
		if (anchor.AnchorType == ListViewAnchorType.ItemId)
		{
			var itemIdAnchor = (ItemIdListViewAnchor)anchor;
			return ((INoGroupListPair)this.Lists).IndexOfInFiltered(itemIdAnchor.ItemId);
		}
		if (anchor.AnchorType == ListViewAnchorType.Index)
		{
			return Math.Min(((IndexListViewAnchor)anchor).Index, this.Lists.Filtered.Count - 1);
		}
		if (anchor.AnchorType == ListViewAnchorType.GroupId)
		{
			return -1;
		}
		throw new ArgumentOutOfRangeException(nameof(anchor));
	}

	protected abstract NoGroupListViewRowRange CreateRange(
		int startIndex,
		int length,
		ListViewAnchor anchor,
		int missingItemCount);

	protected abstract class NoGroupListViewRowRange(
		int startIndex,
		int length,
		NoGroupListViewRowContainer parentContainer,
		int missingRowCount)
		: IListViewRowRange
	{
		private readonly int startIndex = startIndex;
		private readonly int length = length;
		private readonly NoGroupListViewRowContainer parentContainer = parentContainer;
		private readonly int missingRowCount = missingRowCount;

		public int MissingRowCount => this.missingRowCount;

		public ListViewViewport ToViewport(IListViewSelection selection)
		{
			ListViewViewport viewport;
			lock (this.parentContainer)
			{
				var lists = (INoGroupListPair)this.parentContainer.Lists;

				var rows = lists.GetRowsFromFiltered(this.startIndex, this.length);
				// This counts the items after the end of the range. It is 0 when the range reaches
				// the last item.
				var countItemsAfter = this.parentContainer.Count - (this.startIndex + this.length);

				bool isStableIfIncomplete;
				// A complete container always reports a stable range. While items are still
				// loading, the subclass decides.
				if (this.parentContainer.IsComplete)
				{
					isStableIfIncomplete = true;
				}
				else
				{
					isStableIfIncomplete = this.IsStableIfIncomplete(countItemsAfter);
				}
				viewport = new ListViewViewport(
					rows,
					this.startIndex,
					countItemsAfter,
					isStableIfIncomplete,
					this.parentContainer.AllItemsAdded ? this.parentContainer.Lists.All.Count : null);
			}

			// Selection marking runs outside the lock and only touches this viewport's own rows.
			// Any row that is in the selection is replaced with a copy flagged true, and group
			// rows are skipped.
			if (!selection.IsEmpty())
			{
				for (int i = 0; i < viewport.Rows.Length; i++)
				{
					var rowInfo = viewport.Rows[i];
					if (!rowInfo.IsGroup && selection.Contains(rowInfo.Id))
					{
						viewport.Rows[i] = new ListViewRowInfo(
							rowInfo.Id,
							true);
					}
				}
			}

			return viewport;
		}

		protected abstract bool IsStableIfIncomplete(int countItemsAfter);
	}

	protected interface INoGroupListPair : IListPair
	{
		int IndexOfInFiltered(int itemId);
		ListViewRowInfo[] GetRowsFromFiltered(int index, int count);
	}

	protected class ItemIdOnlyListPair : ListPair<int>, INoGroupListPair
	{
		public ItemIdOnlyListPair(NoGroupListViewRowContainer container)
			: base(container)
		{ }

		// used only for deep copy
		public ItemIdOnlyListPair(
			ListViewRowContainer container,
			List<int> all,
			List<int> filtered)
			: base(container, all, filtered)
		{ }

		public int IndexOfInFiltered(int itemId) => this.Filtered.IndexOf(itemId);

		/// <summary>
		/// The caller must keep index + count within the filtered list, or the list indexer throws.
		/// </summary>
		public ListViewRowInfo[] GetRowsFromFiltered(int index, int count)
		{
			var rows = new ListViewRowInfo[count];
			for (int i = 0; i < count; i++)
			{
				rows[i] = new ListViewRowInfo(this.Filtered[index + i], false);
			}
			return rows;
		}

		/// <summary>
		/// Ids are appended to All in the given order. Items and ItemValues, when present, are read
		/// at the same position i as ItemIds, so they must be parallel to it.
		/// </summary>
		public override void AddItems(InsertListViewRowsData insertData)
		{
			this.All.AddRange(insertData.ItemIds);

			var container = (NoGroupListViewRowContainer)this.Container;
			if (!this.AreSame())
			{
				for (int i = 0; i < insertData.ItemIds.Length; i++)
				{
					var itemId = insertData.ItemIds[i];
					ListItem? listItem = null;
					if (insertData.Items != null)
					{
						listItem = insertData.Items[i];
					}
					IListItemValues? listItemValues = null;
					if (insertData.ItemValues != null)
					{
						listItemValues = insertData.ItemValues[i];
					}

					if (container.DoesItemMatchFilter(listItem, listItemValues))
					{
						this.Filtered.Add(itemId);
					}
				}
			}
		}

		protected override void ExtractItemIds(List<int> source, int offset, int count, int[] targetArray)
			=> source.CopyTo(offset, targetArray, 0, count);

		/// <summary>
		/// Returns null rather than throwing when the index is negative or past the end of the
		/// filtered list.
		/// </summary>
		public override ListViewRowInfo? GetRowByIndex(int rowIndex)
		{
			if (rowIndex < 0)
			{
				return null;
			}

			if (rowIndex >= this.Filtered.Count)
			{
				return null;
			}

			return new(this.Filtered[rowIndex], false);
		}

		/// <summary>
		/// Returns null when the filtered list is empty.
		/// </summary>
		public override int? GetFirstFilteredItemId()
		{
			if (this.Filtered.Count == 0)
			{
				return null;
			}
			return this.Filtered[0];
		}
	}
}
