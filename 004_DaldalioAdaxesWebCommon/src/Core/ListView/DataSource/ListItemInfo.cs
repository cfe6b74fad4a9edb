/*
 * An immutable holder that keeps an item id together with its list item and its loaded values.
 */
using Daldalio.Adaxes.Web.Common.Core.ListItems;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	internal class ListItemInfo
	{
		private readonly int id;
		private readonly ListItem item;
		private readonly ListItemValues values;

		public ListItemInfo(int id, ListItem item, ListItemValues values)
		{
			this.id = id;
			this.item = item;
			this.values = values;
		}

		public int Id
		{
			get { return id; }
		}

		public ListItem Item
		{
			get { return item; }
		}

		public ListItemValues Values
		{
			get { return values; }
		}
	}
}
