/*
 * Holds the ordered rows of a list view. Rows are added from insert data that is fetched as
 * GetAddItemsFetchParams describes; they are read as a range around an anchor or by index,
 * filtered through a returned applier, removed by ID, and saved to or loaded from list view state.
 */
using System.Collections.Generic;

using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.ListView.State;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	public interface IListViewRowContainer
	{
		int Count { get; }
		bool IsComplete { get; }
		void AddItems(InsertListViewRowsData insertData);
		ListViewItemFetchInfo GetAddItemsFetchParams();
		IListViewRowRange GetRangle(ListViewAnchor anchor, int countBefore, int countAfter);
		/// <summary>
		/// The nullable result lets a caller ask for an index that has no row.
		/// </summary>
		ListViewRowInfo? GetRowByIndex(int rowIndex);
		int? GetFirstFilteredItemId();
		int[] GetAllItemIds();
		/// <summary>
		/// This overload limits the IDs to the span between two anchors.
		/// </summary>
		int[] GetAllItemIds(ListViewAnchor startAnchor, ListViewAnchor endAnchor);
		void NotifyAllItemsAdded();
		void RemoveRows(HashSet<int> itemIds);
		IListViewRowContainerFilterApplier SetFilter(ListViewFilterParams newFilterParams);
		void LoadFromState(IListViewState state);
		void SaveToState(IListViewState state);
	}
}
