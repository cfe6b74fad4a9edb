/*
 * Declares a lookup of column adapters by name that accepts extra custom factories.
 */
namespace Daldalio.Adaxes.Web.Common.Core.ListView.Columns
{

    public interface IListViewColumnAdapterProvider
    {
        void RegisterCustomColumnFactory(IListViewColumnAdapterFactory factory);
        IListViewColumnAdapter GetAdapter(string columnName);
    }
}
