/*
 * Declares a factory that builds a column adapter from a column name.
 */
namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{
    public interface IListViewColumnAdapterFactory
    {
        IListViewColumnAdapter Create(string columnName);
    }
}
