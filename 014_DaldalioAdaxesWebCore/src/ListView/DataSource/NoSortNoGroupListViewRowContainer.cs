/*
 * Keeps ungrouped rows in the order the items arrived, because its list pair only appends ids and
 * no sort field is fetched. CreateRange wraps each page in a ListViewRowRange, which decides
 * whether the page counts as stable while loading is still going on.
 */
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

/// <summary>
/// The container that doesn't apply sorting and doesn't group items.
/// The order of rows in the container is the same as the fetched order of items.
/// </summary>
internal class NoSortNoGroupListViewRowContainer : NoGroupListViewRowContainer
{
	private readonly ItemIdOnlyListPair lists;

	public NoSortNoGroupListViewRowContainer(ListViewFilterParams filterParams)
		: base(filterParams)
	{
		this.lists = new ItemIdOnlyListPair(this);
	}

	protected override IListPair Lists => this.lists;

	/// <summary>
	/// No extra fields are requested, because row order comes only from arrival order.
	/// </summary>
	protected override void BuildAddItemsFetchParams(ListViewItemFetchInfoBuilder fetchInfoBuilder)
	{ }

	protected override NoGroupListViewRowRange CreateRange(
		int startIndex,
		int length,
		ListViewAnchor anchor,
		int missingItemCount)
	{
		return new ListViewRowRange(
			startIndex,
			length,
			this,
			missingItemCount,
			anchor);
	}

	private class ListViewRowRange : NoGroupListViewRowRange
	{
		private ListViewAnchor anchor;

		public ListViewRowRange(
			int startIndex,
			int length,
			NoGroupListViewRowContainer parentContainer,
			int missingRowCount,
			ListViewAnchor anchor)
			: base(startIndex, length, parentContainer, missingRowCount)
		{
			this.anchor = anchor;
		}

		/// <summary>
		/// While loading, a range counts as stable only if no rows were missing and at least one
		/// item already follows it. So a range padded with missing rows, or one that reaches the
		/// current end of the list, is reported unstable.
		/// </summary>
		protected override bool IsStableIfIncomplete(int countItemsAfter)
		{
			if (this.MissingRowCount != 0)
			{
				return false;
			}
			if (countItemsAfter == 0)
			{
				return false;
			}
			return true;
		}
	}
}
