/*
 * Collects fetch needs from several callers into one ListViewItemFetchInfo; each field name is
 * kept once, ignoring case, and the item flag can only be switched on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	public class ListViewItemFetchInfoBuilder
	{
		private HashSet<string> dataFieldNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private bool fetchItems;

		public void SetFetchItems()
		{
			fetchItems = true;
		}

		public void AddDataField(string fieldName)
		{
			Daldalio.Adaxes.Utils.ExceptionHelper.ThrowIfNullOrEmpty(fieldName, "fieldName");

			dataFieldNames.Add(fieldName);
		}

		public ListViewItemFetchInfo GetResult()
		{
			// The names are copied to an array, so later AddDataField calls leave an earlier
			// result unchanged.
			return new ListViewItemFetchInfo(fetchItems, dataFieldNames.ToArray());
		}
	}
}
