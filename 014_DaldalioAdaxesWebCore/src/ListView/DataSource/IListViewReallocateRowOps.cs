/*
 * Internal contract for reallocating rows: a waiting queue of item IDs, the fetch info needed to
 * load them, and insertion of the loaded row data.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	internal interface IListViewReallocateRowOps
	{
		void AddToWaitingQueue(int[] itemIds);
		int[] GetWaitingItems();
		ListViewItemFetchInfo GetReallocateItemsFetchParams();
		void ReallocateItems(InsertListViewRowsData insertData);
	}
}
