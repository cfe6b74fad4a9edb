/*
 * Serves one list view session by combining a data provider, a swappable row container builder,
 * the selection and persisted view state. Sort and group changes usually replace the builder,
 * while a filter change is applied to the existing container between Deactivate and Activate. Read
 * operations take a snapshot of the builder under syncRoot and then work on that snapshot outside
 * the lock, waiting for more rows while the container is incomplete. Dispose saves the container's
 * state, deactivates the builder, disposes the provider and flushes the state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Models.Common;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.ListItems;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.Dto;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.ListView.State;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Core.ListView.Api;
using Daldalio.Adaxes.Web.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.Export.Dto;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource;

[ServiceRegistration(typeof(IListViewDataSource))]
public sealed class ListViewDataSource : IListViewDataSource, IDisposable
{
	private readonly IListViewDataProvider dataProvider;
	private readonly IListViewColumnAdapterProvider columnAdapterProvider;
	private SortByDto? sortBy;
	private string? groupBy;
	private ListViewFilterParams? filter;
	private readonly bool totalCountRequired;
	/// <summary>
	/// Guards swaps of the builder and changes to sortBy, groupBy and filter so that a reader never
	/// sees a builder that is only half replaced.
	/// </summary>
	private readonly object syncRoot = new object();
	/// <summary>
	/// Replaced by RecreateContainerBuilder; readers copy it under the lock before using it.
	/// </summary>
	private IListViewRowContainerBuilder containerBuilder;
	private readonly IListViewSelection selection;
	private readonly IListViewState state;
	private readonly ILocalizationContextInitializer localizationContextInitializer;

	public ListViewDataSource(
		CreateListViewDataSourceParams createParams,
		Func<IListViewDataProvider, IListViewSelection> selectionFactory,
		IListViewStateProvider stateProvider,
		ILocalizationContextInitializer localizationContextInitializer)
	{
		this.dataProvider = createParams.DataProvider;
		this.selection = selectionFactory(this.dataProvider);

		this.columnAdapterProvider = createParams.ColumnAdapterProvider;
		this.sortBy = createParams.Request.Columns?.SortBy;
		this.groupBy = createParams.Request.Columns?.GroupBy;
		if (createParams.Request.Filter != null)
		{
			this.filter = ListViewFilterParams.FromDto(createParams.Request.Filter);
		}
		this.totalCountRequired = createParams.Request.TotalCountRequired;

		// Adapters are attached to the filter before CreateContainerBuilder passes the filter on
		// to the builder.
		if (filter != null)
		{
			filter.InitColumnAdapters(this.columnAdapterProvider);
		}

		this.state = stateProvider.GetState(createParams.Request.StatePersistentId);
		this.localizationContextInitializer = localizationContextInitializer;

		this.containerBuilder = CreateContainerBuilder();
		// Saved state is loaded into the new container before Activate starts filling it.
		this.containerBuilder.GetContainer().LoadFromState(state);
		this.containerBuilder.Activate();
	}

	public void SetSortBy(SortByDto? newValue)
	{
		lock (syncRoot)
		{
			if (!Equals(sortBy, newValue))
			{
				bool recreateContainerBuilder = true;
				// When both the old and new values name the same column, ignoring case, a sortable
				// container can reverse its existing rows in place and skip a full reload.
				if (sortBy != null && newValue != null && StringComparer.OrdinalIgnoreCase.Equals(sortBy.Column, newValue.Column))
				{
					if (containerBuilder.GetContainer() is IListViewRowSortableContainer container && container.CanReverseSortOrder)
					{
						container.ReverseSortOrder();
						recreateContainerBuilder = false;
					}
				}

				// Stored before RecreateContainerBuilder runs, because CreateContainerBuilder
				// reads the field.
				sortBy = newValue;

				if (recreateContainerBuilder)
				{
					RecreateContainerBuilder();
				}
			}
		}
	}

	public void SetGroupBy(string? newValue)
	{
		lock (syncRoot)
		{
			if (!Equals(groupBy, newValue))
			{
				groupBy = newValue;
				RecreateContainerBuilder();
			}
		}
	}

	public void SetFilter(ListViewFilterParams? newValue)
	{
		// Adapter setup happens outside the lock and before the equality check, so even an
		// unchanged filter gets initialized.
		if (newValue != null)
		{
			newValue.InitColumnAdapters(columnAdapterProvider);
		}

		lock (syncRoot)
		{
			if (!Equals(filter, newValue))
			{
				filter = newValue;

				// The builder stays paused while the container swaps its filter; the applier the
				// container returns is then passed to the builder, which is reactivated.
				containerBuilder.Deactivate();
				var filterApplier = containerBuilder.GetContainer().SetFilter(newValue);
				containerBuilder.ApplyFilter(filterApplier);
				containerBuilder.Activate();
			}
		}
	}

	/// <summary>
	/// Returns the rows around the anchor. If rows are missing and loading is not finished, it
	/// waits once, passing the current count and the number of missing rows, then computes the
	/// range again; whatever is available at that point is returned, even if some rows are still
	/// missing.
	/// </summary>
	public async Task<ListViewViewport> GetViewportAsync(
		ListViewAnchor anchor,
		int countBefore,
		int countAfter,
		CancellationToken cancellationToken)
	{
		if (anchor == null)
		{
			throw new ArgumentNullException(nameof(anchor));
		}

		if (countBefore < 0)
		{
			throw new ArgumentOutOfRangeException(nameof(countBefore));
		}

		if (countAfter < 0)
		{
			throw new ArgumentOutOfRangeException(nameof(countAfter));
		}

		IListViewRowContainerBuilder currentBuilder;
		lock (syncRoot)
		{
			currentBuilder = containerBuilder;
		}

		bool isComplete = currentBuilder.GetContainer().IsComplete;
		var rangle = currentBuilder.GetContainer().GetRangle(anchor, countBefore, countAfter);

		if (rangle.MissingRowCount > 0 && !isComplete)
		{
			int count = currentBuilder.GetContainer().Count;
			int missingRowCount = rangle.MissingRowCount;
			await currentBuilder.WaitForNewRows(count, missingRowCount, 500, cancellationToken);

			rangle = currentBuilder.GetContainer().GetRangle(anchor, countBefore, countAfter);
		}

		return rangle.ToViewport(selection);
	}

	/// <summary>
	/// Returns true at once if the container is complete; otherwise it waits one round for new rows
	/// and reports completeness, so callers repeat the call until it returns true.
	/// </summary>
	public async Task<bool> WaitForLoadAllItems(CancellationToken cancellationToken)
	{
		IListViewRowContainerBuilder currentBuilder;
		lock (syncRoot)
		{
			currentBuilder = containerBuilder;
		}

		int count = currentBuilder.GetContainer().Count;

		if (currentBuilder.GetContainer().IsComplete)
		{
			return true;
		}

		await currentBuilder.WaitForNewRows(count, 500, 500, cancellationToken);
		return currentBuilder.GetContainer().IsComplete;
	}

	public Task<ListItem[]> GetItemsAsync(int[] itemIds, CancellationToken cancellationToken)
	{
		if (itemIds == null)
		{
			throw new ArgumentNullException(nameof(itemIds));
		}

		// Items are fetched with photos, unlike the other GetItems calls in this class, which use
		// None.
		var items = dataProvider.GetItems(itemIds, GetListItemsOptions.FetchPhoto);
		return Task.FromResult(items);
	}

	/// <summary>
	/// Collects one adapter per requested column, merges their fetch needs into one fetch info,
	/// loads items and property values only if some adapter needs them, and then asks each adapter
	/// for client values. The result is indexed as [item][column], following the order of itemIds
	/// and columns, which assumes the provider returns arrays aligned with itemIds.
	/// </summary>
	public Task<ListViewColumnValuesDto[][]> GetDataFieldValuesAsync(int[] itemIds, string[] columns, CancellationToken cancellationToken)
	{
		if (itemIds == null)
		{
			throw new ArgumentNullException(nameof(itemIds));
		}

		if (columns == null)
		{
			throw new ArgumentNullException(nameof(columns));
		}

		var fetchInfoBuilder = new ListViewItemFetchInfoBuilder();
		var adapters = new IListViewColumnAdapter[columns.Length];
		for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
		{
			string columnName = columns[columnIndex];
			var adapter = columnAdapterProvider.GetAdapter(columnName);
			adapters[columnIndex] = adapter;
			adapter.AddRequiredFetchInfo(fetchInfoBuilder, AddRequiredFetchInfoPurpose.GetValue);
		}

		var fetchInfo = fetchInfoBuilder.GetResult();

		ListItem[]? listItems = null;
		if (fetchInfo.FetchItems)
		{
			listItems = dataProvider.GetItems(itemIds, GetListItemsOptions.None);
		}

		IListItemValues[]? dataFieldValues = null;
		if (fetchInfo.DataFieldNames.Count > 0)
		{
			dataFieldValues = dataProvider.GetPropertyValues(itemIds, fetchInfo.DataFieldNames.ToArray());
		}

		var result = new ListViewColumnValuesDto[itemIds.Length][];
		// The custom localization context stays active until the method returns, so it covers
		// every GetClientValues call.
		using var _ = localizationContextInitializer.SetCustomContext();
		for (int itemIndex = 0; itemIndex < itemIds.Length; itemIndex++)
		{
			var listItem = listItems == null ? null : listItems[itemIndex];
			IListItemValues? dfValues = dataFieldValues == null ? null : dataFieldValues[itemIndex];

			result[itemIndex] = new ListViewColumnValuesDto[adapters.Length];
			for (int columnIndex = 0; columnIndex < adapters.Length; columnIndex++)
			{
				var adapter = adapters[columnIndex];
				result[itemIndex][columnIndex] =
					adapter.GetClientValues(listItem, dfValues);
			}
		}

		return Task.FromResult(result);
	}

	/// <summary>
	/// Single-item version of the same fetch pattern, used with the FetchAllValues purpose to
	/// return every value of one data field.
	/// </summary>
	public Task<object[]> GetDataFieldAllValuesAsync(int itemId, string dataFieldName, CancellationToken cancellationToken)
	{
		ExceptionHelper.ThrowIfNullOrEmpty(dataFieldName, nameof(dataFieldName));

		var adapter = columnAdapterProvider.GetAdapter(dataFieldName);
		var itemFetchInfoBuilder = new ListViewItemFetchInfoBuilder();
		adapter.AddRequiredFetchInfo(itemFetchInfoBuilder, AddRequiredFetchInfoPurpose.FetchAllValues);
		var itemFetchInfo = itemFetchInfoBuilder.GetResult();

		ListItem? listItem = null;
		if (itemFetchInfo.FetchItems)
		{
			// Index 0 is the only entry, since exactly one id is requested.
			listItem = dataProvider.GetItems(new int[] { itemId }, GetListItemsOptions.None)[0];
		}

		IListItemValues? dataFieldValues = null;
		if (itemFetchInfo.DataFieldNames.Count > 0)
		{
			dataFieldValues = dataProvider.GetPropertyValues(new int[] { itemId }, itemFetchInfo.DataFieldNames.ToArray())[0];
		}

		return Task.FromResult(adapter.GetAllClientDataFieldValues(listItem, dataFieldValues));
	}

	/// <summary>
	/// Runs entirely under the lock with the builder paused. Modified items have their cached
	/// provider data reset before the container reallocates their rows, and deleted items are
	/// removed from the container before the provider marks them as removed. The changes tracker is
	/// reloaded only on a full refresh, meaning itemIds is null.
	/// </summary>
	public ListItemsChanges Refresh(bool checkModified, bool checkDeleted, int[]? itemIds)
	{
		lock (syncRoot)
		{
			containerBuilder.Deactivate();

			var changes = dataProvider.GetChanges(checkModified, checkDeleted, itemIds);

			if (!changes.Modified.IsNullOrEmpty())
			{
				var fetchInfoBuilder = new ListViewItemFetchInfoBuilder();
				// Item data is always reset for modified items, whatever the adapters ask for.
				fetchInfoBuilder.SetFetchItems();

				// Only adapters that have already been created contribute data field names, so
				// only columns that were requested lose their cached values.
				var adapters = columnAdapterProvider.GetCreatedAdapters();
				foreach (var adapter in adapters)
				{
					adapter.AddRequiredFetchInfo(fetchInfoBuilder, AddRequiredFetchInfoPurpose.ResetValues);
				}

				var fetchInfo = fetchInfoBuilder.GetResult();
				dataProvider.ResetPropertyValues(changes.Modified, fetchInfo.FetchItems, fetchInfo.DataFieldNames.ToArray());
				containerBuilder.ReallocateItems(changes.Modified);
			}

			if (!changes.Deleted.IsNullOrEmpty())
			{
				containerBuilder.RemoveItems(changes.Deleted);
				dataProvider.MarkItemsAsRemoved(changes.Deleted);
			}

			containerBuilder.Activate();

			if (itemIds == null)
			{
				dataProvider.ReloadChangesTracker();
			}

			return changes;
		}
	}

	public string[] GetGroups(int[] groupIds)
	{
		if (groupIds == null)
		{
			throw new ArgumentNullException(nameof(groupIds));
		}

		lock (syncRoot)
		{
			if (containerBuilder.GetContainer() is not IListViewRowGroupableContainer container)
			{
				// Grouping calls need a container that implements IListViewRowGroupableContainer;
				// any other container causes this exception.
				throw new NotSupportedException();
			}

			return container.GetGroups(groupIds);
		}
	}

	public void ToggleGroup(int groupId, bool isCollapsed)
	{
		IListViewRowGroupableContainer? container;
		lock (syncRoot)
		{
			container = containerBuilder.GetContainer() as IListViewRowGroupableContainer;
		}

		if (container == null)
		{
			throw new NotSupportedException();
		}

		// Toggling and saving happen outside the lock, on the container that was captured while
		// holding it.
		container.ToggleGroup(groupId, isCollapsed);
		container.SaveToState(state);
	}

	public void ToggleAllGroups(bool isCollapsed)
	{
		IListViewRowGroupableContainer? container;
		lock (syncRoot)
		{
			container = containerBuilder.GetContainer() as IListViewRowGroupableContainer;
		}

		if (container == null)
		{
			throw new NotSupportedException();
		}

		container.ToggleAllGroups(isCollapsed);
		container.SaveToState(state);
	}

	public ListViewSelectionStatus GetSelectionStatus()
	{
		IListViewRowContainer container;
		lock (syncRoot)
		{
			container = containerBuilder.GetContainer();
		}

		return selection.GetStatus(container);
	}

	public int[] GetSelectedItemIds()
	{
		return selection.GetAll();
	}

	/// <summary>
	/// Tries the selection against the snapshot container and, while the result is NotReady, waits
	/// for more rows and tries again. The requested row count doubles each round and is capped at
	/// 500: 100, 200, 400, then 500 from then on. The wait uses CancellationToken.None, so the loop
	/// runs until the selection reports a result other than NotReady.
	/// </summary>
	public async Task SelectItems(ListViewSelectItemCriteria criteria, bool unselectOther)
	{
		ExceptionHelper.ThrowIfNull(criteria, nameof(criteria));

		IListViewRowContainerBuilder builder;
		lock (syncRoot)
		{
			builder = containerBuilder;
		}

		IListViewRowContainer container = builder.GetContainer();
		int currentRowCount = container.Count;

		ListViewSelectItemResult result = selection.Select(criteria, unselectOther, container);
		int missingItemCount = 50;
		while (result == ListViewSelectItemResult.NotReady)
		{
			if (missingItemCount < 500)
			{
				missingItemCount = Math.Min(missingItemCount * 2, 500);
			}

			await builder.WaitForNewRows(currentRowCount, missingItemCount, 500, CancellationToken.None);

			currentRowCount = container.Count;
			result = selection.Select(criteria, unselectOther, container);
		}
	}

	/// <summary>
	/// Maps another data source's selection onto this one by entity: it loads all rows, then scans
	/// every id in chunks of 1000 and stops early once each source item has been found. If this
	/// selection's Usn changes during either phase, the copy is dropped without replacing the
	/// selection.
	/// </summary>
	public async Task CopySelectionFromAsync(IListViewDataSource copyFrom)
	{
		ExceptionHelper.ThrowIfNull(copyFrom, nameof(copyFrom));

		int[] selectedItemIds = copyFrom.GetSelectedItemIds();
		if (selectedItemIds.Length == 0)
		{
			selection.Clear();
			return;
		}

		var sourceItems = await copyFrom.GetItemsAsync(selectedItemIds, CancellationToken.None);
		// Matching uses entity equality, so items from the other source match even when their ids
		// in this source are different.
		var sourceSelectedItems = new HashSet<ListItem>(sourceItems, ListItemEqualityComparer.ByEntity);

		int usn = selection.Usn;
		while (!await WaitForLoadAllItems(CancellationToken.None))
		{
			if (usn != selection.Usn)
			{
				return;
			}
		}

		List<int> newSelectedIds = new(sourceSelectedItems.Count);
		var allItemIds = dataProvider.GetAllIDs(false);
		int[]? maxIdsToCheck = null;
		for (int currentIndex = 0; currentIndex < allItemIds.Length; currentIndex += 1000)
		{
			// For 2500 ids the chunks are 1000, 1000 and 500; the buffer is reallocated only for
			// the shorter final chunk.
			int maxToCheckCount = Math.Min(1000, allItemIds.Length - currentIndex);
			if (maxIdsToCheck == null || maxIdsToCheck.Length != maxToCheckCount)
			{
				maxIdsToCheck = new int[maxToCheckCount];
			}

			Array.Copy(allItemIds, currentIndex, maxIdsToCheck, 0, maxToCheckCount);

			bool completed = false;
			var items = dataProvider.GetItems(maxIdsToCheck, GetListItemsOptions.None);
			foreach (var item in items)
			{
				if (sourceSelectedItems.Contains(item))
				{
					newSelectedIds.Add(item.Id);
					completed = newSelectedIds.Count == sourceSelectedItems.Count;
					if (completed)
					{
						break;
					}
				}
			}

			if (completed)
			{
				break;
			}
			
			if (usn != selection.Usn)
			{
				return;
			}
		}

		selection.Replace(newSelectedIds);
	}

	public void UnselectItems(ListViewAnchor[]? items)
	{
		// A null array clears the whole selection, not just some rows.
		if (items == null)
		{
			selection.Clear();
			return;
		}

		IListViewRowContainer container;
		lock (syncRoot)
		{
			container = containerBuilder.GetContainer();
		}

		selection.Unselect(items, container);
	}

	public async Task<ListViewSummaryDto> GetSummary(CancellationToken cancellationToken)
	{
		// Keeps waiting until every item is loaded and checks for cancellation between waits, so
		// the provider's summary covers all items.
		while (!await WaitForLoadAllItems(cancellationToken))
		{
			cancellationToken.ThrowIfCancellationRequested();
		}
		return dataProvider.GetSummary();
	}

	public ListViewExportOperationParams GetExportSelectionParams(string? title, ColumnsDto? columns, DocumentDto? document)
	{
		var selectedItemIds = selection.GetAll();
		return dataProvider.CreateExportOperationParams(selectedItemIds, title, columns, document);
	}

	public void Ping()
	{
		dataProvider.Ping();
	}

	public void Dispose()
	{
		lock (syncRoot)
		{
			// Failures while saving state are swallowed, so deactivation, provider disposal and
			// the state flush still take place.
			try
			{
				containerBuilder.GetContainer().SaveToState(state);
			}
			catch (Exception)
			{
			}

			containerBuilder.Deactivate();
		}

		dataProvider.Dispose();
		state.Flush();
	}

	private IListViewRowContainerBuilder CreateContainerBuilder()
	{
		// A lazily loaded builder is used only when there is no sorting, no grouping and no need
		// for a total count; any of these needs the load-all builder.
		if (sortBy == null && groupBy == null && !totalCountRequired)
		{
			return new LazyLoadListViewRowContainerBuilder(filter, dataProvider, localizationContextInitializer);
		}

		return new LoadAllListViewRowContainerBuilder(filter, sortBy, groupBy, columnAdapterProvider, dataProvider, localizationContextInitializer);
	}

	/// <summary>
	/// Must run under syncRoot after the sort or group field is updated. The old builder is
	/// deactivated and the provider reset before a new builder is created from the current fields,
	/// and saved state is applied before activation.
	/// </summary>
	private void RecreateContainerBuilder()
	{
		containerBuilder.Deactivate();
		dataProvider.Reset();
		containerBuilder = CreateContainerBuilder();
		containerBuilder.GetContainer().LoadFromState(state);
		containerBuilder.Activate();
	}
}
