/*
 * Keeps rows in the order they arrive, with no sorting or grouping, using the base item-id list
 * pair. A range taken while items are still loading counts as stable only when it was filled up to
 * its requested end.
 */
using Daldalio.Adaxes.Web.Common.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	//Is thread safe
	internal class NoSortNoGroupListViewRowContainer : NoGroupListViewRowContainer
	{
		//Not thread safe
		private class ListViewRowRange : NoGroupListViewRowRange
		{
			private ListViewAnchor anchor;

			public ListViewRowRange(int startIndex, int length, NoGroupListViewRowContainer parentContainer, int missingRowCount, ListViewAnchor anchor)
				: base(startIndex, length, parentContainer, missingRowCount)
			{
				this.anchor = anchor;
			}

			/// <summary>
			/// New items are only ever appended, so a range with no rows missing after its anchor
			/// cannot change, while a short range may still gain rows.
			/// </summary>
			protected override bool IsStableIfIncomplete()
			{
				return MissingRowCount == 0;
			}
		}

		ItemIdOnlyListPair lists;

		public NoSortNoGroupListViewRowContainer(ListViewFilterParams filterParams)
			: base(filterParams)
		{
			lists = new ItemIdOnlyListPair(this);
		}

		protected override IListPair Lists
		{
			get
			{
				return lists;
			}
		}

		/// <summary>
		/// There is no sort column, so no extra fetch information is needed.
		/// </summary>
		protected override void BuildAddItemsFetchParams(ListViewItemFetchInfoBuilder fetchInfoBuilder)
		{
		}

		protected override NoGroupListViewRowRange CreateRange(int startIndex, int length, ListViewAnchor anchor, int missingItemCount)
		{
			return new ListViewRowRange(startIndex, length, this, missingItemCount, anchor);
		}
	}
}
