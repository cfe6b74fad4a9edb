/*
 * Pages through item IDs in chunks of a requested size; Reset starts the paging again.
 */
namespace Daldalio.Adaxes.Web.Core.ListItems
{
	public interface IListItemIterator
	{
		int[] GetNextIDs(int pageSizeArg);
		void Reset();
	}
}
