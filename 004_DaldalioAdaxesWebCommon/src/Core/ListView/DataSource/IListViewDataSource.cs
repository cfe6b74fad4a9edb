/*
 * Declares the data source behind a list view, and its factory. Sort, group and filter settings
 * are changed by separate calls. Rows are then read as a viewport around a ListViewAnchor, and
 * items and field values are fetched by item ID. Groups can be collapsed one at a time or all
 * together, the source keeps the item selection, and export runs through the Export operations.
 * Because it is IDisposable, its owner must dispose it.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Common.Core.ListView.Controllers;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Core.ListView.Export;
using Daldalio.Adaxes.Web.Common.Core.ListItems;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
    public interface IListViewDataSource : System.IDisposable
    {
        IListViewExportOps Export { get; }

        void SetSortBy(ListViewSortParams newValue);
        void SetGroupBy(ListViewGroupParams newValue);
        void SetFilter(ListViewFilterParams newValue);

        /// <summary>
        /// countBefore and countAfter are row counts taken on each side of the anchor; the call can
        /// be cancelled and yields one ListViewViewport.
        /// </summary>
        Task<ListViewViewport> GetViewportAsync(
            ListViewAnchor anchor, int countBefore, int countAfter,
            CancellationToken cancellationToken);

        Task<bool> WaitForLoadAllItems(CancellationToken cancellationToken);

        Task<ListItem[]> GetItemsAsync(
            int[] itemIds, CancellationToken cancellationToken);

        Task<ListViewFieldValue[][]> GetDataFieldValuesAsync(
            int[] itemIds, string[] columns, 
            CancellationToken cancellationToken);

        void ResetItemsData(int[] itemIds);

        void RemoveItems(int[] itemIds);

        string[] GetGroups(int[] groupIds);

        void ToggleGroup(int groupId, bool isCollapsed);

        void ToggleAllGroups(bool isCollapsed);

        void UpdateDataProvider(IDictionary<string, object> updateParams);

        ListViewSelectionStatus GetSelectionStatus();

        int[] GetSelectedItemIds();

        void CreateItemSelection(ListViewSelectItemCriterion criterion);

        void ToggleItemSelection(ListViewAnchor rowAnchor);

        void ClearItemSelection();

        void Ping();
    }

    public interface IListViewDataSourceFactory
    {
        Task<IListViewDataSource> Create(CreateListViewDataSourceModel createDataSourceModel);
    }
}
