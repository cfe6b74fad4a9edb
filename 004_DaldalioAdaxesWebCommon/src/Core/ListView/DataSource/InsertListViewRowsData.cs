/*
 * Holds a batch of item ids, the items and values later loaded for them, and an optional set of
 * ids marked as extra.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Web.Common.Core.ListItems;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	public class InsertListViewRowsData
	{
		private readonly int[] itemIds;
		private ListItem[] items;
		private ListItemValues[] itemValues;
		private HashSet<int> extraItemIds;

		public InsertListViewRowsData(int[] itemIds)
		{
			if (itemIds == null)
			{
				throw new ArgumentNullException("itemIds");
			}

			this.itemIds = itemIds;
		}

		public int[] ItemIds
		{
			get
			{
				return itemIds;
			}
		}

		public ListItem[] Items
		{
			get
			{
				return items;
			}

			set
			{
				items = value;
			}
		}

		public ListItemValues[] ItemValues
		{
			get
			{
				return itemValues;
			}

			set
			{
				itemValues = value;
			}
		}

		public bool IsExtraItem(int itemId)
		{
			// Until SetExtraItemIds is called, no id counts as extra.
			if (extraItemIds == null)
			{
				return false;
			}

			return extraItemIds.Contains(itemId);
		}

		public void SetExtraItemIds(IEnumerable<int> extraItemIdsArg)
		{
			// Each call replaces the previous set, and duplicate ids collapse into one entry.
			extraItemIds = new HashSet<int>(extraItemIdsArg);
		}
	}
}
