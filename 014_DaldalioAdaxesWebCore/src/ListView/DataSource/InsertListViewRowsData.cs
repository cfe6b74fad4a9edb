/*
 * Carries the ids of rows to insert; the matching items and values are optional and set afterwards
 * through the setters, while the id array is required and cannot be null.
 */
using System;
using Daldalio.Adaxes.Web.Core.ListItems;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

public class InsertListViewRowsData
{
	private readonly int[] itemIds;
	/// <summary>
	/// Stays null until a caller assigns it, so readers must handle a missing item array.
	/// </summary>
	private ListItem[]? items;
	private IListItemValues[]? itemValues;

	public int[] ItemIds
	{
		get { return itemIds; }
	}

	public ListItem[]? Items
	{
		get { return items; }
		set { items = value; }
	}

	public IListItemValues[]? ItemValues
	{
		get { return itemValues; }
		set { itemValues = value; }
	}

	public InsertListViewRowsData(int[] itemIds)
	{
		if (itemIds == null)
		{
			throw new ArgumentNullException(nameof(itemIds));
		}

		this.itemIds = itemIds;
	}
}
