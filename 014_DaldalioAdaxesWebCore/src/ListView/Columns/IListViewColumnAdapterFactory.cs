/*
 * Creates a column adapter for a column name.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
	public interface IListViewColumnAdapterFactory
	{
		IListViewColumnAdapter Create(string columnName);
	}
}
