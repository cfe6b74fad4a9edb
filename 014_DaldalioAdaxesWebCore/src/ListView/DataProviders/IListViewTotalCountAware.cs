/*
 * Separate contract that exposes a total item count, apart from IListViewDataProvider.Count.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.DataProviders
{
	public interface IListViewTotalCountAware
	{
		int GetTotalCount();
	}
}
