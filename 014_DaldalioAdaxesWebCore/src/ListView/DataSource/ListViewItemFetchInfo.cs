/*
 * Holds what must be fetched for a batch of rows: whether full list items are needed and which
 * data field values to read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	public class ListViewItemFetchInfo
	{
		private bool fetchItems;
		private ReadOnlyCollection<string> dataFieldNames;

		public ListViewItemFetchInfo(bool fetchItems, IList<string> dataFieldNames)
		{
			this.fetchItems = fetchItems;
			// A null list gives an empty collection, so DataFieldNames is never null.
			this.dataFieldNames = new ReadOnlyCollection<string>(dataFieldNames ?? new string[0]);
		}

		public bool FetchItems
		{
			get { return fetchItems; }
		}

		public ReadOnlyCollection<string> DataFieldNames
		{
			get { return dataFieldNames; }
		}
	}
}
