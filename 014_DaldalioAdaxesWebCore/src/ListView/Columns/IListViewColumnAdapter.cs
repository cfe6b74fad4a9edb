/*
 * Per-column behaviour for the list view. A named, typed column adds the data it needs to a
 * fetch-info builder for a given purpose, then turns a list item and its values into client
 * values, all data field values, filter matches and sort keys; grouping goes through a group
 * provider created for a mode string.
 */
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Dto;

namespace Daldalio.Adaxes.Web.Core.ListView.Columns
{
	public interface IListViewColumnAdapter
	{
		string ColumnName { get; }
		ListViewColumnType ColumnType { get; }
		void AddRequiredFetchInfo(ListViewItemFetchInfoBuilder fetchInfoBuilder, AddRequiredFetchInfoPurpose purpose);
		ListViewColumnValuesDto GetClientValues(ListItem item, IListItemValues itemValues);
		object[] GetAllClientDataFieldValues(ListItem item, IListItemValues itemValues);
		IListViewColumnGroupProvider CreateGroupProvider(string mode);
		bool DoValuesMatchFilter(ListItem item, IListItemValues itemValues, string filterTerm);
		object GetValueForSort(ListItem item, IListItemValues itemValues);
		int CompareValues<T>(T x, T y);
	}
}
