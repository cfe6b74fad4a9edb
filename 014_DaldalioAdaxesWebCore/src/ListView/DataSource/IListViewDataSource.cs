/*
 * Contract for a list view session held on the server. Setters for sort, group and filter change
 * how rows are arranged; async reads return a viewport around an anchor, items, and data field
 * values; the other members cover refresh, group collapse, selection, summaries and export. It is
 * disposable, and every async member takes a CancellationToken except SelectItems and
 * CopySelectionFromAsync.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Daldalio.Adaxes.Models.Common;

using Daldalio.Adaxes.Web.Core.Common.Dto;
using Daldalio.Adaxes.Web.Core.Export.Dto;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.Dto;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.ListView.Selection;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	public interface IListViewDataSource : IDisposable
	{
		void SetSortBy(SortByDto newValue);

		void SetGroupBy(string newValue);

		void SetFilter(ListViewFilterParams newValue);

		Task<ListViewViewport> GetViewportAsync(ListViewAnchor anchor, int countBefore, int countAfter, CancellationToken cancellationToken);

		Task<bool> WaitForLoadAllItems(CancellationToken cancellationToken);

		Task<ListItem[]> GetItemsAsync(int[] itemIds, CancellationToken cancellationToken);

		Task<ListViewColumnValuesDto[][]> GetDataFieldValuesAsync(int[] itemIds, string[] columns, CancellationToken cancellationToken);

		Task<object[]> GetDataFieldAllValuesAsync(int itemId, string dataFieldName, CancellationToken cancellationToken);

		/// <summary>
		/// Refresh is synchronous and has the same three parameters and ListItemsChanges result as
		/// IListViewDataProvider.GetChanges.
		/// </summary>
		ListItemsChanges Refresh(bool checkModified, bool checkDeleted, int[] itemIds);

		string[] GetGroups(int[] groupIds);

		void ToggleGroup(int groupId, bool isCollapsed);

		void ToggleAllGroups(bool isCollapsed);

		ListViewSelectionStatus GetSelectionStatus();

		int[] GetSelectedItemIds();

		Task SelectItems(ListViewSelectItemCriteria criteria, bool unselectOther);

		/// <summary>
		/// Takes another IListViewDataSource as the source of the copied selection.
		/// </summary>
		Task CopySelectionFromAsync(IListViewDataSource copyFrom);

		void UnselectItems(ListViewAnchor[] items);

		Task<ListViewSummaryDto> GetSummary(CancellationToken cancellationToken);

		/// <summary>
		/// Export here takes no item IDs, unlike IListViewDataProvider.CreateExportOperationParams,
		/// which takes explicit IDs.
		/// </summary>
		ListViewExportOperationParams GetExportSelectionParams(string title, ColumnsDto columns, DocumentDto document);

		void Ping();
	}
}
