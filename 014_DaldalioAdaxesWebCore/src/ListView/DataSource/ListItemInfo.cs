/*
 * Immutable record tying an item id to its ListItem and IListItemValues, stored exactly as passed
 * with no null checks.
 */
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

internal class ListItemInfo
{
	private readonly int id;
	private readonly ListItem item;
	private readonly IListItemValues values;

	public int Id
	{
		get { return id; }
	}

	public ListItem Item
	{
		get { return item; }
	}

	public IListItemValues Values
	{
		get { return values; }
	}

	public ListItemInfo(int id, ListItem item, IListItemValues values)
	{
		this.id = id;
		this.item = item;
		this.values = values;
	}
}
