/*
 * Keeps the rows of an ungrouped list view as item ids in an "all" list and a "filtered" list, and
 * answers range and id queries against the filtered one. GetRangle and GetAllItemIds turn an
 * anchor into a filtered index through GetAnchorIndex. GetRangle then builds a row range, and that
 * range's ToViewport later copies rows and marks the selected ones. Ranges read the container
 * while holding a lock on the container object, which is the same lock those two methods take.
 * Subclasses supply the list pair, the range type and the rule for when an incomplete range counts
 * as stable.
 */
using System;
using Daldalio.Adaxes.Web.Common.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	//Is thread safe
	internal abstract class NoGroupListViewRowContainer : ListViewRowContainer
	{
		//Is thread safe
		protected interface INoGroupListPair : IListPair
		{
			/// <summary>
			/// Returns the id's position in the filtered list, or a negative value when the id is
			/// absent; GetAnchorIndex passes that value on to mean "not found".
			/// </summary>
			int IndexOfInFiltered(int itemId);
			ListViewRowInfo[] GetRowsFromFiltered(int index, int count);
		}

		//Not thread safe
		protected abstract class NoGroupListViewRowRange : IListViewRowRange
		{
			/// <summary>
			/// Offset and row count of the range within the filtered list, fixed when the range is
			/// created.
			/// </summary>
			private int startIndex;
			private int length;
			private NoGroupListViewRowContainer parentContainer;
			/// <summary>
			/// Rows asked for after the anchor that did not exist when the range was made.
			/// </summary>
			private int missingRowCount;

			protected NoGroupListViewRowRange(int startIndex, int length, NoGroupListViewRowContainer parentContainer, int missingRowCount)
			{
				this.startIndex = startIndex;
				this.length = length;
				this.parentContainer = parentContainer;
				this.missingRowCount = missingRowCount;
			}

			public int MissingRowCount
			{
				get
				{
					return missingRowCount;
				}
			}

			public ListViewViewport ToViewport(IListViewSelection selection)
			{
				ListViewViewport viewport;
				lock (parentContainer)
				{
					// GetRowsFromFiltered does no bounds check, so startIndex + length must still
					// fit inside the filtered list when this runs.
					var rows = ((INoGroupListPair)parentContainer.Lists).GetRowsFromFiltered(startIndex, length);
					// Rows that lie after the range; for example, Count 100, start 20 and length
					// 30 give 50.
					var missingRowsInTheEnd = parentContainer.Count - (startIndex + length);
					bool isStable;
					if (parentContainer.IsComplete)
					{
						isStable = true;
					}
					else
					{
						isStable = IsStableIfIncomplete();
					}
					viewport = new ListViewViewport(rows, startIndex, missingRowsInTheEnd,
						isStable, parentContainer.Lists.All.Count == 0
					);
				}
				// Selection marking runs outside the lock, on the viewport's own row array, and
				// group rows are never marked.
				if (!selection.IsEmpty())
				{
					for (int i = 0; i < viewport.Rows.Length; i++)
					{
						var row = viewport.Rows[i];
						if (!row.IsGroup && selection.Contains(row.Id))
							viewport.Rows[i] = new ListViewRowInfo(row.Id, true);
					}
				}
				return viewport;
			}

			protected abstract bool IsStableIfIncomplete();
		}

		//Is thread safe
		protected class ItemIdOnlyListPair : ListPair<int>, INoGroupListPair
		{
			public ItemIdOnlyListPair(NoGroupListViewRowContainer container)
				: base(container)
			{
			}

			public ItemIdOnlyListPair(ListViewRowContainer container, System.Collections.Generic.List<int> all, System.Collections.Generic.List<int> filtered)
				: base(container, all, filtered)
			{
			}

			public int IndexOfInFiltered(int itemId)
			{
				return Filtered.IndexOf(itemId);
			}

			public ListViewRowInfo[] GetRowsFromFiltered(int index, int count)
			{
				// The caller must keep index + count within Filtered.Count, because nothing here
				// checks the range.
				ListViewRowInfo[] rows = new ListViewRowInfo[count];
				for (int i = 0; i < count; i++)
				{
					rows[i] = new ListViewRowInfo(Filtered[index + i], false);
				}
				return rows;
			}

			public override void AddItems(InsertListViewRowsData insertData)
			{
				// Every id goes into All. Items and ItemValues may each be null; when present,
				// they are indexed in step with ItemIds.
				All.AddRange(insertData.ItemIds);
				var container = (NoGroupListViewRowContainer)Container;
				// When AreSame() is true, the filtered list is not filled separately. Otherwise
				// only ids that pass the container's filter are appended, in the order they
				// arrive.
				if (!AreSame())
				{
					for (int i = 0; i < insertData.ItemIds.Length; i++)
					{
						var id = insertData.ItemIds[i];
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
						if (container.DoesItemMatchFilter(item, itemValues))
							Filtered.Add(id);
					}
				}
			}

			override protected void ExtractItemIds(System.Collections.Generic.List<int> source, int offset, int count, int[] targetArray)
			{
				source.CopyTo(offset, targetArray, 0, count);
			}

			public override ListViewRowInfo? GetRowByIndex(int rowIndex)
			{
				// An out-of-range index yields null instead of throwing.
				if (rowIndex < 0)
					return null;
				if (rowIndex >= Filtered.Count)
					return null;
				return new ListViewRowInfo(Filtered[rowIndex], false);
			}
		}

		protected NoGroupListViewRowContainer(ListViewFilterParams filterParams)
			: base(filterParams)
		{
		}

		protected abstract NoGroupListViewRowRange CreateRange(int startIndex, int length, ListViewAnchor anchor, int missingItemCount);

		public override IListViewRowRange GetRangle(ListViewAnchor anchor, int countBefore, int countAfter)
		{
			lock (this)
			{
				int anchorIndex = GetAnchorIndex(anchor);
				if (anchorIndex < 0)
				{
					// While items are still loading, an anchor that does not resolve gives an
					// empty range flagged false.
					if (!IsComplete)
						return new ListViewEmptyRowRange(countBefore, countAfter, false, Lists.All.Count == 0);
					// Once the list is complete, an item-id anchor that is not found falls back to
					// the first filtered row. Any other anchor that does not resolve still gives
					// an empty range, flagged true.
					if (anchor.AnchorType == ListViewAnchorType.ItemId && Lists.Filtered.Count > 0)
						anchorIndex = 0;
					if (anchorIndex < 0)
						return new ListViewEmptyRowRange(countBefore, countAfter, true, Lists.All.Count == 0);
				}

				// Example: anchor 10, countBefore 5, countAfter 5 and Count 12 give start 5 and
				// end 11. missingItemCount is then 5 - (11 - 10) = 4, and the range holds 7 rows.
				int startIndex = Math.Max(0, anchorIndex - countBefore);
				int endIndex = Math.Min(anchorIndex + countAfter, Count - 1);
				int missingItemCount;
				switch (anchor.AnchorType)
				{
					case ListViewAnchorType.Index:
					case ListViewAnchorType.ItemId:
						missingItemCount = Math.Max(0, countAfter - (endIndex - anchorIndex));
						break;
					default:
						// A group anchor resolves to -1 and returns earlier, so only an unexpected
						// anchor type reaches this throw.
						throw new ArgumentOutOfRangeException();
				}
				return CreateRange(startIndex, endIndex - startIndex + 1, anchor, missingItemCount);
			}
		}

		public override int[] GetAllItemIds(ListViewAnchor startAnchor, ListViewAnchor endAnchor)
		{
			lock (this)
			{
				var lists = (INoGroupListPair)Lists;
				int[] itemIds;
				// Equal anchors yield one id. Otherwise the anchors may come in either order, and
				// the ids from the lower index to the higher one, inclusive, are returned. An
				// anchor that does not resolve gives an empty array.
				if (startAnchor.Equals(endAnchor))
				{
					int index = GetAnchorIndex(startAnchor);
					if (index < 0)
						return new int[0];
					itemIds = new int[1];
					lists.ExtractItemIds(lists.Filtered, index, itemIds);
				}
				else
				{
					int startIndex = GetAnchorIndex(startAnchor);
					if (startIndex < 0)
						return new int[0];
					int endIndex = GetAnchorIndex(endAnchor);
					if (endIndex < 0)
						return new int[0];
					int firstIndex = Math.Min(startIndex, endIndex);
					// For example, start 7 and end 3 give 5 ids, taken from index 3.
					itemIds = new int[Math.Max(startIndex, endIndex) - firstIndex + 1];
					lists.ExtractItemIds(lists.Filtered, firstIndex, itemIds);
				}
				return itemIds;
			}
		}

		private int GetAnchorIndex(ListViewAnchor anchor)
		{
			if (anchor.AnchorType == ListViewAnchorType.ItemId)
			{
				var itemIdAnchor = (ItemIdListViewAnchor)anchor;
				return ((INoGroupListPair)Lists).IndexOfInFiltered(itemIdAnchor.ItemId);
			}
			if (anchor.AnchorType == ListViewAnchorType.Index)
			{
				// An index past the end is clamped to the last filtered row; with an empty
				// filtered list this gives -1.
				return Math.Min(((IndexListViewAnchor)anchor).Index, Lists.Filtered.Count - 1);
			}
			if (anchor.AnchorType == ListViewAnchorType.GroupId)
			{
				// An ungrouped list has no group rows, so a group anchor never resolves.
				return -1;
			}
			throw new ArgumentOutOfRangeException("anchor");
		}
	}
}
