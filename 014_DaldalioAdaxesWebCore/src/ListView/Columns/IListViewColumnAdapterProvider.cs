/*
 * Hands out adapters by column name, accepts custom adapter factories, and lists the adapters
 * created so far.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
	public interface IListViewColumnAdapterProvider
	{
		void RegisterCustomColumnFactory(IListViewColumnAdapterFactory factory);
		IListViewColumnAdapter GetAdapter(string columnName);
		IListViewColumnAdapter[] GetCreatedAdapters();
	}
}
