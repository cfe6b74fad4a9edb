/*
 * Abstract base for factories that build a column adapter from a column name.
 */
namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    public abstract class ListViewColumnAdapterFactory : IListViewColumnAdapterFactory
    {
        protected ListViewColumnAdapterFactory() { }

        public abstract IListViewColumnAdapter Create(string columnName);
    }
}
