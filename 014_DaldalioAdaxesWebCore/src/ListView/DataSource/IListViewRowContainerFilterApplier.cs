/*
 * Applies a filter page by page: it exposes fetch info, hands out item IDs per page, and filters
 * fetched items with their values.
 */
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	public interface IListViewRowContainerFilterApplier
	{
		ListViewItemFetchInfo FetchInfo { get; }
		int[] GetItemIds(int pageSize);
		void FilterItems(ListItem[] items, IListItemValues[] itemValues);
	}
}
