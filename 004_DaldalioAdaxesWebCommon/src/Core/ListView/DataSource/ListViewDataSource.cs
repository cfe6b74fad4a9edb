/*
 * Serves a list view's rows, field values, groups and selection from one data provider, using a
 * row container builder that fills the rows. With no sort and no group it uses a lazy builder;
 * otherwise it uses a load-all builder. A change of sort or group, or a provider update, replaces
 * the builder, while a new filter is applied to the existing container. Changes run under syncRoot
 * with the builder deactivated and then reactivated; reads take the builder reference under the
 * lock and work outside it. Group collapse state is saved to persisted state and read back
 * whenever a container is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Common.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Common.Core.ListView.Anchors;
using Daldalio.Adaxes.Web.Common.Core.ListView.Export;
using Daldalio.Adaxes.Web.Common.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Common.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Common.Core.ListView.State;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using Daldalio.Adaxes.Web.Common.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.Selection;
using Daldalio.Adaxes.Web.Core.ListView;
using Daldalio.Adaxes.Web.Core.ListView.DataSource;
using Daldalio.Adaxes.Web.Core.ListView.Filter;

namespace Daldalio.Adaxes.Web.Common.Core.ListView.DataSource
{
	public sealed class ListViewDataSource : IListViewDataSource, IDisposable
	{
		private readonly IListViewDataProvider dataProvider;
		private readonly IListViewColumnAdapterProvider columnAdapterProvider;
		/// <summary>
		/// Guards containerBuilder and the sort, group and filter fields; every builder replacement
		/// and every Deactivate/Activate pair runs while holding this lock.
		/// </summary>
		private readonly object syncRoot = new object();
		private ListViewSortParams sortBy;
		private ListViewGroupParams groupBy;
		private ListViewFilterParams filter;
		private IListViewRowContainerBuilder containerBuilder;
		private IListViewSelection selection;
		private IListViewState state;
		private ILocalizationContextInitializer localizationContextInitializer;

		private IListViewExportOps export;

		public ListViewDataSource(
			ListViewDataSourceCreateData createData,
			Func<IListViewDataProvider, IListViewSelection> selectionFactory,
			IListViewStateProvider stateProvider,
			ILocalizationContextInitializer localizationContextInitializer)
		{
			if (createData == null)
			{
				throw new ArgumentNullException("createData");
			}

			if (stateProvider == null)
			{
				throw new ArgumentNullException("stateProvider");
			}

			if (localizationContextInitializer == null)
			{
				throw new ArgumentNullException("localizationContextInitializer");
			}

			this.dataProvider = createData.DataProvider;
			// selectionFactory is called without a null check and receives the same provider this
			// data source uses.
			this.selection = selectionFactory(this.dataProvider);
			this.columnAdapterProvider = createData.ColumnAdapterProvider;

			this.sortBy = createData.SortBy;
			this.groupBy = createData.GroupBy;

			this.filter = createData.Filter;
			// The filter gets its column adapters before the first builder is created with it.
			if (filter != null)
			{
				filter.InitColumnAdapters(this.columnAdapterProvider);
			}

			this.state = stateProvider.GetState(createData.StatePersistentId);

			this.localizationContextInitializer = localizationContextInitializer;

			// The order matters here: the container restores the saved state before Activate
			// starts filling it.
			this.containerBuilder = CreateContainerBuilder();
			this.containerBuilder.GetContainer().LoadFromState(this.state);
			this.containerBuilder.Activate();
		}
		public IListViewExportOps Export
		{
			get
			{
				// This is double-checked creation. The memory barrier makes the fully built object
				// visible before the reference is published, so a thread that reads export outside
				// the lock never sees a partly built instance.
				if (export == null)
				{
					lock (syncRoot)
					{
						if (export == null)
						{
							var tmpExport = new ListViewExportOps(dataProvider);
							Thread.MemoryBarrier();
							export = tmpExport;
						}
					}
				}

				return export;
			}
		}

		public void SetSortBy(ListViewSortParams newValue)
		{
			lock (syncRoot)
			{
				// Equal settings do nothing, so repeated calls do not rebuild the rows.
				if (!object.Equals(sortBy, newValue))
				{
					bool needRecreateBuilder = true;
					// When the column is the same but other settings differ (for example,
					// ascending to descending on one column), a sortable container only reverses
					// its current order and keeps the loaded rows. If either value is null or the
					// column changes, the builder is rebuilt.
					if (sortBy != null && newValue != null && StringComparer.OrdinalIgnoreCase.Equals(sortBy.Column, newValue.Column))
					{
						var container = containerBuilder.GetContainer() as IListViewRowSortableContainer;
						if (container != null)
						{
							container.ReverseSortOrder();
							needRecreateBuilder = false;
						}
					}

					// This is stored before the rebuild because CreateContainerBuilder reads
					// this.sortBy.
					this.sortBy = newValue;
					if (needRecreateBuilder)
					{
						this.RecreateContainerBuilder();
					}
				}
			}
		}

		public void SetGroupBy(ListViewGroupParams newValue)
		{
			lock (syncRoot)
			{
				if (!object.Equals(groupBy, newValue))
				{
					this.groupBy = newValue;
					// Any change of group, including to or from null, rebuilds the builder,
					// because grouping decides which builder type is used.
					this.RecreateContainerBuilder();
				}
			}
		}

		public void SetFilter(ListViewFilterParams newValue)
		{
			// Adapters are bound outside the lock and before the comparison, so a stored filter
			// always has its adapters set.
			if (newValue != null)
			{
				newValue.InitColumnAdapters(this.columnAdapterProvider);
			}

			lock (syncRoot)
			{
				if (!object.Equals(filter, newValue))
				{
					this.filter = newValue;
					// The existing container is kept. With the builder paused, the container
					// returns an applier for the new filter and the builder runs it.
					this.containerBuilder.Deactivate();
					var filterApplier = this.containerBuilder.GetContainer().SetFilter(newValue);
					this.containerBuilder.ApplyFilter(filterApplier);
					this.containerBuilder.Activate();
				}
			}
		}

		public async Task<ListViewViewport> GetViewportAsync(ListViewAnchor anchor, int countBefore, int countAfter, CancellationToken cancellationToken)
		{
			if (anchor == null)
			{
				throw new ArgumentNullException("anchor");
			}

			if (countBefore < 0)
			{
				throw new ArgumentOutOfRangeException("countBefore");
			}

			if (countAfter < 0)
			{
				throw new ArgumentOutOfRangeException("countAfter");
			}

			IListViewRowContainerBuilder currentBuilder;
			// Only the builder reference is read under the lock. The range lookup and the wait run
			// outside it, so a long wait does not block other calls.
			lock (syncRoot)
			{
				currentBuilder = containerBuilder;
			}

			var isComplete = currentBuilder.GetContainer().IsComplete;
			var range = currentBuilder.GetContainer().GetRangle(anchor, countBefore, countAfter);

			// If rows are missing and loading is not finished, this waits once for the missing
			// count and then reads the range again. Whatever exists after that wait is returned,
			// even if rows are still missing.
			if (range.MissingRowCount > 0 && !isComplete)
			{
				var currentCount = currentBuilder.GetContainer().Count;
				var expectedRowCount = range.MissingRowCount;
				await currentBuilder.WaitForNewRows(currentCount, expectedRowCount, 500, cancellationToken);
				range = currentBuilder.GetContainer().GetRangle(anchor, countBefore, countAfter);
			}

			// Selection state is added to the rows when the viewport is built.
			var viewport = range.ToViewport(this.selection);

			return viewport;
		}

		public async Task<bool> WaitForLoadAllItems(CancellationToken cancellationToken)
		{
			IListViewRowContainerBuilder currentBuilder;
			lock (syncRoot)
			{
				currentBuilder = containerBuilder;
			}

			var currentCount = currentBuilder.GetContainer().Count;
			// Returns true at once if everything is loaded. Otherwise it waits once and reports
			// whether loading has finished, so false means the caller must call again.
			if (currentBuilder.GetContainer().IsComplete)
			{
				return true;
			}
			else
			{
				await currentBuilder.WaitForNewRows(currentCount, 500, 500, cancellationToken);
				return currentBuilder.GetContainer().IsComplete;
			}
		}

		public Task<Core.ListItems.ListItem[]> GetItemsAsync(int[] itemIds, CancellationToken cancellationToken)
		{
			if (itemIds == null)
			{
				throw new ArgumentNullException("itemIds");
			}

			// Runs synchronously and wraps the result in a completed task; the cancellation token
			// is not used.
			var itemResult = dataProvider.GetItems(itemIds);
			return Task.FromResult(itemResult);
		}

		public Task<ListViewFieldValue[][]> GetDataFieldValuesAsync(int[] itemIds, string[] columns, CancellationToken cancellationToken)
		{
			if (itemIds == null)
			{
				throw new ArgumentNullException("itemIds");
			}

			if (columns == null)
			{
				throw new ArgumentNullException("columns");
			}

			var fetchInfoBuilder = new ListViewItemFetchInfoBuilder();
			var columnAdaptersToLoad = new IListViewColumnAdapter[columns.Length];
			// Every column adapter adds its needs to one shared fetch info, so items and property
			// values are fetched at most once for all the columns together.
			for (int i = 0; i < columns.Length; i++)
			{
				var adapter = columnAdapterProvider.GetAdapter(columns[i]);
				columnAdaptersToLoad[i] = adapter;
				adapter.AddRequiredFetchInfo(fetchInfoBuilder);
			}

			var fetchInfo = fetchInfoBuilder.GetResult();
			Core.ListItems.ListItem[] listItemArray = null;
			// Items and property values are loaded only if some adapter asked for them; otherwise
			// the adapters receive null for that part.
			if (fetchInfo.FetchItems)
			{
				listItemArray = dataProvider.GetItems(itemIds);
			}

			Core.ListItems.ListItemValues[] listItemValuesArray = null;
			if (fetchInfo.DataFieldNames.Count > 0)
			{
				listItemValuesArray = dataProvider.GetPropertyValues(itemIds, fetchInfo.DataFieldNames.ToArray());
			}

			// The result is indexed [item][column] in input order; for example, 2 ids and 3
			// columns give 2 arrays of 3 values. It relies on the provider returning arrays in the
			// same order as itemIds.
			var columnInfos = new ListViewFieldValue[itemIds.Length][];

			// Client values are produced inside the custom localization context, which is disposed
			// when the loops end.
			using (this.localizationContextInitializer.SetCustomContext())
			{
				for (int itemIndex = 0; itemIndex < itemIds.Length; itemIndex++)
				{
					var listItem = listItemArray == null ? null : listItemArray[itemIndex];
					var listItemValues = listItemValuesArray == null ? null : listItemValuesArray[itemIndex];

					var valueArray = new ListViewFieldValue[columnAdaptersToLoad.Length];
					columnInfos[itemIndex] = valueArray;

					for (int columnIndex = 0; columnIndex < columnAdaptersToLoad.Length; columnIndex++)
					{
						var columnAdapter = columnAdaptersToLoad[columnIndex];
						var value = columnAdapter.GetClientDataFieldValue(listItem, listItemValues);
						valueArray[columnIndex] = new ListViewFieldValue(columnAdapter.ColumnName, value);
					}
				}
			}

			return Task.FromResult(columnInfos);
		}

		public void ResetItemsData(int[] itemIds)
		{
			if (itemIds == null)
			{
				throw new ArgumentNullException("itemIds");
			}

			lock (syncRoot)
			{
				// The builder is paused while the provider resets the column values and the
				// container reallocates those items, and it is reactivated afterwards.
				this.containerBuilder.Deactivate();
				this.dataProvider.ResetColumnValues(itemIds);
				this.containerBuilder.ReallocateItems(itemIds);
				this.containerBuilder.Activate();
			}
		}

		public void RemoveItems(int[] itemIds)
		{
			if (itemIds == null)
			{
				throw new ArgumentNullException("itemIds");
			}

			lock (syncRoot)
			{
				// Rows leave the container before the provider drops the items. The selection is
				// updated only after the lock is released.
				this.containerBuilder.Deactivate();
				this.containerBuilder.RemoveItems(itemIds);
				this.dataProvider.RemoveItems(itemIds);
				this.containerBuilder.Activate();
			}

			this.selection.Remove(itemIds);
		}

		public string[] GetGroups(int[] groupIds)
		{
			if (groupIds == null)
			{
				throw new ArgumentNullException("groupIds");
			}

			lock (syncRoot)
			{
				// Only a groupable container can answer this; any other container type causes
				// NotSupportedException.
				var groupbleContainer = containerBuilder.GetContainer() as IListViewRowGroupableContainer;
				if (groupbleContainer == null)
				{
					throw new NotSupportedException();
				}

				return groupbleContainer.GetGroups(groupIds);
			}
		}

		public void ToggleGroup(int groupId, bool isCollapsed)
		{
			IListViewRowGroupableContainer container;
			lock (syncRoot)
			{
				container = containerBuilder.GetContainer() as IListViewRowGroupableContainer;
			}

			if (container == null)
			{
				throw new NotSupportedException();
			}

			container.ToggleGroup(groupId, isCollapsed);
			// Saving after each toggle lets the collapse state survive a rebuild, because every
			// new container calls LoadFromState.
			container.SaveToState(this.state);
		}

		public void ToggleAllGroups(bool isCollapsed)
		{
			IListViewRowGroupableContainer container;
			lock (syncRoot)
			{
				container = containerBuilder.GetContainer() as IListViewRowGroupableContainer;
			}

			if (container == null)
			{
				throw new NotSupportedException();
			}

			container.ToggleAllGroups(isCollapsed);
			// This is saved for the same reason as in ToggleGroup.
			container.SaveToState(this.state);
		}

		public void UpdateDataProvider(IDictionary<string, object> updateParams)
		{
			if (updateParams == null)
			{
				throw new ArgumentNullException("updateParams");
			}

			lock (syncRoot)
			{
				// The provider is updated while the builder is paused. RecreateContainerBuilder
				// then deactivates the builder again, resets the provider and starts a new
				// builder, and the selection is cleared afterwards, outside the lock.
				this.containerBuilder.Deactivate();
				this.dataProvider.Update(updateParams);
				this.RecreateContainerBuilder();
			}

			this.selection.Clear();
		}

		public ListViewSelectionStatus GetSelectionStatus()
		{
			IListViewRowContainer container;
			lock (syncRoot)
			{
				container = containerBuilder.GetContainer();
			}

			// The status is computed against the container taken under the lock, not against one
			// that a later rebuild may install.
			return this.selection.GetStatus(container);
		}

		public int[] GetSelectedItemIds()
		{
			return this.selection.GetAll();
		}

		public void CreateItemSelection(ListViewSelectItemCriterion criterion)
		{
			if (criterion == null)
			{
				throw new ArgumentNullException("criterion");
			}

			IListViewRowContainer rowContainer;
			lock (syncRoot)
			{
				rowContainer = containerBuilder.GetContainer();
			}

			this.selection.Set(criterion, rowContainer);
		}

		public void ToggleItemSelection(ListViewAnchor rowAnchor)
		{
			if (rowAnchor == null)
			{
				throw new ArgumentNullException("rowAnchor");
			}

			IListViewRowContainer rowContainer;
			lock (syncRoot)
			{
				rowContainer = containerBuilder.GetContainer();
			}

			this.selection.Toggle(rowAnchor, rowContainer);
		}

		public void ClearItemSelection()
		{
			this.selection.Clear();
		}

		public void Ping()
		{
			this.dataProvider.Ping();
		}

		public void Dispose()
		{
			lock (syncRoot)
			{
				// A failure while saving state is caught and ignored, so the builder is still
				// deactivated, the provider disposed and the state flushed.
				try
				{
					this.containerBuilder.GetContainer().SaveToState(state);
				}
				catch (Exception)
				{
				}

				this.containerBuilder.Deactivate();
			}

			// The provider is disposed only after the builder has been deactivated.
			this.dataProvider.Dispose();
			this.state.Flush();
		}

		private IListViewRowContainerBuilder CreateContainerBuilder()
		{
			// With no sort and no group, the lazy builder loads rows in chunks. Any sort or group
			// uses the load-all builder, which also receives the sort, group and column adapters.
			if (sortBy == null && groupBy == null)
			{
				return new LazyLoadListViewRowContainerBuilder(
					this.filter,
					this.dataProvider,
					this.localizationContextInitializer);
			}
			else
			{
				return new LoadAllListViewRowContainerBuilder(
					this.filter,
					this.sortBy,
					this.groupBy,
					this.columnAdapterProvider,
					this.dataProvider,
					this.localizationContextInitializer);
			}
		}

		private void RecreateContainerBuilder()
		{
			// Callers must hold syncRoot. The old builder is deactivated and the provider reset
			// before the new builder restores the saved state and starts.
			containerBuilder.Deactivate();
			this.dataProvider.Reset();

			this.containerBuilder = CreateContainerBuilder();
			this.containerBuilder.GetContainer().LoadFromState(this.state);
			this.containerBuilder.Activate();
		}
	}
}
