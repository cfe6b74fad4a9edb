/*
 * Abstract base for group providers. Subclasses implement GetGroup to place a list item in a
 * group, and ToListViewGroup copies the display name, weight and value hash of a ColumnValueGroup
 * into a new ListViewGroup.
 */
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Utils.ColumnValues;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
    internal abstract class ListViewColumnGroupProvider : IListViewColumnGroupProvider
    {
        #region IListViewColumnGroupProvider Members

        public abstract ListViewGroup GetGroup(ListItem item, IListItemValues itemValues);

        #endregion IListViewColumnGroupProvider Members

        protected static ListViewGroup ToListViewGroup(ColumnValueGroup source)
        {
            return new ListViewGroup(source.DisplayName, source.Weight, source.ValueHash);
        }
    }
}
