/*
 * Maps a list item and its values to the ListViewGroup it belongs to.
 */
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
	public interface IListViewColumnGroupProvider
	{
		ListViewGroup GetGroup(ListItem item, IListItemValues itemValues);
	}
}
