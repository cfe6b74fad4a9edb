using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Adsi.Extensions;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.DataSource.Impl;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.ListView.State;


namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
    /// <summary>
    /// Rows of a list view in display order; containers wrap each other to add sorting, grouping
    /// and filtering.
    /// </summary>
    public interface IListViewRowContainer
    {
        int Count { get; }
        /// <summary>
        /// False while items are still being added; NotifyAllItemsAdded sets it.
        /// </summary>
        bool IsComplete { get; }

        void AddItems(InsertListViewRowsData insertData);
        /// <summary>
        /// What must be fetched for each item before AddItems can insert it.
        /// </summary>
        ListViewItemFetchInfo GetAddItemsFetchParams();

        /// <summary>
        /// The range reports through MissingRowCount how many asked-for rows are not loaded yet.
        /// </summary>
        IListViewRowRange GetRangle(ListViewAnchor anchor, int countBefore, int countAfter);
        /// <summary>
        /// Null when no row has that index.
        /// </summary>
        ListViewRowInfo? GetRowByIndex(int rowIndex);

        int[] GetAllItemIds();
        int[] GetAllItemIds(ListViewAnchor startAnchor, ListViewAnchor endAnchor);

        void NotifyAllItemsAdded();

        /// <summary>
        /// Takes a HashSet so each row can be checked against the removed ids quickly.
        /// </summary>
        void RemoveRows(HashSet<int> itemIds);

        /// <summary>
        /// Set new filter. The container itself won't do the filtering. The new container instance will be created.
        /// Returns applier that is used later for the actual filtering.
        /// Since the loaded items in the wrapped container should be remembered, applier needs to be created and used even if there is no filter so the loaded items in the wrapped container will be transported to the filtered one.
        /// </summary>        
        IListViewRowContainerFilterApplier SetFilter(ListViewFilterParams newFilterParams);

        void LoadFromState(IListViewState state);
        void SaveToState(IListViewState state);
    }

    /// <summary>
    /// Group ids here are the ones used by ToggleGroup and GetGroups on the data source.
    /// </summary>
    interface IListViewRowGroupableContainer : IListViewRowContainer
    {
        IListViewColumnAdapter GroupByColumnAdapter { get; }

        void ToggleGroup(int groupId, bool isCollapsed);
        void ToggleAllGroups(bool isCollapsed);
        string[] GetGroups(int[] groupIds);
        int[] GetGroupItemIds(int groupId);
    }

    interface IListViewRowSortableContainer : IListViewRowContainer
    {
        IListViewColumnAdapter SortByColumnAdapter { get; }
        ListViewSortDirection SortDirection { get; }

        /// <summary>
        /// Reverses the order of the current sort without sorting again.
        /// </summary>
        void ReverseSortOrder();
    }

    /// <summary>
    /// Builds the container hierarchy and keeps it filled as items arrive.
    /// </summary>
    interface IListViewRowContainerBuilder
    {
        IListViewRowContainer GetContainer();

        /// <summary>
        /// Waits until missignRowCount more rows exist beyond prevRowCount, or until the timeout or
        /// cancellation.
        /// </summary>
        Task WaitForNewRows(int prevRowCount, int missignRowCount, int timeout, CancellationToken cancellationToken);
        
        // Leaves container hierarchy in a consistent state and then applies filter with one of containers.
        // If consistency is not gauranteed than DeferredListViewDataFetchingController will fail.
        void ApplyFilter(IListViewRowContainerFilterApplier filterApplier);


        /// <summary>
        /// Activate and Deactivate switch whether the builder keeps taking in new items.
        /// </summary>
        void Activate();
        void Deactivate();
        void RemoveItems(int[] itemIds);
        /// <summary>
        /// Rows whose values changed are moved to their new place in sort and grouping.
        /// </summary>
        void ReallocateItems(int[] itemIds);
    }

    /// <summary>
    /// Items wait in a queue, their data is fetched with GetReallocateItemsFetchParams, and
    /// ReallocateItems puts them back in place.
    /// </summary>
    interface IListViewReallocateRowOps
    {
        void AddToWaitingQueue(int[] itemIds);
        int[] GetWaitingItems();
        ListViewItemFetchInfo GetReallocateItemsFetchParams();
        void ReallocateItems(InsertListViewRowsData insertData);
    }

    public interface IListViewRowRange
    {
        int MissingRowCount { get; }
        /// <summary>
        /// The selection is passed in so each row in the viewport can show whether it is selected.
        /// </summary>
        ListViewViewport ToViewport(IListViewSelection selection);
    }

    public interface IListViewRowContainerFilterApplier
    {
        // Begins filtering process
        // One way or another all items from this applier has to be applied to all containers in the hierarcy
        void FilterItems(ListItem[] items, ListItemValues[] itemValues);

        // Some containers may require to fetch anything else to being able to filter items.
        ListViewItemFetchInfo FetchInfo { get; }

        // Some containers may require to async fetch.
        int[] GetItemIds(int pageSize);
    }
}
