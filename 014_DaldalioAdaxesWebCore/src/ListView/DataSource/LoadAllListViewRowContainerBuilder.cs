/*
 * Builds a list-view row container that loads every item, choosing its type from the sort and
 * group settings. Without a sort it builds a group-only container. A sort with a group column
 * gives a sorted grouped container, and a sort alone gives a sorted ungrouped one; both are typed
 * by the sort column's value type. The build context never asks to stop, and it enlarges the page
 * size each time it is asked.
 */
using System.Threading;
using Daldalio.Adaxes.Web.Core.ListView.Columns;
using Daldalio.Adaxes.Web.Core.ListView.DataProviders;
using Daldalio.Adaxes.Web.Core.ListView.Filter;
using Daldalio.Adaxes.Web.Core.Localization;

namespace Daldalio.Adaxes.Web.Core.ListView.DataSource
{
	//Not thread-safe
	internal class LoadAllListViewRowContainerBuilder : ListViewRowContainerBuilder
	{
		//Not thread-safe
		class LoadAllBuildRowsContext : BuildRowsContext
		{
			public LoadAllBuildRowsContext(CancellationToken cancellationToken)
				: base(cancellationToken)
			{
			}

			/// <summary>
			/// Returning true on every call means this context never ends loading by itself; each
			/// call also enlarges the page size.
			/// </summary>
			public override bool ShouldContinue()
			{
				IncreasePageSize();
				return true;
			}
		};

		public LoadAllListViewRowContainerBuilder(ListViewFilterParams filterParams, Models.Common.SortByDto sortBy, string groupBy,
			IListViewColumnAdapterProvider columnAdapterProvider, IListViewDataProvider dataProvider, ILocalizationContextInitializer localizationContextInitializer)
			: base(CreateItemIdsContainer(columnAdapterProvider, filterParams, sortBy, groupBy),
				dataProvider, localizationContextInitializer)
		{
		}

		protected override BuildRowsContext CreateBuildItemIdsContext(CancellationToken cancellationToken)
		{
			return new LoadAllBuildRowsContext(cancellationToken);
		}

		private static IListViewRowContainer CreateItemIdsContainer(IListViewColumnAdapterProvider columnAdapterProvider,
			ListViewFilterParams filterParams, Models.Common.SortByDto sortBy, string groupBy)
		{
			IListViewColumnAdapter groupByColumnAdapter = null;
			string groupByMode = null;
			// A null groupBy leaves the group adapter null, which later selects an ungrouped
			// sorted container.
			if (groupBy != null)
			{
				groupByColumnAdapter = columnAdapterProvider.GetAdapter(groupBy);
			}

			// Without a sort, a GroupByOnlyRowContainer is made even when the group adapter is
			// null.
			if (sortBy == null)
				return new GroupByOnlyRowContainer(groupByColumnAdapter, groupByMode, filterParams);

			IListViewColumnAdapter sortByColumnAdapter = columnAdapterProvider.GetAdapter(sortBy.Column);
			// The column type fixes T for the stored sort values; for example, a Timestamp column
			// stores TimestampValue, and any type not listed uses object. A sort value that cannot
			// be cast to T is skipped by the list pair, and the item then sorts with the valueless
			// items.
			switch (sortByColumnAdapter.ColumnType)
			{
				case ListViewColumnType.Int32:
					return CreateSortableContainer<int>(sortByColumnAdapter, sortBy.Direction, groupByColumnAdapter, groupByMode, filterParams);
				case ListViewColumnType.Timestamp:
					return CreateSortableContainer<TimestampValue>(sortByColumnAdapter, sortBy.Direction, groupByColumnAdapter, groupByMode, filterParams);
				case ListViewColumnType.Int64:
					return CreateSortableContainer<long>(sortByColumnAdapter, sortBy.Direction, groupByColumnAdapter, groupByMode, filterParams);
				case ListViewColumnType.DateTime:
					return CreateSortableContainer<System.DateTime>(sortByColumnAdapter, sortBy.Direction, groupByColumnAdapter, groupByMode, filterParams);
				case ListViewColumnType.Boolean:
					return CreateSortableContainer<bool>(sortByColumnAdapter, sortBy.Direction, groupByColumnAdapter, groupByMode, filterParams);
				default:
					return CreateSortableContainer<object>(sortByColumnAdapter, sortBy.Direction, groupByColumnAdapter, groupByMode, filterParams);
			}
		}

		private static IListViewRowContainer CreateSortableContainer<T>(IListViewColumnAdapter sortByColumnAdapter, Models.Common.SortDirection sortDirection,
			IListViewColumnAdapter groupByColumnAdapter, string groupByMode, ListViewFilterParams filterParams)
		{
			// A group adapter selects the grouped sorted container; otherwise the rows are sorted
			// without groups.
			if (groupByColumnAdapter != null)
			{
				return new SortByGroupByRowContainer<T>(groupByColumnAdapter, groupByMode, sortByColumnAdapter, sortDirection, filterParams);
			}

			return new SortByOnlyRowContainer<T>(sortByColumnAdapter, sortDirection, filterParams);
		}
	}
}
